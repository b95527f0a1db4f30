/*
 * Runs the settings panel. On Start it registers itself as SettingPlane.self, builds a scrolling
 * list of SettingItem rows from showTypeList, and adds the slide camera to the UI manager;
 * CloseMainPlane removes that camera again. The music and sound toggles are stored in PlayerPrefs
 * and applied through the static MusicFunction. Static helpers open the store review page and sign
 * out, which clears cached user data and returns to the Cartoon scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingPlane : PlaneManager 
{
	public static SettingPlane self;
	
	public SlidePlane slidePlane;
	
	public Transform manSliderTra;
	public Transform manPlaneBoxTra;
	
	private readonly string[] settingKey = {"isMusicOff", "isSoundOff"};
	//存放设置界面item的显示
	List<SettingItemType> showTypeList = new List<SettingItemType>
	{
		SettingItemType.Music , 
		SettingItemType.Sound , 
		SettingItemType.MonsterPreview , 
		SettingItemType.MechPreview , 
		SettingItemType.MomoBar , 
		SettingItemType.CustomerService , 
		SettingItemType.SetGood , 
		SettingItemType.GiftCode , 
		SettingItemType.BindAccountOrSignOut
	};
	
	protected override void Start()
	{
		// Assigned before base.Start, so it is already set while the base start-up runs.
		self = this;
		
		base.Start();
		
		int itemCount = 0;
		
		// Removing these two entries hides their rows: nine entries become seven.
		showTypeList.Remove(SettingItemType.SetGood);
		showTypeList.Remove(SettingItemType.GiftCode);
		itemCount = showTypeList.Count;
		
		// Slide indexes 0 to count-1 map into showTypeList, so dropping one for non-Momo users
		// leaves out BindAccountOrSignOut, which is last.
		if(!Data.isMomoUser)
			itemCount--;
			
		InitScrollPlane(itemCount);
		
		//用于patial effect
		UIManager.instance.AddCamera(slidePlane.slideCam , (LayerMask)(-1), Mathf.Infinity, 1);
		
	}
	
	protected override void Update() 
	{
		if(!isCanTouch)
			return;
			
		base.Update();
	}
	
	#region 滑动窗口相关
	
	private void InitScrollPlane(int itemCount)
	{
		slidePlane.instantiateNum = itemCount;
		slidePlane.maxShowNum = 6;
		slidePlane.yRate = -1.1f;
		
		// A nonzero plane offset uses the larger top offset.
		if(PlaneLocateManager.planeLocateOffsetY != 0)
			slidePlane.maxPointYOffset = -0.75f;
		else
			slidePlane.maxPointYOffset = -0.4f;
			
		slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>>();
		// Taps on children named btn_Set route to BtnSetEvent.
		slidePlane.slideActionDic.Add("btn_Set",BtnSetEvent);
		
		slidePlane.showSlideObj = ShowNewSliderObj;

		slidePlane.InitSlidePlane();
				
	}
	
	private void ShowNewSliderObj(GameObject newObj , int index)
	{
		SettingItem item = newObj.GetComponent<SettingItem>();
		item.InitSettingItem(showTypeList[index]);
	}
	#endregion
	
	#region 设置按钮事件
	/// <summary>
	/// 设置按钮事件
	/// </summary>
	private void BtnSetEvent(GameObject obj)
	{
		PlayAudio(clickAudioClip);
		
		// The button is a child of the row, so the SettingItem sits on its parent.
		SettingItem item = obj.transform.parent.GetComponent<SettingItem>();
		item.OnClickEvent();
	}
	

	/// <summary>
	/// 设置功能
	/// </summary>
	public  int SettingFunction(int index)
	{
		int sourceValue = PlayerPrefs.GetInt(settingKey[index]);
		sourceValue = ChangeFunction(index,sourceValue);
		
		return sourceValue;
	}
	
	public void ShowSettingPlane(bool isShow)
	{
		manSliderTra.gameObject.SetActive(isShow);
		manPlaneBoxTra.gameObject.SetActive(isShow);
	}
	#endregion
	
	#region 功能执行相关
	
	/// <summary>
	/// 功能变换
	/// </summary>
	private int ChangeFunction(int index , int sourceValue)
	{
		// 0 becomes 1 and any other value becomes 0; 1 means off.
		int changeValue =  sourceValue == 0 ? 1 : 0;
		PlayerPrefs.SetInt(settingKey[index],changeValue);
		
		MusicFunction(index , changeValue);
		
		return changeValue;
	}

	/// <summary>
	/// 音乐播放相关功能，使用全局变量
	/// </summary>
	private void MusicFunction(int changeValue)
	{
		if(changeValue == 1)
			StaticFunctions.PauseMusic();
		else
			StaticFunctions.PlayMusic();
	}
	
	/// <summary>
	/// 音乐播放相关功能
	/// </summary>
	public static void MusicFunction(int index , int changeValue)
	{
		if(index == 1) //音量开关
		{
			// A changeValue of 1 mutes NGUI sound, and 0 restores full volume.
			NGUITools.soundVolume = changeValue == 0 ? 1 : 0;
		}

		// In the main scene, StepPlane refreshes its volume for either toggle; elsewhere only the
		// music toggle pauses or resumes music.
		if(Data.whichStep == SCENE.main)//用于step 界面的音乐播放特效相关
		{
			StepPlane.UpdateMusicVolume();
			
		}
		else if(index == 0) //主菜单，冒险，synthesize等界面的背景音乐播放控制
		{
			if(changeValue == 1)
				StaticFunctions.PauseMusic();
			else
				StaticFunctions.PlayMusic();
		}
		
	}
	
	protected override void CloseMainPlane(params System.Action[] overFunction)
	{
		// Drops the camera added in Start, at index 1, only when at least two cameras are
		// registered.
		if(UIManager.instance != null && UIManager.instance.uiCameras.Length >= 2)
			UIManager.instance.RemoveCamera(1);
		
		base.CloseMainPlane(overFunction);
	}
	
	#endregion
	
	#region 外部平台相关功能
	/// <summary>
	/// AppStore中的好评
	/// </summary>
	public static void SetGood()
	{
		Application.OpenURL("https://itunes.apple.com/us/app/ta-ta-ta-fang-mo-mo-da/idYOUR_APP_ID?l=zh&ls=1&mt=8");
	}
	
	/// <summary>
	/// momo账户退出
	/// </summary>
	/// <param name="isClearData">isClearData是否清除某些数据,解绑时不清空，退出时需要清零</param>
	public static void SignOut(bool isClearData)
	{
		// isClearData matters only on iPhone. Android always cancels the Momo session, and other
		// platforms skip that step.
		NetworkRoutine.isInited = false;
		//清除数据
		switch(Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				if(isClearData)
				{
					MomoMsgManager.MomoCancellation();
				
				}
				break;
	        case RuntimePlatform.Android:
				MomoMsgManager.MomoCancellation();
				break;
		}//endswitch
        
        PlayerPrefs.SetInt("IsMomoUserLogin",0);
        
        //清除应该清除的信息
	    GunnerNet.ClearEquipFrag();
	    FriendNet.friendInfoDic.Clear();
	    FriendNet.friendInfoHireDic.Clear();

		PlaneHandle.self.StopAllCoroutines();
        RolePlane.hasShowAnn = false;
        
        // Avoids reloading when Cartoon is already the loaded scene.
        if(Application.loadedLevelName != "Cartoon")
			Loading.LoadLevelAsync("Cartoon",false);
		
	}
	#endregion
}//end class
