/*
 * Base row for lists whose items are MomoUserInfo objects. Init looks up any unassigned widgets by
 * child path and starts or applies the icon download. It fills name, distance and sex directly,
 * or, when the name is empty, after fetching the user through MomoMsgManager.
 */
using UnityEngine;

//魔陌好友的UI需要继承这个
public class MomoListItem : InfiniteItemBehavior
{
	public UILabel lb_distance;
	public UITexture tex_Icon;
	public UISprite tex_Sex;

	protected Transform _transform;
	/// <summary>
	/// The row's data item; subclasses read its id and IsInvited to drive their buttons.
	/// </summary>
	protected MomoUserInfo sc;

	public override void Init(object obj)
	{
		base.Init(obj);
		sc = obj as MomoUserInfo;
		if (sc == null)
		{
			DebugText.LogWarning("info is null");
			return;
		}

		_transform = transform;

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
		if (label == null)
		{
			label = _transform.Find("tex_NameBar/lb_Name").GetComponent<UILabel>();
		}

		if (sc.iconTex == null)
		{
			sc.StartDownLoadIcon(DownloadIconComplete, true);
		}
		else
		{
			tex_Icon.mainTexture = sc.iconTex;
		}

		if (string.IsNullOrEmpty(sc.name))
		{
			MomoMsgManager.MomoGetUserInfo(sc.id, OnGetUserInfoOK, null);
		}
		else
		{
			label.text = sc.name;
			lb_distance.text = sc.distance.ToString();
			tex_Sex.spriteName = sc.isWoman ? "tex_Female" : "tex_Male";
		}
	}

	private void DownloadIconComplete(MomoUserInfo momoUserInfo)
	{
		tex_Icon.mainTexture = momoUserInfo.iconTex;
	}

	void OnGetUserInfoOK(string infoStr)
	{
		// The reply is parsed into a new object used only for display, so sc keeps its empty name
		// and the next Init fetches the user again.
		MomoUserInfo user = new MomoUserInfo(infoStr);
		label.text = user.name;
		lb_distance.text = user.distance.ToString();
		tex_Sex.spriteName = user.isWoman ? "tex_Female" : "tex_Male";
	}
}
