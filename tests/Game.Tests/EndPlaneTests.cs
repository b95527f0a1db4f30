// The end screen of a battle: the win's end screen and its OK back to "Main" (J16), sharing a challenge result
// (J40). The EndPlane prefab is an engine asset that is not written: EndPlanePrefab builds the objects it holds,
// with the project's own components and the inspector fields the end screen reads; the Level scene is
// BattleTests' LevelScene.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class EndPlaneTests : GameTest
{
	/// <summary>Logged in with the boot scene's persistent objects the battle uses (as BattleTests enters a level), then
	/// the level started by enter; the scene's UIButtonManager holds the end plane prefab.</summary>
	void EnterLevel(System.Action enter)
	{
		// a player past the guides and the unlock tips
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = int.MaxValue;
		TowerSkillButton.SetStatuss(new int[8]);
		// the digits' pool, taken once by the start screens (StepPlane)
		NumControlText.InitSceneObj();
		LogIn();
		Scenes.Managers();
		GameObject guide = new GameObject("GuideManager");
		guide.AddComponent<GuideManager>();
		guide.AddComponent<FunctionOpen>();
		new GameObject("Global").AddComponent<Global>();
		EngineLoop.OnSceneLoad = name =>
		{
			if (name == "Level")
			{
				LevelScene.Build();
				// the digits of the battle's wave and point numbers (a challenge shows them)
				UIButtonManager.ubm.nctWave.numPlane = Scenes.Child<PackedSprite>(UIButtonManager.ubm.gameObject, "num").gameObject;
				UIButtonManager.ubm.monsterPointNt.numPlane = UIButtonManager.ubm.nctWave.numPlane;
			}
		};
		enter();
		Run(() => Application.loadedLevelName == "Level" && Global.instance.goMap != null && !string.IsNullOrEmpty(UIButtonManager.ubm.txtWave.text));
		EngineLoop.AddAsset("EndPlane", EndPlanePrefab());
		UIButtonManager.ubm.endPlanePrefabObj = (GameObject)Resources.Load("EndPlane");
	}

	public override void Dispose()
	{
		EngineLoop.OnSceneLoad = null;
		// the battle's static flags outlive the test
		Global.isPaused = false;
		Global.isEnd = false;
		base.Dispose();
	}

	/// <summary>Main's RolePlane, kept across the scenes, with the message box the end screen closes as it leaves.</summary>
	static void RolePlaneWithBox()
	{
		GameObject role = new GameObject("RolePlane");
		role.SetActive(false);
		Object.DontDestroyOnLoad(role);
		RolePlane.self = role.AddComponent<RolePlane>();
		RolePlane.self.boxPlaneScript = Scenes.MessageBox();
		Object.DontDestroyOnLoad(RolePlane.self.boxPlaneScript);
	}

	/// <summary>The end plane: the victory, defeat and challenge screens with what each fills, its OK and share
	/// buttons, the material the panel's atlas loads into and the info material its effects wait for.</summary>
	static GameObject EndPlanePrefab()
	{
		GameObject go = new GameObject("EndPlane");
		go.SetActive(false);
		EndPlane plane = go.AddComponent<EndPlane>();
		plane.unloadArrMat = new[] { Scenes.Mat("EndPlane") };
		plane.endPlaneInfoMat = Scenes.Mat("EndPlaneInfo");
		plane.maskPs = Scenes.Child<PackedSprite>(go, "mask");
		plane.maskObj = plane.maskPs.gameObject;

		GameObject victory = plane.victoryPlaneObj = Panel(go, "VictoryPlane");
		plane.victoryTitlePs = Animated(victory, "victoryTitle");
		plane.showStarArr = new PackedSprite[3];
		plane.getObjPsArr = new PackedSprite[3];
		plane.starEffectParArr = new ParticleSystem[3];
		plane.objEffectParArr = new ParticleSystem[3];
		for (int i = 0; i < 3; i++)
		{
			plane.showStarArr[i] = Animated(Scenes.Child(victory, "star" + i), "starPs");
			plane.getObjPsArr[i] = Animated(victory, "getObj" + i);
			plane.starEffectParArr[i] = Scenes.Child<ParticleSystem>(victory, "starEffect" + i);
			plane.objEffectParArr[i] = Scenes.Child<ParticleSystem>(victory, "objEffect" + i);
		}
		plane.threeStarObj = Animated(victory, "threeStar").gameObject;
		plane.threeStarEffectPar = Scenes.Child<ParticleSystem>(victory, "threeStarEffect");
		plane.openInfoObj = Panel(victory, "openInfo");
		// a feature's unlock: its icon, the icon's effect, its words and where the icon flies to
		plane.openIconPs = Animated(plane.openInfoObj, "openIcon");
		plane.openIconPs.animation.AddClip(new AnimationClip { length = 1f }, "openIcon");
		plane.openIconEffectPar = Scenes.Child<ParticleSystem>(plane.openInfoObj, "openIconEffect");
		plane.openTitleTm = Scenes.Child<TextMesh>(plane.openInfoObj, "openTitle");
		plane.openExplainTm = Scenes.Child<TextMesh>(plane.openInfoObj, "openExplain");
		plane.openIconPosTra = Scenes.Child(victory, "openIconPos").transform;
		plane.openIconPosTra.localPosition = new Vector3(2f, 3f, 0f);
		plane.levelUpPs = Animated(Scenes.Child(victory, "levelUp"), "levelUpPs");
		plane.expBarPs = Scenes.Child<PackedSprite>(victory, "expBar");
		plane.barHeadTra = Scenes.Child(victory, "barHead").transform;
		plane.lvTm = Scenes.Child<TextMesh>(victory, "lv");
		plane.expTm = Scenes.Child<TextMesh>(victory, "exp");
		plane.pveGoldNt = Scenes.Number(victory, "pveGold");
		plane.pveFriendPointNt = Scenes.Number(victory, "pveFriendPoint");
		plane.expNt = Scenes.Number(victory, "expNum");
		Scenes.Button(victory, "btn_Ok", 0f, -3f, 0f);

		plane.defeatPlaneObj = Panel(go, "DefeatPlane");
		plane.defeatTitlePs = Animated(plane.defeatPlaneObj, "defeatTitle");
		plane.defeatTitlePar = Scenes.Child<ParticleSystem>(plane.defeatPlaneObj, "defeatTitleEffect");
		Scenes.Button(plane.defeatPlaneObj, "btn_Ok", 0f, -3f, 0f);

		GameObject challenge = plane.challengePlaneObj = Panel(go, "ChallengePlane");
		plane.propPs = Scenes.Child<PackedSprite>(challenge, "prop");
		plane.propWordPs = Scenes.Child<PackedSprite>(challenge, "propWord");
		plane.propLvNt = Scenes.Number(challenge, "propLv");
		plane.goldNt = Scenes.Number(challenge, "gold");
		plane.friendPointNt = Scenes.Number(challenge, "friendPoint");
		plane.monsterPointNt = Scenes.Number(challenge, "monsterPoint");
		plane.maxHighPs = Animated(challenge, "maxHigh");
		plane.challengeGetObjArr = new[] { Animated(Scenes.Child(challenge, "getObjs"), "getObj0") };
		plane.challengeObjEffectParArr = new[] { Scenes.Child<ParticleSystem>(challenge, "objEffect0") };
		GameObject share = Scenes.Button(challenge, "btn_Share", 2f, -3f, 0f);
		share.AddComponent<Animation>();
		plane.shareBtn = share.AddComponent<UIButton>();
		return go;
	}

	/// <summary>One of the three screens, hidden until the end screen's start shows the one it is for.</summary>
	static GameObject Panel(GameObject parent, string name)
	{
		GameObject go = Scenes.Child(parent, name);
		go.SetActive(false);
		return go;
	}

	/// <summary>A sprite with the animation its effect plays.</summary>
	static PackedSprite Animated(GameObject parent, string name)
	{
		PackedSprite sprite = Scenes.Child<PackedSprite>(parent, name);
		sprite.gameObject.AddComponent<Animation>();
		return sprite;
	}

	/// <summary>A tap over the object as the end screen's ray camera (the UI camera) sees it.</summary>
	static void Tap(GameObject target)
	{
		Scenes.Tap(target, UIButtonManager.ubm.camera);
	}

	/// <summary>What a number shows: its digit sprites from the left (the default colour's frames: a digit is its
	/// own frame, '+' is 159).</summary>
	internal static string Shown(NumControlText number)
	{
		string text = "";
		foreach (PackedSprite digit in number.GetComponentsInChildren<PackedSprite>().Where(s => s.transform.parent == number.transform && s.CurAnimIndex >= 0))
		{
			int frame = int.Parse(digit.GetCurAnim().name);
			text = (frame == 159 ? "+" : frame.ToString()) + text;
		}
		return text;
	}

	[Fact]
	public void J16_EndScreenShowsTheWinAndOkReturnsToMain()
	{
		// level 1002 not won yet, with 2 runs left today
		server.State["Level_star"].AsObject()["1002"] = 0;
		server.State["Level_limit"] = new JsonObject { ["1002"] = 2 };
		EnterLevel(() =>
		{
			LevelPlane.isHellMode = false;
			SelectLevel.li = SelectLevel.levelList.Find(l => l.id == 1002);
			Loading.LoadLevelAsync("Level");
		});
		int gold = Data.gold, exp = Data.playerTotalExp;

		// every wave spawned and no monster left, with no life lost
		Global.isSpawnOver = true;
		Run(() => EndPlane.self != null && EndPlane.self.victoryPlaneObj.activeSelf);
		JsonObject sent = Scenes.LastSent(server, 2, 41);
		Assert.Equal(3, (int)sent["Star"]);
		Assert.Equal(3, Data.levelStarInfo[1002]);
		// the level's exp and gold, as its sweep shows them (12 and 120 in the level table)
		Assert.Equal(gold + SelectLevel.li.GoldPerSweep, Data.gold);
		Assert.Equal(exp + SelectLevel.li.ExpPerSweep, Data.playerTotalExp);

		// the three stars, then the gold the reply gave
		EndPlane plane = EndPlane.self;
		Run(() => Shown(plane.pveGoldNt) == "+120");
		Assert.All(plane.showStarArr, star => Assert.True(star.gameObject.activeSelf));
		Assert.False(plane.challengePlaneObj.activeSelf);

		// "Main" holds its main camera, which the guides' touch shield covers as it loads (GuideManager.ShieldTouch)
		EngineLoop.OnSceneLoad = name => { if (name == "Main") Scenes.MainCamera(); };
		Tap(plane.victoryPlaneObj.transform.FindChild("btn_Ok").gameObject);
		Run(() => Application.loadedLevelName == "Main");

		// its detail screen shows 1 run left; a sweep of 2 is refused and takes nothing
		BoxPlane box = Scenes.Hub(Vector3.zero).boxPlaneScript;
		LevelDetailPlane detail = LevelEntryTests.OpenLevelDetail(1002);
		Assert.Equal("1", Shown(detail.levelDetailInfo.numDayTimesNt));
		detail.sweepPlanePrefabObj = LevelEntryTests.SweepDialogPrefab();
		UISweep sweep = LevelEntryTests.OpenSweep(Scenes.Button(detail.levelDetailInfo.gameObject, "btn_Sweep", -2, -5, 0));
		sweep.list.ScrollToItem(1, 0);
		Scenes.TapControl(sweep.btnSweep);
		Run(() => box.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(109), box.infoWordTm.text);
		Assert.Equal(gold + 120, (int)server.State["Gold"]);
		Assert.Equal(500, (int)server.State["Crystal"]);
		Assert.Equal(1, (int)server.State["Level_limit"]["1002"]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J16_AWinThatUnlocksSpeedUpShowsItsOpenIcon()
	{
		// speed-up opens with level 1005 (RolePlane.openOtherDic)
		EnterLevel(() =>
		{
			LevelPlane.isHellMode = false;
			SelectLevel.li = SelectLevel.levelList.Find(l => l.id == 1005);
			Loading.LoadLevelAsync("Level");
		});

		Global.isSpawnOver = true;
		Run(() => EndPlane.self != null && EndPlane.self.openInfoObj.activeSelf);
		EndPlane plane = EndPlane.self;
		Assert.Equal(2, plane.openIconPs.CurAnimIndex);
		Assert.Equal("Speed-up unlocked", plane.openTitleTm.text);
		Assert.Equal("You can now use speed-up", plane.openExplainTm.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Open2"));
		// the clone's icon runs the prefab's 1 s clip, then the icon flies to its place on the screen
		Assert.True(plane.openIconPs.animation.isPlaying);
		Run(() => !plane.openIconPs.animation.isPlaying);
		Assert.NotEqual(plane.openIconPosTra.position, plane.openIconPs.transform.position);
		Run(() => plane.openIconPs.transform.position == plane.openIconPosTra.position);
		Assert.False(plane.openIconEffectPar.gameObject.activeSelf);
		// then the level's first three stars
		Run(() => plane.threeStarObj.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>Level 1001 entered by a player who is not a guest, who then loses the last life: the revive box (15) opens
	/// over the stopped battle.</summary>
	BoxPlane ReviveBox()
	{
		EnterLevel(() =>
		{
			LevelPlane.isHellMode = false;
			SelectLevel.li = SelectLevel.levelList.Find(l => l.id == 1001);
			Loading.LoadLevelAsync("Level");
		});
		BoxPlane box = Scenes.Hub(new Vector3(0f, 0f, -10f)).boxPlaneScript;
		Player.instance.SetLife(Player.instance.life);
		Run(() => box.gameObject.activeSelf);
		Assert.Equal("Revive and fight on?", box.selectWordTm.text);
		Assert.True(Global.isEnd);
		Assert.Equal(0f, Time.timeScale);
		return box;
	}

	[Fact]
	public void J16_OkOnTheReviveBoxGivesTheLivesBackAndTheBattleGoesOn()
	{
		BoxPlane box = ReviveBox();
		Scenes.Tap(box.selectPlaneObj.transform.FindChild("btn_SelectOk"), TapEffect.self.cam);
		Assert.False(box.gameObject.activeSelf);
		Assert.Equal(Player.instance.life.ToString(), UIButtonManager.ubm.txtLife.text);
		Assert.False(Global.isEnd);
		Assert.False(Global.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, Global.instance.resurrectionCount);
		// the revive's fire ball clears the board, then the battle runs on without an end screen
		EngineLoop.RunUntil(() => false, 2f);
		Assert.False(Global.isResurrecting);
		Assert.True(EndPlane.self == null);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J16_CancelOnTheReviveBoxShowsTheDefeatScreenAndOkReturnsToMain()
	{
		BoxPlane box = ReviveBox();
		Scenes.Tap(box.selectPlaneObj.transform.FindChild("btn_Cancel"), TapEffect.self.cam);
		Run(() => EndPlane.self != null && EndPlane.self.defeatPlaneObj.activeSelf);
		Assert.Equal(EndPlane.ShowEndPlane.PVE_DEFEAT_PLANE, EndPlane.showPlane);
		Assert.Equal("0", UIButtonManager.ubm.txtLife.text);

		// the title comes after the effect's 0.5 s; OK then reports the loss (0 stars) and leaves for "Main"
		EndPlane plane = EndPlane.self;
		EngineLoop.RunUntil(() => false, 1.5f);
		Assert.True(plane.defeatTitlePs.gameObject.activeSelf);
		EngineLoop.OnSceneLoad = name => { if (name == "Main") Scenes.MainCamera(); };
		Tap(plane.defeatPlaneObj.transform.FindChild("btn_Ok").gameObject);
		Run(() => Application.loadedLevelName == "Main");
		Assert.Equal(0, (int)Scenes.LastSent(server, 2, 41)["Star"]);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>The first normal challenge started from its screen and ended by the last life lost after the one revive,
	/// with 1200 points from its kills; returned once its end screen shows the share button and waits for a release.</summary>
	EndPlane ChallengeEndScreen()
	{
		EnterLevel(() =>
		{
			// the challenge screen's main camera, then its start of the first normal challenge
			Scenes.MainCamera();
			ChallengeNet.challengeKind = ChallengeKind.NORMAL;
			ChallengeNet.employFriendInfo = null;
			ChallengePlane.nowSelectLevel = 0;
			ChallengeNet.BeginChallenge(0);
		});
		Assert.True(StaticFunctions.JudgeChallenge());
		RolePlaneWithBox();
		ChallengeNet.monsterPoint = 1200;
		Global.instance.resurrectionCount = 1;
		Player.instance.SetLife(Player.instance.life);
		Run(() => EndPlane.self != null && EndPlane.self.challengePlaneObj.activeSelf);
		// the score, the gold and the rewards run, then the share button shows; 1.5 s on the screen waits for a release
		EndPlane plane = EndPlane.self;
		Run(() => plane.shareBtn.gameObject.activeSelf);
		EngineLoop.RunUntil(() => false, 2f);
		return plane;
	}

	[Fact]
	public void J40_ShareOnTheChallengeEndScreenKeepsTheScreen()
	{
		EndPlane plane = ChallengeEndScreen();
		int[] info = Scenes.Ints(Scenes.LastSent(server, 8, 1)["Info"]);
		Assert.Equal(1011, info[0]);
		Assert.Equal(1200, info[2]);
		Assert.Equal(1200, ChallengeNet.highPoint[0]);
		Assert.Equal("1200", Shown(plane.monsterPointNt));
		Assert.True(plane.maxHighPs.gameObject.activeSelf);

		Tap(plane.shareBtn.gameObject);
		// the release was the share button's (EndPlane.cs:308): its frame's status is the click's, so the challenge
		// effect does not take it for a leave (the status lives for that frame only)
		Assert.Equal("CLICK_EVENT", typeof(EndPlane).GetField("endStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plane).ToString());
		EngineLoop.RunUntil(() => false, 1f);
		// not destroyed
		Assert.True(plane != null);
		Assert.Equal("Level", Application.loadedLevelName);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J40_AReleaseOffTheButtonsLeavesTheChallengeEndScreenForMain()
	{
		EndPlane plane = ChallengeEndScreen();
		Tap(plane.maxHighPs.gameObject);
		Run(() => Application.loadedLevelName == "Main");
	}
}
