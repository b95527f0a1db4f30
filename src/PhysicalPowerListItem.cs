/*
 * Draws one physical-power message row: the sender's profile from FriendNet.friendInfoDic, a
 * friend-type sprite and the message time in local time. Its button sends a claim for this entry.
 * A sender with no cached profile gets the NearBy sprite, and the user info is requested from
 * MomoMsgManager; OnMomoGetUserInfoOK fills in the profile.
 */
using UnityEngine;

public class PhysicalPowerListItem : MomoListItem
{
	PhysicalPowerMessageInfo info;
	
	public UILabel lb_time;
	public UISprite tex_FriendType;
	
	public override void Init (object obj)
	{
		info = obj as PhysicalPowerMessageInfo;
		
		if (tex_FriendType == null)
		{
			tex_FriendType = this.transform.Find("tex_NameBar/tex_FriendType").GetComponent<UISprite>();
		}
		// Both checks are needed because a known id can still have a null momoUserInfo.
		// MomoGameFriend maps to the sprite MomoFriend, and every other type uses its enum name.
		if (FriendNet.friendInfoDic.ContainsKey(info.userid)
            && FriendNet.friendInfoDic[info.userid].momoUserInfo != null)
		{
			base.Init (FriendNet.friendInfoDic[info.userid].momoUserInfo);
            tex_FriendType.spriteName = FriendNet.friendInfoDic[info.userid].friendType == FriendType.MomoGameFriend ? "MomoFriend" : FriendNet.friendInfoDic[info.userid].friendType.ToString();
		}
		else
		{
			DebugText.LogWarning(info.userid + "FriendNet.friendInfoDic[info.userid].momoUserInfo == null");
			MomoMsgManager.MomoGetUserInfo(info.userid, OnMomoGetUserInfoOK, null);
            tex_FriendType.spriteName = "NearBy";
		}
		lb_time.text = info.timestamp.ToLocalTime().ToString();
	}
	
	void OnClickBtn_PhysicalPower()
	{
		// Same 100-power check as the claim-all button; below that, this row's info object is
		// sent.
		if (PhysicalPowerNet.PhysicalPower >= 100)
		{
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), this.transform.root);
			return;
		}
		MessageNet.cs_check_pp_message(info);
	}
	
	void OnMomoGetUserInfoOK(string infoStr)
	{
		Data.AddMomoInfo(infoStr, FriendType.OldGameFriend);
		// The friend sprite stays NearBy here; only the profile is filled in.
		if (FriendNet.friendInfoDic[info.userid].momoUserInfo != null)
		{
			base.Init(FriendNet.friendInfoDic[info.userid].momoUserInfo);
		}
		else
		{
			Debug.LogError(string.Format("FriendNet.friendInfoDic[{0}] = null", info.userid));
		}
	}
}
