/*
 * Runs a mech management screen with three tabs (mech, strengthen, evolve) and a scrolling pick
 * list, SCROLL_PLANE, that replaces the active tab while it is open. Update reads the name of the
 * clicked object from PlaneManager.hit and sends it to ShowNowPlane, which redraws a tab, or to
 * InstantiateSlidePlane, which builds a filtered and sorted list for one PlaneDetail mode. The
 * static showPlane and planeDetail hold the current tab and list mode, and closing a list uses
 * planeDetail to pick the tab to return to. All selections live in MechNet's static fields
 * (current mechs, equipment arrays, strengthen, evolve and sell slot arrays): the list click
 * handlers write them and the Show*Plane methods read them back to draw. The static entry points
 * such as UpdatePlane, StrengUpFinish and EvolutionUpFinish reach the live screen through self and
 * do nothing while it is null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MachinePlane : PlaneManager 
{
	#region 变量区

	/// <summary>
	/// Each value cast to int is an index into planeObjArr (SetPlaneObj) and selectBarPsArr
	/// (SetSelectBar), so the order of the values must match the order of those arrays.
	/// </summary>
	public enum ShowPlane
	{
		MACHINE_PLANE,STRENG_PLANE,EVOLVE_PLANE,SCROLL_PLANE
	}

	/// <summary>
	/// Names the pick list that is open. It decides the list's click handler, layout, filter
	/// buttons and sort order, and which tab CloseSlidePlane goes back to.
	/// </summary>
	public enum PlaneDetail
	{
		NIL,MACHINE_SELECT,EQUIP_SELECT,STRENG_OBJ_SELECT,STRENG_SELECT,EVOLVE_OBJ_SELECT,EVOLVE_SELECT,BAG_SELECT
	}
	#region 引用区

	/// <summary>
	/// Set in Start. The static helpers check it for null, so calls made while the screen isn't
	/// loaded are ignored.
	/// </summary>
	public static MachinePlane self;
	
	public PackedSprite planeBoxPs;

	//机甲界面
	public PackedSprite machineNamePs;
	public PackedSprite machinePs;

	//强化界面
	public PackedSprite strengObjPs;
	public PackedSprite strengNamePs;
	
	public PackedSprite expBarPs;

	//进化界面
	public PackedSprite evolveObjPs;
	public PackedSprite evolveAfterObjPs;
	public PackedSprite evolveNamePs;
	public PackedSprite evolveAfterNamePs;

	//面板选择按钮
	public PackedSprite[] selectBarPsArr;

	#region 实例区

	/// <summary>
	/// Slot i shows nowEquipInfoArr[i] in SetMachineEquipInfo, so this array must be at least as
	/// long as the equipment arrays.
	/// </summary>
	public PackedSprite[] machineEquipPsArr;

	/// <summary>
	/// Slot i shows MechNet.strengInfoArr[i]. GetStrengSumExp and ShowStrengPlane loop over this
	/// array's length while indexing strengInfoArr, so strengInfoArr must be at least this long.
	/// </summary>
	public PackedSprite[] strengBoxPsArr;
	
	/// <summary>
	/// Slot i shows MechNet.evolutionInfoArr[i]. ShowEvolvePlane loops over evolutionInfoArr's
	/// length, so this array must be at least that long.
	/// </summary>
	public PackedSprite[] evolveBoxPsArr;

	public PackedSprite[] machineSkillIconPsArr;
	public PackedSprite[] strengSkillIconPsArr;

	/// <summary>
	/// Filter tabs of the pick list. SetCurrentFilterSelect treats index 0 as "all", and 1, 2 and 3
	/// as the single remaining kind MECH, BODY and ENERGY. It hides index 3 in modes that never
	/// list energy items.
	/// </summary>
	public PackedSprite[] triggerBtnPsArr;

	/// <summary>
	/// One button per mech slot. ShowMachinePlane plays frame 1 on the slot equal to
	/// machineSelectIndex and frame 0 on the others.
	/// </summary>
	public PackedSprite[] triggerMachinePsArr;

	#endregion

	#region 动画部分

	/// <summary>
	/// Indexed by objIndex * 5 + (starLevel - 1) in SetMachineAnim, so each objIndex owns five
	/// consecutive assets. For example, objIndex 2 at starLevel 3 uses entry 12.
	/// </summary>
	public SkeletonDataAsset[] machineDataAssetArr;
	public SkeletonAnimation machineAnim;

	/// <summary>
	/// Index 0 is the looping rest animation and index 1 also loops. Indices 2 and up play once and
	/// then hand back to index 0 through MechAnimCompleteEvent.
	/// </summary>
	private readonly string[] machineAnimNameArr = {"idle","run","skill1","skill2","skill3","skill4"};
	/// <summary>
	/// Position in machineAnimNameArr of the animation now playing. SetMachineAnim resets it to 0
	/// when a new skeleton is loaded.
	/// </summary>
	private int machineAnimIndex = 0;

	#endregion
	
	#region 文字区

	//机甲信息
	public TextMesh[] machinePropertyTmArr;
	public TextMesh[] machineSkillNameTmArr;
	public TextMesh[] machineSkillExplainTmArr;
	public TextMesh[] machineEquipLvTmArr;

	//强化信息
	public TextMesh[] strengPropertyTmArr;
	public TextMesh[] strengSkillNameTmArr;
	public TextMesh[] strengSkillExplainTmArr;
	public TextMesh[] strengPropertyAfterTmArr;
	
	public TextMesh getExpTm;
	public TextMesh upExpTm;
	public TextMesh maxExpTm;
	public TextMesh strengGoldTm;

	//进化信息
	public TextMesh[] evolvePropertyTmArr;
	public TextMesh[] evolvePropertyAfterTmArr;
	public TextMesh evolveGoldTm;
	
	//回收
	public TextMesh sellGoldTm;

	//选择强化能源罐
	public TextMesh strengBoxGoldTm;
	public TextMesh strengBoxLvTm;
	public TextMesh strengBoxAfterLvTm;

	public TextMesh triggerNumTm;

	#endregion

	#region 界面区
	/// <summary>
	/// 当前界面
	/// </summary>
	public static ShowPlane showPlane = ShowPlane.MACHINE_PLANE;
	/// <summary>
	/// 当前界面2级菜单
	/// </summary>
	public static PlaneDetail planeDetail = PlaneDetail.NIL;

	/// <summary>
	/// One root object per ShowPlane value. SetPlaneObj activates only the one whose index equals
	/// the current showPlane.
	/// </summary>
	public GameObject[] planeObjArr;

	public GameObject[] machineStarObjArr;
	public GameObject[] strengStarObjArr;
	public GameObject[] evolveStarObjArr;
	public GameObject[] evolveAfterStarObjArr;
	public GameObject[] material1StarObjArr;
	public GameObject[] material2StarObjArr;
	
	public GameObject slideOkObj;
	public GameObject equipDestroyEffectObj;
	public GameObject evolutionEffectObj;

	public GameObject evolveExplainPlaneObj;
	
	public GameObject sellBtnObj;
	public GameObject strengBoxObj;

	public GameObject evolveRedPointObj;
	public GameObject machine2ExplainObj;

	public ParticleSystem strengObjOverEffectPar;
	public ParticleSystem strengObjBoxEffectPar;

	public AudioClip strengClip;
	public AudioClip strengUpClip;
	public AudioClip evolutionClip;
	public AudioClip sellClip;

	public Transform evolveEffectPosTra;
	public Transform expHeadTra;
	
	public PlaneLocateManager slideBottomLocate;
	public SlidePlane slidePlane;
	
	public NumControlText[] machineSkillNtArr;
	public NumControlText[] strengSkillNtArr;
	public NumControlText[] strengAfterSkillNtArr;

	#endregion
	//当前界面滚动条上的实例
	private GameObject[] sliderObjArr;

	//当前界面滚动条上的过滤的物体信息列表
	private ObjInfo[] filterObjInfoArr;

	//当前机甲选择1可选择 0/1
	private static int _machineSelectIndex = 0;
	/// <summary>
	/// 0 picks the first mech and its equipment, 1 the second. nowMechInfo, otherMechInfo and
	/// nowEquipInfoArr below all switch on this value, so changing it redirects every later read
	/// and write of "the current mech".
	/// </summary>
	public static int machineSelectIndex{
		get{
			return _machineSelectIndex;
		}
	}

	//当前界面2级菜单取得的当前机甲
	public static ObjInfo nowMechInfo{
		get{
			return _machineSelectIndex == 0 ? MechNet.currentMechInfo : MechNet.currentMech2Info;
		}
	}
	//另一机甲
	public static ObjInfo otherMechInfo{
		get{
			return _machineSelectIndex == 0 ? MechNet.currentMech2Info : MechNet.currentMechInfo;
		}
	}
	
	//当前界面2级菜单取得的当前机甲装备
	public static ObjInfo[] nowEquipInfoArr{
		get{
			return _machineSelectIndex == 0 ? MechNet.equipInfoArr : MechNet.equipInfo2Arr;
		}
	}

	#endregion

	#endregion

	#region Unity

	/// <summary>
	/// Passes a literal JSON payload to MechNet.ResolveMechInfo, so the mech data comes from this
	/// string.
	/// </summary>
	void Test()
	{
		MechNet.ResolveMechInfo(new MiniJSON2.JSON (){ serialized = "{\"Mech\":[1010,503,2002,200,2015,5000],\"Mech_bag\":[1083,4444444,1083,4444444,1085,4444444,1086,4444444]}"});
	}

	/// <summary>
	/// Plays the strengthen result animation with made-up data. It snapshots the current target,
	/// replaces it with a copy holding 2000 more experience, and collects the positions of the
	/// filled material slots, pulled one unit along Vector3.back. Then it hands all of this to
	/// StrengUpFinish.
	/// </summary>
	void TestStreng()
	{
		ObjInfo lastObjInfo = new ObjInfo (MechNet.currentStrengObjInfo.id, MechNet.currentStrengObjInfo.nowExp);

		ObjInfo nowObjInfo = new ObjInfo (MechNet.currentStrengObjInfo.id, MechNet.currentStrengObjInfo.nowExp + 2000);
		MechNet.currentStrengObjInfo = nowObjInfo;
		
		List<Vector3> posList = new List<Vector3>();
		for (int i=0;i<MechNet.strengInfoArr.Length;i++) {
			if (MechNet.strengInfoArr[i] != null)
				posList.Add(strengBoxPsArr[i].transform.position + Vector3.back);
		}

		StrengUpFinish(lastObjInfo,posList.ToArray());
	}

	/// <summary>
	/// Collects the positions of the filled evolve slots, sets a result object whose id is one
	/// above the target's and whose experience is 2000 higher, and runs EvolutionUpFinish with
	/// them.
	/// </summary>
	void TestEvolve()
	{
		List<Vector3> posList = new List<Vector3>();
		for (int i=0;i<MechNet.evolutionInfoArr.Length;i++) {
			if (MechNet.evolutionInfoArr[i] != null)
				posList.Add(evolveBoxPsArr[i].transform.position + Vector3.back);
		}

		//假数据
		MechNet.evoltuionAfterObj = new ObjInfo(MechNet.currentStrengObjInfo.id + 1,MechNet.currentStrengObjInfo.nowExp + 2000);

		EvolutionUpFinish(posList.ToArray());
	}

	/// <summary>
	/// showPlane and planeDetail are static, so they keep their values between loads of the screen.
	/// Start reopens the tab they name and, for the bag or strengthen-target modes, the list as
	/// well.
	/// </summary>
	protected override void Start () 
	{
		self = this;

		base.Start ();
		//这里要要根据不同的情况做不同的事情 显示界面以及界面2极菜单
		ClearData (true);
		_machineSelectIndex = 0;
		ShowNowPlane (showPlane);

		switch (planeDetail) {
		case PlaneDetail.BAG_SELECT:
			InstantiateSlidePlane(PlaneDetail.BAG_SELECT);
			break;
		case PlaneDetail.STRENG_OBJ_SELECT:
			InstantiateSlidePlane(PlaneDetail.STRENG_OBJ_SELECT,ObjKind.ENERGY);
			break;
		}
	}

	/// <summary>
	/// Clicks count only on Fire1 release, while PlaneManager allows touch and the list isn't being
	/// dragged. The exact-name switch and the Contains checks below both run for the same click;
	/// the second group matches buttons whose names carry a suffix.
	/// </summary>
	protected override void Update () 
	{
		base.Update ();
		//点击操作
		if (PlaneManager.isCanTouch && !slidePlane.HasDragNow()) {
			if (Input.GetButtonUp("Fire1") && PlaneManager.hit.transform != null) {

				switch (PlaneManager.hit.transform.name) {
				case "anim_MachineAnim":
					PlayAudio(clickAudioClip);
					ChangeMachineAnim();
					break;
				case "btn_MachinePlane":
					PlayAudio(clickAudioClip);
					ClearData(true);
					ShowNowPlane(ShowPlane.MACHINE_PLANE);
					break;
				case "btn_StrengPlane":
					PlayAudio(clickAudioClip);
					// The strengthen and evolve tabs open only if
					// RolePlane.IsUnlockMachineStrengAndrEvolve(true) returns true.
					// ClearData(true) drops the old target and materials, and SaveChange commits
					// pending equipment edits before the mech tab is left.
					if (RolePlane.IsUnlockMachineStrengAndrEvolve(true)){
						ClearData(true);
						SaveChange();
						ShowNowPlane(ShowPlane.STRENG_PLANE);
					}
					break;
				case "btn_EvolvePlane":
					PlayAudio(clickAudioClip);
					if (RolePlane.IsUnlockMachineStrengAndrEvolve(true)){
						ClearData(true);
						SaveChange();
						ShowNowPlane(ShowPlane.EVOLVE_PLANE);
					}
					break;
				case "btn_StrengObj":
					PlayAudio(clickAudioClip);
					// ClearData(false) keeps the current target but empties the material slots
					// before a new target is chosen.
					ClearData(false);
					InstantiateSlidePlane(PlaneDetail.STRENG_OBJ_SELECT,ObjKind.ENERGY);
					break;
				case "btn_EvolveObj":
					PlayAudio(clickAudioClip);
					ClearData(false);
					InstantiateSlidePlane(PlaneDetail.EVOLVE_OBJ_SELECT,ObjKind.ENERGY);
					break;
				case "btn_Machine":
					PlayAudio(clickAudioClip);
					ClearData(false);
					InstantiateSlidePlane(PlaneDetail.MACHINE_SELECT,ObjKind.BODY,ObjKind.ENERGY);
					break;
				case "btn_SlideOk":
					PlayAudio(clickAudioClip);
					CloseSlidePlane();
					switch (planeDetail)
					{
					case PlaneDetail.EQUIP_SELECT:
						ShowNowPlane(ShowPlane.MACHINE_PLANE);
						break;
					case PlaneDetail.STRENG_SELECT:
						ShowNowPlane(ShowPlane.STRENG_PLANE);
						break;
					case PlaneDetail.EVOLVE_SELECT:
						ShowNowPlane(ShowPlane.EVOLVE_PLANE);
						break;
					}
					break;
				case "btn_Sell":
					// With at least one item marked for sale, FourStarTips asks for confirmation
					// (text 30) if a marked non-energy item has star 4 or more, and otherwise
					// sells at once. With nothing marked, the click just returns to the mech tab.
					bool isHasSell = false;
					foreach(ObjInfo objInfo in MechNet.sellInfoArr)
					{
						if (objInfo != null)
						{
							isHasSell = true;
						}
					}
					if (isHasSell)
					{
						FourStarTips(MechNet.sellInfoArr,SellObjInfo,30);
					}else{
						ShowNowPlane(ShowPlane.MACHINE_PLANE);						
					}
					break;
				case "btn_Streng":
					PlayAudio(clickAudioClip);
					if (CanStrengObj())
					{
						// CanStrengObj shows its own message and returns false when there is no
						// target, the target is at max level, or no material is chosen.
						FourStarTips(MechNet.strengInfoArr,MechNet.StrengObj,3);
					}
					break;
				case "btn_Evolve":
					PlayAudio(clickAudioClip);
					if (CanEvolution())
					{
						MechNet.EvolutionObj();
					}
					break;
				case "btn_Bag":
					SaveChange();
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(PlaneDetail.BAG_SELECT);
					break;
				case "btn_EvolveQuestion":
					PlayAudio(clickAudioClip);
					evolveExplainPlaneObj.SetActive(true);
					break;
				case "btn_Know":
					PlayAudio(clickAudioClip);
					evolveExplainPlaneObj.SetActive(false);
					break;
				case "btn_TriggerAll":
					PlayAudio(clickAudioClip);
					// The "all" filter still hides energy items in the target-select and
					// evolve-material modes. In the other modes it passes no kinds; params then
					// supplies an empty array, so nothing is filtered out.
					ObjKind hideKind = ObjKind.NIL;
					switch (planeDetail)
					{
					case PlaneDetail.STRENG_OBJ_SELECT:
					case PlaneDetail.EVOLVE_OBJ_SELECT:
					case PlaneDetail.EVOLVE_SELECT:
						hideKind = ObjKind.ENERGY;
						break;
					}
					if (hideKind == ObjKind.NIL)
					{						
						InstantiateSlidePlane(planeDetail);
					}else
					{
						InstantiateSlidePlane(planeDetail,hideKind);
					}

					break;
				// Each single-kind filter excludes the other two kinds. SetCurrentFilterSelect
				// then sees one kind left and highlights its button.
				case "btn_TriggerBody":
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(planeDetail,ObjKind.ENERGY,ObjKind.MECH);
					break;
				case "btn_TriggerMachine":
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(planeDetail,ObjKind.ENERGY,ObjKind.BODY);
					break;
				case "btn_TriggerEnergy":
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(planeDetail,ObjKind.MECH,ObjKind.BODY);
					break;
				default:

					break;
				}

				if (PlaneManager.hit.transform.name.Contains("btn_EquipObj"))
				{
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(PlaneDetail.EQUIP_SELECT,ObjKind.MECH,ObjKind.ENERGY);
				}else if (PlaneManager.hit.transform.name.Contains("btn_StrengBox"))
				{
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(PlaneDetail.STRENG_SELECT);
				}else if (PlaneManager.hit.transform.name.Contains("btn_EvolveBox"))
				{
					PlayAudio(clickAudioClip);
					InstantiateSlidePlane(PlaneDetail.EVOLVE_SELECT);
				}else if (PlaneManager.hit.transform.name.Contains("btn_SelectMachine"))
				{
					PlayAudio(clickAudioClip);
					// GetNameIndex takes the slot number from the button name. Slot 1 stays locked
					// while the player's level x is at or below openOtherDic["Hell"].x. For
					// example, with x of 10 in that entry the player needs 11: the click shows tip
					// 135 and returns, and the selection doesn't change.
					int index = GetNameIndex(PlaneManager.hit.transform.name);
					if (index == 1 && StaticFunctions.GetNowLevelInfo().x < RolePlane.openOtherDic["Hell"].x + 1)
					{
						RolePlane.OpenTipPlane(135, false);
						return;
					}
					_machineSelectIndex = index;
					ShowNowPlane(ShowPlane.MACHINE_PLANE);

				}
			}
		}
	}

	/// <summary>
	/// Confirm callback for the sell flow. It plays the sell sound and lets MechNet.SellMech act on
	/// the marked items.
	/// </summary>
	private void SellObjInfo()
	{
		PlayAudio (sellClip);
		MechNet.SellMech ();
			
	}
	#endregion

	#region 私有函数

	/// <summary>
	/// 显示机械头部界面
	/// </summary>
	private void ShowMachinePlane()
	{
		// SaveChange runs first, so equipment changed in the pick lists is committed whenever the
		// mech tab is redrawn. The property array built with equipment bonuses then feeds the
		// skill values.
		SaveChange ();

		machine2ExplainObj.SetActive (_machineSelectIndex == 1);

		for (int i=0;i<triggerMachinePsArr.Length;i++)
		{
			triggerMachinePsArr[i].PlayAnim(i==machineSelectIndex? 1 : 0);
		}

		SetMachineAnim (nowMechInfo,machineAnim,true);

		float[] skillPropertyArr = SetMachinePropertyInfo(nowMechInfo,machinePs,machinePropertyTmArr,machineNamePs,machineStarObjArr,false,true);

		SetMachineSkillInfo (nowMechInfo,machineSkillNameTmArr,machineSkillExplainTmArr,machineSkillIconPsArr,machineSkillNtArr,skillPropertyArr);

		SetMachineEquipInfo (nowEquipInfoArr,machineEquipLvTmArr);
	}

	/// <summary>
	/// 设置属性信息
	/// </summary>
	/// <param name="objInfo">Object info.</param>
	/// <param name="machinePs">Machine ps.</param>
	/// <param name="propertyTmArr">Property tm arr.</param>
	/// <param name="namePs">Name ps.</param>
	/// <param name="starObjArr">Star obj arr.</param>
	/// <param name="isCenter">If set to <c>true</c> is center.</param>
	/// <param name="isAddEquipProperty">If set to <c>true</c> is add equip property.</param>
	public static float[] SetMachinePropertyInfo(ObjInfo objInfo,PackedSprite machinePs,TextMesh[] propertyTmArr,PackedSprite namePs,GameObject[] starObjArr,bool isCenter,bool isAddEquipProperty)
	{
		// namePs and machinePs may be null, but objInfo and starObjArr may not. When isCenter is
		// false, the star row is placed just right of the name sprite. Returns the five totals
		// from SetPropertyInfo, with equipment added only when isAddEquipProperty is set.
		if (namePs != null)
		{
			namePs.gameObject.SetActive(true);
			namePs.PlayAnim (objInfo.nameIndexStr);
			if (!isCenter)
				SetStarPosWithName (starObjArr,namePs);
		}
		if (machinePs != null)
		{
			SetObjInfoIcon(objInfo,machinePs,string.Empty);
		}
		
		SetStar(starObjArr,isCenter,objInfo.starLevel);
		
		return SetPropertyInfo (objInfo,propertyTmArr,true,isAddEquipProperty);
	}

	public static void SetObjInfoIcon(ObjInfo objInfo,PackedSprite iconPs,string animName)
	{
		// The icon must have a child named num_Level. A null objInfo is allowed: the badge is
		// hidden and animName is played instead of the object's own animation.
		Transform levelShowTra = iconPs.transform.FindChild ("num_Level");
		
		bool isLevelShow = false;
		if (objInfo != null && objInfo.kind != ObjKind.ENERGY)
		{
			switch (objInfo.star)
			{
			case 5:
			case 6:
			case 8:
			case 9:
			case 10:
				isLevelShow = true;
				break;
			}
		}
		levelShowTra.gameObject.SetActive (isLevelShow);
		
		string objIndexName = objInfo == null ? animName : objInfo.animIndexName;

		iconPs.PlayAnim(objIndexName);

		// Star 5 or 8 shows "+1", star 6 or 9 shows "+2", and star 10 shows "M" at x 0.27 instead
		// of 0.36. The badge is never shown for energy items or for other star values.
		if (isLevelShow)
		{
			string LevelStr = string.Empty;
			float levelLeftValue = 0.36f;
			switch (objInfo.star)
			{
			case 5:
			case 8:
				LevelStr = "+1";
				break;
			case 6:
			case 9:
				LevelStr = "+2";
				break;
			case 10:
				levelLeftValue = 0.27f;
				LevelStr = "M";
				break;
			}
			
			levelShowTra.localScale = new Vector3(1.25f,1.25f,1f);
			levelShowTra.localPosition = new Vector3(levelLeftValue,0.36f,-0.01f);
			
			levelShowTra.GetComponent<NumControlText>().SetNum(LevelStr);
		}
	}

	/// <summary>
	/// 设置属性
	/// </summary>
	/// <param name="objInfo">Object info.</param>
	/// <param name="propertyTmArr">Property tm arr.</param>
	public static float[] SetPropertyInfo(ObjInfo objInfo,TextMesh[] propertyTmArr,bool isShowLv,bool isAddEquipProperty)
	{
		//属性
		string LvText = isShowLv? "LV: " : string.Empty;
		// Slot 0 shows the level as "lv / maxLevel", with the "LV: " prefix only when isShowLv is
		// set.
		propertyTmArr[0].text = LvText + objInfo.lv + " / " + objInfo.maxLevel;
		
		float[] propertyArr = GetSumProperty(objInfo.id,objInfo.lv);

		// Equipment comes from nowEquipInfoArr, so the bonus depends on the current
		// _machineSelectIndex, not on which mech objInfo is.
		if (isAddEquipProperty)
		{
			foreach(ObjInfo equipInfo in nowEquipInfoArr)
			{
				if (equipInfo != null)
				{
					AddSumProperty(propertyArr,GetSumProperty(equipInfo.id,equipInfo.lv));
				}
			}
		}

		// Property i goes to text slot i+1, so a text array of length n shows the first n-1 of the
		// five totals. For example, length 4 shows properties 0 to 2.
		for (int i=0;i<propertyTmArr.Length-1;i++)
		{
			propertyTmArr[i+1].text = propertyArr[i].ToString();
		}
		
		return propertyArr;
	}

	/// <summary>
	/// 设置星级位置
	/// </summary>
	/// <param name="starObjArr">Star obj arr.</param>
	/// <param name="namePs">Name ps.</param>
	public static void SetStarPosWithName(GameObject[] starObjArr,PackedSprite namePs)
	{
		// Moves only the x of the star row's parent to 0.1 past the name sprite's width, measured
		// from its position. For example, a name at x 1.0 with width 2.0 puts the stars at 3.1.
		Vector3 starPos = starObjArr[0].transform.parent.position;
		starPos.x = namePs.transform.position.x + namePs.width + 0.1f;
		starObjArr[0].transform.parent.position = starPos;
	}

	public static void SetStarPosWithName(GameObject[] starObjArr,TextMesh nameTm,Vector3 offsetPos)
	{
		// Uses 0.2 units per character of the name text. For example, a 3-character name shifts
		// the stars 0.6 right before offsetPos is added.
		Vector3 starPos = nameTm.transform.position;
		starPos.x += nameTm.text.Length * 0.2f;
		starObjArr[0].transform.parent.position = starPos + offsetPos;
	}

	public static void SetStar(GameObject[] starObjArr,bool isCenter, int showNum)
	{
		// Activates the first showNum stars. Values above the array length light them all, and 0
		// or less lights none.
		for (int i=0;i<starObjArr.Length;i++)
		{
			starObjArr[i].SetActive(i<showNum);
		}
		// Resets local x to 0 and shifts it right by half a star step for each hidden star, scaled
		// by the row's scale. For example, 5 stars with 3 shown at scale 1 gives x = 2 * 0.1 =
		// 0.2.
		if (isCenter)
		{
			Vector3 centerPos = starObjArr[0].transform.parent.localPosition;
			centerPos.x = 0;
			centerPos.x += (starObjArr.Length - showNum) * 0.1f * starObjArr[0].transform.parent.localScale.x;
			starObjArr[0].transform.parent.localPosition = centerPos;
		}
	}

	/// <summary>
	/// An empty equipment slot plays the "-2" animation and hides its level text. A filled slot
	/// shows "LV" + lv + "/" + maxLevel.
	/// </summary>
	private void SetMachineEquipInfo(ObjInfo[] objInfoArr,TextMesh[] lvTmArr)
	{
		//装备信息
		for (int i=0;i<objInfoArr.Length;i++)
		{
			string animName = "-2";			
			bool isShowLevel = objInfoArr[i] != null;
			
			if (isShowLevel)
			{				
				animName = objInfoArr[i].animIndexName;
				
				machineEquipLvTmArr[i].text = "LV" + objInfoArr[i].lv + "/" + objInfoArr[i].maxLevel;
			}
			lvTmArr[i].gameObject.SetActive(isShowLevel);
			SetObjInfoIcon(objInfoArr[i],machineEquipPsArr[i],animName);
		}
	}

	public static void SetMachineSkillInfo(ObjInfo objInfo,TextMesh[] skillNameTmArr,TextMesh[] skillExplainTmArr,PackedSprite[] skillIconPsArr,NumControlText[] skillNtArr,float[] propertyArr)
	{
		// The second skill slot (i == 1) appears only when starLevel is above 2. Non-MECH objects
		// show no skills in any slot.
		bool isShowTurbo = false;
		if (objInfo.starLevel > 2) {
			isShowTurbo = true;
		} else {
			isShowTurbo = false;
		}

		for (int i=0;i<skillNameTmArr.Length;i++)
		{
			skillIconPsArr[i].renderer.enabled = true;
			skillNtArr[i].gameObject.SetActive(false);

			if (i==1)
			{
				skillNameTmArr[i].gameObject.SetActive(isShowTurbo);
				skillExplainTmArr[i].gameObject.SetActive(isShowTurbo);
				skillIconPsArr[i].renderer.enabled = isShowTurbo;
			}

			// Text ids are built from animIndex. For example, animIndex 4 gives 100041 and 200041
			// for slot 0, and 100042 and 200042 for slot 1. The icon animation uses the name id.
			int skillNameId = 100000 + objInfo.animIndex * 10 + i + 1;
			int skillExplainId = 200000 + objInfo.animIndex * 10 + i + 1;

			if ((i == 1 && !isShowTurbo) || objInfo.kind != ObjKind.MECH)
			{
				skillNameTmArr[i].text = skillExplainTmArr[i].text = string.Empty;

				skillIconPsArr[i].renderer.enabled = false;
			}
			else
			{
				skillIconPsArr[i].PlayAnim( skillNameId.ToString() );

				skillNameTmArr[i].text = GlobalTextInfo.GetGlobalText(skillNameId);
				skillExplainTmArr[i].text = GlobalTextInfo.GetGlobalText(skillExplainId);

				skillNtArr[i].gameObject.SetActive(true);
				
				SetSkillPropertyPosX(skillExplainTmArr[i],skillNtArr[i]);

				// The value shown for slot i is propertyArr[i+3]: slot 0 shows property 3 and slot
				// 1 shows property 4. It gets a "%" suffix only for objIndex 8 in slot 0.
				string suffix = (objInfo.objIndex == 8 && i == 0) ? "%" : string.Empty;
				//设置属性值
				skillNtArr[i].SetNum( propertyArr[i+3] + suffix);
			}
		}
	}

	/// <summary>
	/// Draws the current target without equipment bonuses, fills the material icons, then previews
	/// the result by building an ObjInfo from the target id and the summed experience and reading
	/// its lv, upExp, maxExp and properties back.
	/// </summary>
	private void ShowStrengPlane()
	{
		float[] strengPropertyArr = SetMachinePropertyInfo(MechNet.currentStrengObjInfo,strengObjPs,strengPropertyTmArr,strengNamePs,strengStarObjArr,false,false);
		SetMachineSkillInfo(MechNet.currentStrengObjInfo,strengSkillNameTmArr,strengSkillExplainTmArr,strengSkillIconPsArr,strengSkillNtArr,strengPropertyArr);

		//计算总数
		int strengSum = GetStrengNum();
		//加上总经验
		int strengSumExp = GetStrengSumExp();

		for (int i=0; i<strengBoxPsArr.Length; i++)
		{
			//设置强化箱里的图标
			string animIndexName = "-2";

			if (MechNet.strengInfoArr[i] != null)
			{
				animIndexName = MechNet.strengInfoArr[i].animIndexName;				
			}
			SetObjInfoIcon(MechNet.strengInfoArr[i],strengBoxPsArr[i],animIndexName);
		}

		// With no material chosen, the preview is the target itself and the after-skill values are
		// hidden.
		bool isStreng = strengSum != 0;
		ObjInfo endObjInfo = null;

		if (isStreng)
		{
			endObjInfo = new ObjInfo(MechNet.currentStrengObjInfo.id,strengSumExp);
		}else
		{
			endObjInfo = MechNet.currentStrengObjInfo;
		}

		float[] strengStrengPropertyArr = SetPropertyInfo (endObjInfo,strengPropertyAfterTmArr ,false,false);

		SetNumShow(isStreng,strengAfterSkillNtArr);
		if (isStreng)
		{
			//skillObj could show
			bool isCanSetProperty = endObjInfo.kind == ObjKind.MECH;
			for (int i=0;i<strengAfterSkillNtArr.Length;i++)
			{
				SetNumShow(isCanSetProperty,strengAfterSkillNtArr[i]);
				if (isCanSetProperty)
				{
					int index = 3 + i;
					strengAfterSkillNtArr[i].SetNum(strengStrengPropertyArr[index].ToString());
					
					// Each after-value is placed 0.4 to the right of the matching current skill
					// value by moving its parent.
					Vector3 afterPos = strengSkillNtArr[i].transform.position;
					afterPos.x += 0.4f;
					strengAfterSkillNtArr[i].transform.parent.position = afterPos;
				}
			}
		}

		// Shows the experience the materials add. For example, nowExp 300 with materials giving
		// 100 and 250 sums to 650 and shows 350.
		getExpTm.text = (strengSumExp - MechNet.currentStrengObjInfo.nowExp).ToString();
		upExpTm.text = endObjInfo.upExp.ToString();
		maxExpTm.text = endObjInfo.maxExp.ToString();

		SetStrengInfo(strengGoldTm,strengSum);
		
		SetExpBar (MechNet.currentStrengObjInfo);
	}

	/// <summary>
	/// Starts from the target's nowExp and adds getExp for each filled slot, looping over the slot
	/// icons' count.
	/// </summary>
	private int GetStrengSumExp()
	{
		int strengSumExp = MechNet.currentStrengObjInfo.nowExp;
		for (int i=0; i<strengBoxPsArr.Length; i++)
		{
			if (MechNet.strengInfoArr[i] != null)
			{
				strengSumExp += MechNet.strengInfoArr[i].getExp;
			}
		}
		return strengSumExp;
	}

	/// <summary>
	/// Counts the filled material slots. The strengthen cost multiplies this count.
	/// </summary>
	private int GetStrengNum()
	{
		int strengSum = 0;
		foreach(ObjInfo info in MechNet.strengInfoArr)
		{
			if (info != null)
				strengSum ++;
		}
		return strengSum;
	}

	private void SetStrengInfo(TextMesh strengGoldTm,int strengSum)
	{
		// Cost is (filled slots) * takeGold[lv - 1]. For example, lv 3 with takeGold[2] = 50 and 4
		// materials gives 200. When lv - 1 is past the end of the table, 0 is shown.
		int index = MechNet.currentStrengObjInfo.lv - 1;
		if (index >= MechInfo.self.takeGold.Length)
		{
			strengGoldTm.text = "0";
		}else
		{
			strengGoldTm.text = (strengSum * MechInfo.self.takeGold[index]).ToString();
		}
	}

	private void SetExpBar(ObjInfo objInfo)
	{			
		// Mathf.Lerp clamps the progress to [0,1]. The bar width runs from 0 to 2 and the head x
		// from -0.88 to 1.02; for example, progress 0.5 gives width 1 and head x 0.07.
		float nowExpWidth = Mathf.Lerp(0,2,objInfo.nowExpProgress);
		float posX = Mathf.Lerp (-0.88f,1.02f,objInfo.nowExpProgress);
		expHeadTra.transform.localPosition = new Vector3 (posX,0.02f,-0.02f);

		// Bars narrower than 0.08 get an x scale of 0, so a nearly empty bar is not drawn.
		int height = nowExpWidth < 0.08f ? 0 : 1; 
		expBarPs.transform.localScale = new Vector3 (height,1, 1);
		expBarPs.SetSize (nowExpWidth, expBarPs.height);
	}
	
	private void SetObjExpNum(ObjInfo objInfo)
	{		
		upExpTm.text = objInfo.upExp.ToString();
		maxExpTm.text = objInfo.maxExp.ToString();

		SetExpBar (objInfo);
	}

	private void ShowEvolvePlane()
	{
		// The target is drawn centred with its own stars, and the material slots show the target's
		// star level.
		SetMachinePropertyInfo(MechNet.currentStrengObjInfo,evolveObjPs,evolvePropertyTmArr,evolveNamePs,evolveStarObjArr,true,false);
		
		bool isEvolution = true;
		// Evolution is previewed only when every slot is filled and each material's id / 10 equals
		// the target's (integer division), so ids 1021 and 1025 match but 1021 and 1031 do not.
		for (int i=0;i<MechNet.evolutionInfoArr.Length;i++)
		{
			string objIndexName = "-2";
			if (MechNet.evolutionInfoArr[i] == null)
			{
				isEvolution = false;
			}else
			{
				objIndexName = MechNet.evolutionInfoArr[i].animIndexName;
				
				if (MechNet.currentStrengObjInfo.id / 10 != MechNet.evolutionInfoArr[i].id / 10)
				{
					isEvolution = false;
				}
			}
			SetObjInfoIcon(MechNet.evolutionInfoArr[i],evolveBoxPsArr[i],objIndexName);
		}
		
		SetStar (material1StarObjArr,true,MechNet.currentStrengObjInfo.starLevel);
		SetStar (material2StarObjArr,true,MechNet.currentStrengObjInfo.starLevel);
		
		// Cost comes from evolveGold[star - 1]. The preview object is id + 1 with the experience
		// at expArr[maxLevel - 1] of the current target.
		evolveGoldTm.text = MechInfo.self.evolveGold [MechNet.currentStrengObjInfo.star - 1].ToString();
		ObjInfo evolveInfo = new ObjInfo (MechNet.currentStrengObjInfo.id + 1,MechInfo.self.expArr[MechNet.currentStrengObjInfo.maxLevel - 1]);
		if (isEvolution)
		{	
			SetMachinePropertyInfo(evolveInfo,evolveAfterObjPs,evolvePropertyAfterTmArr,evolveAfterNamePs,evolveAfterStarObjArr,true,false);		
		}else
		{
			evolvePropertyAfterTmArr[0].text = "LV : " + evolveInfo.lv + " / " + evolveInfo.maxLevel;
			for (int i=1;i<evolvePropertyAfterTmArr.Length;i++)
			{
				evolvePropertyAfterTmArr[i].text = "?";
			}
			SetStar (evolveAfterStarObjArr,true,evolveInfo.starLevel);
			
			evolveAfterNamePs.PlayAnim("-4");
			SetObjInfoIcon(null,evolveAfterObjPs,"-4");
		}
	}

	/// <summary>
	/// 获得总属性
	/// </summary>
	/// <returns>The sum property.</returns>
	/// <param name="objId">Object identifier.</param>
	/// <param name="lv">Lv.</param>
	public static float[] GetSumProperty(int objId,int lv)
	{
		// The id must exist in mechInfoDic. The result always has five entries: the base values
		// plus per-level growth.
		MechData objData = MechInfo.self.mechInfoDic [objId];
		float[] sumProperty = new float[5];

		AddSumProperty (sumProperty, objData.baseArr);

		// Each addDic key is the top level of a bracket and its value is the growth per level in
		// that bracket, walked in the dictionary's enumeration order. With keys 10 and 20 and lv
		// 15, the first bracket adds 9 steps (10 - 1) and the second adds 5 (15 - 10), then stops.
		// Level 1 gets only the base. After the loop, property 1 is multiplied by 10 and
		// truncated, so 1.25 becomes 12.
		int lastLevel = 1;
		foreach(KeyValuePair<int,float[]> kv in objData.addDic) 
		{
			float[] addPropertyArr = new float[kv.Value.Length];
			int stepLevelValue = 0;
			bool isFinish = lv <= kv.Key;
			if (isFinish)
			{						
				stepLevelValue = lv - lastLevel;
			}else
			{
				stepLevelValue = kv.Key - lastLevel;
			}

			for (int i=0;i<addPropertyArr.Length;i++)
			{
				addPropertyArr[i] = stepLevelValue * kv.Value[i];
			}
			AddSumProperty(sumProperty,addPropertyArr);

			if (isFinish)
				break;

			//获取下一个等级上限的值
			lastLevel = kv.Key;
		};

		//扩大十倍
		sumProperty [1] = (int)(sumProperty [1] * 10f);

		return sumProperty;
	}

	/// <summary>
	/// 增加总属性
	/// </summary>
	/// <param name="sumProperty">Sum property.</param>
	/// <param name="addPropertyArr">Add property arr.</param>
	public static void AddSumProperty(float[] sumProperty,float[] addPropertyArr)
	{
		// Loops over sumProperty's length, so addPropertyArr must be at least as long or an index
		// error is thrown.
		for (int i=0;i<sumProperty.Length;i++)
		{
			sumProperty[i] += addPropertyArr[i];
		}
	}

	/// <summary>
	/// 设置机师动画
	/// </summary>
	/// <param name="objInfo">机师信息</param>
	/// <param name="anim">播放的动画</param>
	/// <param name="isReset">是否重置动画</param>
	private void SetMachineAnim(ObjInfo objInfo,SkeletonAnimation anim, bool isReset)
	{
		// With isReset, the next ChangeMachineAnim click starts from index 1.
		if (isReset)
			machineAnimIndex = 0;
		// Picks the asset from objIndex and starLevel. For example, objIndex 1 at starLevel 2
		// loads machineDataAssetArr[6].
		int up = objInfo.starLevel - 1;
		int index = objInfo.objIndex * 5 +  up;
		
		anim.skeletonDataAsset = machineDataAssetArr [index];
		//必须在骨骼重置前给定名字，否则Reset会重置为默认名字
		anim.AnimationName = machineAnimNameArr[0];
		anim.Reset();
	}

	/// <summary>
	/// 切换当前播放的机师动画
	/// </summary>
	private void ChangeMachineAnim()
	{
		// Advances to the next name that exists in the loaded skeleton, skipping missing ones. For
		// example, from skill1 with skill2 missing it lands on skill3. After the last name it
		// wraps to index 1 without looking it up.
		while(true)
		{
			machineAnimIndex ++;
			if (machineAnimIndex >= machineAnimNameArr.Length)
			{
				machineAnimIndex = 1;
				break;
			}
			Spine.Animation animation = machineAnim.state.Data.skeletonData.FindAnimation(machineAnimNameArr[machineAnimIndex]);
			if (animation != null)
			{
				break;
			}
		}
		// Index 1 loops. Higher indices play once, and the Complete handler then returns to the
		// rest animation.
		bool isLoop = (machineAnimIndex > 1) ? false : true;
		
		if (!isLoop)
		{
			machineAnim.state.Complete += MechAnimCompleteEvent;
		}
		machineAnim.AnimationName = machineAnimNameArr[machineAnimIndex];
		machineAnim.state.SetAnimation (0, machineAnimNameArr [machineAnimIndex], isLoop);
		machineAnim.skeleton.SetToSetupPose ();
	}

	/// <summary>
	/// 如果不是循环，播完会初始化循环
	/// </summary>
	/// <param name="state"></param>
	/// <param name="index"></param>
	/// <param name="loopCount"></param>
	private void MechAnimCompleteEvent(Spine.AnimationState state, int index, int loopCount)
	{
		// Unsubscribes first, so each one-shot animation triggers this return only once.
		machineAnim.state.Complete -= MechAnimCompleteEvent;
		machineAnim.state.SetAnimation (0, machineAnimNameArr [0], true);
		machineAnim.skeleton.SetToSetupPose ();
	}

	#endregion

	#region 外置函数

	/// <summary>
	/// Redraws the current tab from the static state. It does nothing if no instance is alive.
	/// </summary>
	public static void UpdatePlane()
	{
		SetNewPlane (showPlane);
	}

	public static void SetNewPlane(ShowPlane showPlane)
	{
		if (self != null)
			self.ShowNowPlane (showPlane);
	}

	private void ShowNowPlane(ShowPlane _showPlane)
	{
		// Records the tab in the static field before drawing, so Start and UpdatePlane reopen it
		// later.
		showPlane = _showPlane;

		SetPlaneObj (showPlane);
		bool isScrollShow;
		isScrollShow = showPlane == ShowPlane.SCROLL_PLANE;
		// For SCROLL_PLANE the select bar keeps its state and the list stays open. For the tabs,
		// the list is closed and the sell button hidden.
		if (!isScrollShow)
		{
			SetSelectBar ((int)showPlane,selectBarPsArr);
			slidePlane.CloseSlidePlane (false);

			sellBtnObj.SetActive(false);
		}

		SetPlaneBox (showPlane);

		// Missing data reroutes instead of drawing: no first mech stops here, an empty second slot
		// opens the mech list, and an empty strengthen/evolve target opens the target list, which
		// calls this method again with SCROLL_PLANE.
		switch (showPlane) {
		case ShowPlane.MACHINE_PLANE:
			//防止游戏没有数据
			if (MechNet.currentMechInfo == null)
				return;
			//当开始时显示机甲界面出现机甲2还没有初始化直接滑动界面
			if (machineSelectIndex == 1 && MechNet.currentMech2Info == null)
			{
				InstantiateSlidePlane(PlaneDetail.MACHINE_SELECT,ObjKind.BODY,ObjKind.ENERGY);	
			}else{
				ShowMachinePlane ();
			}
			break;
		case ShowPlane.STRENG_PLANE:
			if (MechNet.currentStrengObjInfo == null)
			{
				ClearData(false);
				InstantiateSlidePlane(PlaneDetail.STRENG_OBJ_SELECT,ObjKind.ENERGY);
				return;
			}
			ShowStrengPlane ();
			break;
		case ShowPlane.EVOLVE_PLANE:
			if (MechNet.currentStrengObjInfo == null)
			{
				ClearData(false);
				InstantiateSlidePlane(PlaneDetail.EVOLVE_OBJ_SELECT,ObjKind.ENERGY);
				return;
			}
			ShowEvolvePlane ();
			break;
		}
	}

	private void SetPlaneBox(ShowPlane showPlane)
	{
		// The mech tab uses a box length of 3.82 and all other views use 5.62, both adjusted
		// through GetLocatePlaneLength before being applied as the height.
		PlaneLocateManager planeBoxPLM = planeBoxPs.GetComponent<PlaneLocateManager>();
		float height = 0;
		switch (showPlane)
		{
		case ShowPlane.MACHINE_PLANE:
			height = PlaneLocateManager.GetLocatePlaneLength(planeBoxPLM,3.82f,1);
			break;
		case ShowPlane.STRENG_PLANE:
		case ShowPlane.EVOLVE_PLANE:
		case ShowPlane.SCROLL_PLANE:
			height = PlaneLocateManager.GetLocatePlaneLength(planeBoxPLM,5.62f,1);
			break;
		}
		
		planeBoxPs.SetSize(planeBoxPs.width,height);
	}
	
	private void SetPlaneObj(ShowPlane showPlane)
	{		
		// Exactly one root is active afterwards. A showPlane beyond the array length leaves all of
		// them hidden.
		for (int i=0;i<planeObjArr.Length;i++)
		{
			planeObjArr[i].gameObject.SetActive(i == (int)showPlane);
		}		
	}

	private void CloseSlidePlane()
	{			
		// BAG_SELECT and NIL match no case, so closing from them leaves the list view as it is.
		switch (planeDetail) {
		case PlaneDetail.MACHINE_SELECT:
		case PlaneDetail.EQUIP_SELECT:
			ShowNowPlane(ShowPlane.MACHINE_PLANE);
			break;
		case PlaneDetail.STRENG_OBJ_SELECT:
		case PlaneDetail.STRENG_SELECT:
			ShowNowPlane(ShowPlane.STRENG_PLANE);
			break;
		case PlaneDetail.EVOLVE_OBJ_SELECT:
		case PlaneDetail.EVOLVE_SELECT:
			ShowNowPlane(ShowPlane.EVOLVE_PLANE);
			break;
		default:
			break;
		}
	}

	private void SetCurrentFilterSelect(ObjInfo[] objInfoArr,ObjKind[] objKindArr)
	{		
		// Starts with every filter button shown and the counter hidden. The target and
		// evolve-material modes then hide the energy button, the bag mode shows "count/100",
		// strengthen materials keep all buttons, and any other mode hides them all.
		foreach(PackedSprite all in triggerBtnPsArr)
		{
			all.gameObject.SetActive(true);
		}		
		triggerNumTm.gameObject.SetActive(false);

		switch (planeDetail)
		{
		case PlaneDetail.STRENG_OBJ_SELECT:
		case PlaneDetail.EVOLVE_OBJ_SELECT:
		case PlaneDetail.EVOLVE_SELECT:
			triggerBtnPsArr[3].gameObject.SetActive(false);
			break;
		case PlaneDetail.BAG_SELECT:
			triggerNumTm.gameObject.SetActive(true);
			triggerNumTm.text = objInfoArr.Length + "/" + MAX_BAG_NUM;
			break;
		case PlaneDetail.STRENG_SELECT:
			break;
		default:
			foreach(PackedSprite all in triggerBtnPsArr)
			{
				all.gameObject.SetActive(false);
			}
			break;
		}

		// Removes the excluded kinds from the three kinds. If exactly one remains, its button 1 to
		// 3 is highlighted; otherwise button 0 is. For example, excluding only ENERGY leaves two
		// kinds, so "all" is highlighted.
		List<ObjKind> objList = new List<ObjKind> (){ObjKind.MECH,ObjKind.BODY,ObjKind.ENERGY};
		int selectIndex = -1;
		if (objKindArr == null || objKindArr.Length == 0)
		{
			selectIndex = 0;
		}else
		{
			foreach(ObjKind objKind in objKindArr)
			{
				objList.Remove(objKind);
			}
			if (objList.Count != 1)
			{
				selectIndex = 0;
			}else
			{
				switch (objList[0])
				{
				case ObjKind.MECH:
					selectIndex = 1;
					break;
				case ObjKind.BODY:
					selectIndex = 2;
					break;
				case ObjKind.ENERGY:
					selectIndex = 3;
					break;
				}
			}
		}

		SetTriggerBtn(selectIndex);
	}

	private void SetTriggerBtn(int selectIndex)
	{
		for (int i=0;i<triggerBtnPsArr.Length;i++)
		{
			int index = selectIndex == i ? 1 : 0;
			triggerBtnPsArr[i].PlayAnim(index);
		}
	}

	/// <summary>
	/// Modes without an OK button show one more row (ARRAY_MAX_NUM + 1). MAX_BAG_NUM is only shown
	/// as the bag counter's limit.
	/// </summary>
	private const int ARRAY_MAX_NUM = 5;
	private const int MAX_BAG_NUM = 100;

	private void InstantiateSlidePlane(PlaneDetail _planeDetail, params ObjKind[] objKindArr)
	{			
		// planeDetail must be set first, because the click handlers, SetCurrentFilterSelect and
		// SortObjArr all read the static value.
		planeDetail = _planeDetail;
		ShowNowPlane(ShowPlane.SCROLL_PLANE);
		
		Action<GameObject> clickEvent = null;

		// Sorts the shared inventory in place with ObjInfo's own ordering before filtering.
		MechNet.objInfoList.Sort();
		// Calls through params always pass an array, at worst an empty one that keeps every item,
		// so filterObjInfoArr is rebuilt on every call.
		if (objKindArr != null)
		{
			filterObjInfoArr = GetFilterObjArr(MechNet.objInfoList.ToArray(),objKindArr);
		}

		Vector3 slideBottomPos = slideBottomLocate.transform.localPosition;
		
		float scrollAreaYOffset = 2.45f;
		float maxPointYOffset = 0.0f;

		sellBtnObj.SetActive (false);
		strengBoxObj.SetActive (false);
		int maxShowNum = ARRAY_MAX_NUM + 1;
		switch (planeDetail) {
		case PlaneDetail.MACHINE_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.98f,1);
			clickEvent = MachineSelectClickEvent;
			slideOkObj.gameObject.SetActive(false);
			break;
		case PlaneDetail.EQUIP_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.28f,1);
			clickEvent = EquipSelectClickEvent;
			maxShowNum = ARRAY_MAX_NUM;
			maxPointYOffset = 0.5f;
			slideOkObj.gameObject.SetActive(true);
			break;
		case PlaneDetail.STRENG_OBJ_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.98f,1);
			clickEvent = StrengObjSelectClickEvent;
			slideOkObj.gameObject.SetActive(false);
			scrollAreaYOffset = 2.1f;
			break;
		case PlaneDetail.STRENG_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.28f,1);
			clickEvent = StrengSelectClickEvent;
			slideOkObj.gameObject.SetActive(true);
			strengBoxObj.SetActive(true);
			// Calling the handler with null fills the cost and level texts of the material box
			// before any item is clicked.
			StrengSelectClickEvent(null);
			maxShowNum = ARRAY_MAX_NUM;
			maxPointYOffset = 0.5f;
			scrollAreaYOffset = 2.1f;
			break;
		case PlaneDetail.EVOLVE_OBJ_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.98f,1);
			clickEvent = EvolveObjSelectClickEvent;
			slideOkObj.gameObject.SetActive(false);
			scrollAreaYOffset = 2.1f;
			break;
		case PlaneDetail.EVOLVE_SELECT:
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.28f,1);
			// Narrows the list further to items CanEvolve accepts as material for the current
			// target.
			filterObjInfoArr = GetFilterStarObjArr(filterObjInfoArr,MechNet.currentStrengObjInfo);
			clickEvent = EvolveSelectClickEvent;
			slideOkObj.gameObject.SetActive(true);
			maxShowNum = ARRAY_MAX_NUM;
			maxPointYOffset = 0.5f;
			scrollAreaYOffset = 2.1f;
			break;
		case PlaneDetail.BAG_SELECT:
			// A new array sized to the whole inventory is allocated, so marks are cleared each
			// time the bag opens and every item can be marked at once.
			MechNet.sellInfoArr = new ObjInfo[MechNet.objInfoList.Count];
			slideBottomPos.y = PlaneLocateManager.GetLocatePos(slideBottomLocate,-2.28f,1);
			clickEvent = BagSelectClickEvent;
			slideOkObj.gameObject.SetActive(false);
			sellBtnObj.SetActive(true);
			sellGoldTm.text = GetSelectSellGold().ToString();
			maxShowNum = ARRAY_MAX_NUM;
			maxPointYOffset = 0.5f;
			scrollAreaYOffset = 2.1f;
			break;
		}
		
		SetCurrentFilterSelect (filterObjInfoArr, objKindArr);
		
		slideBottomLocate.transform.localPosition = slideBottomPos;

		// Reorders filterObjInfoArr in place. ShowNewSlideObj indexes the same array, so sorting
		// must finish before InitSlidePlane creates the rows.
		SortObjArr(filterObjInfoArr,planeDetail);

		slidePlane.topLeftTra.localPosition = new Vector3(slidePlane.topLeftTra.localPosition.x,scrollAreaYOffset,slidePlane.topLeftTra.localPosition.z);
		
		slidePlane.instantiateNum = filterObjInfoArr.Length;
		slidePlane.maxShowNum = maxShowNum;
		slidePlane.yRate = -1.05f;
		slidePlane.maxPointYOffset = maxPointYOffset;
		slidePlane.slideActionDic = new Dictionary<string, Action<GameObject>>();
		slidePlane.slideActionDic.Add("btn_ScrollObjBg", clickEvent);
		
		slidePlane.showSlideObj = ShowNewSlideObj;

		// The returned row objects are kept so SlideTriggerEvent can push the "slots full" state
		// to each of them.
		sliderObjArr = slidePlane.InitSlidePlane();
	}

	private void ShowNewSlideObj(GameObject newObj,int index)
	{
		// Called once per created row with its index into filterObjInfoArr. instantiateNum is that
		// array's length, so every index is valid.
		MachineBox box = newObj.GetComponent<MachineBox>();
		box.SetObjInfo(filterObjInfoArr[index],planeDetail);
	}

	private void MachineSelectClickEvent(GameObject clickObj)
	{
		// Rows with isCanTrigger false ignore clicks. Otherwise the mech goes into the slot chosen
		// by _machineSelectIndex and the mech tab is redrawn.
		MachineBox box = clickObj.GetComponent<MachineBox>();
		if (box.isCanTrigger)
		{
			if (_machineSelectIndex == 0)
			{
				MechNet.currentMechInfo = box.myObjInfo;	
			}else
			{
				MechNet.currentMech2Info = box.myObjInfo;	
			}
			
			ShowNowPlane(ShowPlane.MACHINE_PLANE);
		}
	}

	private void EquipSelectClickEvent(GameObject clickObj)
	{
		// Toggles the item in and out of the equipment array of the current mech slot.
		SlideTriggerEvent(clickObj,nowEquipInfoArr);
	}

	private void StrengObjSelectClickEvent(GameObject clickObj)
	{
		MachineBox box = clickObj.GetComponent<MachineBox>();
		if (box.isCanTrigger)
		{
			MechNet.currentStrengObjInfo = box.myObjInfo;
			ShowNowPlane(ShowPlane.STRENG_PLANE);
		}
	}

	private void EvolveObjSelectClickEvent(GameObject clickObj)
	{
		MachineBox box = clickObj.GetComponent<MachineBox>();
		if (box.isCanTrigger)
		{
			MechNet.currentStrengObjInfo = box.myObjInfo;

			ShowNowPlane(ShowPlane.EVOLVE_PLANE);	
		}
	}

	private void EvolveSelectClickEvent(GameObject clickObj)
	{
		SlideTriggerEvent(clickObj,MechNet.evolutionInfoArr);
	}

	private void StrengSelectClickEvent(GameObject clickObj)
	{
		// A null clickObj only refreshes the texts. The after-level comes from an ObjInfo built
		// with the target id and the summed experience.
		if (clickObj != null)
		{
			SlideTriggerEvent(clickObj,MechNet.strengInfoArr);
		}

		SetStrengInfo (strengBoxGoldTm,GetStrengNum());
		strengBoxLvTm.text = "LV:" + MechNet.currentStrengObjInfo.lv;
		ObjInfo result = new ObjInfo (MechNet.currentStrengObjInfo.id,GetStrengSumExp());
		strengBoxAfterLvTm.text = result.lv.ToString();
	}

	private void BagSelectClickEvent(GameObject clickObj)
	{
		// Toggles the sale mark and then recomputes the total sell price shown.
		SlideTriggerEvent(clickObj,MechNet.sellInfoArr);
		sellGoldTm.text = GetSelectSellGold().ToString();
	}

	private int GetSelectSellGold()
	{
		int sum = 0;
		foreach(ObjInfo objInfo in MechNet.sellInfoArr)
		{
			if (objInfo != null)
			{
				sum += objInfo.sellGold;
			}
		}
		return sum;
	}
    /// <summary>
    /// 过滤配件arr
    /// </summary>
    /// <returns>The filter object arr.</returns>
    /// <param name="filterObjArr">Object info arr.</param>
    /// <param name="filterKindArr">Filter kind arr.</param>
    public static ObjInfo[] GetFilterObjArr(ObjInfo[] filterObjArr, params ObjKind[] filterKindArr)
	{
		// Keeps each item whose kind is not in filterKindArr and preserves the input order. An
		// empty kind list returns every item.
		List<ObjInfo> newObjArr = new List<ObjInfo> ();

		foreach(ObjInfo objInfo in filterObjArr)
		{
			bool isNotEqual = false;
			foreach(ObjKind filterKind in filterKindArr)
			{
				if (objInfo.kind == filterKind)
				{
					isNotEqual = true;
					break;
				}
			}
			if (!isNotEqual)
			{
				newObjArr.Add(objInfo);
			}
		}		
		
		return newObjArr.ToArray ();
	}


    /// <summary>
    /// 是否进化
    /// </summary>
    /// <returns><c>true</c>, if evolve was caned, <c>false</c> otherwise.</returns>
    /// <param name="evolveObjInfo">Evolve object info.</param>
    /// <param name="otherObjInfo">Other object info.</param>
    public static bool CanEvolve(ObjInfo evolveObjInfo,ObjInfo otherObjInfo)
	{
		// A material must share star level and kind with the target, must not have star 5, 6, 8, 9
		// or 10, and must not be the target itself (reference comparison). For example, a target
		// at starLevel 3 never accepts a starLevel 2 item.
		bool isCanStreng = true;
		switch (otherObjInfo.star)
		{
		case 5:
		case 6:
		case 8:
		case 9:
		case 10:
			isCanStreng = false;
			break;
		}
		return otherObjInfo.starLevel == evolveObjInfo.starLevel 
			&& otherObjInfo.kind == evolveObjInfo.kind
				&& isCanStreng 
					&& evolveObjInfo != otherObjInfo;
	}

	
	/// <summary>
	/// 等级过滤配件arr
	/// </summary>
	/// <returns>The filter object arr.</returns>
	/// <param name="objInfoArr">Object info arr.</param>
	/// <param name="objInfo">Object info.</param>
	public static ObjInfo[] GetFilterStarObjArr(ObjInfo[] objInfoArr, ObjInfo objInfo)
	{
		// Each candidate is tested through CanEvolve against MechNet.currentStrengObjInfo.
		List<ObjInfo> newObjArr = new List<ObjInfo> ();
		
		foreach(ObjInfo filterObjInfo in objInfoArr)
		{
			
			if (CanEvolve(MechNet.currentStrengObjInfo,filterObjInfo))
			{
				newObjArr.Add(filterObjInfo);
			}
		}				
		return newObjArr.ToArray ();
	}
    /// <summary>
    /// 排序
    /// </summary>
    /// <param name="filterObjArr">Filter object arr.</param>
    /// <param name="planeDetail">Plane detail.</param>
    private void SortObjArr(ObjInfo[] filterObjArr, PlaneDetail planeDetail)
	{
		// The first pass is a selection sort by star, highest first, with higher nowExp winning
		// ties. Equal items keep their earlier order, because only a strictly larger item replaces
		// the current pick.
		List<ObjInfo> sortObjList = new List<ObjInfo> (filterObjArr);
		int index = 0;
		while (sortObjList.Count > 0) {
			ObjInfo maxScore = sortObjList[0];
			
			for (int i=1; i<sortObjList.Count; i++) {
				if (maxScore.star < sortObjList[i].star) {
					maxScore = sortObjList[i];
				}else if (maxScore.star == sortObjList[i].star && maxScore.nowExp < sortObjList[i].nowExp){
					maxScore = sortObjList[i];
				}
			}
			
			sortObjList.Remove(maxScore);
			filterObjArr[index] = maxScore;
			index ++;
		}
		
		// The second pass groups by kind and keeps the order within each group: energy first for
		// strengthen materials, and MECH, BODY, ENERGY everywhere else.
		sortObjList = new List<ObjInfo> (filterObjArr);
		if (planeDetail == PlaneDetail.STRENG_SELECT)
		{
			index = ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.ENERGY,0);
			index = ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.MECH,index);
			ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.BODY,index);					
		}else
		{
			index = ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.MECH,0);
			index = ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.BODY,index);
			ObjInfoSortWithKind (sortObjList,filterObjArr,ObjKind.ENERGY,index);
		}
		
		// The third pass moves items already in use: to the front for target and equipment lists,
		// and to the end for material and bag lists. In the mech list, otherMechInfo is moved to
		// the front first and nowMechInfo then goes ahead of it, so the current mech ends up at
		// index 0.
		sortObjList = new List<ObjInfo> (filterObjArr);
		switch (planeDetail) {
		case PlaneDetail.EQUIP_SELECT:

			EquipSort (sortObjList, true);
			break;
		case PlaneDetail.MACHINE_SELECT:
			SlideSort(sortObjList,true,otherMechInfo);
			SlideSort(sortObjList,true,nowMechInfo);
			break;
		case PlaneDetail.STRENG_OBJ_SELECT:
		case PlaneDetail.EVOLVE_OBJ_SELECT:
			
			EquipSort (sortObjList, true);
			break;
		case PlaneDetail.STRENG_SELECT:		
		case PlaneDetail.EVOLVE_SELECT:
		case PlaneDetail.BAG_SELECT:
			EquipSort (sortObjList, false);
			break;
		}
		
		for (int i = 0; i < filterObjArr.Length; i++) {
			filterObjArr[i] = sortObjList[i];
		}
	}

	private int ObjInfoSortWithKind(List<ObjInfo> objList,ObjInfo[] objArr, ObjKind objKind, int startIndex)
	{
		// Copies matching items into objArr from startIndex on and returns the next free index.
		// index isn't advanced after RemoveAt, because the removal shifts the next item into that
		// position.
		int index = 0;
		while (index < objList.Count)
		{
			if (objList[index].kind == objKind) {
				objArr[startIndex] = objList[index];
				objList.RemoveAt(index);						
				startIndex ++;
			}else
			{
				index ++;
			}
		}
		return startIndex;
	}
    /// <summary>
    /// 设置选中装备的值
    /// 1、移动
    /// </summary>
    /// <param name="sortObjList">Sort object list.</param>
    private void EquipSort(List<ObjInfo> sortObjList, bool isFirst)
	{
		// Collects, by reference, items that are either current mech, the strengthen target, or in
		// either equipment array, keeping the order of the sorted list.
		List<ObjInfo> selectObjList = new List<ObjInfo> ();
		
		foreach (ObjInfo objInfo in sortObjList)
		{
			if (objInfo == MechNet.currentMechInfo||
			    objInfo == MechNet.currentStrengObjInfo ||
			    objInfo == MechNet.currentMech2Info)
			{
				selectObjList.Add(objInfo);
				continue;
			}
			foreach(ObjInfo equipInfo in MechNet.equipInfoArr)
			{
				if (equipInfo == objInfo)
				{
					selectObjList.Add(objInfo);
					break;
				}
			}
			foreach(ObjInfo equipInfo in MechNet.equipInfo2Arr)
			{
				if (equipInfo == objInfo)
				{
					selectObjList.Add(objInfo);
					break;
				}
			}
		}

		// Front insertion walks the collected items backwards so they keep their order. For
		// example, collected [A, B] inserts B and then A at 0, giving A, B at the top.
		if (isFirst)
		{
			for (int i=selectObjList.Count-1;i>=0;i--)
			{
				SlideSort(sortObjList,isFirst,selectObjList[i]);
			}
		}else
		{
			for (int i=0;i<selectObjList.Count;i++)
			{
				SlideSort(sortObjList,isFirst,selectObjList[i]);
			}
		}
	}

	private void SlideSort(List<ObjInfo> sortObjList,bool isFirst,ObjInfo sortObjInfo)
	{
		// A null item is ignored. Otherwise the item is removed and reinserted once, so the list
		// length doesn't change.
		if (sortObjInfo != null)
		{
			sortObjList.Remove(sortObjInfo);
			if (isFirst)
			{
				sortObjList.Insert(0,sortObjInfo);
			}else
			{
				sortObjList.Add(sortObjInfo);
			}
		}
	}
	/// <summary>
	/// 点击选择装备
	/// </summary>
	/// <param name="clickObj">Click object.</param>
	/// <param name="objInfoArr">Object info arr.</param>
	private void SlideTriggerEvent (GameObject clickObj,ObjInfo[] objInfoArr)
	{
		// Rows with isCanTrigger false are ignored.
		MachineBox box = clickObj.GetComponent<MachineBox>();
		
		if (!box.isCanTrigger)
			return;
		
		// A marked item is cleared from its slot. An unmarked one goes into the first empty slot;
		// if none is empty, nothing changes and the row stays unmarked.
		if (box.isTrigger)
		{
			for(int i=0;i<objInfoArr.Length;i++)
			{
				if (objInfoArr[i] == box.myObjInfo)
				{
					//改变装备信息 界面触发器变没触发状态
					objInfoArr[i] = null;
					box.ChangeTrigger();
					break;
				}
			}
		}else
		{
			for (int i=0;i<objInfoArr.Length;i++)
			{
				if (objInfoArr[i] == null)
				{
					//改变装备信息 界面触发器变触发状态
					objInfoArr[i] = box.myObjInfo;
					box.ChangeTrigger();
					break;
				}
			}
		}

		// The full or not-full state goes to every row, so rows can react once all slots are
		// taken.
		bool isMaxTrigger = IsMaxTrigger(objInfoArr);
		foreach(GameObject all in sliderObjArr)
		{
			all.GetComponent<MachineBox>().SetMaxTrigger(isMaxTrigger);
		}
		
	}
	/// <summary>
	/// 是否是最多触发
	/// </summary>
	/// <returns><c>true</c>, if max trigger was ised, <c>false</c> otherwise.</returns>
	/// <param name="objInfoArr">Object info arr.</param>
	public static bool IsMaxTrigger(ObjInfo[] objInfoArr)
	{
		// Returns true only when no slot is null, which also makes an empty array count as full.
		foreach(ObjInfo objInfo in objInfoArr)
		{
			if(objInfo == null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 清掉临时数据，比如临时选中强化对象
	/// </summary>
	private void ClearData(bool isClearCurrentObj)
	{
		// With false, the strengthen/evolve target is kept and only the material slots are
		// emptied.
		if (isClearCurrentObj)
			MechNet.currentStrengObjInfo = null;
		for (int i = 0; i < MechNet.strengInfoArr.Length; i++) 
		{
			MechNet.strengInfoArr [i] = null;
		}
		
		for (int i = 0; i < MechNet.evolutionInfoArr.Length; i++) 
		{
			MechNet.evolutionInfoArr [i] = null;
		}
	}

	/// <summary>
	/// 初始化技能Pos
	/// </summary>
	public static void SetSkillPropertyPosX(TextMesh explainTm,NumControlText skillNt)
	{
		// Offsets the value by 2.5 local units per character of the explanation, 0.2 up and 0.01
		// in -z. For example, a 10-character text moves it 25 units right.
		skillNt.transform.localPosition = explainTm.transform.localPosition + new Vector3(explainTm.text.Length * 2.5f,0.2f,- 0.01f);

	}

	public static void SetNumShow(bool isShow, params NumControlText[] ntArr)
	{
		// Toggles each value's parent object, not the value itself.
		foreach(NumControlText nc in ntArr)
		{
			nc.transform.parent.gameObject.SetActive(isShow);
		}
	}

	public static void SetTextMechShow(bool isShow, params TextMesh[] textMechArr)
	{
		foreach(TextMesh nc in textMechArr)
		{
			nc.transform.parent.gameObject.SetActive(isShow);
		}
	}

	public static void StrengUpFinish(ObjInfo startObjInfo,Vector3[] lastEquipPosArr)
	{
		// MechNet.currentStrengObjInfo must already hold the result when this is called, because
		// it becomes the animation's end state.
		if (self != null)
		{
			self.StartCoroutine(self.PlayStrengEffect(startObjInfo,MechNet.currentStrengObjInfo,lastEquipPosArr));
		}
	}

	public static void EvolutionUpFinish(Vector3[] lastHasEquipArr)
	{
		if (self != null)
		{
			self.StartCoroutine(self.PlayEvolutionEffect(lastHasEquipArr));
		}
	}

	/// <summary>
	/// 播放强化完成动画
	/// </summary>
	/// <returns>The strengh effect.</returns>
	/// <param name="startObjInfo">Start object info.</param>
	/// <param name="endObjInfo">End object info.</param>
	private IEnumerator PlayStrengEffect(ObjInfo startObjInfo, ObjInfo endObjInfo,Vector3[] lastEquipPosArr)
	{
		PlayDestroyEquipEffect (lastEquipPosArr);

		// Counts experience up from the starting value, building a new ObjInfo each frame to read
		// the level reached. The step per frame is upExp * deltaTime * 2, fixed when it is taken.
		// For example, upExp 1000 at deltaTime 0.02 adds 40 per frame.
		float nowExp = startObjInfo.nowExp;
		ObjInfo effectObjInfo = new ObjInfo (endObjInfo.id, (int)nowExp);
		
		float speed = effectObjInfo.upExp * Time.deltaTime * 2;

		strengObjBoxEffectPar.gameObject.SetActive (true);
		int lastLv = effectObjInfo.lv;
		while (true) {			
			yield return null;
			nowExp += speed;
			effectObjInfo = new ObjInfo (endObjInfo.id, (int)nowExp);
			// Each level gained fires the burst particle, switches the sound and recomputes the
			// step from the new level's upExp. The loop ends when the end level and experience are
			// reached or on a Fire1 release. The tab is then redrawn from the real data.
			if (effectObjInfo.lv > lastLv)
			{
				strengObjOverEffectPar.Play(true);
				lastLv = effectObjInfo.lv;
				speed = effectObjInfo.upExp * Time.deltaTime * 2;

				StopAudio(strengClip);
				PlayAudio(strengUpClip);
			}
			//设置等级
			SetObjExpNum(effectObjInfo);
			//显示强化剩余量
			getExpTm.text = (endObjInfo.nowExp - effectObjInfo.nowExp).ToString();
			
			//播放强化音效
			if(!IsAudioPlaying(strengClip))
			{
				PlayAudio(strengClip);					
			}
			
			//结束条件：强化等级结果大于传入结果 或者 点击鼠标
			if ((effectObjInfo.lv >= endObjInfo.lv && effectObjInfo.nowExp >= endObjInfo.nowExp) || Input.GetButtonUp("Fire1")) 
			{
				break;
			}				
		}
		StopAudio(strengClip);
		strengObjBoxEffectPar.gameObject.SetActive (false);
		strengObjOverEffectPar.Play (true);

		RolePlane.self.OpenTipPLane (0);

		ShowNowPlane (ShowPlane.STRENG_PLANE);
	}

	/// <summary>
	/// 播放进化动画
	/// </summary>
	/// <returns>The evolution effect.</returns>
	private IEnumerator PlayEvolutionEffect(Vector3[] lastEquipPosArr)
	{
		// Fixed timeline: the old target is cleared after 1.2 s, the result drawn from
		// MechNet.evoltuionAfterObj after another 0.9 s, and the effect removed after 1 s more.
		// Tip 5 then opens, 3.1 s in all.
		PlayDestroyEquipEffect (lastEquipPosArr);

		GameObject parObj = (GameObject)Instantiate (evolutionEffectObj,evolveEffectPosTra.position, evolutionEffectObj.transform.rotation) as  GameObject;
		parObj.transform.parent = transform;

		PlayAudio (evolutionClip);
		// MechNet.evoltuionAfterObj must be set before the 0.9 s wait below ends, because the
		// result is drawn from it.
		yield return new WaitForSeconds (1.2f);
		SetObjInfoIcon (null,evolveObjPs,"-2");
		evolveNamePs.gameObject.SetActive (false);
		foreach (TextMesh lbl in evolvePropertyTmArr) 
		{
			lbl.text = string.Empty;		
		}

		yield return new WaitForSeconds (0.9f);
		SetMachinePropertyInfo (MechNet.evoltuionAfterObj, evolveAfterObjPs,evolvePropertyAfterTmArr,evolveAfterNamePs,evolveAfterStarObjArr,true,false);

		yield return new WaitForSeconds (1f);
		Destroy (parObj);

		RolePlane.self.OpenTipPLane (5);
	}

	private void PlayDestroyEquipEffect(Vector3[] lastEquipPosArr)
	{
		// The slot row comes from the current tab: the strengthen tab clears its material slots,
		// and any other tab the evolve slots. One effect is spawned per position and destroyed
		// after 2 s.
		PackedSprite[] iconPsArr = showPlane == ShowPlane.STRENG_PLANE ? strengBoxPsArr : evolveBoxPsArr;
		for(int i=0;i<iconPsArr.Length;i++)
		{
			SetObjInfoIcon(null,iconPsArr[i],"-2");
		}

		foreach(Vector3 pos in lastEquipPosArr)
		{
			GameObject lastEquipEffectObj = (GameObject)Instantiate(equipDestroyEffectObj,pos, equipDestroyEffectObj.transform.rotation);

			lastEquipEffectObj.transform.parent = transform;
			
			Destroy(lastEquipEffectObj,2f);
		}
	}

	public static Vector3 GetEquipPos(int index)
	{
		if (self == null)
			return Vector3.zero;
		Vector3 pos = showPlane == ShowPlane.STRENG_PLANE ? self.strengBoxPsArr[index].transform.position : self.evolveBoxPsArr[index].transform.position;
		// Moves the slot's world position one unit along -z. The strengthen tab reads
		// strengBoxPsArr and any other tab evolveBoxPsArr, and Vector3.zero is returned when no
		// instance is alive.
		pos.z -- ;
		return pos;
	}

	public static ObjInfo[] GetMaxLvObjInfoArr(ObjInfo[] objInfoArr)
	{
		// Keeps the items whose lv has reached maxLevel, in the input order.
		List<ObjInfo> maxLvObjInfoList = new List<ObjInfo>();
		foreach (ObjInfo objInfo in objInfoArr)
		{
			if (objInfo.lv >= objInfo.maxLevel)
				maxLvObjInfoList.Add(objInfo);
		}
		return maxLvObjInfoList.ToArray ();
	}

	public static void SetEvolveRedPoint(bool isShow)
	{
		
		if (self != null)
		{
			self.evolveRedPointObj.SetActive(isShow);
		}
	}

	protected override void CloseMainPlane(params Action[] overFunction)
	{			
		// Equipment edits are committed only when closing from the mech tab, and
		// MechNet.ComputeCurrentMechProperty runs before the base class closes the screen.
		if (showPlane == ShowPlane.MACHINE_PLANE)
		{
			SaveChange();
		}
		MechNet.ComputeCurrentMechProperty ();

		base.CloseMainPlane(overFunction);
	}

	/// <summary>
	/// 保存信息
	/// </summary>
	private void SaveChange()
	{
		// Compares both current mechs and every equipment slot with the last-saved snapshots by
		// reference. The snapshot arrays must be at least as long. MechNet.ChangeObj is called
		// once if anything differs.
		bool isChange = false;
		if (MechNet.currentMechInfo != MechNet.currentLastMechInfo || MechNet.currentMech2Info != MechNet.currentLastMech2Info)
		{
			isChange = true;
		}else
		{
			for (int i=0;i<MechNet.equipInfoArr.Length;i++)
			{
				if (MechNet.equipInfoArr[i] != MechNet.equipLastInfoArr[i])
				{
					isChange = true;
					break;
				}
			}
			for (int i=0;i<MechNet.equipInfo2Arr.Length;i++)
			{
				if (MechNet.equipInfo2Arr[i] != MechNet.equipLast2InfoArr[i])
				{
					isChange = true;
					break;
				}
			}
		}
		if(isChange)
			MechNet.ChangeObj ();
	}

	private void FourStarTips(ObjInfo[] materialArr,Action SelectTrueEvent,int wordId)
	{
		// If any non-energy item in the list has star 4 or more, the selection box opens with
		// wordId and the action runs only on confirm. Otherwise the action runs at once.
		foreach(ObjInfo objInfo in materialArr)
		{
			if (objInfo != null && objInfo.star >= 4 && objInfo.kind != ObjKind.ENERGY)
			{
				PlaneManager.boxPlane.OpenSelectPlane(wordId,SelectTrueEvent);
				return;
			}
		}
		SelectTrueEvent ();
	}

	private bool CanStrengObj()
	{
		if (MechNet.currentStrengObjInfo == null)
		{
			return false;
		}
		// No target returns false without a message. A target at max level shows message 5, and no
		// material chosen shows message 2.
		bool isStreng = false;
		int wordId = 2;		
		if (MechNet.currentStrengObjInfo.lv >= MechNet.currentStrengObjInfo.maxLevel)
		{
			wordId = 5;
		}else
		{
			foreach(ObjInfo objInfo in MechNet.strengInfoArr)
			{
				if (objInfo != null)
				{
					isStreng = true;
					break;
				}
			}
		}
		
		if (!isStreng)
		{
			PlaneManager.boxPlane.OpenInfoPlane(wordId);
		}
		
		return isStreng;
	}

	private bool CanEvolution()
	{
		if (MechNet.currentStrengObjInfo == null)
		{
			return false;
		}
		// Checks run in order: star at or above maxStarLevel.Length shows 6, a target below max
		// level shows 7, an empty slot shows 2 and stops, and a material below max level sets 7
		// while the scan goes on.
		bool isEvolution = true;
		int wordId = 0;	
		if(MechNet.currentStrengObjInfo.star >= MechInfo.self.maxStarLevel.Length)
		{
			wordId = 6;
			isEvolution = false;
		}else if (MechNet.currentStrengObjInfo.lv < MechNet.currentStrengObjInfo.maxLevel) 
		{
			wordId = 7;
			isEvolution = false;
		} else 
		{
			// An empty slot found later in the scan replaces an earlier message 7 with 2.
			foreach (ObjInfo objInfo in MechNet.evolutionInfoArr) {
				if (objInfo == null) {
					wordId = 2;	
					isEvolution = false;
					break;
				}
				if (objInfo.lv != objInfo.maxLevel)
				{
					wordId = 7;	
					isEvolution = false;
				}
			}
		}
		
		if (!isEvolution)
		{
			PlaneManager.boxPlane.OpenInfoPlane(wordId);
		}
		
		return isEvolution;
	}
	#endregion
}
