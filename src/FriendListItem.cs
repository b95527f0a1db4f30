/*
 * Fills one row of an infinite friend list from the FriendCardInfo stored in
 * FriendNet.friendInfoDic under the user id that Init receives. Init looks up any unassigned
 * widgets by child path and anchors the row to its grandparent. It then starts or applies the icon
 * download and reads the entry's friendType twice: once to set up the send-energy button, and once
 * to choose where the hero sprite and challenge score come from. OnEnable refreshes only the
 * button state. Clicking the button sends energy through MessageNet, and on success disables the
 * button and shows a float message.
 */
using System;
using UnityEngine;

public class FriendListItem : InfiniteItemBehavior
{
	public UILabel lb_Name;
	public UILabel lb_distance;
	public UILabel lb_sumChallengeScore;
	public UISprite tex_FriendType;
	public UISprite tex_Sex;
	public UITexture tex_Icon;
	public UIImageButton btn_sendEnergy;
	public UISprite tex_receive;		//收到对方发给你的体力
	public UISprite tex_Hero;			//从FriendCardInfo中获得

	public UIImageButton btn_invite;

	/// <summary>
	/// Key into FriendNet.friendInfoDic, set by Init; OnEnable, the click handlers and
	/// CanSendPhysicalPower all index the dictionary with it.
	/// </summary>
	private string userid;
	private Transform _transform;

