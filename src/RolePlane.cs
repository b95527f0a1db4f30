/*
 * Drives the persistent top and bottom bars of the lobby and level-select scenes, and opens,
 * slides and closes the panels behind their buttons. A single instance survives scene loads.
 * Update reads the raycast hit from PlaneManager and turns a press and release on the same object
 * into a panel switch. MovePlane carries out the switch: it slides the open panel out, closes it
 * through ClosePlaneWithId, builds the new one with InitPlane and slides it in.
 * GetCurrentActivePlaneId works out the open panel each time from the panels' static self
 * references, the announcement object and the friend/notice stack. Looping coroutines started in
 * Start keep icon highlights, map dragging, the network check and the machine red dot current,
 * while CheckShowPlane chains the announcement, sign-in, employ info and planeOverAction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 此類是關於角色功能介面
/// 功能包含
///		有用到的功能介面有
///			預設角色資訊與Currency
///			SettingPlane
///			GetPlane
///			MachinePlane
///			StrengPlane
///			EvolutionPlane
///			FriendPlane
///			MessagePlane
///			MissionPlane
///			Announcement
///			SignInPlane
///			TipPlane
///			ReturnPlane
///			PlayerCardPlane
/// </summary>
public class RolePlane : PlaneManager 
{
	#region const vari
	
	/// <summary>
	/// Factor applied to a button's localScale while it is held; a (1,1,1) button shows at
	/// (0.9,0.9,0.9) until Fire1 is released.
	/// </summary>
	private const float SCALE_BTN = 0.9f;	// 按鈕被按下去時，縮放的比例
	
	/// <summary>
	/// Depth used for this object and for both bars whenever they are laid out outside battle.
	/// </summary>
	private const float Z_LOCATE = -3f;	// Z座標
	#endregion
	
	#region static vari
	
	/// <summary>
	/// Singleton set in Start; a second instance destroys itself. ChangeGetPlane, UpdateBaseInfo
	/// and the static OpenTipPlane do nothing while this is null.
	/// </summary>
	public static RolePlane self;	// 此類物件
		
	// 此平台所有介面的Id
	public enum PlaneId: int
	{
		NIL = -1,					// 無

		/// <summary>
		/// The values from 0 upward also index iconBgPsArr in SetIconBg, so reordering them changes
		/// which icon background is highlighted.
		/// </summary>
		ANNOUNCEMENT_PLANE = 0,		// 公告頁面
		FRIEND_PLANE = 1,			// 好友頁面
		NOTICE_PLANE = 2,			// 通知(訊息)頁面
		SETTING_PLANE = 3,			// 設定頁面
		DRAW_PLANE = 4,				// 補充晶鑽(抽)的頁面
		MACHINE_PLANE = 5,			// 機關相關頁面
		SKILL_PLANE = 6,			// 技能升級相關頁面
		TASK_PLANE = 7,				// 任務頁面
		TOWER_PLANE = 8,			// 塔升級相關頁面
		CHALLENGE_PLANE = 9,		// 排行榜頁面
		LEVELDETAIL_PLANE = 10,		// 關卡表現頁面
		PVP_PLANE = 11,				// PVP 頁面
		INFOBOXPLANE = 12,			// 鍵值提示頁面
		PLAYERPASSED_PLANE = 13,	// 玩家過關資訊頁面
		GUIDESELECTHERO = 14,		// 新手教學選英雄頁面

	}
	
	public static PlaneId planeId = PlaneId.NIL;	// 目前頁面Id

	/// <summary>
	/// Stages of the SetAutoShowPlane chain; each stage falls through to the ones after it, so
	/// starting at SHOW_SIGNIN_PLANE skips only the announcement.
	/// </summary>
	public enum ActionId
	{
		NIL = 0,
		SHOW_ANNOUNCEMENT = 1, 			// 顯示公告頁面
		SHOW_SIGNIN_PLANE = 2, 			// 顯示簽到頁面
		SHOW_EMPLOY_PLANE = 3, 			// 顯示現在正被雇用頁面
		RUN_ACTION = 4,
	}
	
	public static bool hasShowAnn = false;	// 玩家打開遊戲後，是否顯示過公告與簽到頁面(每次打開遊戲只會顯示一次)
	public static bool hasRunAction = false;	// planeOverAction 這個 callback 是否被執行過了
	public static Action planeOverAction = null;	// PlaneActionToDoOnplaneOver();呼叫時，所要執行的動作
	private static PlaneId showPlaneId = PlaneId.NIL;	// 不是真正顯示出此平台
										//	拿到此平台的pace後，為此平台的檔名
										//	用DefeatUIManager讀取此平台且根據改Id來開啟此平台

	#endregion

	#region vari
	
	protected Stack<PlaneId> m_CurrentPlaneStack = new Stack<PlaneId> ();	// 目前所有此平要開啟的物件堆疊
	/// <summary>
	/// Together with m_CurrentPlaneStack this tracks only the friend and notice panels loaded from
	/// Resources. InitPlane pushes the id and stores the object, and CloseCurNGUIPlane pops and
	/// removes them, so the two must change together.
	/// </summary>
	protected Dictionary<PlaneId, GameObject> m_DictAllPlane = new Dictionary<PlaneId, GameObject>();	// 該平台所有物件的管理表
	
	public BoxPlane boxPlaneScript;	// 小視窗 
	
	public GameObject mechPlanePrefabObj;		// 機關
	public GameObject getPlanePrefabObj;		// 抽卡
	public GameObject settingPrefabObj;			// 設定
	public GameObject missionPlanePrefabObj;	// 任務
	public GameObject playerCardPlanePrefabObj;	// 玩家資訊(朋友)
	public GameObject strengPlanePrefabObj;		// 技能升級、塔升級
	public GameObject planeColliderMaskObj;		// 打開其他頁面時，防止點到外面的按鈕的遮罩
	public GameObject signInPrefabObj;			// 簽到
	public GameObject machineRedPointObj;		// 有機關可以升級的紅點

	public Transform topPlaneTra;				// 上方的角色資訊(能量晶鑽...之類)
	public Transform bottomPlaneTra;			// 下方的功能選擇(機關...之類)

	public TextMesh energyTm;					// 體力數量
	public TextMesh gemTm;						// 晶鑽數量
	public TextMesh goldTm;						// 金幣數量
	public TextMesh lvTm;						// 玩家等級
	public TextMesh nameTm;						// 玩家名字
	public TextMesh missionNumTm;				// 尚有幾個任務未領取
	public TextMesh sysMsgNumTm;				// 系統訊息
	public TextMesh tipsTm;
	public TextMesh drawNumTm;					// 尚有幾次抽卡數量
	
	public PackedSprite missionRedPointPs;		// 新任務完成的紅點
	public PackedSprite sysMsgRedPointPs;		// 訊息尚未取得的紅點
	public PackedSprite tipsBoxPs;
	public PackedSprite backIconPs;				// 返回按鈕
	public PackedSprite backIconBgPs;			// 返回按鈕的黑底
	public PackedSprite firstPayTriggerPs;		// 抽卡平台的首抽開關按鈕
	
	/// <summary>
	/// Indexed by the int value of PlaneId; SetIconBg highlights the entry whose index equals the
	/// open panel's id.
	/// </summary>
	public PackedSprite[] iconBgPsArr;			// 各個功能按鈕於按下去後，上方出現的底框

	public Material playerIconMat;		// 玩家自己的頭像照片mat
	public Material friendMat;			// 朋友的頭像照片mat
	public Material commonMat;			// 其他玩家的頭像照片mat
	
	public Texture2D guestIconTex;		// 遊客的預設頭像

	public Announcement announcement;	// 公告頁面

	public AudioClip movePlaneClip;		// 移動頁面時發出的聲音
	#endregion
	
	#region trival vari
	
	private SCENE nowScene;			// 此次的場景名稱
	
	/// <summary>
	/// Set on press and compared on release, so a button acts only when pressed and released on the
	/// same object.
	/// </summary>
	private Transform clickDownTra;	// 按鍵被按下去，此時被按下去的物件Tra暫存
	public bool isShowFriendCardPlane = false; // 是否在顯示好友資訊
		
	#endregion 

	#region static function

	/// <summary>
	/// Entry point for other screens to show the gem page of the draw panel, either opening the
	/// panel or switching an already open one.
	/// </summary>
	public static void ChangeGemPlane()
	{
		ChangeGetPlane(GetPlane.PlaneKind.GEM_PLANE);
	}

	public static void ChangeGoldPlane()
	{
		ChangeGetPlane(GetPlane.PlaneKind.GOLD_PLANE);
	}

	/// <summary>
	/// When the draw panel is closed, the kind is written to GetPlane.currentPlaneKind before
	/// ClickPlane, so the new panel starts on that page; when it is open, UpdatePlane switches it
	/// in place. Nothing happens while self is null.
	/// </summary>
	private static void ChangeGetPlane(GetPlane.PlaneKind planeKind)
	{
		if(RolePlane.self != null)
		{
			if(GetPlane.self == null)
			{
				GetPlane.currentPlaneKind = planeKind;
				self.ClickPlane(PlaneId.DRAW_PLANE);
			}
			else
			{
				GetPlane.self.UpdatePlane(planeKind);
			}
		}
	}

	#endregion
	
	#region dic
	
	/// <summary>
	/// 每個[PlaneId]在關卡為多少前不顯示;
	/// [章, 關]
	/// </summary>
	public static Dictionary<RolePlane.PlaneId, Vector2> openInfoDic = new Dictionary<RolePlane.PlaneId, Vector2>()
	{
		{RolePlane.PlaneId.MACHINE_PLANE, new Vector2(1f, 8f) },

		{RolePlane.PlaneId.SKILL_PLANE, new Vector2(2f, 1f) },

		{RolePlane.PlaneId.TOWER_PLANE, new Vector2(1f, 4f) },
		
		{RolePlane.PlaneId.CHALLENGE_PLANE, new Vector2(1f, 10f) },
	};
	
	/// <summary>
	/// Same (chapter, stage) form as openInfoDic, keyed by a name instead of a PlaneId.
	/// </summary>
	public static Dictionary<string, Vector2> openOtherDic = new Dictionary<string, Vector2>()
	{
		{"Speed", new Vector2(1f, 5f) },
		{"Hell", new Vector2(4f, 10f) },
	};

	#endregion

	#region UNITY - Start, Update

	/// <summary>
	/// Returns at once while the level0 guide state is false, leaving self unset and starting no
	/// coroutine. Otherwise the first instance becomes self, and any later copy destroys its own
	/// GameObject.
	/// </summary>
	protected override void Start() 
	{
		// 在教學關第0關時 直接梗
		if(!GuideManager.dicGuideState["level0"])
		{
			return;
		}
		if(self != null)
		{
			Destroy(gameObject);
		}
		else
		{
			self = this;
			// Keeps the bars and their looping coroutines alive through scene changes;
			// ScenePlaneLocate re-anchors the bars on each change.
			DontDestroyOnLoad(this);
			
			base.Start();		// 此類的初始
			
			// -1 is PlaneId.NIL, so no panel is current or pending after start.
			int tempInt = -1;
			planeId = (PlaneId)tempInt;
			showPlaneId = (PlaneId)tempInt;
			
			// Copies the tip box color to the tip text so both start out matching; SetTipsColor
			// keeps them in step while the tip animates.
			tipsTm.renderer.material.color = tipsBoxPs.Color;
			// These three coroutines loop for the object's lifetime and are the only places in
			// this class that refresh icon backgrounds, check the network and set the machine red
			// dot.
			StartCoroutine(SetIconBg());
			StartCoroutine(CheckNetStatus());
			StartCoroutine(SetMachineRedPoint());
		}
	}
	
	/// <summary>
	/// 檢查網路連線是否正常
	/// 固定時間檢查
	/// </summary>
	private IEnumerator CheckNetStatus()
	{
		// Uses realtimeSinceStartup, so the 20-second interval keeps running when Time.timeScale
		// is changed.
		float startTime = Time.realtimeSinceStartup;
		while(true)
		{
			// Checks once every 20 seconds and shows error code 20017 through NetworkRoutine on
			// failure; the timer restarts whether or not the check fails.
			if(Time.realtimeSinceStartup - startTime >= 20f)
			{
				bool isNetError = !StaticFunctions.CheckNetStatus();

				if(isNetError)
				{
					// 網路異常
					NetworkRoutine.ShowError(20017);
				}

				startTime = Time.realtimeSinceStartup;
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// 檢查要開啟pace了沒
	/// 或是開啟簽到、公告、雇傭傭兵中的pace
	/// </summary>
	private void CheckShowPlane()
	{
		// 選關卡場景裡，有要開啟的頁面存在
		if(RolePlane.showPlaneId != RolePlane.PlaneId.NIL && StepPlane.self.planeMainMat.mainTexture != null)
		{
			// A panel registered through RegisterPlaneWithDefeat waits until StepPlane's main
			// texture is loaded and then opens once. Clearing showPlaneId afterwards stops it from
			// reopening on later frames. StepPlane.self must exist while an id is pending.
			ClickPlane(RolePlane.showPlaneId);	// 開啟此頁面
			RolePlane.showPlaneId = RolePlane.PlaneId.NIL;	// 顯示此平台之後，清空
		}
		// 沒有要顯示的頁面存在
		else
		{
			// 公告不會在顯示時被點到，
			// 關卡頁面時有開啟任何頁面都不會開啟特定頁面(包含教學用的頁面)
			// 有關卡選單存在 && 場景不是在關卡中 && 目前沒有任何頁面存在
			if(announcement.gameObject.activeSelf == false && Data.whichStep != SCENE.battle 
				&& GetCurrentActivePlaneId() == PlaneId.NIL)
			{
				// 已經顯示過公告 && 玩家還未簽到
				if(RolePlane.hasShowAnn && Data.IsSigned == false && SignInPlane.self == null)
				{
					// The announcement was already shown this session but the player has not
					// signed in, so the chain starts at sign-in and then continues to employ info
					// and the action.
					StartCoroutine(SetAutoShowPlane(ActionId.SHOW_SIGNIN_PLANE));
				}
				// 尚未顯示過公告
				else if(!RolePlane.hasShowAnn)
				{
					StartCoroutine(SetAutoShowPlane(ActionId.SHOW_ANNOUNCEMENT));
					// Set as soon as the chain starts rather than when the announcement closes, so
					// the next frame's check does not start a second chain.
					RolePlane.hasShowAnn = true;
				}
				// 這次開啟都沒有需要顯示的頁面 && 已顯示過公告 && 雇用傭兵沒頁面 && 尚未執行任何動作 按下進關就執行action
				else if(SignInPlane.self == null && RolePlane.hasShowAnn && !PlaneManager.boxPlane.employInfoPlaneObj.activeInHierarchy && hasRunAction == false)
				{
					// If planeOverAction is null, SetAutoShowPlane runs nothing and hasRunAction
					// stays false, so this branch starts again on later qualifying frames until an
					// action is set and run.
					StartCoroutine(SetAutoShowPlane(ActionId.RUN_ACTION));
				}
			}
		}
	}

	/// <summary>
	/// 逐一檢查呼叫有需要顯示的頁面;
	/// 每次只會開啟最先開啟的頁面
	/// </summary>
	private IEnumerator SetAutoShowPlane(ActionId actionId)
	{
		// 開啟公告頁面
		if(actionId == ActionId.SHOW_ANNOUNCEMENT)
		{
			// Opened with InitPlane rather than ClickPlane, so no slide animation or unlock check
			// applies.
			InitPlane(PlaneId.ANNOUNCEMENT_PLANE);

			// Waits one frame before polling so the panel just opened is seen as active; each
			// stage then waits until its own panel is gone before moving on.
			yield return null;

			while(true)
			{
				if(announcement.gameObject.activeInHierarchy == false)
				{
					// Closing the announcement moves on to sign-in, and the stages below fall
					// through in order: sign-in, employ info, then the action.
					actionId = ActionId.SHOW_SIGNIN_PLANE;
					break;
				}

				yield return null;
			}
		}

		// 開啟簽到頁面
		if(actionId == ActionId.SHOW_SIGNIN_PLANE)
		{
			if(Data.IsSigned == false)
			{
				// Sign-in opens only while Data.IsSigned is false; either way the chain continues
				// to the employ stage.
				PlaneHandle.InstantiatePlane(signInPrefabObj, false);

				yield return null;

				while(true)
				{
					if(SignInPlane.self == null)
					{
						break;
					}

					yield return null;
				}
			}

			actionId = ActionId.SHOW_EMPLOY_PLANE;
		}
		
		// 開啟正在使用傭兵的資訊頁
		if(actionId == ActionId.SHOW_EMPLOY_PLANE)
		{
			// A nonzero GetFriendPoint means employ info is pending. It is zeroed after the box
			// closes so the same info is not shown again.
			if(Data.employInfo.GetFriendPoint != 0)
			{
				// 開啟雇傭傭兵資訊
				PlaneManager.boxPlane.OpenEmployInfoPlane();
				
				yield return null;
				
				while(true)
				{
					// 關閉後
					if(PlaneManager.boxPlane.employInfoPlaneObj.activeInHierarchy == false)
					{
						Data.employInfo.GetFriendPoint = 0;
						break;
					}
					
					yield return null;
				}
			}
			actionId = ActionId.RUN_ACTION;
		}
		
		// 執行動作
		if(actionId == ActionId.RUN_ACTION && planeOverAction != null)
		{
			// The action is cleared and hasRunAction is set so it runs once; ScenePlaneLocate
			// resets hasRunAction on entering the main scene.
			planeOverAction();
			planeOverAction = null;
			hasRunAction = true;
		}
		
		yield break;
	}
	
	protected override void Update() 
	{
		// Runs before the scene check, so a tip keeps its colors in every scene.
		SetTipsColor();
		
		// 在這些場景中 不執行功能
		string levelName = Application.loadedLevelName;
		// In the Cartoon, Loading and Level scenes the bars and the collider mask are hidden, an
		// open announcement is hidden too, and Update returns before base.Update, so no button
		// input is handled there.
		switch(levelName)
		{
		case "Cartoon":
		case "Loading":
		case "Level":
			topPlaneTra.gameObject.SetActive(false);
			bottomPlaneTra.gameObject.SetActive(false);
			planeColliderMaskObj.SetActive(false);
				
			// 如果下面都沒在選的話，強制關閉佈告欄
			if((int)GetCurrentActivePlaneId() == (int)RolePlane.PlaneId.ANNOUNCEMENT_PLANE)
			{
				Announcement.self.ShowAnnouncement(false);
			}
			return;
		default:
			topPlaneTra.gameObject.SetActive(true);
			bottomPlaneTra.gameObject.SetActive(true);
			break;
		}

		base.Update();
		
		// 更新體力資訊
		UpdatePhyInfo();
		
		// 更新此平台位置
		ScenePlaneLocate();
		
		/// 點到視窗了，看要不要接受輸入
		if(isCanTouch == false || PlaneManager.hit.transform == null)
		{
			// With touch disabled or nothing under the pointer, neither button input nor
			// CheckShowPlane runs this frame.
			return;
		}
		
		// 是否要顯示頁面
		CheckShowPlane();
		
		// 滑鼠被按下去時
		if(Input.GetButtonDown("Fire1"))
		{
			// 暫存按下的物件
			clickDownTra = PlaneManager.hit.transform;
			
			// Only the bottom-bar buttons and btn_Announcement get the press-scale effect; the
			// top-bar add buttons and box buttons act on release without it.
			switch(PlaneManager.hit.transform.name)
			{
			// 機關	技能	塔	寶箱	返回	。。。系列
			case "btn_MechIcon":
			case "btn_SkillIcon":
			case "btn_TowerIcon":
			case "btn_DrawIcon":
			case "btn_BackIcon":
			case "btn_Friend":
			case "btn_Notice":
			case "btn_Setting":
			case "btn_TaskIcon":
			case "btn_Announcement":
				// 執行當物件被點下去時的效果
				StartCoroutine(ScaleBtnFunction(PlaneManager.hit.transform));
				break;
			}
		}
		
		// 滑鼠移開物件時
		
		if(Input.GetButtonUp("Fire1") && PlaneManager.hit.transform == clickDownTra)
		{
			// Acts only when Fire1 is released over the object that was pressed, clickDownTra; the
			// name of the hit transform picks the action.
			switch(PlaneManager.hit.transform.name)
			{			
			#region bottomPlaneTra
			
			// 點到機關Icon
			case "btn_MechIcon":
				// MachinePlane's static view fields are reset before opening, so this button opens
				// the main machine view rather than the last view used.
				MachinePlane.showPlane = MachinePlane.ShowPlane.MACHINE_PLANE;
				MachinePlane.planeDetail = MachinePlane.PlaneDetail.NIL;
				ClickPlane(PlaneId.MACHINE_PLANE);
				break;

			case "btn_SkillIcon":
				ClickPlane(PlaneId.SKILL_PLANE);
				break;
			
			case "btn_TowerIcon":
				ClickPlane(PlaneId.TOWER_PLANE);
				break;
			
			case "btn_BackIcon":
				
				PlayAudio(clickAudioClip);
				
				// In the main scene, ClosePlaneWithId receives NIL when no panel is open, which
				// closes LevelPlane if it exists. In selectlevel with no panel open,
				// BigLevel.BackUI is called instead.
				switch(Data.whichStep)
				{
				case SCENE.main:
					backIconPs.PlayAnim(0);
					backIconBgPs.PlayAnim(1);
					ClosePlaneWithId(GetCurrentActivePlaneId());
					
					break;
				case SCENE.selectlevel:
					if(GetCurrentActivePlaneId() != RolePlane.PlaneId.NIL)
					{
						ClosePlaneWithId(GetCurrentActivePlaneId());
					}
					else
					{
						BigLevel.self.BackUI();
					}
					break;
				}
				break;
				
			case "btn_Friend":
				ClickPlane(PlaneId.FRIEND_PLANE);
				break;
				
			case "btn_Notice":
				ClickPlane(PlaneId.NOTICE_PLANE);
				break;
			
			case "btn_Setting":
				ClickPlane(PlaneId.SETTING_PLANE);
				break;
			
			case "btn_TaskIcon":
				ClickPlane(PlaneId.TASK_PLANE);
				break;
			
			case "btn_DrawIcon":
				GetPlane.currentPlaneKind = GetPlane.PlaneKind.DRAW_PLANE;
				ClickPlane(PlaneId.DRAW_PLANE);
				break;
			#endregion
			
			#region topPlaneTra
			
			// 增加能量
			case "btn_EnergyAdd":
				PlayAudio(clickAudioClip);
				// Opens a confirm box showing the current buy count; BuyPhysicalPower runs only
				// from the confirm callback.
				PlaneManager.boxPlane.OpenSelectPlane(SelectAction.PHYSICAL, () => 
				{
					PhysicalPowerNet.BuyPhysicalPower();
				}, null, Data.PhyBuyNum.ToString());
				break;
			
			// 增加晶鑽
			case "btn_GemAdd":
				// Same open-or-switch logic as ChangeGetPlane, without its self check.
				if(GetPlane.self == null)
				{
					GetPlane.currentPlaneKind = GetPlane.PlaneKind.GEM_PLANE;
					ClickPlane(PlaneId.DRAW_PLANE);
				}
				else
				{
					GetPlane.self.UpdatePlane(GetPlane.PlaneKind.GEM_PLANE);
				}
				break;
			
			// 增加金幣
			case "btn_GoldAdd":
				if(GetPlane.self == null)
				{
					GetPlane.currentPlaneKind = GetPlane.PlaneKind.GOLD_PLANE;
					ClickPlane(PlaneId.DRAW_PLANE);
				}
				else
				{
					GetPlane.self.UpdatePlane(GetPlane.PlaneKind.GOLD_PLANE);
				}
				break;

			#endregion
				
			#region 視窗內的特殊按鈕

			// 點到關閉字樣
			case "btn_Close":
				PlayAudio(clickAudioClip);
				break;

			// 玩家頭像被點到
			case "tex_PlayerIcon":

				// 未關閉公告頁面
				if(announcement.gameObject.activeInHierarchy == true)
				{
					break;
				}

				// 打開自己的好友卡片視窗
				PlayAudio(clickAudioClip);
				FriendNet.InitSelGameInfo(NetworkRoutine.info.User_id);
				ShowFriendCardPlane(FriendNet.friendInfoDic[NetworkRoutine.info.User_id]);
				break;

			// 公布欄
			case "btn_Announcement":
				ClickPlane(PlaneId.ANNOUNCEMENT_PLANE);
				break;
				
				
			#region boxPlane 內部的按鈕
			
			// boxPlane - 關閉雇傭傭兵資訊
			case "btn_CloseEmployInfo":
				PlaneManager.boxPlane.CloseBoxPlane();
				break;
				
				
			#region boxPlane - 關閉背包已滿頁面
			
			case "btn_CloseBagFullPlane":
				Global.EnableAll();
				PlaneManager.boxPlane.CloseBoxPlane();
				break;
				
			#endregion
				
				
			#region boxPlane - 至機關強化或賣掉
			
			// boxPlane - 至機關強化
			case "btn_GotoMachineStreng":
				PlayAudio(clickAudioClip);
				
				PlaneManager.boxPlane.CloseBoxPlane();
				// MachinePlane's static view fields are set before CloseCurrentPlane and
				// InitPlane, so the new machine panel opens on the upgrade selection. InitPlane is
				// called directly, which skips the slide.
				MachinePlane.showPlane = MachinePlane.ShowPlane.STRENG_PLANE;
				MachinePlane.planeDetail = MachinePlane.PlaneDetail.STRENG_OBJ_SELECT;
				CloseCurrentPlane();
				InitPlane(RolePlane.PlaneId.MACHINE_PLANE);
				break;
				
			// boxPlane - 至塔或機關賣掉
			case "btn_GotoSell":
				PlayAudio(clickAudioClip);
				
				PlaneManager.boxPlane.CloseBoxPlane();
				
				// This local planeId hides the static field of the same name inside this case.
				// BoxPlane.isSellMachine picks the machine bag view; otherwise the tower panel
				// opens on its bag view.
				PlaneId planeId = RolePlane.PlaneId.MACHINE_PLANE;
				if(BoxPlane.isSellMachine)
				{
					MachinePlane.showPlane = MachinePlane.ShowPlane.MACHINE_PLANE;
					MachinePlane.planeDetail = MachinePlane.PlaneDetail.BAG_SELECT;
				}
				else
				{
					planeId = RolePlane.PlaneId.TOWER_PLANE;
					StrengPlane.detailPlane = StrengPlane.GunnerDetailPlane.BAG;
				}
				CloseCurrentPlane();
				InitPlane(planeId);
				break;
				
			#endregion
				
			case "btn_CloseFirstPayPlane":
				PlayAudio(clickAudioClip);
				PlaneManager.boxPlane.CloseBoxPlane();
				// When the player has turned the first-pay box off, today's day of the month is
				// saved under NowDay in PlayerPrefs.
				if(Data.showFirstPayPlane == false)
				{
					PlayerPrefs.SetInt("NowDay", DateTime.Now.Day);
				}
				break;
				
			case "btn_Pay":
				PlayAudio(clickAudioClip);
				PlaneManager.boxPlane.CloseBoxPlane();
				ChangeGemPlane();
				break;
				
			case "btn_SetFirstPayPlane":
				// Toggles the flag that MovePlane reads when the draw panel opens; animation 0
				// marks it on and 1 marks it off.
				Data.showFirstPayPlane = !Data.showFirstPayPlane;
				firstPayTriggerPs.PlayAnim(Data.showFirstPayPlane ? 0 : 1);
				break;

			#endregion
			
			#endregion
			}
		}
	}
	
	#endregion
	

	/// <summary>
	/// 當點到功能按鈕的時候會呼叫此
	/// </summary>
	/// <param name="planeId">plane id.</param>
	public void ClickPlane(PlaneId planeId)
	{
		// The click sound plays even when the click is ignored. Clicking the open panel's own
		// button does nothing; otherwise MovePlane switches from the open panel, or from NIL when
		// none is open.
		PlayAudio(clickAudioClip);

		PlaneId oldPlaneId = GetCurrentActivePlaneId ();
		// 如果點到當下物件及為之前物件則返回不作任何事
		if(planeId == oldPlaneId)
		{
			return;
		}

		StartCoroutine(MovePlane(oldPlaneId, planeId));
	}

	#region close action

	/// <summary>
	/// 關閉此NGUI物件
	/// </summary>
	private void CloseCurNGUIPlane()
	{
		// Closes the top friend/notice panel. Atlases are gathered before the object is destroyed,
		// since the sprites that reference them go with it, and each distinct atlas texture is
		// unloaded once afterwards. An id popped without a dictionary entry is simply dropped.
		if(m_CurrentPlaneStack.Count > 0)
		{
			PlaneId PlaneId = m_CurrentPlaneStack.Pop();
			if(m_DictAllPlane.ContainsKey(PlaneId))
			{
				GameObject tempObj = m_DictAllPlane[PlaneId] as GameObject;

				// 釋放掉資源
				UISprite[] tempSriArr = tempObj.GetComponentsInChildren<UISprite>();
				BetterList<UIAtlas> atlasList = new BetterList<UIAtlas>();
				foreach(UISprite sprite in tempSriArr)
				{
					if(sprite.atlas != null && !atlasList.Contains(sprite.atlas))
					{
						atlasList.Add(sprite.atlas);
					}
				}

				// 隱藏物件 & 刪除物件
				NGUITools.SetActive(tempObj, false);
				NGUITools.Destroy(tempObj);

				// 釋放資源
				foreach(UIAtlas atlas in atlasList)
				{
					Resources.UnloadAsset(atlas.texture);
				}
				atlasList.Clear();
				
				// Map dragging is allowed again here; SetIconBg also sets it every frame from
				// whether any panel is open.
				BigLevel.canDrag = true;
				
				m_DictAllPlane.Remove(PlaneId);
			}
		}
	}

	private float GetMoveX(PlaneId planeId, bool isStart)
	{
		// Slide distance: 10 world units for most panels, 2 for the friend and notice panels.
		float moveX = 10f;
		if(planeId == PlaneId.FRIEND_PLANE || planeId == PlaneId.NOTICE_PLANE)
		{
			moveX = 2f;
		}
		return moveX;
	}

	/// <summary>
	/// 關閉目前存在的物件
	/// </summary>
	private void CloseCurrentPlane()
	{
		// Does nothing when no panel is open, unlike ClosePlaneWithId, which closes LevelPlane
		// when given NIL.
		PlaneId currentPlaneId = GetCurrentActivePlaneId();
		if(currentPlaneId != RolePlane.PlaneId.NIL)
		{		
			ClosePlaneWithId(currentPlaneId);
		}
	}
	#endregion

	#region action for MovePlane
	/// <summary>
	/// 移動此pace
	/// </summary>
	/// <param name="currentPlaneId">目前存在的視窗</param>
	/// <param name="newPlaneId">目標視窗</param>
	private IEnumerator MovePlane(PlaneId currentPlaneId, PlaneId newPlaneId)
	{
		// 關閉小視窗
		PlaneManager.boxPlane.CloseBoxPlane();
		
		// IsUnlockPlane also shows the locked tip when it returns false. A locked target leaves
		// the open panel in place, except that an open announcement is hidden.
		bool isUnlock = IsUnlockPlane(newPlaneId);
		
		// 關閉公布欄
		if(isUnlock == false && currentPlaneId == RolePlane.PlaneId.ANNOUNCEMENT_PLANE)
		{
			Announcement.self.ShowAnnouncement(false);
		}
		
		// 如果目標視窗有解鎖，且目前視窗有打開，則移動
		if(isUnlock && currentPlaneId != RolePlane.PlaneId.NIL)
		{
			// Touch is blocked for the slide and released at the end of the coroutine, whichever
			// path is taken.
			PlaneManager.SetTouch("MovePlane", false);
			PlayAudio(movePlaneClip, 0.6f);

			// 如果先前是公告視窗則要先關掉網頁
			if(currentPlaneId == RolePlane.PlaneId.ANNOUNCEMENT_PLANE)
			{
				// The announcement's web view is disabled before its panel slides out.
				Announcement.self.DisableWebView();
			}

			#region 移動缸體時的動畫
			
			// 取得目前視窗的物件
			GameObject currentPlaneObj = GetPlaneObjWithPlaneId(currentPlaneId);
			
			// 位移至左邊位置
			float moveStartX = GetMoveX(currentPlaneId, true);
			// Slides the open panel by +moveX over 0.3 seconds and waits for the slide before
			// closing it; for example, a tower panel moves 10 units right and a friend panel moves
			// 2.
			yield return StartCoroutine(MovePlaneEffect(currentPlaneObj, moveStartX, 0.3f, false));
			
			#endregion
			
			// 關閉目前視窗
			ClosePlaneWithId(currentPlaneId);
			
			// One frame passes between closing and building, so objects destroyed by the close are
			// gone first; Unity destroys objects at the end of the frame.
			yield return null;
		}
		
		// 生成目標視窗物件
		GameObject initPlaneObj = InitPlane(newPlaneId);
		
		#region 移動缸體時的動畫
		
		if(initPlaneObj != null)
		{
			// Friend and notice panels start at x -8 and move by -2 to -10; other panels start at
			// x 10 and move by -10 to 0. Friend and notice also wait one frame first, and every
			// new panel is placed at z -4.
			float initPosX = (newPlaneId == RolePlane.PlaneId.FRIEND_PLANE || newPlaneId == RolePlane.PlaneId.NOTICE_PLANE) ? -8 : 10;
			if(newPlaneId == PlaneId.FRIEND_PLANE || newPlaneId == PlaneId.NOTICE_PLANE)
			{
				yield return null;
			}
			initPlaneObj.transform.position = new Vector3(initPosX, initPlaneObj.transform.position.y, -4f);
			
			// 位移至右邊位置
			float moveEndX = GetMoveX(newPlaneId, false);
			yield return StartCoroutine(MovePlaneEffect(initPlaneObj, -moveEndX, 0.3f, true));
			
			// 開啟
			switch(newPlaneId)
			{
			// 當開啟公布欄時要順便開啟網頁
			case PlaneId.ANNOUNCEMENT_PLANE:
				Announcement.self.ShowAnnouncement(true);
				break;
				
			// 開啟抽卡時檢查有沒有要顯示首抽視窗
			case PlaneId.DRAW_PLANE:
				
				// The first-pay box opens only when there are no payments yet, the show flag is on
				// and Data.IsShowReview(ReviewPlane.PAY) is true.
				if(Data.payNum == 0 && Data.showFirstPayPlane && Data.IsShowReview(ReviewPlane.PAY))
				{
					PlaneManager.boxPlane.OpenFirstPayPlane();
				}
				break;
			}
		}
		
		#endregion
		
		PlaneManager.SetTouch("MovePlane", true);
		yield break;
	}

	/// <summary>
	/// 移動此pace 同時移動世界其實物件的做法
	/// </summary>
	/// <param name="planeObj">這次要移動的pace物件</param>
	/// <param name="movePosX">移動的x量</param>
	/// <param name="moveTime">移動的時間</param>
	/// <param name="isMoveIn">是否為移動進畫面</param>
	private IEnumerator MovePlaneEffect(GameObject planeObj, float movePosX, float moveTime, bool isMoveIn)
	{
		float startTime = Time.time;

		// The panel and every SlideCamera-tagged object move by opposite amounts, with linear
		// easing, over the same time.
		iTween.MoveAdd(planeObj, iTween.Hash("x", movePosX, "time", moveTime, "easetype", "linear"));
		
		// 移動世界其實的建物
		GameObject[] slideCamObjArr = GameObject.FindGameObjectsWithTag("SlideCamera");
		foreach(GameObject obj in slideCamObjArr)
		{
			// 目標位置不一樣
			if(isMoveIn)
			{
				// On a slide-in, the scenery first jumps by +movePosX and then tweens back by the
				// same amount. Example: a slide-out by 10 tweens scenery from 0 to -10; a
				// following slide-in by -10 jumps it to -20 and tweens it back to -10.
				obj.transform.position += new Vector3 (movePosX, 0f, 0f);
			}
			iTween.MoveAdd(obj, iTween.Hash("x", -movePosX, "time", moveTime, "easetype", "linear"));
		}
		
		// 等待移動時間結束
		while(true)
		{
			// Waits on Time.time for moveTime rather than on the tweens, so a caller yielding on
			// this resumes after about moveTime seconds of scaled time.
			if(Time.time - startTime >= moveTime)
			{
				break;
			}
			
			yield return null;
		}
		
		yield break;
	}
	#endregion

	/// <summary>
	/// 生成Prefab
	/// 或是用NGUI的預置頁面中開啟BackIcon 跟 curPlace的顯示
	/// </summary>
	/// <returns>新生成的物件</returns>
	public GameObject InitPlane(PlaneId planeId)
	{
		// Returns the created or activated panel, or null when nothing was built. Machine, skill
		// and tower panels are built only if unlocked, and IsUnlockPlane shows the locked tip from
		// here as well.
		GameObject initObj = null;
		switch(planeId)
		{

			#region 此為NGUI的Instantiate生成方式

			case PlaneId.ANNOUNCEMENT_PLANE:
				announcement.gameObject.SetActive(true);
				initObj = announcement.gameObject;
				break;

			case PlaneId.FRIEND_PLANE:
				// Friend and notice panels load from Resources only when not already tracked; a
				// repeat request returns null and leaves the stack unchanged.
				if(m_DictAllPlane.ContainsKey(planeId) == false)
				{
					m_CurrentPlaneStack.Push(planeId);
					GameObject tempObj = BaseAsset.Instantiate_AssetFromResources("Prefabs/FriendPlane", true);
					
					m_DictAllPlane[planeId] = tempObj;
					initObj = tempObj;
				}
				break;
			
			case PlaneId.NOTICE_PLANE:	// 這為訊息頁面
				if(m_DictAllPlane.ContainsKey(planeId) == false)
				{
					m_CurrentPlaneStack.Push(planeId);
					GameObject tempObj = BaseAsset.Instantiate_AssetFromResources("Prefabs/MessagePlane", true);
	
					m_DictAllPlane[planeId] = tempObj;
					initObj = tempObj;
				}
				break;
			
			case PlaneId.SETTING_PLANE:
				initObj = PlaneHandle.InstantiatePlane(settingPrefabObj, false);
				break;
			
			case PlaneId.DRAW_PLANE:
				initObj = PlaneHandle.InstantiatePlane(getPlanePrefabObj, false);
				break;
			
			case PlaneId.MACHINE_PLANE:
				if(IsUnlockPlane(planeId))
				{
					initObj = PlaneHandle.InstantiatePlane(mechPlanePrefabObj, false);
				}
				break;
			
			case PlaneId.SKILL_PLANE:
				if(IsUnlockPlane(planeId))
				{
					// Skill and tower share strengPlanePrefabObj. StrengPlane.showPlane is set
					// first so the panel gets its view, and GetCurrentActivePlaneId reads the same
					// field back to tell the two apart.
					StrengPlane.showPlane = StrengPlane.ShowPlane.SKILL_PLANE;
					initObj = PlaneHandle.InstantiatePlane(strengPlanePrefabObj, false);
				}
				break;
			
			case PlaneId.TASK_PLANE:
				initObj = PlaneHandle.InstantiatePlane(missionPlanePrefabObj, false);
				break;
			
			case PlaneId.TOWER_PLANE:
				if(IsUnlockPlane(planeId))
				{
					StrengPlane.showPlane = StrengPlane.ShowPlane.TOWER1_PLANE;
					initObj = PlaneHandle.InstantiatePlane(strengPlanePrefabObj, false);
				}
				break;

			#endregion

		}
		
		return initObj;
	}

	/// <summary>
	/// 取得目前視窗的物件
	/// </summary>
	private GameObject GetPlaneObjWithPlaneId(PlaneId planeId)
	{
		// Each case reads the panel's static self, which must be set for that id; ids without a
		// case return null.
		GameObject planeObj = null;
		
		switch(planeId)
		{

			#region 由於NGUI的物件欄位名字都是一樣的，因此用這個方式做

			case PlaneId.ANNOUNCEMENT_PLANE:
				planeObj=Announcement.self.gameObject;
				break;
				
			case PlaneId.FRIEND_PLANE:
			case PlaneId.NOTICE_PLANE:
				// Friend and notice both return the object on top of the stack, whichever of the
				// two it is, and need the stack to be nonempty.
				PlaneId activePlaneId = m_CurrentPlaneStack.Peek();
				planeObj = m_DictAllPlane[activePlaneId];
				break;
			
			case PlaneId.SETTING_PLANE:
				planeObj=SettingPlane.self.gameObject;
				break;
			
			case PlaneId.DRAW_PLANE:
				planeObj=GetPlane.self.gameObject;
				break;
			
			case PlaneId.MACHINE_PLANE:
				planeObj=MachinePlane.self.gameObject;
				break;
			
			case PlaneId.SKILL_PLANE:
			case PlaneId.TOWER_PLANE:
				planeObj=StrengPlane.self.gameObject;
				break;
			
			case PlaneId.TASK_PLANE:
				planeObj=MissionPlane.self.gameObject;
				break;
			
			case PlaneId.CHALLENGE_PLANE:
				planeObj=ChallengePlane.self.gameObject;
				break;
			
			case PlaneId.LEVELDETAIL_PLANE:
				planeObj=LevelDetailPlane.self.gameObject;
				break;

			#endregion

		}
		
		return planeObj;
	}

	/// <summary>
	/// 取得目前存在的視窗的Id
	/// </summary>
	/// <returns>The current active plane identifier.</returns>
	private PlaneId GetCurrentActivePlaneId()
	{
		// The first match in this order wins, so when several panels exist the one checked earlier
		// is reported. The friend/notice stack is checked after LevelDetailPlane and before
		// InfoBoxPlane. Returns NIL when nothing matches.
		PlaneId neededId = RolePlane.PlaneId.NIL;
		
		#region 由於NGUI的物件欄位名字都是一樣的，因此用這個方式做

		if(announcement.gameObject.activeInHierarchy)
		{
			neededId = RolePlane.PlaneId.ANNOUNCEMENT_PLANE;
		}		
		else if(SettingPlane.self != null)
		{
			neededId = RolePlane.PlaneId.SETTING_PLANE;
		}		
		else if(GetPlane.self != null)
		{
			neededId = RolePlane.PlaneId.DRAW_PLANE;
		}		
		else if(MachinePlane.self != null)
		{
			neededId = RolePlane.PlaneId.MACHINE_PLANE;
		}		
		else if(StrengPlane.self != null)
		{
			if(StrengPlane.showPlane == StrengPlane.ShowPlane.SKILL_PLANE)
			{
				neededId = RolePlane.PlaneId.SKILL_PLANE;
			}
			else
			{
				neededId = RolePlane.PlaneId.TOWER_PLANE;
			}
		}		
		else if(MissionPlane.self != null)
		{
			neededId= RolePlane.PlaneId.TASK_PLANE;
		}		
		else if(ChallengePlane.self != null)
		{
			neededId= RolePlane.PlaneId.CHALLENGE_PLANE;
		}		
		else if(LevelDetailPlane.self != null)
		{
			neededId= RolePlane.PlaneId.LEVELDETAIL_PLANE;
		}		
		else if(m_CurrentPlaneStack.Count > 0)
		{
			neededId= m_CurrentPlaneStack.Peek();
		}
		else if(InfoBoxPlane.self != null)
		{
			neededId= RolePlane.PlaneId.INFOBOXPLANE;
		}
		else if(PlayerPassedPlane.self != null)
		{
			neededId= RolePlane.PlaneId.PLAYERPASSED_PLANE;
		}
		else if(GuideSelectHero.self != null)
		{
			neededId= RolePlane.PlaneId.GUIDESELECTHERO;
		}

		#endregion

		return neededId;
	}

	/// <summary>
	/// Sets the icon background.
	/// 設定icon buffer
	/// </summary>
	private IEnumerator SetIconBg()
	{
		// Runs every frame for the object's lifetime. When no panel is open in the main scene and
		// the level plane is hidden, the back-icon animations replay every 0.4 seconds; when a
		// panel is open, the timer is held at the current time and the opposite animations play.
		float timeTemp = 0f;		// 時間暫存
		bool nilPlane = true;		// 目前是否為無視窗
		
		while(true)
		{
			PlaneId planeId = GetCurrentActivePlaneId();
			bool hasPlane = planeId != RolePlane.PlaneId.NIL;
			nilPlane = !hasPlane;
			
			// Level buttons work only while no panel is open.
			LevelPlane.self.isButtonEnable = nilPlane;
			
			// 目前無頁面 && 目前為關卡選單
			if(nilPlane && Data.whichStep == SCENE.main && !LevelPlane.self.isLevelPlaneShow)
			{
				// 已到指定時間
				if(Time.time - timeTemp >= 0.4f)
				{
					backIconPs.PlayAnim(0);
					backIconBgPs.PlayAnim(1);
					timeTemp = Time.time;
					nilPlane = true;
				}
			}
			// 有頁面have planeId
			else
			{
				timeTemp = Time.time;
				backIconPs.PlayAnim(1);	// 返回按鈕關閉
				backIconBgPs.PlayAnim(0);	// 返回按鈕背景關閉
			}
			
			for(int i = 0; i < iconBgPsArr.Length; i++)
			{
				// Example: with the setting panel (3) open, iconBgPsArr[3] plays animation 1 and
				// the rest play 0; with NIL (-1), all play 0. PlayAnim is called only on a change,
				// so animations are not restarted each frame.
				int animIndex = (i == (int)planeId) ? 1 : 0;
				if(iconBgPsArr[i].CurAnimIndex != animIndex)
				{
					iconBgPsArr[i].PlayAnim(animIndex);
				}
			}
			
			// Map drag and the collider mask follow whether any panel is open, overriding each
			// frame any values set elsewhere.
			BigLevel.canDrag = !hasPlane;
			planeColliderMaskObj.SetActive(hasPlane);
			yield return null;
		}
	}
	
	/// <summary>
	/// 依照輸入的Id關掉目前視窗
	/// </summary>
	/// <param name="planeId">Plane identifier.</param>
	private void ClosePlaneWithId(PlaneId planeId)
	{
		// 選關卡選單的時候 && 沒有任何頁面的時候
		if(LevelPlane.self != null && planeId == PlaneId.NIL)
		{
			LevelPlane.self.CloseThisPlane();
			return;
		}
		
		switch(planeId)
		{

			#region 由於NGUI的物件欄位名字都是一樣的，因此用這個方式做

			case PlaneId.ANNOUNCEMENT_PLANE:
				Announcement.self.CloseThisPlane();
				break;
			
			case PlaneId.FRIEND_PLANE:
			case PlaneId.NOTICE_PLANE:
				CloseCurNGUIPlane();
				break;
			
			case PlaneId.SETTING_PLANE:
				SettingPlane.self.CloseThisPlane();
				break;
			
			case PlaneId.DRAW_PLANE:
				GetPlane.self.CloseThisPlane();
				break;
			
			case PlaneId.MACHINE_PLANE:
				MachinePlane.self.CloseThisPlane();
				break;
			
			case PlaneId.SKILL_PLANE:
			case PlaneId.TOWER_PLANE:
				StrengPlane.self.CloseThisPlane();
				break;
			
			case PlaneId.TASK_PLANE:
				MissionPlane.self.CloseThisPlane();
				break;
			
			case PlaneId.CHALLENGE_PLANE:
				RankPlane.self.CloseThisPlane();
				break;
			
			case PlaneId.LEVELDETAIL_PLANE:
				LevelDetailPlane.self.CloseThisPlane();
				break;

			// Ids without a case, including NIL when no LevelPlane exists, only log a warning.
			default:
				Debug.LogWarning("ClosePlaneWithId:" + planeId + "not dealed");
				break;

			#endregion

		}
		
		planeId = PlaneId.NIL;
	}

	/// <summary>
	/// 檢查目前是否有完成關卡雙倍來解鎖該機關強化/進化
	/// </summary>
	/// <returns><c>true</c>, if unlock machine streng and rEvolve was ised, <c>false</c> otherwise.</returns>
	/// <param name="isShowTips">If set to <c>true</c> is show tips.</param>
	public static bool IsUnlockMachineStrengAndrEvolve(bool isShowTips = true)
	{
		// Unlocked when levelStarInfo has no entry for key 1008, or has one above 0; otherwise
		// locked, and tip 20026 is shown when isShowTips is true. The tip path needs self to be
		// set.
		if(Data.levelStarInfo.ContainsKey(1008))
		{
			// 有完成達成雙倍效果條件
			if(Data.levelStarInfo[1008] > 0)
			{
				return true;
			}
			else
			{
				// 顯示訊息
				if(isShowTips)
				{
					self.OpenTipPLane(20026, false);
				}
				return false;
			}
		}
		else
		{
			// 沒有雙倍機關開啟機關
			return true;
		}
	}

	/// <summary>
	/// 檢查input PlaneId的PLANE是否有解鎖
	/// 並顯示訊息和回傳
	/// </summary>
	/// <param name="planeId">Plane identifier.</param>
	public static bool IsUnlockPlane(PlaneId planeId)
	{
		// Panels with no rule here and no openInfoDic entry are always unlocked; wordId is the
		// text id for the tip shown on failure.
		bool isUnlock = true;
		int wordId = 0;
		
		// PvP
		if(planeId == PlaneId.PVP_PLANE)
		{
			// PVP is locked with text 124 when the PVP review flag is set or the app runs on
			// Android; elsewhere it needs player level 80 or higher.
			if(Data.IsShowReview(ReviewPlane.PVP) || Application.platform == RuntimePlatform.Android)
			{
				isUnlock = false;
				wordId = 124;
			}
			else
			{
				isUnlock = Data.playerCurLevel >= 80;
				if(isUnlock == false)
				{
					wordId = 20025;
				}
			}
		}
		// 有關卡資訊的字典
		else
		{
			Vector2 mostMaxStageInfo = StaticFunctions.GetNowLevelInfo();

			// 關卡字典內有該關卡資訊
			if(openInfoDic.ContainsKey(planeId))
			{
				// 未達開啟關卡要求
				if(openInfoDic[planeId].x > mostMaxStageInfo.x || 
					openInfoDic[planeId].x == mostMaxStageInfo.x && openInfoDic[planeId].y >= mostMaxStageInfo.y)
				{
					isUnlock = false;
					
					switch(planeId)
					{
					case RolePlane.PlaneId.MACHINE_PLANE:
						// 還未通關雙倍不能開冶金工廠
						if(Data.levelStarInfo[1001] <= 0)
						{
							wordId = 20031;
						}
						else
						{
							isUnlock = true;
						}
						break;

					case PlaneId.SKILL_PLANE:
						wordId = 20027;
						break;

					case PlaneId.TOWER_PLANE:
						wordId = 20028;
						break;

					case PlaneId.CHALLENGE_PLANE:
						wordId = 20029;
						break;

					}
				}
			}
		}
		
		// 顯示未解鎖訊息
		if(isUnlock == false && self != null)
		{
			self.OpenTipPLane(wordId, false);
		}
		
		return isUnlock;
	}

	#region 好友卡片
	
	/// <summary>
	/// 開啟好友卡片
	/// </summary>
	/// <param name="info">Info.</param>
	public void ShowFriendCardPlane(FriendCardInfo info)
	{
		// Null info is ignored, and further requests are dropped while isShowFriendCardPlane is
		// true. A new card is always instantiated, but if a PlayerCardPlane.self already exists
		// the info goes to that card instead of the new copy's component.
		if(info != null)
		{
			// 目前沒有顯示好友資訊時才能開啟
			if(isShowFriendCardPlane == false)
			{
				isShowFriendCardPlane = true;

				GameObject tempObj = Instantiate(playerCardPlanePrefabObj) as GameObject;

				// 已有好友卡片物件時直接設定資訊
				if(PlayerCardPlane.self != null)
				{
					PlayerCardPlane.self.info = info;
				}
				else
				{
					tempObj.GetComponent<PlayerCardPlane>().info = info;
				}
			}
		}
	}
	
	#endregion
	
	#region RolePlane Locate
	
	/// <summary>
	/// 至用於顯示介面的遊戲物件;
	/// 設定位置
	/// </summary>
	private void ScenePlaneLocate()
	{
		// Acts only on the first frame after Data.whichStep changes, since nowScene is updated at
		// the end.
		if(Data.whichStep != nowScene)
		{
			// 場景開始（離開主場景）
			switch(Data.whichStep)
			{
			case SCENE.battle:
				// In battle, this object moves to (10,10,10) and its textures are unloaded; any
				// other scene reloads the textures, returns the object to (0,0,-3) and re-anchors
				// the bars.
				transform.position = new Vector3(10f, 10f, 10f);
				UnLoadTexture();
				break;
			default:
				LoadTexture();
				transform.position = new Vector3(0f, 0f, Z_LOCATE);
				PlaneLocate();
				
				// 進入主場景
				if(Data.whichStep == SCENE.main)
				{
					// Entering the main scene lets planeOverAction run again through
					// CheckShowPlane.
					RolePlane.hasRunAction = false;
				}
				break;
			}
			nowScene = Data.whichStep;
		}
	}
	
	/// <summary>
	/// 位置的通用+偏移量之後的Y座標，請見[PlaneLocateManager]
	/// </summary>
	private void PlaneLocate()
	{
		// Tra的Y
		float temp = topPlaneTra.position.y;
		// 世界座標的Y
		Vector3 worldY = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height, 0));
		
		// 如果有尚未設定的
		if(PlaneLocateManager.planeLocateOffsetY == 0f)
		{
			// 兩個Y的位差
			PlaneLocateManager.planeLocateOffsetY = worldY.y - temp;
		}
		// The top-center offset is measured only while PlaneLocateManager.planeLocateOffsetY is
		// still 0 and is kept for later calls; it is logged on every call.
		print("planeLocateOffsetY : " + PlaneLocateManager.planeLocateOffsetY);
		
		// topPlaneTra 移動到畫面上方中央
		Vector3 worldUpY = worldY;
		
		// The top bar goes to the top-center and the bottom bar to the bottom-center of the
		// screen, both at Z_LOCATE.
		Vector3 worldDownY = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0, 0));

		// Z = -3
		worldUpY.z = Z_LOCATE;
		worldDownY.z = Z_LOCATE;
		
		topPlaneTra.position = worldUpY;
		bottomPlaneTra.position = worldDownY;
	}
	#endregion
	
	#region UpDate Static function
	///////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// 更新顯示在RolePlane上面的資訊，像是體力之類的，casual game中顯示在loading結果視窗
	/// </summary>
	public static void UpdateBaseInfo()
	{
		// Refreshes currencies, level, name and red dots; does nothing while self is null.
		if(self != null)
		{
			self.SetBaseInfo();
		}
	}
	
	/// <summary>
	/// 更新體力顯示
	/// </summary>
	private void UpdatePhyInfo()
	{
		// Runs every frame, so it overwrites the energy text that SetBaseInfo writes with
		// PhysicalPowerNet.showPhyTime.
		energyTm.text = PhysicalPowerNet.showPhyTime;
		
		// The draw count is 1 while the first gem draw is unused, plus the friend draws; an unused
		// first draw and 2 friend draws show 3, and the badge is hidden at 0.
		int drawNum = ActiveNet.hasFirstGemDraw ? 0 : 1;
		drawNum += GetPlane.GetFriendDrawNum();
		drawNumTm.text = drawNum.ToString();
		drawNumTm.transform.parent.gameObject.SetActive(!(drawNum == 0));
	}
	
	// 更新玩家資訊
	private void SetBaseInfo()
	{
		// 更新體力文字
		energyTm.text = PhysicalPowerNet.PhysicalPower + "/" + "100";
		
		// 晶鑽
		gemTm.text = Data.gem.ToString();
		
		// 金幣
		goldTm.text = Data.gold.ToString();

		// LV
		lvTm.text = Data.playerCurLevel.ToString();

		// 玩家名字
		EmojiText.SetEmojiStr(Data.playerNameStr, nameTm, true);

		// 非momo玩家
		if(!Data.isMomoUser)
		{
			// When the Data user flag checked here is false, the player icon falls back to
			// guestIconTex; otherwise the material is left as it is.
			playerIconMat.mainTexture = guestIconTex;
		}

		// 更新很多元件是否有紅點
		SetUnGetRewardMissionNum();
		SetSystemMessageNum();
	}

	/// <summary>
	/// 設定未收到獎勵的任務數量
	/// </summary>
	private void SetUnGetRewardMissionNum()
	{
		int tempInt = 0;
		
		// Counts missions finished but not yet claimed, skipping special missions. A count of 3
		// shows "3" with the red dot; 0 clears the text and hides the dot.
		foreach(KeyValuePair<int, Mission> keyValue in MissionNet.missionInfoDic)	// 一般任務: 設定value次數,需顯示出來
		{
			if(keyValue.Value.type == MissionDoneType.GetRewardNotDone && !MissionNet.IsSpecialMission(keyValue.Value))
			{
				tempInt++;
			}
		}
		
		// 尚未領取完成任務數量開啟完成還沒領取紅點
		if(tempInt > 0)
		{
			missionNumTm.text = tempInt.ToString();
			missionRedPointPs.gameObject.SetActive(true);
		}
		else
		{
			missionNumTm.text = string.Empty;
			missionRedPointPs.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the system message number.
	/// 有未讀訊息則開啟紅點
	/// </summary>
	private void SetSystemMessageNum()
	{
		int systemMessageNum = 0;
		
		// The dot shows when the personal, system and friend-request counts add up to more than 0;
		// the count itself is not displayed.
		systemMessageNum = Data.PpMsgNum + Data.SysMsgNum + Data.FriendRequestMsgNum;		// 系統訊息數量
		if(systemMessageNum > 0)
		{
			sysMsgRedPointPs.gameObject.SetActive(true);
		}
		else
		{
			sysMsgRedPointPs.gameObject.SetActive(false);
		}
	
	}
	#endregion
	
	#region Functions
	///////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// 當點到按鈕時
	/// </summary>
	/// <returns>The button function.</returns>
	/// <param name="hitTra">Hit tra.</param>
	private IEnumerator ScaleBtnFunction(Transform hitTra)
	{
		// Scales from the current size, so a (1,1,1) button becomes (0.9,0.9,0.9). It stays that
		// way until Fire1 is released anywhere, then the scale is set to Vector3.one.
		Vector3 scaleV3 = hitTra.localScale * SCALE_BTN;
		
		hitTra.localScale = scaleV3;
		while(true)
		{
			if(!Input.GetButton("Fire1"))
			{
				break;
			}
			yield return null;
		}
		
		hitTra.localScale = Vector3.one;
		yield break;
	}
	
	/// <summary>
	/// 	由於casual base時會一直跑equip evolu，所以大廳appear時，進行兩個effect的檢查
	///		一樣是看目前的傭兵裡面有沒有被配裝，或是有沒有職業是有配裝的，如果沒有配裝且裝備還有剩餘的話，那就要應該要亮起配裝紅點
	///		檢查有沒有要進化的機關，用戶有紅點
	/// 	檢查機關是否需要升級，如果需要升級則顯示紅點
	/// </summary>
	private IEnumerator SetMachineRedPoint()
	{
		while(true)
		{
			// 只有在主場景或是地圖場景中才會進行判斷
			if(Application.loadedLevelName == "Main" || Application.loadedLevelName == "SelectLevel")
			{
				// 是否有紅點
				bool isShowRedPoint = false;

				// 有過關雙倍
				if(IsUnlockMachineStrengAndrEvolve(false))
				{
					// Only energy-kind machines are considered, reduced by
					// MachinePlane.GetMaxLvObjInfoArr; fewer than 3 entries means no red dot.
					ObjInfo[] filterObjInfoArr = MachinePlane.GetFilterObjArr(MechNet.objInfoList.ToArray(), ObjKind.ENERGY);

					// 取代表物件的陣列
					filterObjInfoArr = MachinePlane.GetMaxLvObjInfoArr(filterObjInfoArr);
			
					// 剩餘可進化的物件
					List<ObjInfo> canEvolveObjInfoList = new List<ObjInfo>(filterObjInfoArr);
				
					if(canEvolveObjInfoList.Count >= 3)
					{
						// 通過第一次檢查
						foreach(ObjInfo curObjInfo in canEvolveObjInfoList)
						{
							int canEvolveMaterial = 0;
							// A machine qualifies when at least two entries of the same list pass
							// MachinePlane.CanEvolve as its material, with the machine itself
							// included in the scan. Counting stops at two, and the first
							// qualifying machine ends the search.
							foreach(ObjInfo materialObjInfo in canEvolveObjInfoList)
							{
								bool canEvolve = MachinePlane.CanEvolve(curObjInfo, materialObjInfo);
								if(canEvolve)
								{
									canEvolveMaterial++;
									if(canEvolveMaterial >= 2)
									{
										break;
									}
								}
							}
							
							// 通過第二次檢查
							if(canEvolveMaterial >= 2)
							{
								isShowRedPoint = true;
								break;
							}
						}
					}
				}

				// The same result drives the lobby red dot and MachinePlane's evolve dot. Outside
				// Main and SelectLevel neither is touched, and the check repeats every 2 seconds.
				machineRedPointObj.SetActive(isShowRedPoint);
				MachinePlane.SetEvolveRedPoint(isShowRedPoint);
			}
			
			// 每2秒檢查一次
			yield return new WaitForSeconds(2f);
		}
	}

	/// <summary>
	/// 更新訊息框大小
	/// </summary>
	private void SetTipsColor()
	{
		// 設定顏色
		if(tipsBoxPs.animation.isPlaying)
		{
			// While the tip animation plays, the text color follows the box color each frame; once
			// it stops, the box is parked at local (10,0,0).
			tipsTm.renderer.material.color = tipsBoxPs.Color;
			tipsBoxPs.SetColor(tipsBoxPs.Color);
		}
		else
		{
			tipsBoxPs.transform.localPosition = Vector3.right * 10f;
		}
	}
	
	/// <summary>
	/// 開啟提示訊息;
	/// 無callBack版
	/// </summary>
	/// <param name="wordId">Word identifier.</param>
	public static void OpenTipPlane(int wordId, bool isSuccessTips = true)
	{
		// Static entry point for other classes; isSuccessTips defaults to true, and nothing is
		// shown while self is null.
		if(self != null)
		{
			self.OpenTipPLane(wordId, isSuccessTips);
		}
	}
	
	/// <summary>
	/// 開啟提示訊息;
	/// 無callBack版
	/// </summary>
	/// <param name="wordId">Word identifier.</param>
	public void OpenTipPLane(int wordId)
	{
		// Success style with no callback.
		OpenTipPlane(wordId, true, null);
	}
	
	/// <summary>
	/// 開啟提示訊息;
	/// 有callBack版
	/// </summary>
	/// <param name="wordId">Word identifier.</param>
	public void OpenTipPLane(int wordId, Action overCallBack)
	{
		// Success style; overCallBack is passed on for AnimationEventText to hold.
		OpenTipPlane(wordId, true, overCallBack);
	}
	
	/// <summary>
	/// 開啟提示訊息;
	/// 無callBack版
	/// </summary>
	/// <param name="wordId">Word identifier.</param>
	/// <param name="isSuccessTips">是否為成功訊息，控制底圖顯示的圖樣</param>
	public void OpenTipPLane(int wordId, bool isSuccessTips)
	{
		OpenTipPlane(wordId, isSuccessTips, null);
	}
	
	/// <summary>
	/// 開啟提示訊息
	/// </summary>
	/// <param name="wordId">Word identifier.</param>
	/// <param name="isSuccessTips">If set to <c>true</c> is success tips.</param>
	/// <param name="overCallBack">Over call back.</param>
	public void OpenTipPlane(int wordId, bool isSuccessTips, Action overCallBack)
	{
		// 讀取訊息圖樣
		LoadTexture();
		
		// 註冊callBack
		AnimationEventText.RegisterAnimationEventAction(overCallBack);

		// 底圖圖樣
		int animIndex = (isSuccessTips) ? 0 : 1;
		// LoadTexture runs first, the same call that ScenePlaneLocate pairs with UnLoadTexture on
		// entering battle. Animation 0 is the success background and 1 the failure one. Stopping
		// before playing restarts the animation from the start when a tip is already showing.
		tipsBoxPs.PlayAnim(animIndex);

		// 設定顯示位置
		tipsBoxPs.transform.parent.position = PlaneManager.boxPlane.GetShowPos(true);

		// 設定文字
		tipsTm.text = GlobalTextInfo.GetGlobalText(wordId);

		// 事實script會影響到buffer的animation
		tipsBoxPs.animation.Stop();
		// 播放提示動畫
		tipsBoxPs.animation.Play();
	}
	
	#endregion

	
	#region star

	public static void RegisterPlaneWithDefeat(PlaneId planeId)
	{
		// Stores the panel to open later; CheckShowPlane opens it once StepPlane's main texture is
		// loaded and then clears it. A second call before then replaces the first.
		showPlaneId = planeId;
	}

	#endregion
}
