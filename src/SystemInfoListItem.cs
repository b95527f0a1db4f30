/*
 * Renders one system letter row: title, text, an icon texture and a claim button whose look
 * follows the letter's type. Pressing the button disables the NGUI camera and claims the letter by
 * id. On success the row switches to the claimed state, the whole list is rebuilt through
 * SystemInfiniteListPopulator.self, and Data.SysMsgNum is decremented without going below zero.
 */
using UnityEngine;

public class SystemInfoListItem : InfiniteItemBehavior
{	
	SystemInfoData info;
	public UILabel sysMsgTitleLabel;
	public UILabel sysMsgTextLabel;
	public Texture2D[] texIconArr;
	public UITexture sysIcon;
	public UISprite lbTakeSp;
	public UISprite maskSp;
	public UIImageButton btnTake;
	
	public override void Init(object obj)
	{
		base.Init(obj);
		info = obj as SystemInfoData;
		if (info != null)
		{
			sysMsgTitleLabel.text = info.title;
			sysMsgTextLabel.text = info.text;
			SetSysInfoIcon(info.icon);
			SysInfoShowType(info.type);
		}
	}

	/// <summary>
	/// Ids 1 and 2 select textures 1 and 2, and any other id falls back to texture 0, so texIconArr
	/// needs three entries.
	/// </summary>
	private void SetSysInfoIcon(int iconId)
	{
		int iconIndex = 0;
		switch (iconId){
		case 1:
			iconIndex = 1;
			break;
		case 2:
			iconIndex = 2;
			break;
		}
		sysIcon.mainTexture = texIconArr[iconIndex];
	}
	
	/// <summary>
	/// NoReward hides the button but leaves lbTakeSp unchanged; GetRewardDone keeps the button
	/// visible but disabled, with maskSp shown.
	/// </summary>
	private void SysInfoShowType(SystemInfoType type)
	{
		switch (type)
		{
		case SystemInfoType.GetRewardNotDone:
			lbTakeSp.spriteName = "tex_GetReward";
			lbTakeSp.MakePixelPerfect();
			btnTake.isEnabled = true;
			btnTake.transform.gameObject.SetActive(true);
			maskSp.enabled = false;
			break;
		case SystemInfoType.GetRewardDone:
			lbTakeSp.spriteName = "tex_GetRewardDone";
			lbTakeSp.MakePixelPerfect();
			btnTake.isEnabled = false;
			btnTake.transform.gameObject.SetActive(true);
			maskSp.enabled = true;
			break;
		case SystemInfoType.NoReward:
			btnTake.transform.gameObject.SetActive(false);
			maskSp.enabled = false;
			break;
		}
	}
	
	private void OnClickGetReward()
	{
		Global.DisableNGUICamera();
		MessageNet.cs_check_system_message(info.id, CheckSystemMsgSuccess);
	}
	
	// 更改按钮状态，减少服务器负担
	private void CheckSystemMsgSuccess()
	{
		FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("GetSuccessFully"), this.transform.root);
		// The letter object is the same one held in MessageNet.SysMessageInfoList, so the rebuilt
		// list puts it in the GetRewardDone group.
		info.type = SystemInfoType.GetRewardDone;
		SysInfoShowType(SystemInfoType.GetRewardDone);
		SystemInfiniteListPopulator.self.Init();
		if (Data.SysMsgNum > 0)
		{
			Data.SysMsgNum--;
		}
	}
}