	public override void Init(object obj)
	{
		base.Init(obj);

		// The populators fill their data lists with dictionary keys, so obj is expected to be a
		// string; any other type gives null here and the row is left unchanged.
		userid = obj as string;
		if (string.IsNullOrEmpty(userid))
		{
			DebugText.LogWarning("userid == null");
			return;
		}

		if (!FriendNet.friendInfoDic.ContainsKey(userid))
		{
			DebugText.LogWarning(userid+" not exists");
			return;
		}

		_transform = transform;

        // Inspector-assigned references are kept; each one left empty is looked up under
        // tex_NameBar, and a missing child makes Find return null so GetComponent throws.
        if (tex_Sex == null)
        {
            tex_Sex = _transform.Find("tex_NameBar/tex_Sex").GetComponent<UISprite>();
        }
        if (tex_Icon == null)
        {
			tex_Icon = _transform.Find("tex_NameBar/tex_Icon").GetComponent<UITexture>();
        }
        if (lb_distance == null)
        {
            lb_distance = _transform.Find("tex_NameBar/lb_distance").GetComponent<UILabel>();
        }
        // label comes from the base class and is taken from the same lb_Name child that lb_Name is
        // expected to reference.
        if (label == null)
        {
            label = _transform.Find("tex_NameBar/lb_Name").GetComponent<UILabel>();
        }

		UIWidget w = GetComponent<UIWidget>();
		// Anchors the row's left edge 22 units in from the grandparent's left side and its right
		// edge 31 units in from the right side, so the row width follows the container;
		// ResetAnchors then UpdateAnchors applies the new targets at once.
		if (w != null && w.cachedTransform.parent.parent != null)
		{
			w.leftAnchor.target = w.cachedTransform.parent.parent;
			w.rightAnchor.target = w.cachedTransform.parent.parent;
			w.leftAnchor.Set(0, 22f);
			w.rightAnchor.Set(1, -31f);
			w.ResetAnchors();
			w.UpdateAnchors();
		}

		// Without momoUserInfo the method stops here, before the name, sex and icon are written,
		// and those widgets keep their current content.
		if (FriendNet.friendInfoDic[userid].momoUserInfo == null)
		{
			Debug.LogWarning(string.Format("friendInfoDic[{0}].momoUserInfo == null",userid));
			return;
		}
		// When no texture is cached yet, the download is started with DownloadIconComplete as its
		// callback, and that callback sets the icon once the texture arrives.
		if (FriendNet.friendInfoDic[userid].momoUserInfo.iconTex == null)
		{
			FriendNet.friendInfoDic[userid].momoUserInfo.StartDownLoadIcon(DownloadIconComplete, true);
		}
		else
		{
			tex_Icon.mainTexture = FriendNet.friendInfoDic[userid].momoUserInfo.iconTex;
		}

		// First pass sets up the energy button: GameFriend and MomoGameFriend show it and check
		// whether it is enabled, MomoFriend only runs the check, and NearBy hides it.
		switch (FriendNet.friendInfoDic[userid].friendType)
		{
			case FriendType.GameFriend:
			case FriendType.MomoGameFriend:
				NGUITools.SetActiveSelf(btn_sendEnergy.gameObject, true);
				CanSendPhysicalPower();
                tex_Hero.MakePixelPerfect();
				break;
			case FriendType.MomoFriend:
				CanSendPhysicalPower();
				break;
			case FriendType.NearBy:
				NGUITools.SetActive(btn_sendEnergy.gameObject, false);
				break;
		}

		// Second pass picks the hero sprite and score. In the editor, non-GameFriend rows get
		// random values: for example Range(100, 106) giving 103 and Range(0, 3) giving 1 form
		// "1031", which GetMechSpriteName maps to "1030_1031_1032".
		switch (FriendNet.friendInfoDic[userid].friendType)
		{
			case FriendType.NearBy:
			case FriendType.MomoFriend:
			case FriendType.MomoGameFriend:
                if(UnityEngine.Application.isEditor)
                {
					tex_Hero.spriteName = GetMechSpriteName(UnityEngine.Random.Range(100, 106).ToString() + UnityEngine.Random.Range(0, 3).ToString());
                    lb_sumChallengeScore.text = UnityEngine.Random.Range(1000, 50006).ToString();
                    tex_Hero.MakePixelPerfect();
                }
                else
                {
                    // Outside the editor the score and hero come from gameUserInfo when it is
                    // present; if mechInfo is null, the hero sprite keeps its previous name but is
                    // still resized.
                    if (FriendNet.friendInfoDic[userid].gameUserInfo != null)
                    {
                        lb_sumChallengeScore.text = FriendNet.friendInfoDic[userid].gameUserInfo.sumChallengeScore.ToString();
                        if (FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo != null)
                            tex_Hero.spriteName = GetMechSpriteName(FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo.animIndex.ToString());
                        tex_Hero.MakePixelPerfect();
                    }

                    if (FriendNet.friendInfoDic[userid].momoUserInfo != null)
                    {
                       // Distance is written only on this path, so GameFriend rows never set
                       // lb_distance here.
                       lb_distance.text = FriendNet.friendInfoDic[userid].momoUserInfo.distance.ToString();
                    }
                }
				

				break;
			case FriendType.GameFriend:
				// GameFriend rows need both gameUserInfo and mechInfo before hero and score are
				// written; otherwise a warning names whichever one is missing.
				if (FriendNet.friendInfoDic[userid].gameUserInfo != null
					&&FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo != null)
				{
					tex_Hero.spriteName = GetMechSpriteName(FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo.animIndex.ToString());
					lb_sumChallengeScore.text = FriendNet.friendInfoDic[userid].gameUserInfo.sumChallengeScore.ToString();
				}
				else if (FriendNet.friendInfoDic[userid].gameUserInfo == null)
				{
					DebugText.LogWarning(userid + "FriendNet.friendInfoDic[userid].gameUserInfo == null");
				}
				else if (FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo == null)
				{
					DebugText.LogWarning(userid + "FriendNet.friendInfoDic[userid].gameUserInfo.mechInfo == null");
				}
                tex_Hero.MakePixelPerfect();
				break;
			default:
				DebugText.Log(FriendNet.friendInfoDic[userid].friendType.ToString()
					+ tex_Sex.spriteName + "tex_Hero.spriteName:" + tex_Hero.spriteName);
				break;
		}

		// Because momoUserInfo was checked above, these writes run for every row that gets this
		// far; iconTex is assigned again here, and it is still null while a download is pending
		// until DownloadIconComplete sets it.
		lb_Name.text = FriendNet.friendInfoDic[userid].momoUserInfo.name;
		tex_Sex.spriteName = FriendNet.friendInfoDic[userid].momoUserInfo.isWoman ? "tex_Female" : "tex_Male";
		tex_Icon.mainTexture = FriendNet.friendInfoDic[userid].momoUserInfo.iconTex;
	}

