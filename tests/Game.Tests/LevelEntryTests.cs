// Level entry jobs: prologue and guide state (J05), the starter mech of the map's guide (J06), level selection
// (J08), hiring a friend's mech (J09), starting a level (J10), sweeping a level (J17), hell mode for adventure levels
// (J35), challenge mode (J34) and the legacy world map (J44). The screens come from prefabs and scenes that are engine
// assets and are not written: the helpers build the objects those hold, with the project's own components and the
// inspector fields the tested path reads. The tests stop once "Level" (or, from the prologue and the world map,
// "Main") is loaded, but for the challenges, played on for four waves in the battle's scene (LevelScene).
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class LevelEntryTests : GameTest
{
	/// <summary>The level-select screen of "Main", after its first frame.</summary>
	static LevelPlane BuildLevelPlane()
	{
		LevelPlane plane = Scenes.BuildLevelPlane();
		EngineLoop.Step();
		return plane;
	}

	/// <summary>RolePlane's message box (PlaneManager.boxPlane) with its info and select panels.</summary>
	static BoxPlane BuildBoxPlane()
	{
		return Scenes.Hub(Vector3.zero).boxPlaneScript;
	}

	/// <summary>StepPlane's ring with its battle goblin (returned), and what its loading reads: the loader, the bundle
	/// manager, the sound manager and the closed announcement.</summary>
	static GameObject BuildStepPlane()
	{
		Scenes.Managers();
		Scenes.ClosedAnnouncement();
		StepPlane step = Scenes.Ring();
		GameObject go = step.gameObject;
		step.clickBattleSou = Scenes.Child<AudioSource>(go, "clickBattle");
		Scenes.Child<SimpleSprite>(go, "tex_PlaneBg");
		GameObject goblin = Scenes.Button(go, "tex_BattleGoblin", 0, -3, -5);
		step.goblinPsArr = new[] { goblin.AddComponent<PackedSprite>() };
		go.SetActive(true);
		return goblin;
	}

	/// <summary>
	/// A list (SlidePlane) under the parent, its camera under camParent: the rows show in the list's camera (1000 to
	/// the side); the list's drag collider, on the list itself as the guides move it, fills the main camera's view behind
	/// the buttons.
	/// </summary>
	internal static SlidePlane List(GameObject parent, GameObject camParent)
	{
		SlidePlane slide = Scenes.Slide(parent);
		slide.unloadArrMat = new Material[0];
		slide.slideCam = Scenes.Child<Camera>(camParent, "SlideCamera");
		slide.slideCam.transform.localPosition = new Vector3(1000, 0, 0);
		slide.topLeftTra.localPosition = new Vector3(-2, 2, 0);
		slide.bottomRightTra.localPosition = new Vector3(2, -2, 0);
		slide.dragCol = slide.gameObject.AddComponent<BoxCollider>();
		slide.dragCol.center = new Vector3(0, 0, 1);
		slide.dragCol.size = new Vector3(40, 40, 1);
		return slide;
	}

	/// <summary>
	/// The level-detail prefab: the detail box with its go-on button, and the hire list with the battle button.
	/// </summary>
	static GameObject LevelDetailPrefab()
	{
		NumControlText.InitSceneObj();
		GameObject go = new GameObject("LevelDetailPlane");
		go.SetActive(false);
		LevelDetailPlane plane = go.AddComponent<LevelDetailPlane>();
		plane.unloadArrMat = new Material[0];
		plane.showBoxAnim = go.AddComponent<Animation>();

		GameObject infoObj = Scenes.Button(go, "LevelDetailInfo", 0, 3, 0);
		LevelDetailInfo info = plane.levelDetailInfo = infoObj.AddComponent<LevelDetailInfo>();
		info.levelNt = Scenes.Number(infoObj, "level");
		info.numDayTimesNt = Scenes.Number(infoObj, "dayTimes");
		info.numExpNt = Scenes.Number(infoObj, "exp");
		info.numGoldNt = Scenes.Number(infoObj, "gold");
		info.numCostPhysicalNt = Scenes.Number(infoObj, "costPhysical");
		info.textCountTm = Scenes.Child<TextMesh>(infoObj, "word_Count");
		info.limitLessTm = Scenes.Child<TextMesh>(infoObj, "word_LimitLess");
		info.limitLessTm.gameObject.SetActive(false);
		info.dropItemObj = Scenes.Child(infoObj, "dropItem");
		info.earnThingsPs = Scenes.Child<PackedSprite>(infoObj, "earnThings");
		info.comtentTra = Scenes.Child(infoObj, "content").transform;
		info.btnGoOnTra = Scenes.Button(info.comtentTra.gameObject, "btn_GoOn", 2, -5, 0).transform;
		info.texFrameInPs = Scenes.Child<PackedSprite>(infoObj, "texFrameIn");
		info.texFrameOutPs = Scenes.Child<PackedSprite>(infoObj, "texFrameOut");
		info.texFrameOutPs.gameObject.AddComponent<BoxCollider>().enabled = false;
		// the boss row: a slot in the row's holder
		info.bossTra = Scenes.Child(infoObj, "boss").transform;
		info.monstersPs = new[] { Scenes.Child<PackedSprite>(Scenes.Child(Scenes.Child(info.bossTra, "bosses"), "slot0"), "monster0") };

		GameObject scroll = plane.scrollPlane = Scenes.Child(go, "scrollPlane");
		scroll.SetActive(false);
		plane.hireLevel = Scenes.Number(scroll, "hireLevel");
		plane.wordHireMechTrn = Scenes.Child(scroll, "word_HireMech").transform;
		Scenes.Button(Scenes.Child(Scenes.Child(scroll, "PlaneBox"), "man_PLaneBox"), "btn_BeginBattle", -2, -3, 0);
		SlidePlane slide = plane.slidePlane = List(scroll, go);
		plane.sliderBoxCol = slide.dragCol;
		slide.slidePrefabObj = HireRow(slide.gameObject);
		// the hire list 2.5 nearer the camera than the screen, so that its drag collider, moved 3 nearer by the helper's
		// guide, is in front of the guide's shield (2 in front of the camera, the screen 6)
		scroll.transform.localPosition = new Vector3(0, 0, -2.5f);
		EngineLoop.AddAsset("LevelDetailPlane", go);
		return go;
	}

	/// <summary>A row of the hire list: the friend's card with its hire buttons (indexed by HireObjType).</summary>
	static GameObject HireRow(GameObject parent)
	{
		GameObject row = Scenes.Button(parent, "btn_ScrollObj", 1000, 0.43f, 14);
		HireMechPLane hire = row.AddComponent<HireMechPLane>();
		hire.friendTypePs = Scenes.Child<PackedSprite>(row, "friendType");
		hire.sexPs = Scenes.Child<PackedSprite>(row, "sex");
		hire.mechPs = Scenes.Child<PackedSprite>(row, "mech");
		hire.scrollBgPs = Scenes.Child<PackedSprite>(row, "scrollBg");
		hire.nameTm = Scenes.Child<TextMesh>(row, "word_Name");
		hire.distanceTm = Scenes.Child<TextMesh>(row, "word_Distance");
		hire.waitTimeTm = Scenes.Child<TextMesh>(row, "word_WaitTime");
		hire.mechLevelNt = Scenes.Number(row, "mechLevel");
		hire.headPhotoObj = Scenes.Child(row, "headPhoto");
		hire.headPhotoObj.AddComponent<MeshRenderer>();
		hire.btnHireObjArr = new[] { Scenes.Child(row, "btn_NoHire"), Scenes.Child(row, "btn_HireCoolDown"), Scenes.Child(row, "btn_Hired") };
		return row;
	}

	/// <summary>The player icon on RolePlane's top bar, where the hell-mode star is put.</summary>
	static void PlayerIcon(RolePlane role)
	{
		Scenes.Child(Scenes.Child(Scenes.Child(role.gameObject, "man_TopPlane"), "man_Info"), "tex_PlayerIcon");
	}

	/// <summary>The level-detail screen opened for the level as a flag tap opens it.</summary>
	internal static LevelDetailPlane OpenLevelDetail(int id)
	{
		SelectLevel.li = SelectLevel.GetLevelInfoByID(id, LevelPlane.isHellMode);
		PlaneHandle.InstantiatePlane(LevelDetailPrefab(), false, null);
		EngineLoop.Step();
		return LevelDetailPlane.self;
	}

	static PackedSprite[] Sprites(GameObject parent, string name, int count)
	{
		PackedSprite[] sprites = new PackedSprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = Scenes.Child<PackedSprite>(Scenes.Child(parent, name + "Bg" + i), name + i);
		return sprites;
	}

	/// <summary>
	/// The legacy world map's object (scene "SelectLevel"): its sprite manager, region buttons, map and background
	/// sprites with their materials, the sky, the region animations, the star digits and the unlock hints (each in its
	/// own holder); and what it loads: the cloud pool prefab, the bundle manager, the loader and the sound manager.
	/// </summary>
	static BigLevel BuildBigLevel()
	{
		Scenes.Managers();
		GameObject cloud = new GameObject("Cloud");
		cloud.SetActive(false);
		cloud.AddComponent<PackedSprite>();
		EngineLoop.AddAsset("Cloud", cloud);
		GameObject go = new GameObject("BigLevel");
		go.SetActive(false);
		BigLevel map = go.AddComponent<BigLevel>();
		map.sm = go.AddComponent<SpriteManager>();
		map.btnBigLevels = new UIButton[8];
		map.skyTex = new Texture2D[8];
		for (int i = 0; i < 8; i++)
			map.btnBigLevels[i] = Scenes.Child<UIButton>(go, "btn_BigLevel" + (i + 1));
		map.objSM = Scenes.Child<MeshRenderer>(go, "SM").gameObject;
		map.objSM2 = Scenes.Child<MeshRenderer>(go, "SM2").gameObject;
		map.objMap = Scenes.Child<MeshRenderer>(go, "Map").gameObject;
		map.spriteAlpha = Scenes.Child<PackedSprite>(go, "Alpha");
		map.spriteBackground1 = Scenes.Child<PackedSprite>(go, "Background1");
		map.spriteBackground2 = Scenes.Child<PackedSprite>(go, "Background2");
		map.spriteBackground2.gameObject.AddComponent<MeshRenderer>();
		map.skyMat = Scenes.Mat();
		map.planeMainMat = Scenes.Mat("PlaneMain");
		PackedSprite[] anim = Sprites(go, "anim", 10);
		map.spriteLv1_Anim = anim[0];
		map.spriteLv2_Anim = anim[1];
		map.spriteLv3_Anim = anim[2];
		map.spriteLv4_Anim = anim[3];
		map.spriteLv5_Anim1 = anim[4];
		map.spriteLv5_Anim2 = anim[5];
		map.spriteLv6_Anim = anim[6];
		map.spriteLv7_Anim1 = anim[7];
		map.spriteLv7_Anim2 = anim[8];
		map.spriteLv7_Anim3 = anim[9];
		map.spritDigit = Sprites(go, "digit", 16);
		map.spriteUnlocks = Sprites(go, "unlock", 14);
		go.SetActive(true);
		return map;
	}

	public override void Dispose()
	{
		EngineLoop.OnSceneLoad = null;
		base.Dispose();
	}

	/// <summary>A normal-mode adventure level chosen with no hired friend.</summary>
	static void ChooseLevel(int id)
	{
		Data.isChallengeMode = false;
		SelectLevel.li = SelectLevel.GetLevelInfoByID(id, LevelPlane.isHellMode);
		SelectLevel.employInfo = null;
		SelectLevel.employMechInfo = null;
	}

	/// <summary>A tower dragged from the first tower button onto a cell (released dragOffsetY below it).</summary>
	static void DragTower(int cell)
	{
		UIButton button = Global.towerButtons[0].thisUIButton;
		button.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.DRAG, devicePos = new Vector3(100f, 0f, 0f) });
		Scenes.TapScreen(Camera.main.WorldToScreenPoint(PlaneGrid.gridPos[cell] - new Vector3(0f, Global.dragOffsetY, 0f)));
	}

	[Fact]
	public void J05_TheProloguePlayedFromItsStartSavesTheGuideStateAndGoesToMain()
	{
		// a new player: no guide done, in normal mode
		server.State["Guide_state"] = 0;
		LevelPlane.isHellMode = false;
		Scenes.GuidePrefabs();
		Scenes.InfoBoxPrefab();
		// the prologue's portal picture with its text, the frame round the cell the guide's finger shows, and the witch's
		// spell (bundle Particle/NvYaoParticle) with its particles
		GameObject prelude = new GameObject("Prelude");
		prelude.SetActive(false);
		prelude.AddComponent<PackedSprite>();
		Scenes.Child<PackedSprite>(prelude, "Text");
		EngineLoop.AddAsset("Prelude", prelude);
		EngineLoop.AddAsset("Tutorial_Frame", new GameObject("Tutorial_Frame"));
		GameObject spell = new GameObject("NvYaoParticle");
		spell.SetActive(false);
		spell.AddComponent<ParticleManager>().particleParent = Scenes.Child<ParticleSystem>(spell, "particles");
		EngineLoop.AddAsset("NvYaoParticle", spell);
		EngineLoop.OnSceneLoad = name => { if (name == "Level") LevelScene.Build(); else if (name == "Main") Scenes.MainCamera(); };
		StartGame();
		Run(() => Application.loadedLevelName == "Level" && Global.instance.goMap != null);
		Assert.Equal(1000, SelectLevel.li.id);
		GuideLevel0 prologue = GuideManager.self.gl0;

		// the portal fades; the goblin's two words tapped away; three towers dragged where the finger shows
		Run(() => prologue.hasMessageBoard);
		Scenes.TapCentre();
		Run(() => prologue.hasMessageBoard);
		Scenes.TapCentre();
		foreach (int cell in new[] { 17, 24, 25 })
		{
			Run(() => PlaneGrid.freeSpace.Contains(cell));
			DragTower(cell);
		}
		// the top bar's hints, the last tapped away; the wave's start button tapped once the arrow points at it
		Run(() => prologue.tapAction != null);
		Scenes.TapCentre();
		Run(() => GameObject.Find("Arrow(Clone)") != null);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();

		// the fourth kill of wave 1 brings the combine step while monsters are still on the ground (two towers may kill in
		// the same frame, before the guide's Update sees the fourth)
		Run(() => Global.combineTowerAction != null && prologue.tapAction != null, 120f);
		Assert.True(prologue.diedMonsterNumber >= 4);
		Assert.True(Global.monsterNumOnGrand > 0);
		Scenes.TapScreen(Camera.main.WorldToScreenPoint(PlaneGrid.gridPos[25]));
		Assert.Equal(new[] { 25 }, Global.placedTower.Keys);
		Run(() => InfoBoxPlane.self != null && InfoBoxPlane.self.txtTitle.text == "二级合成");
		Scenes.TapControl(InfoBoxPlane.self.trBtnKnow.GetComponent<UIButton>());

		// once the wave is cleared, the goblin's word on free building; then a tower on a cell of the player's choice
		Run(() => prologue.tapAction != null, 120f);
		Assert.Equal(0, Global.monsterNumOnGrand);
		Scenes.TapCentre();
		int free = PlaneGrid.freeSpace.First(c => c != 25);
		DragTower(free);
		Assert.True(Global.placedTower.ContainsKey(free));
		// wave 2 called early once its button shows
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();

		// the remaining waves and words, each word tapped away, to the end: the witch's army, her spell, then victory
		var words = new System.Collections.Generic.List<string>();
		while (Application.loadedLevelName != "Main")
		{
			Run(() => prologue.tapAction != null || Application.loadedLevelName == "Main", 300f);
			if (Application.loadedLevelName != "Main")
			{
				words.Add(prologue.tapAction.Method.Name);
				Scenes.TapCentre();
			}
		}
		Assert.Equal(1, (int)Scenes.LastSent(server, 2, 3)["Guide_state"]);
		Assert.Equal(1, (int)server.State["Guide_state"]);
		Assert.True(GuideManager.dicGuideState["level0"]);
		Assert.Equal(new[] { "EMoSay1", "BossAppear", "EMoSay3", "EMoSay4", "BossDisAppear", "AutoCreateTower", "Victory2", "Victory3" }, words);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J10_GoOnStartsTheLevelWithItsOwnWaves()
	{
		server.State["Guide_state"] = 0x1fff;
		LogIn();
		Scenes.MainCamera();
		BuildLevelPlane();
		Scenes.BattleBootObjects();
		LevelPlane.isHellMode = false;
		LevelDetailPlane detail = OpenLevelDetail(3002);

		// below the friend list's level "Go on" enters at once
		Scenes.Tap(detail.levelDetailInfo.btnGoOnTra.gameObject);
		Run(() => Application.loadedLevelName == "Level" && !string.IsNullOrEmpty(UIButtonManager.ubm.txtWave.text));

		JsonObject sent = Scenes.LastSent(server, 2, 40);
		Assert.Equal(3002, (int)sent["Level"]);
		Assert.False(sent.ContainsKey("EmployID"));
		Assert.Equal(50, PhysicalPowerNet.PhysicalPower);
		Assert.Equal(50, (int)server.State["Phy_power"]);
		// the one wave of wave_3_2, whose early-call button comes
		Assert.Equal("0/1", UIButtonManager.ubm.txtWave.text);
		Assert.True(PlaneManager.isCanTouch);
		Run(() => Director.instance.isShowPreButton);
	}

	[Fact]
	public void J10_ALevelWithABossCostsThe20PowerItsDetailShows()
	{
		LogIn();
		Scenes.MainCamera();
		BuildLevelPlane();
		LevelPlane.isHellMode = false;
		// with no friend to hire, "Go on" enters at once
		FriendNet.friendInfoDic.Clear();
		new GameObject("GuideManager").AddComponent<GuideManager>();
		LevelDetailPlane detail = OpenLevelDetail(1010);
		Run(() => EndPlaneTests.Shown(detail.levelDetailInfo.numCostPhysicalNt) == "20", 5f);

		Scenes.Tap(detail.levelDetailInfo.btnGoOnTra.gameObject);
		Run(() => Scenes.Sent(server, 2, 40) == 1 && PlaneManager.isCanTouch);
		Assert.Equal(40, PhysicalPowerNet.PhysicalPower);
	}

	[Fact]
	public void J10_NotEnoughPowerOffersToBuyAndStaysInMain()
	{
		LogIn();
		Scenes.MainCamera();
		BuildLevelPlane();
		BoxPlane box = BuildBoxPlane();
		LevelPlane.isHellMode = false;
		ChooseLevel(1001);
		server.State["Phy_power"] = 0;

		LevelButton.EnterLevel();
		Run(() => box.gameObject.activeSelf && PlaneManager.isCanTouch);
		EngineLoop.Step();

		Assert.True(box.selectPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(110, Data.PhyBuyNum), box.selectWordTm.text);
		Assert.NotEqual("Level", Application.loadedLevelName);
		Assert.Equal(0, (int)server.State["Phy_power"]);
	}

	[Fact]
	public void J35_HellModeSendsTheLevelIdNegated()
	{
		LogIn();
		Scenes.MainCamera();
		// the mode the player chose last time, kept per user
		PlayerPrefs.SetInt(NetworkRoutine.info.User_id + "mode", 1);
		BuildLevelPlane();
		Assert.True(LevelPlane.isHellMode);
		Assert.Equal(Data.hellLevelStarInfo[1001], Data.currentLevelStarInfo[1001]);
		ChooseLevel(1001);

		LevelButton.EnterLevel();
		Run(() => Application.loadedLevelName == "Level");

		Assert.Equal(-1001, (int)Scenes.LastSent(server, 2, 40)["Level"]);
		Assert.NotNull(SelectLevel.li.hellInfo);
	}

	[Fact]
	public void J35_HellModeStaysLockedUntilLevel4010HasStars()
	{
		LogIn();
		Scenes.MainCamera();
		LevelPlane plane = BuildLevelPlane();
		LevelPlane.isHellMode = false;
		Assert.Equal(0, Data.levelStarInfo[4010]);

		Scenes.TapControl(plane.modeButton);
		EngineLoop.Step();

		Assert.False(LevelPlane.isHellMode);
		Assert.Equal(0, PlayerPrefs.GetInt(NetworkRoutine.info.User_id + "mode"));
	}

	[Fact]
	public void J35_TheModeButtonShowsTheHellFlagsAndRightTheNextHellPage()
	{
		server.State["Level_star"]["4010"] = 3;
		for (int id = 1001; id <= 1010; id++)
		{
			server.State["Hell_level_star"][id.ToString()] = 1;
		}
		LevelPlane plane = ShowTheMap();
		Assert.False(LevelPlane.isHellMode);

		Scenes.TapControl(plane.modeButton);
		Assert.True(LevelPlane.isHellMode);
		Assert.Equal(1, PlayerPrefs.GetInt(NetworkRoutine.info.User_id + "mode"));
		// level_hell's page 1, all won in hell mode
		Assert.Equal(Enumerable.Repeat(true, 10), OpenFlags(plane));

		// the second page's map comes onto the map behind; once it is in place its flags are laid out and FunctionOpen
		// puts the tips of its seven locked features on it
		Scenes.TapControl(plane.buttonRight);
		Run(() => !plane.isMoving && Object.FindObjectsOfType(typeof(LevelTip)).Length == 7);
		Assert.Equal(2, plane.curLevel);
		Assert.Equal("levelselect2", plane.curMap.renderer.sharedMaterial.mainTexture.name);
		Assert.True(LevelPlane.isHellMode);
		Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false }, OpenFlags(plane));
		// right on to page 5, which hell mode shows with all its flags closed (LevelPlane.cs:257)
		for (int page = 3; page <= 5; page++)
		{
			Scenes.TapControl(plane.buttonRight);
			Run(() => !plane.isMoving && plane.curLevel == page);
		}
		Assert.Equal(Enumerable.Repeat(false, 10), OpenFlags(plane));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>A bar of the challenge list: map, stone and backgrounds, best score, stone text and level, lock mask and
	/// the sweep panel with its numbers.</summary>
	static GameObject ChallengeBar(GameObject parent)
	{
		GameObject row = Scenes.Button(parent, "btn_ChallengeBar", 1000, 0.43f, 14);
		ChallengeBox bar = row.AddComponent<ChallengeBox>();
		bar.mapPs = Scenes.Child<PackedSprite>(row, "map");
		bar.propPs = Scenes.Child<PackedSprite>(row, "prop");
		bar.barBgPs = Scenes.Child<PackedSprite>(row, "barBg");
		bar.nameBgPs = Scenes.Child<PackedSprite>(row, "nameBg");
		bar.sweepBgPsArr = new PackedSprite[0];
		bar.highPointTm = Scenes.Child<TextMesh>(row, "highPoint");
		bar.propExplainTm = Scenes.Child<TextMesh>(row, "propExplain");
		bar.maskObj = Scenes.Child(row, "mask");
		bar.sweepInfoObj = Scenes.Child(row, "sweepInfo");
		bar.propLvNt = Scenes.Number(row, "propLv");
		bar.sweepTakePhyNt = Scenes.Number(row, "sweepTakePhy");
		bar.sweepWaveNt = Scenes.Number(row, "sweepWave");
		bar.startWaveNt = Scenes.Number(row, "startWave");
		return row;
	}

	/// <summary>
	/// The challenge prefab the ring opens: ChallengePlane on the root, the rank screen (RankPlane, with its normal
	/// challenge button) and the challenge screen: start, sweep and rank buttons (shown once a bar is chosen), the
	/// stone panel and the bar list.
	/// </summary>
	internal static GameObject ChallengePrefab()
	{
		GameObject go = new GameObject("ChallengePlane");
		go.SetActive(false);
		ChallengePlane plane = go.AddComponent<ChallengePlane>();
		plane.unloadArrMat = new Material[0];
		plane.levelDetailPlanePrefabObj = LevelDetailPrefab();
		RankPlane rank = SocialTests.RankPlanePrefab().GetComponent<RankPlane>();
		rank.transform.parent = go.transform;
		plane.rankPlaneObj = rank.gameObject;
		rank.parentPlaneObj = go;
		Scenes.Button(rank.gameObject, "btn_NormalChallenge", -3, 3, 0);
		GameObject screen = plane.challengePlaneObj = rank.challengePlaneObj;
		plane.rankBtnObj = Scenes.Button(screen, "btn_Rank", 3, 3, 0);
		plane.startChallengeBtnObj = Scenes.Button(screen, "btn_StartChallenge", -2, -3, 0);
		plane.sweepBtnObj = Scenes.Button(screen, "btn_Sweep", 2, -3, 0);
		plane.startChallengeBtnObj.SetActive(false);
		plane.sweepBtnObj.SetActive(false);
		plane.propPlaneObj = Scenes.Child(screen, "PropPlane");
		plane.slidePlane = List(screen, screen);
		plane.slidePlane.slidePrefabObj = ChallengeBar(plane.slidePlane.gameObject);
		EngineLoop.AddAsset("ChallengePlane", go);
		return go;
	}

	[Fact]
	public void J34_NormalChallengeFromRankPlaneSendsBeginChallengeAndPlaysItsWaves()
	{
		// unranked in the world, so no reward window opens over the rank screen
		server.State["WorldRank"] = 0;
		// the fourth normal challenge's best wave 30: the soul stone's third level, and no other stone
		server.State["Chl_wave"][6] = 30;
		// past the guides, so that "Main" loaded again stays
		server.State["Guide_state"] = 0x1fff;
		LogIn();
		Data.InitMyUserInfo("{\"Id\":\"G:00000001\",\"Name\":\"Me\"}");
		AddAFriend();
		HireMechPLane row = ChallengeHireRow();
		Assert.Equal(HireObjType.NoHire, row.currentObjType);
		Scenes.Tap(row.transform, LevelDetailPlane.self.slidePlane.slideCam);
		BeginBattle();
		Run(() => Application.loadedLevelName == "Level");

		JsonObject sent = Scenes.LastSent(server, 8, 0);
		Assert.Equal(3011, (int)sent["Chl_id"]);
		Assert.Equal("G:00000002", (string)sent["Employ_id"]);
		Assert.True(server.State["Employ_end"].AsObject().ContainsKey("G:00000002"));
		Assert.True(Data.isChallengeMode);
		Assert.Equal(50, PhysicalPowerNet.PhysicalPower);
		Assert.False(ChallengeNet.isSkip);
		// the soul stone's third level, here apart from the frost stone's (both 6 in the shipped file)
		ChallengePropProperty soul = ChallengeInfo.info.prop4[2];
		float shipped = soul.propertyValue;
		soul.propertyValue = 30f;
		try
		{
			PlayChallengeTo(4, 3011);
		}
		finally
		{
			soul.propertyValue = shipped;
		}
		// cuts a monster's magic defense by its value; its defense is the table's
		MonsterOne monster = (MonsterOne)Object.FindObjectsOfType(typeof(MonsterOne))[0];
		Assert.Equal(monster.md.magicDefense * 0.7f, monster.magicDefense, 4);
		Assert.Equal(monster.md.defense, monster.defense);

		// back in "Main" the hired friend rests in the challenge's hire list
		Application.LoadLevel("Main");
		EngineLoop.Step();
		Assert.Equal(HireObjType.HireCoolDown, ChallengeHireRow().currentObjType);
	}

	[Fact]
	public void J34_AFriendStillRestingIsRefusedWithTheRestingBoxAndTheBoxCloses()
	{
		// the third normal challenge's best wave 20: its sweep button shows
		server.State["Chl_wave"][4] = 20;
		server.State["Guide_state"] = 0x1fff;
		LogIn();
		Data.InitMyUserInfo("{\"Id\":\"G:00000001\",\"Name\":\"Me\"}");
		AddAFriend();
		BoxPlane box = Scenes.Hub(new Vector3(0f, 0f, -10f)).boxPlaneScript;
		Transform ok = Scenes.Child<BoxCollider>(box.infoPlaneObj, "btn_InfoOk").transform;
		// hired on another device since the client read its card
		server.State["Employ_end"] = new JsonObject { ["G:00000002"] = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600 };

		foreach (bool sweep in new[] { false, true })
		{
			// the box and the tap effect, once started, outlive the load
			if (sweep)
			{
				Application.LoadLevel("Main");
				EngineLoop.Step();
			}
			Scenes.Tap(ChallengeHireRow(sweep).transform, LevelDetailPlane.self.slidePlane.slideCam);
			BeginBattle();
			Run(() => box.gameObject.activeSelf && PlaneManager.isCanTouch);
			Assert.Equal(sweep ? 1 : 0, Scenes.Sent(server, 8, 2));
			Assert.Equal(GlobalTextInfo.GetGlobalText(123), box.infoWordTm.text);
			Assert.Equal(60, (int)server.State["Phy_power"]);
			Scenes.Tap(ok, TapEffect.self.cam);
			Assert.False(box.gameObject.activeSelf);
		}
		Assert.NotEqual("Level", Application.loadedLevelName);
	}

	/// <summary>The rank screen's normal challenge button, the third bar, its start (or sweep) button: the hire screen opens
	/// for the bar's level with the friend's row.</summary>
	HireMechPLane ChallengeHireRow(bool sweep = false)
	{
		Scenes.BattleBootObjects();
		Scenes.MainCamera();
		PlaneHandle.InstantiatePlane(ChallengePrefab(), false, null);
		Run(() => RankPlane.self != null && ChallengePlane.self != null);
		Scenes.Tap(RankPlane.self.transform.FindChild("btn_NormalChallenge").gameObject);
		ChallengePlane plane = ChallengePlane.self;
		Run(() => plane.challengePlaneObj.activeSelf);
		Assert.Equal(ChallengeKind.NORMAL, ChallengeNet.challengeKind);
		Assert.False(RankPlane.self.gameObject.activeSelf);

		Scenes.Tap(plane.slidePlane.slideObjArr[2], plane.slidePlane.slideCam);
		Assert.Equal(2, ChallengePlane.nowSelectLevel);
		Assert.True(plane.startChallengeBtnObj.activeSelf);
		Assert.Equal(ChallengeNet.highWaveArr[2] >= 20, plane.sweepBtnObj.activeSelf);
		Scenes.Tap(sweep ? plane.sweepBtnObj : plane.startChallengeBtnObj);
		Assert.Equal(3011, SelectLevel.li.id);
		return LevelDetailPlane.self.slidePlane.slideObjArr.Single().GetComponent<HireMechPLane>();
	}

	/// <summary>The challenge's battle: each wave started by its button as it shows, until wave last has begun; the client
	/// saves each wave on the server as it starts it (set_challenge).</summary>
	void PlayChallengeTo(int last, int id)
	{
		while (Director.curWaveNum <= last)
		{
			Run(() => Director.instance != null && Director.instance.isShowPreButton);
			Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
			EngineLoop.Step();
		}
		Run(() => ChallengeNet.highWaveArr[SelectLevel.li.bigLevel - 1] == last);
		Assert.Equal(new[] { id, last }, Scenes.Ints(Scenes.LastSent(server, 8, 1)["Info"]).Take(2));
		Assert.True(Global.monsterNumOnGrand > 0);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J34_HellSweepSendsTheIdNegatedAndPlaysOnFromTheBestWave()
	{
		// the hell stages' wave and point pairs follow the 8 normal ones: the seventh's
		JsonArray waves = server.State["Chl_wave"].AsArray();
		waves[28] = 25;
		waves[29] = 900;
		// the sixth normal challenge's best wave 20: the fire stone's second level
		waves[10] = 20;
		LogIn();
		NumControlText.InitSceneObj();
		Scenes.BattleBootObjects();
		Scenes.MainCamera();
		ChallengeNet.challengeKind = ChallengeKind.HELL;
		ChallengeNet.employFriendInfo = null;
		ChallengePlane.nowSelectLevel = 6;
		BoxPlane box = BuildBoxPlane();

		// a sweep takes 20 power (ChallengeNet counts it so): 19 is refused with the offer to buy
		server.State["Phy_power"] = 19;
		ChallengeNet.SkipChallenge(ChallengePlane.nowSelectLevel);
		Run(() => box.gameObject.activeSelf && PlaneManager.isCanTouch);
		Assert.True(box.selectPlaneObj.activeSelf);
		Assert.Equal(19, (int)server.State["Phy_power"]);

		server.State["Phy_power"] = 20;
		ChallengeNet.SkipChallenge(ChallengePlane.nowSelectLevel);
		Run(() => Application.loadedLevelName == "Level");
		Assert.Equal(0, PhysicalPowerNet.PhysicalPower);

		Assert.Equal(-7011, (int)Scenes.LastSent(server, 8, 2)["Chl_id"]);
		Assert.Equal(7011, SelectLevel.li.id);
		Assert.NotNull(SelectLevel.li.hellInfo);
		Assert.True(ChallengeNet.isSkip);
		// the sweep starts where the bar says (ChallengeBox: the best wave rounded down to 20s), with the level's gear
		// and the fire stone's bonus (Player.Start, the level's first frame)
		Assert.Equal(20, Director.curWaveNum);
		Assert.Equal(900, ChallengeNet.monsterPoint);
		EngineLoop.Step();
		Assert.Equal(SelectLevel.li.initGold_Normal + (int)ChallengeInfo.info.prop6[1].propertyValue, Data.gear);
		PlayChallengeTo(26, -7011);
		// its first wave released started the level (the gear income, an early call cutting the cooldowns)
		Assert.True(Global.isStart);
	}

	[Fact]
	public void J34_ChallengeWithoutPowerOffersToBuy()
	{
		LogIn();
		Scenes.MainCamera();
		BoxPlane box = BuildBoxPlane();
		ChallengeNet.challengeKind = ChallengeKind.NORMAL;
		ChallengeNet.employFriendInfo = null;
		server.State["Phy_power"] = 5;

		ChallengeNet.BeginChallenge(0);
		Run(() => box.gameObject.activeSelf && PlaneManager.isCanTouch);
		EngineLoop.Step();

		Assert.True(box.selectPlaneObj.activeSelf);
		Assert.NotEqual("Level", Application.loadedLevelName);
		Assert.Equal(5, (int)server.State["Phy_power"]);
	}

	/// <summary>Main's camera, level plane, ring (its battle goblin returned), bars with the message box, and the map's pool
	/// prefabs.</summary>
	internal static GameObject MainMap(out LevelPlane plane)
	{
		FriendNet.friendInfoDic.Clear();
		Data.slStep = 0;
		Scenes.MainCamera();
		plane = Scenes.BuildLevelPlane();
		GameObject goblin = BuildStepPlane();
		BuildBoxPlane();
		PlayerIcon(RolePlane.self);
		Scenes.MapPoolPrefabs(LevelDetailPrefab());
		return goblin;
	}

	/// <summary>Logged in past the prologue, "Main" loaded with its map screen and the boot scene's FunctionOpen (which puts
	/// the tips of the locked features on the map); then the battle goblin tapped: the map opens on the player's furthest
	/// page with its flags.</summary>
	LevelPlane ShowTheMap()
	{
		server.State["Guide_state"] = 1;
		LogIn();
		Object.DontDestroyOnLoad(new GameObject("GuideManager").AddComponent<FunctionOpen>());
		LevelPlane plane = null;
		GameObject goblin = null;
		EngineLoop.OnSceneLoad = name => goblin = MainMap(out plane);
		Application.LoadLevel("Main");
		Run(() => plane != null && PlaneManager.isCanTouch && Camera.main.cullingMask != 0);

		Scenes.Tap(goblin);
		Run(() => plane.isLevelPlaneShow && plane.levelButtons.Count == 10);
		EngineLoop.Step();
		return plane;
	}

	static bool[] OpenFlags(LevelPlane plane)
	{
		return plane.levelButtons.Select(b => b.collider.enabled).ToArray();
	}

	/// <summary>The starter-mech picker (Resources "Guide/GuideSelectHero"): its backgrounds, the three mechs and OK.</summary>
	static void MechPickerPrefab()
	{
		GameObject go = new GameObject("GuideSelectHero");
		go.SetActive(false);
		go.AddComponent<MeshRenderer>();
		GuideSelectHero picker = go.AddComponent<GuideSelectHero>();
		picker.planeBg1 = Scenes.Child<PackedSprite>(go, "planeBg1");
		picker.planeBg2 = Scenes.Child<PackedSprite>(go, "planeBg2");
		picker.planeBg3 = Scenes.Child<PackedSprite>(go, "planeBg3");
		for (int i = 1; i <= 3; i++)
		{
			Scenes.Button(go, "btn_Hero" + i, 2 * i - 4, 0, 0);
		}
		Scenes.Button(go, "btn_OK", 0, -3, 0);
		EngineLoop.AddAsset("Guide/GuideSelectHero", go);
	}

	[Fact]
	public void J06_TheMechGuideOnTheMapOpensThePickerAndSetsTheTappedMech()
	{
		// back in Main after the first level won: the prologue, first-time and level-1 guides done, not the mech guide
		server.State["Guide_state"] = 7;
		server.State["Level_star"]["1002"] = 0;
		server.State["Level_star"]["1003"] = 0;
		Scenes.GuidePrefabs();
		MechPickerPrefab();
		LogIn();
		new GameObject("GuideManager").AddComponent<GuideManager>();
		LevelPlane plane = null;
		GameObject goblin = null;
		EngineLoop.OnSceneLoad = name => { if (name == "Main") goblin = MainMap(out plane); };
		Loading.LoadLevelAsync("Main");
		// the guides' touch shield on the camera is off once the screen shows
		Run(() => goblin != null && PlaneManager.isCanTouch && Camera.main.cullingMask != 0 && Camera.main.collider == null);
		GuideHeroEquip guide = GuideManager.self.ghe;

		// on the map the guide's word, tapped away, opens the picker
		Scenes.Tap(goblin);
		Run(() => guide.hasMessageBoard);
		Scenes.TapCentre();
		Run(() => GuideSelectHero.self != null && GuideSelectHero.self.transform.localScale == Vector3.one);
		Transform picker = GuideSelectHero.self.transform;

		// OK does nothing before a mech is picked
		Scenes.Tap(picker.Find("btn_OK"));
		// the server, offering the first mech alone, refuses the third: the mech and the picker stay
		server.State["Init_mech"] = JsonNode.Parse("[1000]");
		ObjInfo before = MechNet.currentMechInfo;
		Scenes.Tap(picker.Find("btn_Hero3"));
		Scenes.Tap(picker.Find("btn_OK"));
		Run(() => Scenes.Sent(server, 4, 5) == 1 && !NetTransport.IsTiming());
		EngineLoop.Step();
		Assert.Same(before, MechNet.currentMechInfo);
		Assert.True(picker != null);
		Scenes.Tap(picker.Find("btn_Hero1"));
		Scenes.Tap(picker.Find("btn_OK"));
		Run(() => guide.hasMessageBoard);
		Assert.Equal(2, Scenes.Sent(server, 4, 5));
		Assert.Equal(1, (int)Scenes.LastSent(server, 4, 5)["Id"]);
		Assert.Equal(1000, MechNet.currentMechInfo.id);
		Assert.Contains(MechNet.currentMechInfo, MechNet.objInfoList);
		Assert.Equal(new[] { 1000, 0 }, Scenes.Ints(server.State["Mech"]));
		Assert.True(picker == null);

		// the guide's last word tapped away: the mech guide is done and saved
		Scenes.TapCentre();
		Run(() => Scenes.Sent(server, 2, 3) == 1);
		Assert.Equal(15, (int)Scenes.LastSent(server, 2, 3)["Guide_state"]);
		Assert.True(GuideManager.dicGuideState["heroEquip"]);
		Assert.True(GuideManager.self.ghe == null);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J08_BattleGoblinShowsTheMapAndAFlagOpensItsLevel()
	{
		LevelPlane plane = ShowTheMap();

		Assert.Equal(1, plane.curLevel);
		Assert.NotNull(plane.objMap1.renderer.sharedMaterial.mainTexture);
		// the played levels (1001-1003) and the first unplayed one can be tapped, the rest are shut
		Assert.Equal(new[] { true, true, true, true, false, false, false, false, false, false }, OpenFlags(plane));
		Assert.True(plane.levelButtons[0].starObj[2].activeSelf);
		Assert.False(plane.levelButtons[2].starObj[1].activeSelf);
		Assert.Equal(3, plane.objMap1.GetComponentsInChildren<PackedSprite>().Count(ps => ps.name == "Windmill"));
		Assert.True(PlaneManager.isCanTouch);

		Scenes.TapControl(plane.levelButtons[3].control);
		Run(() => LevelDetailPlane.self != null && PlaneManager.isCanTouch);

		Assert.Equal(1004, SelectLevel.li.id);
		Assert.True(LevelDetailPlane.self.levelDetailInfo.limitLessTm.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J08_APlayerPastArea2SeesArea3sPage()
	{
		foreach (int area in new[] { 1000, 2000 })
		{
			for (int id = area + 1; id <= area + 10; id++)
			{
				server.State["Level_star"][id.ToString()] = 3;
			}
		}
		LevelPlane plane = ShowTheMap();
		// and FunctionOpen has put the tips of area 3's locked skills on it
		Run(() => Object.FindObjectsOfType(typeof(LevelTip)).Length == 3);

		Assert.Equal(3, plane.curLevel);
		Assert.Equal("levelselect3", plane.objMap1.renderer.sharedMaterial.mainTexture.name);
		Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false }, OpenFlags(plane));

		Scenes.TapControl(plane.levelButtons[0].control);
		Run(() => LevelDetailPlane.self != null && PlaneManager.isCanTouch);
		Assert.Equal(3001, SelectLevel.li.id);
		// its row of LevelDetailInfo
		Assert.Equal(100, SelectLevel.li.threeStarExp);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J08_NoRunsLeftTodayShowsInfoBox9()
	{
		server.State["Level_limit"] = new JsonObject { ["1004"] = 0 };
		LogIn();
		Scenes.MainCamera();
		BoxPlane box = BuildBoxPlane();
		LevelPlane.isHellMode = false;
		LevelDetailPlane detail = OpenLevelDetail(1004);

		Scenes.Tap(detail.levelDetailInfo.btnGoOnTra.gameObject);

		Assert.True(box.infoPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(109), box.infoWordTm.text);
		Assert.False(detail.scrollPlane.activeSelf);
		Assert.DoesNotContain(server.Requests, r => r.mid == 2 && r.aid == 40);
	}

	/// <summary>Logged in with friend G:00000002 (the SDK's friend list, then the game's card of that friend from the
	/// server), on the map of "Main".</summary>
	void LogInWithAFriend()
	{
		// past the guides
		server.State["Guide_state"] = 0x1fff;
		LogIn();
		AddAFriend();
		LevelPlane.isHellMode = false;
		MainMap();
	}

	/// <summary>Friend G:00000002 alone in the friend list: the SDK's friend list, then the game's card of that friend from
	/// the server.</summary>
	static void AddAFriend()
	{
		FriendNet.friendInfoDic.Clear();
		Data.AddMomoInfo("{\"Id\":\"G:00000002\",\"Name\":\"Two\"}", FriendType.MomoFriend);
		FriendNet.GetPlayerInfo(new[] { "G:00000002" }, infos => FriendNet.friendInfoDic["G:00000002"].gameUserInfo = infos["G:00000002"]);
		Run(() => FriendNet.friendInfoDic["G:00000002"].gameUserInfo != null);
	}

	/// <summary>"Main"'s camera, guides, sounds and level-select screen.</summary>
	internal static void MainMap()
	{
		Scenes.MainCamera();
		new GameObject("GuideManager").AddComponent<GuideManager>();
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
		BuildLevelPlane();
	}

	/// <summary>The friend's row of the hire list that the level's detail screen shows on "Go on".</summary>
	static HireMechPLane FriendRow(int id)
	{
		LevelDetailPlane detail = OpenLevelDetail(id);
		Scenes.Tap(detail.levelDetailInfo.btnGoOnTra.gameObject);
		return detail.slidePlane.slideObjArr.Single().GetComponent<HireMechPLane>();
	}

	/// <summary>The hire list's battle button.</summary>
	internal static void BeginBattle()
	{
		Scenes.Tap(LevelDetailPlane.self.scrollPlane.transform.FindChild("PlaneBox/man_PLaneBox/btn_BeginBattle").gameObject);
	}

	[Fact]
	public void J09_HireAFriendsMechSendsItWithBeginPveAndItCoolsDown()
	{
		LogInWithAFriend();
		HireMechPLane row = FriendRow(1005);
		Assert.Equal("G:00000002", row.friendInfoSave.momoUserInfo.id);
		Assert.Equal(HireObjType.NoHire, row.currentObjType);

		Scenes.Tap(row.transform, LevelDetailPlane.self.slidePlane.slideCam);
		Assert.Equal(HireObjType.Hired, row.currentObjType);
		Assert.Same(FriendNet.friendInfoDic["G:00000002"], SelectLevel.employInfo);

		BeginBattle();
		Run(() => Application.loadedLevelName == "Level");
		JsonObject sent = Scenes.LastSent(server, 2, 40);
		Assert.Equal(1005, (int)sent["Level"]);
		Assert.Equal("G:00000002", (string)sent["EmployID"]);
		Assert.Equal((int)FriendType.MomoFriend, (int)sent["EmployClass"]);

		// back on the map the friend's row shows the hour it rests (Employ_wait), and a tap does not hire it
		Application.LoadLevel("Main");
		EngineLoop.Step();
		MainMap();
		row = FriendRow(1005);
		Assert.Equal(HireObjType.HireCoolDown, row.currentObjType);
		Assert.Equal("01:00", row.waitTimeTm.text);
		Scenes.Tap(row.transform, LevelDetailPlane.self.slidePlane.slideCam);
		Assert.Equal(HireObjType.HireCoolDown, row.currentObjType);

		// logged in again, the friend list's card of the friend shows it resting on the map
		Data.UpdateGameData();
		Run(() => NetworkRoutine.HasCompleteConnect() && PlaneManager.isCanTouch);
		Application.LoadLevel("Main");
		EngineLoop.Step();
		MainMap();
		Assert.Equal(HireObjType.HireCoolDown, FriendRow(1005).currentObjType);
	}

	[Fact]
	public void J09_AFriendStillRestingIsRefusedWithTheRestingBox()
	{
		LogInWithAFriend();
		BoxPlane box = BuildBoxPlane();
		// hired on another run since the client read its card
		server.State["Employ_end"] = new JsonObject { ["G:00000002"] = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600 };

		Scenes.Tap(FriendRow(1005).transform, LevelDetailPlane.self.slidePlane.slideCam);
		BeginBattle();
		Run(() => box.gameObject.activeSelf && PlaneManager.isCanTouch);
		Assert.True(box.infoPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(123), box.infoWordTm.text);
		Assert.Equal(60, (int)server.State["Phy_power"]);
		Assert.NotEqual("Level", Application.loadedLevelName);
	}

	/// <summary>The sweep dialog prefab (UISweep): the count list with its item, the cost and reward texts, the
	/// buttons and the level's number.</summary>
	internal static GameObject SweepDialogPrefab()
	{
		GameObject go = new GameObject("UISweep");
		go.SetActive(false);
		UISweep sweep = go.AddComponent<UISweep>();
		sweep.list = Scenes.Child<UIScrollList>(go, "list");
		sweep.itemObj = Scenes.Child<UIListItem>(go, "item").gameObject;
		sweep.txtSweepCost = Scenes.Child<SpriteText>(go, "txtSweepCost");
		sweep.txtSweepRewardExp = Scenes.Child<SpriteText>(go, "txtSweepRewardExp");
		sweep.txtSweepRewardGold = Scenes.Child<SpriteText>(go, "txtSweepRewardGold");
		sweep.btnClose = Scenes.Child<UIButton>(go, "btnClose");
		sweep.btnStart = Scenes.Child<UIButton>(go, "btnStart");
		sweep.btnSweep = Scenes.Child<UIButton>(go, "btnSweep");
		sweep.numctl = Scenes.Number(go, "numctl");
		EngineLoop.AddAsset("UISweep", go);
		return go;
	}

	/// <summary>The sweep dialog the level-detail screen's sweep button opens, after its first frame.</summary>
	internal static UISweep OpenSweep(GameObject sweepButton)
	{
		Scenes.Tap(sweepButton);
		EngineLoop.Step();
		return GameObject.Find("UISweep(Clone)").GetComponent<UISweep>();
	}

	[Fact]
	public void J17_SweepALevelUntilTheGemsRunOutThenStartIt()
	{
		server.State["Crystal"] = 3;
		LogIn();
		Scenes.MainCamera();
		BuildLevelPlane();
		LevelPlane.isHellMode = false;
		LevelDetailPlane detail = OpenLevelDetail(1001);
		detail.sweepPlanePrefabObj = SweepDialogPrefab();
		GameObject sweepButton = Scenes.Button(detail.levelDetailInfo.gameObject, "btn_Sweep", -2, -5, 0);

		// two sweeps of level 1001 (10 exp and 100 gold a sweep in the level table)
		UISweep sweep = OpenSweep(sweepButton);
		sweep.list.ScrollToItem(1, 0);
		Assert.Equal("Costs 20 power and 2 gems", sweep.txtSweepCost.Text);
		Assert.Equal("200", sweep.txtSweepRewardGold.Text);
		Scenes.TapControl(sweep.btnSweep);
		Run(() => Data.gem == 1);
		JsonObject sent = Scenes.LastSent(server, 2, 6);
		Assert.Equal(1001, (int)sent["Level"]);
		Assert.Equal(2, (int)sent["Sweep_num"]);
		Assert.Equal(60 - 20, PhysicalPowerNet.PhysicalPower);
		Assert.Equal(20000 + 200, Data.gold);
		Assert.Equal(20, Data.playerTotalExp);
		Assert.True(sweep == null);

		// one more with the last gem
		Scenes.TapControl(OpenSweep(sweepButton).btnSweep);
		Run(() => Data.gem == 0);
		Assert.Equal(20000 + 300, Data.gold);
		Assert.Equal(30, Data.playerTotalExp);

		// without gems the dialog offers no sweep; its start button starts the level as the screen's go-on does
		sweep = OpenSweep(sweepButton);
		Assert.False(sweep.btnSweep.controlIsEnabled);
		Scenes.TapControl(sweep.btnSweep);
		Scenes.TapControl(sweep.btnStart);
		Run(() => Application.loadedLevelName == "Level");
		Assert.Equal(2, Scenes.Sent(server, 2, 6));
		Assert.Equal(1001, (int)Scenes.LastSent(server, 2, 40)["Level"]);
	}

	[Fact]
	public void J17_TheDialogsStartOnALevelWithNoRunsLeftShowsInfoBox9()
	{
		server.State["Level_limit"] = new JsonObject { ["1004"] = 0 };
		LogIn();
		Scenes.MainCamera();
		BoxPlane box = BuildBoxPlane();
		new GameObject("GuideManager").AddComponent<GuideManager>();
		LevelPlane.isHellMode = false;
		LevelDetailPlane detail = OpenLevelDetail(1004);
		detail.sweepPlanePrefabObj = SweepDialogPrefab();

		Scenes.TapControl(OpenSweep(Scenes.Button(detail.levelDetailInfo.gameObject, "btn_Sweep", -2, -5, 0)).btnStart);
		EngineLoop.RunUntil(() => false, 1f);
		Assert.True(box.infoPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(109), box.infoWordTm.text);
		Assert.DoesNotContain(server.Requests, r => r.mid == 2 && r.aid == 40);
	}

	[Fact]
	public void J17_ASweepLowersTheRunsShownAndASweepOfMoreRunsThanAreLeftChangesNothing()
	{
		// level 1003 with 2 runs left today, opened from its flag
		server.State["Level_limit"] = new JsonObject { ["1003"] = 2 };
		LevelPlane plane = ShowTheMap();
		Scenes.TapControl(plane.levelButtons[2].control);
		Run(() => LevelDetailPlane.self != null && PlaneManager.isCanTouch);
		LevelDetailPlane detail = LevelDetailPlane.self;
		Assert.Equal("2", EndPlaneTests.Shown(detail.levelDetailInfo.numDayTimesNt));
		detail.sweepPlanePrefabObj = SweepDialogPrefab();

		// one sweep; its detail screen then shows 1 run
		Scenes.TapControl(OpenSweep(Scenes.Button(detail.levelDetailInfo.gameObject, "btn_Sweep", -2, -5, 0)).btnSweep);
		Run(() => Data.gem == 499);
		detail = OpenLevelDetail(1003);
		Assert.Equal("1", EndPlaneTests.Shown(detail.levelDetailInfo.numDayTimesNt));

		// a sweep of 2 is refused with box 9 and leaves the power, gems and gold as they were
		int power = PhysicalPowerNet.PhysicalPower, gold = Data.gold;
		detail.sweepPlanePrefabObj = SweepDialogPrefab();
		UISweep sweep = OpenSweep(Scenes.Button(detail.levelDetailInfo.gameObject, "btn_Sweep", -2, -5, 0));
		sweep.list.ScrollToItem(1, 0);
		Scenes.TapControl(sweep.btnSweep);
		BoxPlane box = RolePlane.self.boxPlaneScript;
		Run(() => box.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(109), box.infoWordTm.text);
		Assert.Equal(2, Scenes.Sent(server, 2, 6));
		Assert.Equal(power, PhysicalPowerNet.PhysicalPower);
		Assert.Equal(499, Data.gem);
		Assert.Equal(gold, Data.gold);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J44_WorldMapShowsRegionStarsAndLocksAndGoesBackToMain()
	{
		LogIn();
		Scenes.MainCamera();
		// the camera's mask as Main's ring kept it
		StaticFunctions.mainCameraLayer = Camera.main.cullingMask;
		LevelPlane.isHellMode = false;
		Data.slStep = 0;
		RolePlane.planeId = RolePlane.PlaneId.NIL;
		// RolePlane's bars, idle: the map asks them to open the current plane, none
		GameObject role = new GameObject("RolePlane");
		role.SetActive(false);
		RolePlane.self = role.AddComponent<RolePlane>();
		BigLevel map = BuildBigLevel();
		Run(() => PlaneManager.isCanTouch && Camera.main.cullingMask != 0);

		Assert.Equal(SCENE.selectlevel, Data.whichStep);
		// region 1 has 3 + 2 + 1 stars; level 1010 has none, so regions 2-8 show their unlock hint, not their stars
		Assert.True(map.spritDigit[0].IsHidden());
		Assert.Equal("6", map.spritDigit[1].GetCurAnim().name);
		for (int i = 1; i < 8; i++)
		{
			Assert.Equal(Vector3.zero, map.spritDigit[i * 2].transform.parent.localScale);
			Assert.Equal(Vector3.one, map.spriteUnlocks[(i - 1) * 2].transform.parent.localScale);
		}
		// a locked region does not open
		Scenes.TapControl(map.btnBigLevels[1]);
		Assert.False(map.isLeveling);
		Assert.Empty(EngineLoop.Exceptions);

		// RolePlane's back button on the map (Data.whichStep selectlevel, no plane open)
		map.BackUI();
		Run(() => Application.loadedLevelName == "Main");
		Assert.True(map == null);
	}
}
