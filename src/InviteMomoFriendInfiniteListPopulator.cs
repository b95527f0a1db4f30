/*
 * Lists unauthorized friends to invite and shows a reward tip. Outside the uitest scene, Start
 * registers FriendNet callbacks and requests the invite info, and OnDestroy clears those
 * callbacks.
 */
using UnityEngine;

public class InviteMomoFriendInfiniteListPopulator : InfiniteListPopulator
{
	public UIImageButtonEnable btnEnable;
	public UILabel topTip;

	protected override void Start()
	{
		if (Application.loadedLevelName != "uitest")
		{
			base.Start();

			{
				FriendNet.onSetUnauthorizedFriendList = Init;
				FriendNet.on_get_invited_info_success = On_get_invited_info_success;
				SetData();
			}
		}
	}

	void OnDestroy()
	{
		FriendNet.onSetUnauthorizedFriendList = null;
		FriendNet.on_get_invited_info_success = null;
	}

	public void SetData()
	{
		FriendNet.cs_get_invited_info();
	}
	public override void Init()
	{
		dataList.Clear();
		// dataList is pointed at FriendNet.lstUnauthorizedFriendList itself instead of being
		// filled with items.
		dataList = FriendNet.lstUnauthorizedFriendList;
		base.Init();
	}

	public void On_get_invited_info_success(MiniJSON2.JSON js)
	{
		// The Day field of the reply fills the first placeholder of the localized InviteRewardTips
		// text.
		topTip.text = string.Format(Localization.instance.Get("InviteRewardTips"), js.ToInt("Day"));
	}

	void OnClickBtn_TakeAll()
	{
		Debug.Log("OnClickBtn_TakeAll");
		btnEnable.isEnabled = false;
	}
}
