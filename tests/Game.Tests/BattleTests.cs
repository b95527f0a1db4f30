// The battle ("Level") jobs J11-J16 and J18. The Level scene and the pool prefabs are engine assets that
// are not written: LevelScene builds the objects they hold, with the project's own components and the
// inspector fields the code reads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Compressors.LZMA;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>Logged in, then the level entered by enter: by default level 1001 with the persistent objects of the boot scene
	/// the battle uses, as LevelPlane.Battle does.</summary>
	protected void EnterLevel(System.Action enter = null, int guideState = 0x1fff)
	{
		// a player past the guides (unless told otherwise) and the unlock tips
		server.State["Guide_state"] = guideState;
		server.State["Unlock_state"] = int.MaxValue;
		// no guide holds the bottom buttons or the tower taps (the prologue's guide leaves them held)
		TowerSkillButton.SetStatuss(new int[8]);
		TouchManager.isLimitCombine = false;
		TouchManager.isLimitSell = false;
		LogIn();
		(enter ?? (() => Scenes.LoadLevel(1001)))();
		Run(() => Application.loadedLevelName == "Level" && Global.instance.goMap != null && !string.IsNullOrEmpty(UIButtonManager.ubm.txtWave.text));
	}

	public override void Dispose()
	{
		EngineLoop.OnSceneLoad = null;
		// the battle's static flags outlive the test
		Global.isPaused = false;
		Global.isEnd = false;
		Data.isUseGuest = false;
		StaticFunctions.isReplaying = false;
		MechSumProperty.SetFriendProperty(null);
		SelectLevel.employInfo = null;
		SelectLevel.employMechInfo = null;
		base.Dispose();
	}

	static void Drag(UIButton control, Vector3 devicePos)
	{
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.DRAG, devicePos = devicePos });
	}

	/// <summary>An arrow tower dragged from its button onto a cell (dragged towers show above the finger: released
	/// dragOffsetY below the cell).</summary>
	static void Build(int cell)
	{
		// a sideways drag starts a new tower each time
		UIButton arrow = GameObject.Find("ArrowTower1").GetComponent<TowerSkillButton>().thisUIButton;
		Drag(arrow, new Vector3(100f, 0f, 0f));
		Touch(PlaneGrid.gridPos[cell] - new Vector3(0f, Global.dragOffsetY, 0f));
	}

	/// <summary>A touch (down, a frame, up, a frame) at a world point.</summary>
	static void Touch(Vector3 world)
	{
		Scenes.TapScreen(Camera.main.WorldToScreenPoint(world));
	}

	/// <summary>A press on the hero, a move to the target, the release there (a frame each).</summary>
	static void DragHero(Hero hero, Vector3 target)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(hero.transform.position);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.mousePosition = Camera.main.WorldToScreenPoint(target);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	[Fact]
	public void J11_ATowerDraggedOntoAFreeCellCostsItsGoldAndSoldReturnsIt()
	{
		EnterLevel();
		int gear = Data.gear;
		Build(10);
		Assert.True(Global.placedTower.ContainsKey(10));
		Assert.DoesNotContain(10, PlaneGrid.freeSpace);
		Assert.Equal(gear - 10, Data.gear);

		// tap the tower, then sell and confirm
		Touch(PlaneGrid.gridPos[10]);
		Scenes.TapControl(UIButtonManager.ubm.btnTop1);
		Scenes.TapControl(UIButtonManager.ubm.btnTop1);
		Run(() => Data.gear == gear);
		Assert.False(Global.placedTower.ContainsKey(10));
		Assert.Contains(10, PlaneGrid.freeSpace);
	}

	[Fact]
	public void J13_TheOwnMechWalksWhereItIsDraggedBesideTheHiredOne()
	{
		// the hired mech 1000 comes with the level, as LevelButton.EnterLevel sets it
		EnterLevel(() =>
		{
			MechSumProperty.SetFriendProperty(new int[] { 1000, 1 });
			Scenes.LoadLevel(1001);
		});
		Hero hero = Global.instance.myHero;
		Assert.IsType<Hero2_1>(hero);
		Assert.IsType<Hero1_1>(Global.instance.friendHero);
		Assert.True(Global.instance.friendHero.isFriendHero);
		EngineLoop.Step();

		// press on the own mech, drag to the cell above, release there
		Vector3 target = hero.transform.position + new Vector3(0f, PlaneGrid.cellHeight, 0f);
		DragHero(hero, target);
		Assert.False(hero.isSelected);
		Assert.True(hero.IsMoving());
		Run(() => !hero.IsMoving());
		Assert.True(Vector2.Distance(hero.transform.position, target) < 0.05f);
	}

	[Fact]
	public void J13_TheOwnMechAttacksAMonsterThatComesInRange()
	{
		EnterLevel();
		Hero hero = Global.instance.myHero;
		List<string> attacks = new List<string>();
		hero.skeletonAnimation.state.Start += (state, track) =>
		{
			if (hero.stateMachine.CurrentState() == AttackMonsterState.Instance)
			{
				attacks.Add(state.GetCurrent(track).ToString());
			}
		};
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		// the mech waits at the top of the board, beside the path the wave walks down
		DragHero(hero, new Vector3(-2.1f, 0.9f, 0f));
		// about 25 s of play until the first monster is in range; no reply is awaited, so the frames run without a pause
		for (int i = 0; i < 1200 && attacks.Count == 0; i++)
		{
			EngineLoop.Step();
		}
		Assert.NotEmpty(attacks);
		Assert.Contains(attacks[0], new[] { "skill1", "skill3" });
		MonsterOne monster = hero.victim.mo;
		Assert.Equal("TuFu", monster.name);
		// the skill's hit event (Hero2_1.Event) deals the mech's damage: at once for skill1, 0.2 s later for skill3;
		// the blank skill ends in its first frame and the mech is idle again
		Run(() => monster.curHP < monster.allHP);
		Run(() => hero.stateMachine.CurrentState() == HeroIdleState.Instance);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J13_EveryMechsHeroPlaysEachOfItsSkillsWithoutAnException()
	{
		// a mech id of MechInfo (read as after Startup.Awake) for each hero class it reaches (Global.CreateHero's
		// Hero<kind + 1>_<star level>), two to a level: the own mech, set as the replay's start sets it, and the hired one, set
		// as LevelButton.EnterLevel sets it
		StaticFunctions.InitCacheUrl();
		// the power of sixteen runs of 1001
		server.State["Phy_power"] = 160;
		List<int> ids = new List<int>();
		List<string> classes = new List<string>();
		foreach (int id in MechInfo.self.mechInfoDic.Keys)
		{
			ObjInfo mech = new ObjInfo(id);
			string name = "Hero" + (mech.objIndex + 1) + "_" + mech.starLevel;
			if (typeof(Hero).Assembly.GetType(name) != null && !classes.Contains(name))
			{
				classes.Add(name);
				ids.Add(id);
			}
		}
		// the skills of each hero class not yet started
		Dictionary<string, List<string>> unplayed = new Dictionary<string, List<string>>();
		for (int i = 0; i < ids.Count; i += 2)
		{
			int own = ids[i], hired = ids[i + 1];
			System.Action mechs = () =>
			{
				MechNet.currentMechInfo = new ObjInfo(own, 0);
				MechNet.ComputeCurrentMechProperty();
				MechSumProperty.SetFriendProperty(new int[] { hired, 0 });
			};
			if (i == 0)
			{
				EnterLevel(() => { mechs(); Scenes.LoadLevel(1001); });
			}
			else
			{
				// paused and restarted: the level is built anew with the next two
				mechs();
				UIButtonManager before = UIButtonManager.ubm;
				Scenes.TapControl(GameObject.Find("Pause").GetComponent<UIButton>());
				Run(() => Pause.self != null);
				TapPause("btn_Restart");
				Run(() => UIButtonManager.ubm != before && Global.instance.friendHero != null);
			}
			Hero[] heroes = { Global.instance.myHero, Global.instance.friendHero };
			foreach (Hero hero in heroes)
			{
				List<string> skills = hero.skeletonAnimation.skeleton.Data.Animations.ConvertAll(a => a.name).FindAll(n => n.StartsWith("skill"));
				unplayed[hero.GetType().Name] = skills;
				hero.skeletonAnimation.state.Start += (state, track) => skills.Remove(state.GetCurrent(track).ToString());
			}
			// both dragged onto the path, where a monster of the first wave's kind comes on a lane as the waves pick it, level
			// with them, while fewer than four are on the board; at most 600 s of play (a level takes 8 s on average; the rarest
			// skills, Hero4_4's and Hero4_5's third, took up to 200 s). They are dragged once the first wave's button shows, as a
			// player would (by then their effects are loaded), and no hero's skill holds them still (Hero10's first)
			Run(() => Director.instance.isShowPreButton && Hero.isCanMove);
			DragHero(heroes[0], new Vector3(-2.45f, 0.5f, 0f));
			DragHero(heroes[1], new Vector3(-2.1f, 0.5f, 0f));
			for (int f = 0; f < 18000 && System.Array.Exists(heroes, h => unplayed[h.GetType().Name].Count > 0); f++)
			{
				if (Global.monsterNumOnGrand < 4)
				{
					Director.instance.CreateMonster("1_TuFu", Global.instance.GetPathName(1, 0), 0.43f);
				}
				EngineLoop.Step();
			}
		}
		// every hero class of the code
		Assert.Equal(System.Array.FindAll(typeof(Hero).Assembly.GetTypes(), t => t.IsSubclassOf(typeof(Hero)) && t.Name.Contains('_')).Length, unplayed.Count);
		Assert.All(unplayed, hero => Assert.Empty(hero.Value));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J05_Level1002sGuideTeachesTheMechOnceItIsReadyAndEndsAtTheWaveStart()
	{
		// every guide done but level 1002's (bit 4); the boot scene's tap effect holds the guide's board
		Scenes.GuidePrefabs();
		Scenes.TapEffectAt(Vector3.zero);
		EnterLevel(() => Scenes.LoadLevel(1002), 0x1fff & ~(1 << 4));
		GuideLevel2 guide = GuideManager.self.gl2;
		Hero hero = Global.instance.myHero;

		// the word on the mech once it is ready, tapped away; the mech dragged onto cell 19 as the finger shows
		Run(() => guide.hasMessageBoard);
		Scenes.TapCentre();
		DragHero(hero, PlaneGrid.gridPos[19]);
		Run(() => guide.hasMessageBoard);
		Assert.Equal(19, PlaneGrid.AtWhichIndex(hero.transform.position));
		Assert.False(Global.isMonsterPause);
		// "Well done", tapped away; the wave's start button pressed ends the guide
		Scenes.TapCentre();
		Run(() => Director.instance.preButtons.Count > 0 && Director.instance.preButtons[0].activeSelf);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		Run(() => Scenes.Sent(server, 2, 3) == 1);
		Assert.Equal(0x1fff, (int)Scenes.LastSent(server, 2, 3)["Guide_state"]);
		Assert.Null(GuideManager.self.gl2);
	}

	[Fact]
	public void J05_Level1004sGuideFromItsFlagHiresTheSampleHelperAndSavesTheLevel4Bit()
	{
		// every guide done but the helper's (bit 5) and level 1004's (bit 6), 1003 won: "Main" has the helper's guide, which
		// puts the flag guide's finger on level 1004's flag
		Scenes.GuidePrefabs();
		Scenes.TapEffectAt(Vector3.zero);
		EnterLevel(() =>
		{
			new GameObject("GuideManager").AddComponent<GuideManager>();
			new GameObject("Global").AddComponent<Global>();
			LevelPlane plane = null;
			GameObject goblin = null;
			EngineLoop.OnSceneLoad = name => { if (name == "Main") goblin = LevelEntryTests.MainMap(out plane); else LevelScene.Build(); };
			Application.LoadLevel("Main");
			Run(() => plane != null && PlaneManager.isCanTouch && Camera.main.cullingMask != 0 && Camera.main.collider == null);
			Scenes.Tap(goblin);
			Run(() => GuideManager.self.gf != null && GuideManager.self.gf.isArrowOnFlag);
			Scenes.TapControl(plane.levelButtons[3].control);
			Run(() => LevelDetailPlane.self != null && PlaneManager.isCanTouch);

			// "Go on" lists the sample helper, a 7-star mech of kind 2, with the guide's word; tapped away, the helper hired
			Scenes.Tap(LevelDetailPlane.self.levelDetailInfo.btnGoOnTra.gameObject);
			GuideFriendHero guide = GuideManager.self.gfh;
			Run(() => guide.hasMessageBoard);
			HireMechPLane row = LevelDetailPlane.self.slidePlane.slideObjArr.Single().GetComponent<HireMechPLane>();
			Assert.Equal(LevelDetailPlane.testID, row.friendInfoSave.momoUserInfo.id);
			Scenes.TapCentre();
			// the row tapped once the finger shows on it (the guide has then brought the list in front of its shield)
			SlidePlane list = LevelDetailPlane.self.slidePlane;
			Run(() => list.dragCol.center.z < 0);
			Scenes.Tap(row.transform, list.slideCam);
			Assert.Equal(1026, SelectLevel.employMechInfo[0]);
			LevelEntryTests.BeginBattle();
		}, 0x1fff & ~(3 << 5));
		Assert.Equal(1004, SelectLevel.li.id);
		Assert.IsType<Hero3_5>(Global.instance.friendHero);

		// GuideLevel4's word once the helper is ready, tapped away: both bits saved
		GuideLevel4 level4 = GuideManager.self.gl4;
		Run(() => level4.hasMessageBoard);
		Assert.Equal("战友们的机甲也可任你操作", GameObject.Find("TextMessage(Clone)").GetComponentInChildren<TextMesh>().text);
		Scenes.TapCentre();
		Run(() => Scenes.Sent(server, 2, 3) == 2);
		Assert.Equal(0x1fff, (int)Scenes.LastSent(server, 2, 3)["Guide_state"]);
		Assert.Null(GuideManager.self.gl4);
		Assert.False(FriendNet.friendInfoDic.ContainsKey(LevelDetailPlane.testID));
	}

	[Fact]
	public void J14_AFireBallDroppedOnTheMonstersKillsThemAndStartsTheCooldown()
	{
		EnterLevel();
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		Run(() => Global.monsterNumOnGrand == 5);
		MonsterOne monster = (MonsterOne)Object.FindObjectsOfType(typeof(MonsterOne))[0];

		// skill slot 1 holds the FireBall (Skill_equiped "123"); it is dragged onto the monster
		TowerSkillButton fireBall = GameObject.Find("FireBall").GetComponent<TowerSkillButton>();
		Drag(fireBall.thisUIButton, new Vector3(0f, 100f, 0f));
		Touch(monster.transform.position);
		Assert.Equal(1, Global.instance.skillUserDic[201]);
		Assert.True(fireBall.isCooling);
		Assert.Equal((int)ConfigInfo.config.ToFloat("FireBall_CD"), fireBall.showValue);
		// 100 magic damage against 66 life (60, raised for level 1-1)
		Run(() => monster.isDie);
	}

	[Fact]
	public void J11_ThreeTowersInARowCombineIntoTheNextLevelAndFillThePower()
	{
		EnterLevel();
		Build(10);
		Build(11);
		Build(18);
		Assert.Equal(3, Global.placedTower[10].GetComponent<TowerManager2>().willCombineNumber);

		// a tap on one of them combines the three on its cell
		Touch(PlaneGrid.gridPos[10]);
		Run(() => Global.placedTower.ContainsKey(10) && Global.placedTower[10].name == "ArrowTower2");
		Assert.False(Global.placedTower.ContainsKey(11));
		Assert.False(Global.placedTower.ContainsKey(18));
		Assert.Contains(18, PlaneGrid.freeSpace);
		Assert.Equal(1f / 3f, UIButtonManager.ubm.progressBar_Yellow.Value, 3);
		Assert.False(UIButtonManager.ubm.powerButton.controlIsEnabled);
	}

	[Fact]
	public void J11_ThreeLevelThreeTowersCombineIntoTheChosenBranch()
	{
		EnterLevel();
		// the power bar spent twice: the buttons build level-3 towers
		UIButtonManager.ubm.ChangeTowerLevels();
		UIButtonManager.ubm.ChangeTowerLevels();
		Build(10);
		Build(11);
		Build(18);
		Assert.Equal("ArrowTower3", Global.placedTower[10].name);

		// a tap on one shows the two branches; the second is chosen
		Touch(PlaneGrid.gridPos[10]);
		Assert.Same(Global.placedTower[10].GetComponent<TowerManager2>(), UIButtonManager.ubm.tmBranch);
		Scenes.TapControl(UIButtonManager.ubm.btnTop2);
		Run(() => Global.placedTower.ContainsKey(10) && Global.placedTower[10].name == "ArrowTower42");
		Assert.Equal(2, Global.placedTower[10].GetComponent<TowerManager2>().branch);
		Assert.Equal(4, Global.placedTower[10].GetComponent<TowerManager2>().level);
		Assert.False(Global.placedTower.ContainsKey(11));
	}

	[Fact]
	public void J14_AFullPowerBarRaisesTheTowerButtonsALevel()
	{
		EnterLevel();
		// three combines of three level-1 towers fill the bar (off the mechs' cells 42 and 43)
		foreach (int cell in new[] { 10, 26, 58 })
		{
			Build(cell);
			Build(cell + 1);
			Build(cell + 8);
			Touch(PlaneGrid.gridPos[cell]);
			Run(() => Global.placedTower[cell].name == "ArrowTower2");
		}
		Assert.True(UIButtonManager.ubm.powerButton.controlIsEnabled);

		UIButtonManager.ubm.ChangeTowerLevels();
		Assert.Equal(2, Global.curLevel);
		Assert.Equal("ArrowTower2", GameObject.Find("ArrowTower1").GetComponent<TowerSkillButton>().ti.name);
		Assert.Equal(0f, UIButtonManager.ubm.progressBar_Yellow.Value);
		Assert.False(UIButtonManager.ubm.powerButton.controlIsEnabled);
	}

	/// <summary>A tap on a button of the pause plane through the UI camera.</summary>
	static void TapPause(string button)
	{
		Scenes.Tap(Pause.self.transform.FindChild(button), UIButtonManager.ubm.camera);
	}

	[Fact]
	public void J15_SpeedUpDoublesTimeAndPauseStopsTheBattleUntilContinueRestartOrReturn()
	{
		EnterLevel();
		UIButton speedUp = GameObject.Find("SpeedUp").GetComponent<UIButton>();
		UIButton pause = GameObject.Find("Pause").GetComponent<UIButton>();
		// speed-up opens with level 1005 won
		Scenes.TapControl(speedUp);
		Assert.Equal(1f, Time.timeScale);
		Data.levelStarInfo[1005] = 1;
		Scenes.TapControl(speedUp);
		Assert.Equal(2f, Time.timeScale);
		Scenes.TapControl(speedUp);
		Assert.Equal(1f, Time.timeScale);

		// pause: the pause plane over the stopped battle, whose board takes no touches
		Scenes.TapControl(pause);
		Run(() => Pause.self != null);
		Assert.True(Global.isPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(TouchManager.instance.canHit);

		// continue: the plane goes, time and the board's touches come back
		TapPause("btn_Continue");
		Assert.True(Pause.self == null);
		Assert.False(Global.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(TouchManager.instance.canHit);

		// paused again, restart: begin_pve, then the level loads anew and runs
		Scenes.TapControl(pause);
		Run(() => Pause.self != null);
		UIButtonManager before = UIButtonManager.ubm;
		TapPause("btn_Restart");
		Run(() => Scenes.Sent(server, 2, 40) == 1);
		Run(() => UIButtonManager.ubm != before && UIButtonManager.ubm != null && !string.IsNullOrEmpty(UIButtonManager.ubm.txtWave.text));
		Assert.Equal(1001, (int)Scenes.LastSent(server, 2, 40)["Level"]);
		Assert.False(Global.isPaused);
		Assert.Equal(1f, Time.timeScale);

		// paused again, return and OK on "Leave this battle?" (box 21): end_pve with -1 stars, then "Main" with time running
		BoxPlane box = Scenes.Hub(new Vector3(0f, 0f, -10f)).boxPlaneScript;
		Scenes.TapControl(GameObject.Find("Pause").GetComponent<UIButton>());
		Run(() => Pause.self != null);
		TapPause("btn_Return");
		Scenes.Tap(box.selectPlaneObj.transform.FindChild("btn_SelectOk"), TapEffect.self.cam);
		EngineLoop.OnSceneLoad = name => { if (name == "Main") Scenes.MainCamera(); };
		Run(() => Application.loadedLevelName == "Main");
		Assert.Equal(-1, (int)Scenes.LastSent(server, 2, 41)["Star"]);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J18_AReplayedTowerPlacementAppearsOnItsCellAtItsTime()
	{
		// a player past the guides and the unlock tips, started and logged in up to "Main"; the debug boot scene holds
		// ReplayInit on the Startup object, whose buttons show over every scene
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = int.MaxValue;
		TowerSkillButton.SetStatuss(new int[8]);
		LevelPlane.isHellMode = false;
		EngineLoop.OnSceneLoad = name =>
		{
			if (name == "Main") Scenes.MainCamera();
			if (name == "Level") LevelScene.Build();
		};
		StartGame();
		GameObject.Find("Startup").AddComponent<ReplayInit>();

		// the replay where InitData unpacks it (replay_csv.zip, packed with LZMA in the 7-Zip SDK's layout: the properties,
		// the unpacked length, the data) into the text ReadText reads (encrypted): the header, then CreateTower (9) of
		// ArrowTower1 (id 11) on cell 10 under hash key 77, 3 s from now (replay times count from the start:
		// StaticFunctions.replayStartTime stays 0)
		int at = (int)Time.time + 3;
		byte[] text = System.Text.Encoding.UTF8.GetBytes(StaticFunctions.Encrypt(
			"{\"mapID\":1001,\"skillEquipInfo\":[1,2,3],\"mechInfo\":[1010,0,0,0]}\n9;" + at + ";10;11;77\n"));
		MemoryStream packed = new MemoryStream();
		// the cache folder, which the config downloads make
		Directory.CreateDirectory(StaticFunctions.fileUrl);
		using (FileStream zip = File.Create(Application.persistentDataPath + "/replay_csv.zip"))
		{
			using (LzmaStream lzma = new LzmaStream(LzmaEncoderProperties.Default, false, packed))
			{
				lzma.Write(text, 0, text.Length);
				zip.Write(lzma.Properties, 0, 5);
			}
			zip.Write(System.BitConverter.GetBytes((long)text.Length), 0, 8);
			zip.Write(packed.ToArray(), 0, (int)packed.Length);
		}

		// a click on "play" (GUI's rectangle 0, 0, 200, 200 from the top left) starts the replay and leaves the start
		Scenes.TapScreen(new Vector3(100f, Screen.height - 100f, 0f));
		Run(() => Application.loadedLevelName == "Level" && Global.instance.goMap != null && !string.IsNullOrEmpty(UIButtonManager.ubm.txtWave.text));
		Assert.True(StaticFunctions.isReplaying);
		Assert.Equal(1010, MechNet.currentMechInfo.id);
		Assert.True(Data.isUseGuest);
		Assert.True(Startup.self == null);

		// the Level scene's player of the replay
		new GameObject("PlayReplay").AddComponent<PlayReplay>();
		Assert.True(Time.time < at);
		EngineLoop.Step();
		Assert.False(Global.placedTower.ContainsKey(10));
		Run(() => Global.placedTower.ContainsKey(10));
		Assert.True(Time.time > at);
		Assert.Equal("ArrowTower1", Global.placedTower[10].name);
		Assert.Same(Global.placedTower[10].GetComponent<TowerManager2>(), StaticFunctions.table[77]);
		Assert.DoesNotContain(10, PlaneGrid.freeSpace);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J16_AllWavesClearedSendsEndPveWithThreeStars()
	{
		EnterLevel();
		Global.isSpawnOver = true;
		Run(() => server.Requests.Exists(r => r.mid == 2 && r.aid == 41));
		string json = server.Requests.Find(r => r.mid == 2 && r.aid == 41).json;
		Assert.Contains("1001", json);
		Assert.Equal(3, VictoryNet.starNum);
		Assert.True(Global.isEnd);
	}

	[Fact]
	public void J16_TheLastLifeLostEndsInTheDefeatPath()
	{
		EnterLevel();
		Data.isUseGuest = true;
		Player.instance.SetLife(Player.instance.life);
		Assert.Equal("0", UIButtonManager.ubm.txtLife.text);
		Run(() => Global.isEnd);
		Assert.Equal(EndPlane.ShowEndPlane.PVE_DEFEAT_PLANE, EndPlane.showPlane);
	}

	[Fact]
	public void J12_AWaveOfTheWaveFileSpawnsItsMonstersOnTheirPath()
	{
		EnterLevel();
		Assert.Equal(SCENE.battle, Data.whichStep);
		Assert.Equal("0/3", UIButtonManager.ubm.txtWave.text);
		// the early-call button of route A1 comes after 1 s; tapping it starts wave 1
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		Run(() => Global.monsterNumOnGrand == 5);
		Assert.Equal("1/3", UIButtonManager.ubm.txtWave.text);
		MonsterOne monster = (MonsterOne)Object.FindObjectsOfType(typeof(MonsterOne))[0];
		Assert.Equal("TuFu", monster.name);
		Assert.Equal("A1_", monster.pathname.Substring(0, 3));
		// its health grows by the config's monsterBloodAddPer for each level of the area: 60 × (1 + 1 × 0.1) at 1-1
		Assert.Equal(66, monster.allHP);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J12_AChallengeSweptToWave40SpawnsTheMonstersOfItsTwentiethWave()
	{
		// the first normal challenge's best wave: its sweep starts at 40 (the best rounded down to 20s)
		server.State["Chl_wave"][0] = 44;
		EnterLevel(() =>
		{
			// the digits' pool, the challenge screen's main camera, then its sweep of the first normal challenge
			NumControlText.InitSceneObj();
			Scenes.BattleBootObjects();
			Scenes.MainCamera();
			LevelPlane.isHellMode = false;
			ChallengeNet.challengeKind = ChallengeKind.NORMAL;
			ChallengeNet.employFriendInfo = null;
			ChallengePlane.nowSelectLevel = 0;
			ChallengeNet.SkipChallenge(ChallengePlane.nowSelectLevel);
		});
		Assert.Equal("40", UIButtonManager.ubm.txtWave.text);
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		// the 20 waves of wave_1_11 repeat: wave 40 is its wave 20, twelve LieHu
		Run(() => Global.monsterNumOnGrand == 12);
		Assert.Equal("LieHu", Object.FindObjectsOfType(typeof(MonsterOne))[0].name);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>The monster images of the tips on the board.</summary>
	static List<string> TipImages()
	{
		List<string> images = new List<string>();
		foreach (Tip tip in Object.FindObjectsOfType(typeof(Tip)))
		{
			foreach (SimpleSprite image in tip.GetComponentsInChildren<SimpleSprite>())
			{
				images.Add(image.renderer.material.mainTexture.name);
			}
		}
		return images;
	}

	[Fact]
	public void J12_Level1010sBossComesWithItsTipOnceAndItsKillGivesTheBossGear()
	{
		EnterLevel(() => Scenes.LoadLevel(1010));
		Run(() => Director.instance.isShowPreButton);
		Director.instance.preButtons[0].GetComponent<PreButton>().ButtonPress();
		// the boss the level's detail names follows the wave's five TuFu, with its tip on the board
		MonsterOne boss = null;
		Run(() => (boss = (MonsterOne)System.Array.Find(Object.FindObjectsOfType(typeof(MonsterOne)), m => m.name == "DaShaGuai")) != null);
		Run(() => TipImages().Contains("DaShaGuai_Image_Right"));
		// another one brings no second tip
		Director.instance.CreateMonster("1_DaShaGuai", Global.instance.GetPathName(1, 0));
		EngineLoop.RunUntil(() => false, 1f);
		Assert.Single(TipImages(), "DaShaGuai_Image_Right");

		// its last hit (as a tower's arrow gives it) pays its gear and the boss's
		int gear = Data.gear;
		Assert.True(boss.ApplyDamage(boss.curHP, DamageType.pureDamage, DieStyle.dogmeat));
		Assert.Equal(gear + boss.monsterGear + ConfigInfo.monsterGearNumber, Data.gear);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J12_EveryLevelTheListsOfferHasItsWavesWithItsBossesAndItsThreeStarReward()
	{
		// as Startup.Awake does before anything reads a file
		StaticFunctions.InitCacheUrl();
		List<int> missing = new List<int>();
		foreach (bool hell in new[] { false, true })
		{
			foreach (LevelInfo level in hell ? SelectLevel.levelList_hell : SelectLevel.levelList)
			{
				// hell mode's pages above 4 show their flags closed (LevelPlane.cs:257); their challenge is offered
				if (hell && level.bigLevel > 4 && level.smallLevel < 11) continue;
				// the wave file Global.LoadWaves reads, with the bosses the detail plane names; the prologue (0) and the
				// eleventh level have no detail plane
				string waves = StaticFunctions.ReadText((hell ? "wavehell_" : "wave_") + level.bigLevel + "_" + level.smallLevel + ".txt");
				if (waves == null || level.smallLevel % 11 != 0 && level.threeStarExp == 0
					|| level.bossNames != null && !System.Array.TrueForAll(level.bossNames, boss => waves.Contains("_" + boss + ";")))
				{
					missing.Add(hell ? -level.id : level.id);
				}
			}
		}
		Assert.Empty(missing);
	}
}

/// <summary>The objects of the "Level" scene and of the pools' prefabs, as the scene holds them.</summary>
public static class LevelScene
{
	public static void Build()
	{
		List<GameObject> all = new List<GameObject>();

		GameObject cam = New("Main Camera", all);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.AddComponent<ScreenFit>();

		// the board: PlaneGrid and the plane the touches hit (layer "Plane")
		GameObject grid = New("PlaneGrid", all);
		grid.AddComponent<PlaneGrid>();
		GameObject plane = New("Plane", all);
		plane.layer = LayerMask.NameToLayer("Plane");
		plane.AddComponent<BoxCollider>().size = new Vector3(6f, 8f, 0.1f);

		BuildUI(all);

		New("Director", all).AddComponent<Director>().preButtons = new List<GameObject>();
		New("Player", all).AddComponent<Player>();
		New("TouchManager", all).AddComponent<TouchManager>();
		New("MonsterManager", all).AddComponent<MonsterManager>();
		New("EffectManager", all).AddComponent<EffectManager>();
		New("TipManager", all).AddComponent<TipManager>();

		BuildPrefabs();

		foreach (GameObject go in all)
		{
			go.SetActive(true);
		}
	}

	static void BuildUI(List<GameObject> all)
	{
		GameObject ui = New("UIButtonManager", all);
		ui.AddComponent<Camera>();
		ui.AddComponent<SpriteManager>();
		UIButtonManager ubm = ui.AddComponent<UIButtonManager>();
		ubm.SM = ui.GetComponent<SpriteManager>();
		ubm.pauseBackground = Scenes.Child<PackedSprite>(ui, "pauseBackground");
		ubm.spriteSpeedStatus = Scenes.Child<PackedSprite>(ui, "spriteSpeedStatus");
		ubm.txtGear = Scenes.Child<TextMesh>(ui, "txtGear");
		ubm.txtLife = Scenes.Child<TextMesh>(ui, "txtLife");
		ubm.txtWave = Scenes.Child<TextMesh>(ui, "txtWave");
		// the digits of a challenge's wave and point numbers
		ubm.nctWave = Scenes.Number(ui, "nctWave");
		ubm.monsterPointNt = Scenes.Number(ui, "monsterPointNt");
		ubm.trChallengeReward = Scenes.Child<Transform>(ui, "trChallengeReward");
		ubm.trTop = Scenes.Child<Transform>(ui, "trTop");
		ubm.trBottom = Scenes.Child<Transform>(ui, "trBottom");
		ubm.trLeftBoard = Scenes.Child<Transform>(ui, "trLeftBoard");
		ubm.trLevelFeature = Scenes.Child<Transform>(ui, "trLevelFeature");
		ubm.topIcons = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			ubm.topIcons[i] = Scenes.Child<Transform>(ubm.trTop.gameObject, "topIcon" + i);
		}
		ubm.bottomButtons = new Transform[8];
		for (int i = 0; i < 8; i++)
		{
			ubm.bottomButtons[i] = Scenes.Child<Transform>(ubm.trBottom.gameObject, "bottom" + i);
		}
		ubm.powerButton = Scenes.Child<UIButton>(ui, "powerButton");
		// the power button waits for a full bar (Global.AddPower)
		ubm.powerButton.controlIsEnabled = false;
		ubm.powerLock = Scenes.Child<PackedSprite>(ui, "powerLock");
		ubm.powerLevel = Scenes.Child<PackedSprite>(ui, "powerLevel");
		ubm.progressBar_Green = Scenes.Child<UIProgressBar>(ui, "progressBar_Green");
		ubm.progressBar_Yellow = Scenes.Child<UIProgressBar>(ui, "progressBar_Yellow");
		ubm.trGearSprite = Scenes.Child<Transform>(ui, "trGearSprite");

		// the speed-up and pause buttons
		foreach (string name in new[] { "SpeedUp", "Pause" })
		{
			UIButton button = Scenes.Child<UIButton>(ui, name);
			button.scriptWithMethodToInvoke = ubm;
			button.methodToInvoke = name + "_Press";
		}

		// the pause plane prefab and its buttons; made at z -4 before the UI camera, nearer than the touch blocker the
		// pause puts 2 before it (StaticFunctions.AddCollider)
		ui.transform.position = new Vector3(0f, 0f, -5f);
		GameObject pause = new GameObject("PausePlane");
		pause.SetActive(false);
		pause.AddComponent<Pause>().unloadArrMat = new Material[0];
		string[] buttons = { "btn_Continue", "btn_Restart", "btn_Return", "btn_Music", "btn_Sound" };
		for (int i = 0; i < buttons.Length; i++)
		{
			Scenes.Button(pause, buttons[i], i - 2f, 0f, 0f);
		}
		EngineLoop.AddAsset("PausePlane", pause);
		ubm.pausePlaneObj = pause;

		// the sell/branch button prefab: a UIButton with its sprite as last child
		GameObject top = New("TopButton", all);
		top.AddComponent<UIButton>();
		Scenes.Child<PackedSprite>(top, "sprite");
		ubm.topPrefab = top;

		// the bottom bar: towers "1".."3", skills "4".."6"
		for (int i = 1; i <= 6; i++)
		{
			GameObject b = New(i.ToString(), all);
			b.transform.parent = ubm.bottomButtons[i - 1];
			TowerSkillButton tsb = b.AddComponent<TowerSkillButton>();
			tsb.thisUIButton = b.AddComponent<UIButton>();
			tsb.sprite = Scenes.Child<PackedSprite>(b, "sprite");
			tsb.spriteCooling = Scenes.Child<PackedSprite>(b, "spriteCooling");
			tsb.spriteLock = Scenes.Child<PackedSprite>(b, "spriteLock");
			tsb.spriteFlash = Scenes.Child<PackedSprite>(b, "spriteFlash");
			tsb.txtValue = Scenes.Child<TextMesh>(b, "txtValue");
		}
	}

	/// <summary>Each pool's prefab, the asset Resources.Load finds under the pool's name.</summary>
	static void BuildPrefabs()
	{
		List<GameObject> prefabs = new List<GameObject>();
		GameObject effect = New("ActionEffect", prefabs);
		effect.AddComponent<ActionEffect>().sprite = effect.AddComponent<PackedSprite>();

		GameObject tip = New("Tip", prefabs);
		Tip t = tip.AddComponent<Tip>();
		t.bc = tip.AddComponent<BoxCollider>();
		t.sprite = tip.AddComponent<PackedSprite>();
		New("SimpleSprite", prefabs).AddComponent<SimpleSprite>();
		// the hint's words (StaticFunctions.ShowMessage_Routine)
		New("Guide/SimpleSprite", prefabs).AddComponent<SimpleSprite>();
		// the line of Hero8's third skill (bundle Effects/FX_Hero8_2_skill3_line2), a sprite whose width it reads
		New("FX_Hero8_2_skill3_line2", prefabs).AddComponent<PackedSprite>();

		GameObject tower = New("Tower", prefabs);
		tower.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
		ArrowTower at = tower.AddComponent<ArrowTower>();
		at._transform = tower.transform;
		at.childImage = Scenes.Child<Transform>(tower, "Image").gameObject;
		at.animSprite = Scenes.Child<PackedSprite>(at.childImage, "animSprite");
		at.attackRangeSprite = Scenes.Child<PackedSprite>(tower, "attackRangeSprite");
		at.trFirePoint = Scenes.Child<Transform>(tower, "trFirePoint");
		at.trBottomCenter = Scenes.Child<Transform>(tower, "trBottomCenter");
		// no branch yet (a pooled tower is reset to 0 on despawn; the combine reads 0 as none)
		at.branch = 0;

		GameObject projectile = New("Projectile", prefabs);
		projectile.AddComponent<Projectile>().sprite = projectile.AddComponent<PackedSprite>();

		GameObject damageNum = New("DamageNum", prefabs);
		damageNum.AddComponent<DamageNum>().textMesh = damageNum.AddComponent<TextMesh>();

		GameObject preButton = New("PreButton", prefabs);
		preButton.AddComponent<PreButton>();

		// the gear a monster may drop, flown to the gear counter
		GameObject gear = New("Gear", prefabs);
		Gear g = gear.AddComponent<Gear>();
		g.displayAnim = gear.AddComponent<Animation>();
		g.gearPs = Scenes.Child<PackedSprite>(gear, "gear");
		g.gearObj = g.gearPs.gameObject;

		// every hero class the mechs of MechInfo reach (Hero1_1 to Hero4_5, Hero5_1 to Hero8_3, Hero10_4 and _5), each with the
		// skills its Attack plays (Hero2_1 plays its second band as skill3, Hero10 never its empty second and third bands but
		// skill3 once when ready, Hero5 skill3 as it lays an egg) and the bones it reads
		HeroPrefab<Hero1_1>(prefabs, "idle", "run", "skill1", "skill2");
		HeroPrefab<Hero1_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero1_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero2_1>(prefabs, "idle", "run", "skill1", "skill3");
		HeroPrefab<Hero2_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero2_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3", "skill4");
		HeroPrefab<Hero3_1>(prefabs, "idle", "run", "skill1", "skill2");
		HeroPrefab<Hero3_2>(prefabs, "idle", "run", "skill1", "skill2");
		HeroPrefab<Hero3_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3", "skill4");
		HeroPrefab<Hero4_1>(prefabs, "idle", "run", "skill1", "skill2", "skill3").bones.Add(new Spine.BoneData("R_hand", null));
		HeroPrefab<Hero4_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero4_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3").bones.Add(new Spine.BoneData("R_foot", null));
		HeroPrefab<Hero1_4>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero1_5>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero2_4>(prefabs, "idle", "run", "skill1", "skill2", "skill3", "skill4");
		HeroPrefab<Hero2_5>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero3_4>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero3_5>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		Bones(HeroPrefab<Hero4_4>(prefabs, "idle", "run", "skill1", "skill2", "skill3", "skill4"), "R_foot");
		Bones(HeroPrefab<Hero4_5>(prefabs, "idle", "run", "skill1", "skill2", "skill3", "skill4"), "R_foot");
		HeroPrefab<Hero5_1>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero5_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		HeroPrefab<Hero5_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3");
		Bones(HeroPrefab<Hero6_1>(prefabs, "idle", "run", "skill1", "skill2"), "01", "02", "03");
		Bones(HeroPrefab<Hero6_2>(prefabs, "idle", "run", "skill1", "skill2"), "01", "02", "03");
		Bones(HeroPrefab<Hero7_1>(prefabs, "idle", "run", "skill1", "skill2", "skill3"), "bone12");
		Bones(HeroPrefab<Hero7_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3"), "bone12");
		Bones(HeroPrefab<Hero8_1>(prefabs, "idle", "run", "skill1", "skill2", "skill3"), "R_hand", "L_hand", "R_foot");
		Bones(HeroPrefab<Hero8_2>(prefabs, "idle", "run", "skill1", "skill2", "skill3"), "R_hand", "L_hand", "R_foot");
		Bones(HeroPrefab<Hero8_3>(prefabs, "idle", "run", "skill1", "skill2", "skill3"), "R_hand", "L_hand", "R_foot");
		HeroPrefab<Hero10_4>(prefabs, "idle", "run", "skill1", "skill3", "skill4");
		HeroPrefab<Hero10_5>(prefabs, "idle", "run", "skill1", "skill3", "skill4");

		// the monsters of the waves, and the army the prologue's boss scene shows (GuideLevel0.BossAppear)
		foreach (string name in new[] { "TuFu", "LieHu", "DaShaGuai", "DaXueGuai", "JiaoHuang", "KuLouWang", "NvYao", "HuoEMo" })
		{
			GameObject m = New(name, prefabs);
			// the monster's Awake takes the pool's callbacks from the prefab's PoolObject
			m.AddComponent<PoolObject>();
			MonsterOne mo = m.AddComponent<MonsterOne>();
			mo._transform = m.transform;
			// the sprite's child holds the collider the touches and skills hit
			mo.monsterSprite = Scenes.Child<PackedSprite>(m, "curAnim");
			mo.curAnim = mo.monsterSprite.gameObject;
			mo.curAnim.AddComponent<BoxCollider>();
			mo.lifeBar = Scenes.Child<MyLifeBar>(m, "lifeBar");
			// the bar's sprite, hidden as the monster dies (Monster.HideLifeBar)
			mo.lifeBar.gameObject.AddComponent<PackedSprite>();
			mo.trBottomCenter = Scenes.Child<Transform>(m, "trBottomCenter");
			mo.actionEffects = new List<ActionEffect>();
			mo.parasiticMonsters = new List<MonsterOne>();
		}

		foreach (GameObject go in prefabs)
		{
			EngineLoop.AddAsset(go.name, go);
		}
	}

	/// <summary>A hero's prefab as the level spawns it: the shadow, the collider on layer Hero, the skeleton whose data holds
	/// the animations the hero's code plays (blank: no length, and no bones but those the caller adds to the data it gives; a
	/// skill keys its hit event at its start), the hero script.</summary>
	static Spine.SkeletonData HeroPrefab<T>(List<GameObject> prefabs, params string[] animations) where T : Hero
	{
		GameObject go = New(typeof(T).Name, prefabs);
		go.layer = LayerMask.NameToLayer("Hero");
		Scenes.Child(go, "Shadow");
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.1f);
		SkeletonAnimation skeletonAnimation = go.AddComponent<SkeletonAnimation>();
		skeletonAnimation.skeletonDataAsset = new SkeletonDataAsset();
		skeletonAnimation.skeletonDataAsset.skeletonData = new Spine.SkeletonData();
		foreach (string animation in animations)
		{
			List<Spine.Timeline> timelines = new List<Spine.Timeline>();
			if (animation.StartsWith("skill"))
			{
				Spine.EventTimeline hit = new Spine.EventTimeline(1);
				hit.SetFrame(0, 0f, new Spine.Event("hit"));
				timelines.Add(hit);
			}
			skeletonAnimation.skeletonDataAsset.skeletonData.animations.Add(new Spine.Animation(animation, timelines, 0f));
		}
		skeletonAnimation.loop = true;
		skeletonAnimation.AnimationName = "idle";
		go.AddComponent<T>();
		return skeletonAnimation.skeletonDataAsset.skeletonData;
	}

	/// <summary>Bones of the given names added to a hero's skeleton data.</summary>
	static void Bones(Spine.SkeletonData data, params string[] names)
	{
		foreach (string name in names)
		{
			data.bones.Add(new Spine.BoneData(name, null));
		}
	}

	/// <summary>An inactive object kept in the list (activated with the scene, or made a pool's asset).</summary>
	static GameObject New(string name, List<GameObject> all)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		all.Add(go);
		return go;
	}
}
