/*
 * Invite row built on MomoListItem: users who were already invited get a disabled button. A click
 * blocks input and sends the invite through MomoMsgManager, and success or failure re-enables
 * input.
 */
using UnityEngine;

public class InviteMomoFriendListItem : MomoListItem
{
	public UIImageButtonEnable btn_Invite;
	public override void Init(object obj)
	{
		base.Init(obj);
		if(btn_Invite == null)
		{
			btn_Invite = _transform.Find("tex_NameBar/btn_Invite").GetComponent<UIImageButtonEnable>();
		}
		//已经邀请过的无法再次邀请
		if(sc != null && sc.IsInvited)
		{
			btn_Invite.isEnabled = false;
		} 
	}


	void OnClickInvite()
	{
		if (UICamera.currentTouch.pressed == UICamera.currentTouch.last)
		{
			Global.DisableAll();
			FriendNet.invite_play_game_callback = Invite_play_game_callback;
			MomoMsgManager.MomoInviteFriend(sc.id, InviteSuccess, InviteFail);
		}
	}

	void InviteSuccess(string jsonStr)
	{
		Global.EnableAll();
		btn_Invite.isEnabled = false;
		// After MomoMsgManager succeeds, FriendNet is told as well; the callback registered at
		// click time then disables the button and shows the success message.
		FriendNet.cs_invite_play_game(sc.id);
	}

	void InviteFail(string jsonStr)
	{
		Global.EnableAll();
		FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("InviteFail"));
	}

	void Invite_play_game_callback()
	{
		btn_Invite.isEnabled = false;
		FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("InviteSuccessFully"));
	}
}
