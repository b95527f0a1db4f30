/*
 * Coordinates the tutorial guides as a persistent singleton. Progress is one int bitmask in which
 * bit i is the i-th key of dicGuideState, and the setter rebuilds that dictionary on each change.
 * Saving sets a bit locally and sends the whole mask to the server; on an OK reply the callback
 * reapplies the mask captured when it was sent. On each Main or Level scene load, except for
 * guests, guide GameObjects are created whose conditions on saved flags, star counts and the
 * selected level id hold. Each End method destroys its guide and clears the matching field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuideManager : MonoBehaviour
{
	public const float offsetY = 1.6f;
	public const float startX = 0.14f;

	/// <summary>
	/// Set in Awake; guides and static callbacks reach the instance through it.
	/// </summary>
	public static GuideManager self;

	// 指定显示选择好友
	public static int showFriendListLevelID = 1004;

	// --- 引导步骤 ---
	public static SCENE curStep;
	public static SCENE preStep;
	/// <summary>
	/// Bitmask of completed guides; write it through guideState so the dictionary stays in step.
	/// </summary>
	public static int _guideState = 0;
	/// <summary>
	/// Bit positions follow the order the Keys enumerate in; with the order listed, "level0" is bit
	/// 0, "level2" bit 4 and "gunner" bit 12.
	/// </summary>
	public static Dictionary<string, bool> dicGuideState = new Dictionary<string, bool>() {
		{"level0", false},
		{"firstTime", false},
		{"level1", false},
		{"heroEquip", false},
		{"level2", false},
		{"friendHero", false},
		{"level4", false},
		{"strengthenHero", false},
		{"challenge", false},
		{"point", false},
		{"strengthenTower", false},
		{"fireBall", false},
		{"gunner", false},
	};
	/// <summary>
	/// Snapshot of the mask that was last sent, reapplied when the server answers OK.
	/// </summary>
	static int guideStateBeforeSendToServer;
	// 指明，是否进行设置layer0的通过状态
	public static bool isSetLevel0 = false;

	// 以 level4 为例
	// 设置进入过关卡4，通过了关卡4，经过了4关卡，都可以
	public static int guideState {
		get {
			return _guideState;
		}
		// The dictionary is rebuilt only when the value actually changes.
		set {
			if (_guideState != value) {
				_guideState = value;
				SetGuideStateDic();
			}
		}
	}
	static void SetGuideStateDic()
	{
		// Keys are copied first because writing to the dictionary while enumerating Keys would
		// invalidate the enumerator.
		string[] keyArr = new string[dicGuideState.Keys.Count];
		dicGuideState.Keys.CopyTo(keyArr, 0);

		for (int i = 0; i < keyArr.Length; i++) {
			dicGuideState[keyArr[i]] = IsGuidePassed(i);
		}
	}

	// 设置引导状态
	public static void SetGuideState(string key, bool is_on)
	{
		int index = 0;
		string[] keyArr = new string[dicGuideState.Keys.Count];
		dicGuideState.Keys.CopyTo(keyArr, 0);
		for (index = 0; index < keyArr.Length; index++) {
			if (keyArr[index] == key)
				break;
		}
		// An unknown key is logged and leaves the mask unchanged.
		if (index >= keyArr.Length) {
			Debug.Log("not found " + key);
			return;
		}

		SetGuideState(index, is_on);
	}
	/// <summary>
	/// The index is masked to 0..31 to keep the shift inside an int; for "level4" (index 6) setting
	/// gives guideState |= 64. Assignment goes through the property, so the dictionary is rebuilt.
	/// </summary>
	public static void SetGuideState(int idx, bool is_on)
	{
		// 以 level4 为例
		// 设置进入过关卡4，通过了关卡4，经过了4关卡，都可以
		if (is_on)
			guideState |= (1 << (idx & 0x1f));
		else
			guideState &= ~(1 << (idx & 0x1f));
	}
	public static bool IsGuidePassed(int idx)
	{
		int value = guideState & (1 << idx);

		return value > 0;
	}

	public static void SetGuideState_Net()
	{
		// By this point guideState already holds the local change, so the snapshot equals what is
		// sent.
		guideStateBeforeSendToServer = guideState;

		Hashtable dataForm = new Hashtable();
		dataForm.Add("Guide_state", guideState);
		
		Task task = new Task(2, 3, dataForm, "v1/game_info/set_guide_state&");
		NetworkRoutine.AddOneTask(task);
	}

	public static void SetGuideState_CallBack(string ret)
	{
		Debug.Log("SetGuideState_CallBack:" + ret);
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)jsonInfo.ToInt("Result");
		// An error result shows the error plane and returns; only OK changes state, and other
		// results fall through the switch without action.
		if (BoxPlane.HasErrorPlane(resultInfo))
			return;
		
		switch (resultInfo)
		{
		case ResultInfo.OK:
			guideState = guideStateBeforeSendToServer;

			// 最初的引导一开始流程只赋值给本地变量
			if (isSetLevel0) {
				isSetLevel0 = false;
				Loading.LoadLevelAsync("Main", false);
			}
			
			break;
		}
	}

	/// <summary>
	/// Each guide field is non-null only while that guide object exists; the End methods destroy it
	/// and reset the field.
	/// </summary>
	public GuideFirstTime gft;
	/// <summary>
	/// 1 while the first-time guide is running, 0 otherwise.
	/// </summary>
	public int guideFirstTimeStep = 0;

	public GuideLevel0 gl0;
	public GuideLevel1 gl1;
	public GuideHeroEquip ghe;
	public GuideLevel2 gl2;
	public GuideFriendHero gfh;
	public GuideStrengthenTower gst;
	public GuideLevel4 gl4;
	public GuideFireBall gfb;
	public GuideStrengthenHero gsh;
	public GuideGunner gg;
	public GuideChallenge gc;
	public GuideFlag gf;

	void Awake()
	{
		self = this;

		SCENE s = SCENE.nothing;
		preStep = s;
		curStep = s;

		// 在OnLevelWasLoaded来初始化
		// 使之在Destroy后存在
		DontDestroyOnLoad(this);
	}

	void Start()
	{
		// 还不是第一次进入游戏
		guideFirstTimeStep = 0;
	}

	void OnLevelWasLoaded(int level)
	{
		if (Data.isUseGuest)
			return;

		switch(Application.loadedLevelName)
		{
			case "Main":
				preStep = curStep;
				curStep = SCENE.main;
				// While "level0" is unsaved, Main immediately loads level 1000 and skips every
				// Main guide.
				if (JumpToLevel0())
					return;

				StartCoroutine("ShieldTouch");
				FirstTime_Init(1);
				GuideChallenge_Init();
				GuideGunner_Init();

				GuideHeroEquip_Init();
				GuideFriendHero_Init();
				GuideStrengthenTower_Init();

				GuideStrengthenHero_Init();

				CheckGuideFlag();
				break;
			case "Level":
				preStep = curStep;
				curStep = SCENE.battle;
				Level0_Init();
				Level1_Init();
				Level2_Init();
				Level4_Init();
				GuideFireBall_Init();
				break;
			default:
				break;
		}
	}

	// 第一次进来，必须经过第一次这个
	void FirstTime_Init(int step)
	{
		// Only step 1 is handled: the guide starts when "firstTime" is unsaved and level 1001 has
		// no stars.
		if (step == 1 && !dicGuideState["firstTime"] && Data.levelStarInfo[1001] == 0) {
			GameObject g = new GameObject("GuideFirstTime");
			gft = g.AddComponent<GuideFirstTime>();
			guideFirstTimeStep = 1;
		}
	}

	public void EndGuideFirstTime()
	{
		guideFirstTimeStep = 0;
		Destroy(gft.gameObject);
		gft = null;
	}

	// 这个流程，跳过前面的所有流程，直接进入第一关关卡
	bool JumpToLevel0()
	{
		if (!dicGuideState["level0"]) {
			// li is set before loading so Level0_Init sees id 1000 in the Level scene.
			SelectLevel.li = SelectLevel.GetLevelInfoByID(1000, LevelPlane.isHellMode);
			Application.LoadLevelAsync("Level");
			return true;
		}
		return false;
	}

	// 0.5 关这种流程
	void Level0_Init()
	{
		if (SelectLevel.li.id == 1000 && !dicGuideState["level0"]) {
			GameObject g = new GameObject("GuideLevel0");
			gl0 = g.AddComponent<GuideLevel0>();
		}
	}

	public void EndLevel0()
	{
		Destroy(gl0.gameObject);
		gl0 = null;
	}


	// 第1关引导状态（1-2关）
	void Level1_Init()
	{
		if (!dicGuideState["level1"] && Data.levelStarInfo[1001] == 0 && SelectLevel.li.id == 1001) {
			GameObject g = new GameObject("GuideLevel1");
			gl1 = g.AddComponent<GuideLevel1>();
		}
	}

	public void EndLevel1()
	{
		Destroy(gl1.gameObject);
		gl1 = null;
	}

	// 机甲装备引导状态（2-3关）
	void GuideHeroEquip_Init()
	{
		if (!dicGuideState["heroEquip"] && Data.levelStarInfo[1001] > 0 && Data.levelStarInfo[1002] == 0) {
			GameObject g = new GameObject("GuideHeroEquip");
			ghe = g.AddComponent<GuideHeroEquip>();
			ghe.Text1();
		}
	}

	public void EndGuideHeroEquip()
	{
		Destroy(ghe.gameObject);
		ghe = null;
	}

	// 第2关主动技能引导状态（3-4关）
	void Level2_Init()
	{
		if (!dicGuideState["level2"] && SelectLevel.li.id == 1002) {
			GameObject g = new GameObject("GuideLevel2");
			gl2 = g.AddComponent<GuideLevel2>();
		}
	}

	public void EndLevel2()
	{
		Destroy(gl2.gameObject);
		gl2 = null;
	}

	// 好友机甲引导状态（第4关3-4关）
	void GuideFriendHero_Init()
	{
		// With showFriendListLevelID at 1004, the guide runs when level 1003 has stars and 1004
		// has none.
		if (!dicGuideState["friendHero"] && Data.levelStarInfo[showFriendListLevelID - 1] > 0 && Data.levelStarInfo[showFriendListLevelID] == 0) {
			GameObject g = new GameObject("GuideFriendHero");
			gfh = g.AddComponent<GuideFriendHero>();
			gfh.ClickFlag();
		}
	}

	public void EndGuideFriendHero()
	{
		Destroy(gfh.gameObject);
		gfh = null;
	}

	// 防御塔升级引导状态（一）（第5关3-4关）
	void GuideStrengthenTower_Init()
	{
		if (!dicGuideState["strengthenTower"] && Data.levelStarInfo[1004] > 0 && Data.levelStarInfo[1005] == 0) {
			// When the first gunner already has equipment in slot 0, the guide is marked done
			// instead of shown.
			if (GunnerNet.gunnerInfoArr[0].equipInfoArr[0] != null) {
				SaveGuideState("strengthenTower");
				return;
			}

			GameObject g = new GameObject("GuideStrengthenTower");
			gst = g.AddComponent<GuideStrengthenTower>();
		}
	}

	public void EndGuideStrengthenTower()
	{
		Destroy(gst.gameObject);
		gst = null;
	}

	// 第5关通关引导状态（4-5关）
	void Level4_Init()
	{
		if (!dicGuideState["level4"] && SelectLevel.li.id == 1004) {
			// 进入第4关，都是认为已经看过fridenHero的引导了
			self.SaveGuideState("friendHero");
			GameObject g = new GameObject("GuideLevel4");
			gl4 = g.AddComponent<GuideLevel4>();
		}
	}

	public void EndLevel4()
	{
		Destroy(gl4.gameObject);
		gl4 = null;
	}

	// 火球技能引导状态（第3章1关3-4关）
	void GuideFireBall_Init()
	{
		if (!dicGuideState["fireBall"] && SelectLevel.li.id == 2001) {
			GameObject g = new GameObject("GuideFireBall");
			gfb = g.AddComponent<GuideFireBall>();
		}
	}

	public void EndGuideFireBall()
	{
		Destroy(gfb.gameObject);
		gfb = null;
	}

	// 机甲升级引导状态（二）（第2章9关4-5关）
	void GuideStrengthenHero_Init()
	{
		if (!dicGuideState["strengthenHero"] && Data.levelStarInfo[1008] > 0 && Data.levelStarInfo[1009] == 0) {
			GameObject g = new GameObject("GuideStrengthenHero");
			gsh = g.AddComponent<GuideStrengthenHero>();
		}
	}

	public void EndGuideStrengthenHero()
	{
		Destroy(gsh.gameObject);
		gsh = null;
	}

	// 英雄引导状态（炮台升级后开始 4-5关 2-2-3 流程）
	void GuideGunner_Init()
	{
		// 炮台升级后开始 4-5关 2-2-3 流程
		if (dicGuideState["strengthenTower"] && !dicGuideState["gunner"]) {
			GameObject g = new GameObject("GuideGunner");
			gg = g.AddComponent<GuideGunner>();
		}
	}

	public void EndGuideGunner()
	{
		Destroy(gg.gameObject);
		gg = null;
	}

	// 挑战机甲引导状态（第2章5关 4-5关）
	void GuideChallenge_Init()
	{
		if (!dicGuideState["challenge"] && Data.levelStarInfo[1010] > 0 && Data.levelStarInfo[2001] == 0) {
			GameObject g = new GameObject("GuideChallenge");
			gc = g.AddComponent<GuideChallenge>();
		}
	}

	public void EndGuideChallenge()
	{
		Destroy(gc.gameObject);
		gc = null;
	}

	// 两个箭头流程的中间流程
	public void GuideFlag_Init(int levelIndex)
	{
		// levelIndex 0, 1 or 2 is passed by CheckGuideFlag_Routine for levels 1001, 1002 or 1003
		// not yet starred.
		GameObject g = new GameObject("GuideFlag");
		gf = g.AddComponent<GuideFlag>();
		gf.GuideClickFlag(levelIndex);
	}

	public void EndGuideFlag()
	{
		Destroy(gf.gameObject);
		gf = null;
	}

	void CheckGuideFlag()
	{
		// Flag hints are considered only while level 1004 has no stars.
		if (Data.levelStarInfo[1004] == 0) {
			StartCoroutine(CheckGuideFlag_Routine());
		}
	}

	IEnumerator CheckGuideFlag_Routine()
	{
		// Polls every 0.2 s until the level plane exists and is shown.
		while(LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
			yield return new WaitForSeconds(0.2f);

		if (Data.levelStarInfo[1001] == 0 && dicGuideState["firstTime"]) 
			GuideFlag_Init(0);
		if (Data.levelStarInfo[1001] > 0 && Data.levelStarInfo[1002] == 0 && dicGuideState["heroEquip"])
			GuideFlag_Init(1);
		if (Data.levelStarInfo[1002] > 0 && Data.levelStarInfo[1003] == 0 && dicGuideState["friendHero"])
			GuideFlag_Init(2);
	}

	IEnumerator ShieldTouch()
	{
		// The collider stays on the main camera until its culling mask becomes non-zero, which is
		// checked each frame.
		StaticFunctions.AddCollider(Camera.main.gameObject, 2);
		while(Camera.main.cullingMask == 0)
			yield return null;

		StaticFunctions.RemoveCollider(Camera.main.gameObject);
	}

	public void SaveGuideState(string guideName)
	{
		// The bit is set locally first, then the full mask is queued for the server.
		SetGuideState(guideName, true);

		SetGuideState_Net();
	}
}
