/*
 * Represents one row of the settings list, set up by SettingPlane through InitSettingItem with a
 * SettingItemType whose integer value indexes the icon and text arrays. Music and Sound rows show
 * an on/off toggle backed by PlayerPrefs; the other rows show a button. OnClickEvent, reached from
 * SettingPlane.BtnSetEvent, dispatches on the stored type to a toggle, a handbook panel, the
 * gift-code popup or platform calls.
 */
using UnityEngine;

public class SettingItem : MonoBehaviour 
{
	public string[] itemContents;
	public Texture2D[] itemIcons;
	
	public GameObject itemIcon;
	public GameObject receiveAwardsObj;//领取奖励
	public GameObject handbookPlaneObj;//图鉴界面
	
	public TextMesh itemContentTm;
	public PackedSprite btnOnOffPs;
	public PackedSprite wordSetPs;//"设定"文字
	public UIButton btnSet;
	
	private SettingItemType itemType;
	/// <summary>
	/// Same keys in the same order as SettingPlane.settingKey: index 0 is music and index 1 is
	/// sound.
	/// </summary>
	private readonly string[] settingKey = {"isMusicOff", "isSoundOff"};
	
	#region 出场逻辑
	/// <summary>
	/// 初始化SettingItem
	/// </summary>
	public void InitSettingItem(SettingItemType type)
	{
		itemType = type;
		// itemIcons and itemContents must be ordered by enum value.
		int index = (int)type;
		
		itemIcon.renderer.material.mainTexture = itemIcons[index];
		itemContentTm.text = itemContents[index];
		
		SetBtnItem(type);
	}
	
	private void SetBtnItem(SettingItemType type)
	{
		int index = (int)type;
		if(index ==  0 || index == 1)
		{
			btnOnOffPs.gameObject.SetActive(true);
			btnSet.gameObject.SetActive(false);
			
			// Only a stored 1 plays frame 1; any other value, including an unset key read as 0,
			// plays frame 0.
			int temp = PlayerPrefs.GetInt(settingKey[index]);
			int playIndex = 0;
			if(temp == 1)
				playIndex = 1;
			else
				playIndex = 0;
			
			btnOnOffPs.PlayAnim(playIndex);
			wordSetPs.PlayAnim(playIndex);
		}
		else 
		{
			btnOnOffPs.gameObject.SetActive(false);
			btnSet.gameObject.SetActive(true);
			
			// Button rows use the enum value as the label frame, so wordSetPs needs a frame for
			// each item index.
			wordSetPs.PlayAnim(index);
			
		}
		
	}
	#endregion
	
	public void OnClickEvent()
	{
		switch(itemType)
		{
			case SettingItemType.Music:
				SettingFunction(0);
				break;
			case SettingItemType.Sound:
				SettingFunction(1);
				break;
			
			case SettingItemType.MonsterPreview:
				EnterHandBookPlane(HandbookType.Monster);
				break;
				
			case SettingItemType.MechPreview:
				EnterHandBookPlane(HandbookType.Mech);
				break;
				
			case SettingItemType.MomoBar:
				MomoMsgManager.MomoLaunchToTieBa(null, null);
				break;
			
			case SettingItemType.CustomerService:
				MomoMsgManager.MomoFAQView(null, null);
				break;
				
			case SettingItemType.SetGood:
				SettingPlane.SetGood();
				break;
				
			case SettingItemType.GiftCode:
				EnterGiftCode();
				break;
				
			case SettingItemType.BindAccountOrSignOut:
				SettingPlane.SignOut(true);
				break;
		}
	}
	
	/// <summary>
	/// 设置事件
	/// </summary>
	private void SettingFunction(int index)
	{
		// SettingPlane flips, saves and applies the value; this method only redraws the toggle.
		int changeValue = SettingPlane.self.SettingFunction(index);
		
		int playIndex = 0;
		if(changeValue == 1)
			playIndex = 1;
		else
			playIndex = 0;
			
		btnOnOffPs.PlayAnim(playIndex);
		wordSetPs.PlayAnim(playIndex);
	}
	
	
	private void EnterGiftCode()
	{
		// Parented under SettingPlane, whose self is set, so ReceiveAwards opens in gift-code
		// mode.
		GameObject obj = Instantiate(receiveAwardsObj , new Vector3(0f,0f,-6f) , Quaternion.identity) as GameObject;
		obj.transform.parent = SettingPlane.self.transform;
	}
	
	private void EnterHandBookPlane(HandbookType type)
	{
		SettingPlane.self.ShowSettingPlane(false);
		// The prefab holds both preview components; only the one matching type is enabled below.
		GameObject obj = PlaneHandle.InstantiatePlane(handbookPlaneObj, false, null);
		obj.transform.parent = SettingPlane.self.transform;
		
		switch(type)
		{
			case HandbookType.Monster:
				obj.GetComponent<MonsterPreviewPlane>().enabled = true;
				break;
				
			case HandbookType.Mech:
				obj.GetComponent<MechPreViewPlane>().enabled = true;
				break;
		}
	
	}
	
	#region Delegate
	
	/// <summary>
	/// 绑定账户成功后重新连接并加载主场景
	/// </summary>
	/// <param name="ret"></param>
	private static void BindMomoAccountSuccess(string ret)
	{
		PlaneManager.SetTouch("BindAccount",false);
		Data.isMomoUser = true;
		PlayerPrefs.SetString("IsMomoUserLogin","1");
		
		Data.InitMyUserInfo(ret);
		
		NetworkRoutine.hasCompleteConnect = false;
		Loading.LoadLevelAsync("Main" , true ,() => NetworkRoutine.ConnectToServer() , NetworkRoutine.HasCompleteConnect , true);
	}
	#endregion
	
}//end class