	/// <summary>
	/// Refreshes the button each time the row is shown again, because isSendPhy may have changed
	/// since Init; NearBy rows are skipped since Init hid their button.
	/// </summary>
	private void OnEnable()
	{
		if (string.IsNullOrEmpty(userid))
		{
			DebugText.LogWarning("userid == null");
			return;
		}

		if (!FriendNet.friendInfoDic.ContainsKey(userid))
		{
			DebugText.LogWarning(userid + " not exists");
			return;
		}
		switch (FriendNet.friendInfoDic[userid].friendType)
		{
			case FriendType.GameFriend:
			case FriendType.MomoFriend:
			case FriendType.MomoGameFriend:
				CanSendPhysicalPower();
				break;
		}
	}

	private void DownloadIconComplete(MomoUserInfo momoUserInfo)
	{
		tex_Icon.mainTexture = momoUserInfo.iconTex;
	}

    private void OnClickFace()
    {
        {
            if (FriendNet.friendInfoDic[userid] != null)
            {
                RolePlane.self.ShowFriendCardPlane(FriendNet.friendInfoDic[userid]);
            }
        }
    }

	#region 体力处理

	private void OnClickPhysicalPower()
	{
		// Only the collider is turned off here, which blocks repeat clicks while the request is in
		// flight; the success handler then disables the button itself.
		btn_sendEnergy.GetComponent<BoxCollider>().enabled = false;				//发送中不能重复点击
		MessageNet.cs_SendPhysicalPowerMessage(FriendNet.friendInfoDic[userid].momoUserInfo.id, SendPhysicalPowerSuccess, null);
	}

	private void SendPhysicalPowerSuccess()
	{
		btn_sendEnergy.isEnabled = false;
		FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("SendSuccessFully"));
	}

	/// <summary>
	/// Called from Init and OnEnable. When gameUserInfo is null, the button keeps whatever state it
	/// already had.
	/// </summary>
	void CanSendPhysicalPower()
	{
		// isSendPhy set means energy was already sent, so the button is disabled; otherwise it is
		// enabled when gameUserInfo exists.
		if(FriendNet.friendInfoDic[userid].gameUserInfo != null && FriendNet.friendInfoDic[userid].gameUserInfo.isSendPhy)
		{
			btn_sendEnergy.isEnabled = false;
		}
		else if (FriendNet.friendInfoDic[userid].gameUserInfo != null)
		{
			btn_sendEnergy.isEnabled = true;
			Debug.Log(string.Format("userid:{0} isSendPhy:{1}", userid, FriendNet.friendInfoDic[userid].gameUserInfo.isSendPhy));
		}
		else
		{
			DebugText.LogWarning(userid+"info.gameUserInfo == null");
		}
	}

	#endregion 体力处理

	/// <summary>
	/// Finds the group an animation index belongs to by substring search: "1051" lies in
	/// "1050_1051_1052_1053", so that group string is returned, while an index in no group, such as
	/// "1002", comes back unchanged.
	/// </summary>
	string GetMechSpriteName(string animIndex)
	{
		string[] mechSimleList = { "1030_1031_1032", "1050_1051_1052_1053", "1080_1081_1082_1083" };
		foreach(string str in mechSimleList)
		{
			if (str.Contains(animIndex))
			{
				return str;
			}
		}
        return animIndex;
	}
}
