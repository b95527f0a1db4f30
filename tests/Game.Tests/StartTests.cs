// The start: boot housekeeping and the CG (J01), the editor and SDK log-ins (J02), gate, config step, connect and
// log-in to "Main" (J03), the title screen (J04), the main hub's top bar (J07) and its challenge guide (J05). Scenes
// are engine assets: the title screen and the hub are built here with the project's own components, holding what
// the tested path reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	readonly List<string> scenes = new List<string>();
	volatile bool gateAsked;

	public StartTests()
	{
		// A fresh process: nothing logged in yet.
		NetworkRoutine.isInited = false;
		Startup.hasMomoLogin = false;
		EngineLoop.OnSceneLoad = name => { scenes.Add(name); if (name == "Main") Scenes.MainCamera(); };
		server.Log = line => { if (line.StartsWith("gate ")) gateAsked = true; };
	}

	public override void Dispose()
	{
		EngineLoop.OnSceneLoad = null;
		base.Dispose();
	}

	/// <summary>The title screen of "Cartoon": CartoonText on the camera, the button row, the fading background.</summary>
	CartoonText TitleScreen(out Transform loginButton)
	{
		GameObject go = Scenes.MainCamera("CartoonCamera").gameObject;
		AudioSource music = go.AddComponent<AudioSource>();
		music.clip = new AudioClip();
		music.loop = true;
		Transform buttons = new GameObject("Buttons").transform;
		loginButton = Scenes.Child<PackedSprite>(buttons, "btn_MomoLogin").transform;
		loginButton.gameObject.AddComponent<BoxCollider>();
		Transform bgRoot = new GameObject("BgRoot").transform;
		bgRoot.gameObject.AddComponent<Animation>();
		CartoonText title = go.AddComponent<CartoonText>();
		title.spriteRootArr = new SpriteRoot[] { loginButton.GetComponent<PackedSprite>() };
		title.bgTra = Scenes.Child<MeshRenderer>(bgRoot, "Bg").transform;
		title.logoTra = new GameObject("Logo").transform;
		title.mat = Scenes.Mat("Cartoon");
		title.musicAs = music;
		return title;
	}

	static TextMesh Text(string name, Transform parent)
	{
		TextMesh text = Scenes.Child<TextMesh>(parent, name);
		text.gameObject.AddComponent<MeshRenderer>();
		return text;
	}

	/// <summary>The hub of "Main": the camera, the announcement (closed), the map's LevelPlane (idle),
	/// StepPlane's ring and RolePlane's top and bottom bars.</summary>
	internal static RolePlane MainHub()
	{
		Scenes.MainCamera();
		Announcement announcement = Scenes.Announcement();
		announcement.gameObject.SetActive(false);
		new GameObject("LevelPlane").AddComponent<LevelPlane>().enabled = false;
		Scenes.Ring().gameObject.SetActive(true);

		GameObject bars = new GameObject("RolePlane");
		bars.SetActive(false);
		RolePlane role = bars.AddComponent<RolePlane>();
		role.unloadArrMat = new Material[0];
		role.announcement = announcement;
		role.topPlaneTra = new GameObject("TopPlane").transform;
		role.bottomPlaneTra = new GameObject("BottomPlane").transform;
		role.planeColliderMaskObj = new GameObject("ColliderMask");
		role.machineRedPointObj = new GameObject("MachineRedPoint");
		role.energyTm = Text("Energy", role.topPlaneTra);
		role.gemTm = Text("Gem", role.topPlaneTra);
		role.goldTm = Text("Gold", role.topPlaneTra);
		role.lvTm = Text("Lv", role.topPlaneTra);
		role.nameTm = Text("Name", role.topPlaneTra);
		role.tipsTm = Text("Tips", role.topPlaneTra);
		role.missionNumTm = Text("MissionNum", role.bottomPlaneTra);
		role.sysMsgNumTm = Text("SysMsgNum", role.bottomPlaneTra);
		role.drawNumTm = Text("DrawNum", Scenes.Child<PackedSprite>(role.bottomPlaneTra, "DrawNumBg").transform);
		role.missionRedPointPs = Scenes.Child<PackedSprite>(role.bottomPlaneTra, "MissionRedPoint");
		role.sysMsgRedPointPs = Scenes.Child<PackedSprite>(role.bottomPlaneTra, "SysMsgRedPoint");
		role.backIconPs = Scenes.Child<PackedSprite>(role.bottomPlaneTra, "BackIcon");
		role.backIconBgPs = Scenes.Child<PackedSprite>(role.bottomPlaneTra, "BackIconBg");
		role.tipsBoxPs = Scenes.Child<PackedSprite>(role.topPlaneTra, "TipsBox");
		role.tipsBoxPs.gameObject.AddComponent<Animation>();
		role.iconBgPsArr = new PackedSprite[0];
		role.playerIconMat = Scenes.Mat("PlayerIcon");
		role.guestIconTex = new Texture2D(8, 8);
		bars.SetActive(true);
		return role;
	}

	/// <summary>The words on the guides' message board.</summary>
	static string Words()
	{
		return GameObject.Find("TextMessage(Clone)").transform.Find("Text").GetComponent<TextMesh>().text.Replace(Environment.NewLine, "");
	}

	[Fact]
	public void J05_TheChallengeGuideTurnsTheRingLeadsToTheRankScreenAndSavesItsBit()
	{
		// past every guide but the challenge's (bit 8), signed in today, unranked, with level 1-10 won and 2-1 not yet
		server.State["Guide_state"] = 0x1fff & ~(1 << 8);
		server.State["Is_signed"] = 1;
		server.State["WorldRank"] = 0;
		JsonObject stars = new JsonObject { ["2001"] = 0 };
		for (int level = 1001; level <= 1010; level++)
			stars[level.ToString()] = 3;
		server.State["Level_star"] = stars;
		Scenes.GuidePrefabs();
		GameObject goblin = null;
		EngineLoop.OnSceneLoad = name =>
		{
			if (name != "Main") return;
			MainHub().boxPlaneScript = Scenes.MessageBox();
			// the ring's turn (a clip of 3 s), its background (where a touch on the hub lands), the battle goblin and the
			// challenge goblin on its step, the challenge prefab
			StepPlane ring = StepPlane.self;
			ring.moveStepAnim.AddClip(new AnimationClip { length = 3f }, "anim_Move");
			Scenes.Button(ring.gameObject, "tex_PlaneBg", 0, 0, 5).GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
			goblin = Scenes.Button(Scenes.Child(Scenes.Child(ring.gameObject, "man_Step"), "tex_ChallengeStep"), "tex_ChallengeGoblin", 0, 0, -1);
			ring.goblinPsArr = new[] { Scenes.Child<PackedSprite>(ring.gameObject, "tex_BattleGoblin"), goblin.AddComponent<PackedSprite>() };
			ring.clickChallengeSou = ring.audio;
			ring.challengePrefabObj = LevelEntryTests.ChallengePrefab();
			// the bar list's drag collider 2 nearer the camera, so that once the guide moves it 4 nearer, while a bar is to
			// be chosen, it is in front of the guide's touch shield
			ring.challengePrefabObj.GetComponent<ChallengePlane>().slidePlane.dragCol.center = new Vector3(0, 0, -1);
		};
		StartGame();
		GuideChallenge guide = GuideManager.self.gc;
		// the day's announcement, closed
		Run(() => Announcement.self.gameObject.activeSelf && Camera.main.collider == null);
		Scenes.Tap(Announcement.self.transform.Find("btn_CloseAnnouncement"));

		// once the hub's pop-ups are done the guide turns the ring a third of its turn, to the challenge step
		Run(() => StepPlane.self.targetNormalizedNode > 0);
		Assert.Equal(0.333334f, StepPlane.self.animNormalizedTime);
		Assert.False(StepPlane.self.moveStepAnim.isPlaying);
		// its words, then the finger over the goblin
		Run(() => guide.hasMessageBoard && GameObject.Find("Arrow(Clone)") != null);
		Assert.Equal("挑战模式已开放", Words());
		Assert.Equal("fingertap", GameObject.Find("Arrow(Clone)").GetComponent<PackedSprite>().GetCurAnim().name);

		Scenes.Tap(goblin);
		Run(() => RankPlane.self != null && guide.hasMessageBoard);
		Assert.Equal("这是排行榜,在这儿,你可与其他玩家一争高下", Words());

		// the words tapped away, the finger on the normal challenge button, which opens the challenge screen
		Scenes.TapCentre();
		Run(() => guide.touchEvents.ContainsKey("btn_ReadyChallenge"));
		Scenes.Tap(RankPlane.self.transform.FindChild("btn_NormalChallenge"));
		Run(() => guide.hasMessageBoard);
		Assert.Equal("在挑战中，你能够不断刷新自己的极限，并获得大量奖励", Words());
		// then the word and the finger on the first bar, held until a bar is chosen
		Scenes.TapCentre();
		SlidePlane list = ChallengePlane.self.slidePlane;
		Run(() => list.dragCol.center.z < -1);
		Assert.Equal("点击可以选中一个挑战模式", Words());
		Scenes.Tap(list.slideObjArr[0], list.slideCam);
		Run(() => guide.hasMessageBoard);
		Assert.Equal("干得好，你可以进行挑战，或返回战场继续闯关", Words());
		Assert.Empty(EngineLoop.Exceptions);
		// the last word tapped away ends the guide and saves its bit (as the guide's object goes, its OnDisable ends it a
		// second time, GuideChallenge.cs:185, and that throws in GuideManager.EndGuideChallenge, as in the engine)
		Scenes.TapCentre();
		Run(() => Scenes.Sent(server, 2, 3) == 1);
		Assert.Equal(0x1fff, (int)Scenes.LastSent(server, 2, 3)["Guide_state"]);
		Assert.True(GuideManager.self.gc == null);
	}

	/// <summary>The User_id the server saw in the last log-in request.</summary>
	string LoggedInUser()
	{
		return (string)JsonNode.Parse(server.Requests.Last(r => r.mid == 0 && r.aid == 0).json)["User_id"];
	}

	[Fact]
	public void J01_BootClearsOldFilesAndReachesTheTitleScreen()
	{
		string fileDir = Path.Combine(Application.persistentDataPath, "FILE");
		Directory.CreateDirectory(fileDir);
		File.WriteAllText(Path.Combine(fileDir, "wave_1_1.txt"), "old");
		PlayerPrefs.SetString("curVersion", "1.1.0");
		Data.whichStep = SCENE.main;

		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");

		Assert.Equal("1.1.1", PlayerPrefs.GetString("curVersion"));
		Assert.False(Directory.Exists(fileDir));
		Assert.Equal(SCENE.start, Data.whichStep);
		Assert.Equal("1.1.1", NetworkRoutine.info.Client_version);
		Assert.Equal(new[] { "Cartoon" }, scenes);
		Assert.Empty(server.Requests);
	}

	[Fact]
	public void J01_SameVersionKeepsDownloadedFiles()
	{
		string fileDir = Path.Combine(Application.persistentDataPath, "FILE");
		Directory.CreateDirectory(fileDir);
		PlayerPrefs.SetString("curVersion", "1.1.1");

		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");

		Assert.True(Directory.Exists(fileDir));
	}

	[Fact]
	public void J02_EditorLogInSetsTheUserAndRemembersIt()
	{
		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");
		NetworkRoutine.info.deviceUniqueIdentifier = "AB12";
		Data.isMomoUser = true;
		NetworkRoutine.hasCompleteConnect = true;

		Startup.StartLoginMomo(true);
		Run(() => Application.loadedLevelName == "Loading");

		Assert.Equal("G:00000004", NetworkRoutine.info.User_id);
		Assert.False(Data.isMomoUser);
		Assert.Equal("0", PlayerPrefs.GetString("IsMomoUserLogin"));
		Assert.False(NetworkRoutine.hasCompleteConnect);
	}

	[Fact]
	public void J02_RememberedLogInSkipsTheTitleScreen()
	{
		PlayerPrefs.SetString("IsMomoUserLogin", "1");

		BootScene.Create();
		Run(() => Application.loadedLevelName == "Main");

		Assert.True(Startup.hasMomoLogin);
		Assert.Equal(new[] { "Loading", "Main" }, scenes);
		Assert.Equal(1, Scenes.Sent(server, 0, 0));
	}

	[Fact]
	public void J02_SdkLogInLogsInAsTheSignedInUser()
	{
		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");

		// the SDK's reply: the user's profile, the log-in code, a Momo user
		GameObject.Find("MomoMsgManager").SendMessage("MomoLoginSuccess", "{\"Id\":\"M100\",\"Name\":\"Momo\"};code1;1");
		Run(() => Application.loadedLevelName == "Main");

		JsonObject login = Scenes.LastSent(server, 0, 0);
		Assert.Equal("M100", (string)login["User_id"]);
		Assert.Equal("code1", (string)login["LoginCode"]);
		Assert.True(Data.isMomoUser);
		Assert.Equal("Momo", Data.playerNameStr);
	}

	[Fact]
	public void J03_StartReachesMainWithThePlayersState()
	{
		server.State["Guide_state"] = 1;
		server.State["Gold"] = 12345;

		StartGame();

		Assert.Equal(new[] { "Cartoon", "Loading", "Main" }, scenes);
		Assert.Equal(NetworkRoutine.info.User_id, LoggedInUser());
		Assert.Equal(server.TcpPort, NetworkRoutine.info.Server_port);
		Assert.True(NetworkRoutine.isInited);
		Assert.Equal(12345, Data.gold);
		Assert.Equal(500, Data.gem);
		Assert.Equal("Player1", Data.playerNameStr);
		Assert.Equal(60, PhysicalPowerNet.PhysicalPower);
		Assert.True(GuideManager.dicGuideState["level0"]);
	}

	[Fact]
	public void J03_LogInAgainWhenInitedReconnectsWithoutLeavingTheScene()
	{
		server.State["Guide_state"] = 1;
		StartGame();
		scenes.Clear();
		server.State["Gold"] = 777;

		Startup.StartLoginMomo(true);
		Run(NetworkRoutine.HasCompleteConnect);

		Assert.Equal(2, Scenes.Sent(server, 0, 0));
		Assert.Equal(777, Data.gold);
		Assert.Empty(scenes);
		Assert.Equal("Main", Application.loadedLevelName);
	}

	/// <summary>Boots and logs in from the title screen, runs until the gate was asked and then a few seconds more.</summary>
	void StartUntilAfterTheGate()
	{
		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");
		Startup.StartLoginMomo(true);
		Run(() => gateAsked);
		EngineLoop.RunUntil(() => false, 3f);
	}

	[Fact]
	public void J03_GateNoticeStopsTheStartAndKeepsTheUpdateUrl()
	{
		server.GateResult = 1;
		Startup.updateURL = null;

		StartUntilAfterTheGate();

		Assert.Equal("http://update.game.example/", Startup.updateURL);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Empty(server.Requests);
	}

	[Fact]
	public void J03_GateMustUpdateOpensTheStore()
	{
		server.GateResult = 2;
		// the engine stand-in logs the URL Application.OpenURL opens
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(TextWriter.Synchronized(log));
		try
		{
			StartUntilAfterTheGate();
		}
		finally
		{
			Console.SetOut(console);
		}

		Assert.Contains("Application.OpenURL: https://itunes.apple.com/us/app/", log.ToString());
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Empty(server.Requests);
	}

	/// <summary>The start with the config host serving the server stand-in's config folder; the paths it was asked for.</summary>
	List<string> StartWithTheConfigHost()
	{
		server.State["Guide_state"] = 1;
		server.ConfigFolder = Path.Combine(System.AppContext.BaseDirectory, "config");
		List<string> asked = new List<string>();
		server.Log = line => { lock (asked) asked.Add(line); };
		StartGame();
		// the battle grid of level 1001 reads map 1's monster route
		SelectLevel.li = SelectLevel.GetLevelInfoByID(1001);
		new GameObject("PlaneGrid").AddComponent<PlaneGrid>();
		lock (asked) return new List<string>(asked);
	}

	[Fact]
	public void J03_ANewerConfigFileIsDownloadedAndReadInsteadOfTheBundledOne()
	{
		List<string> asked = StartWithTheConfigHost();

		// updateInfo.txt lists freePath.txt at version 1, newer than none: fetched and its version kept
		Assert.Contains(asked, line => line.Contains("/TD_1.0/v1.1.1_encrypt/freePath.txt?p="));
		Assert.Equal(1, PlayerPrefs.GetInt("freePath.txt"));
		Assert.Equal(new[] { 4, 12, 20, 28, 36, 44, 52, 60, 68, 76 }, PlaneGrid.freePathDic["A1"]);
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void J03_AConfigFileAtTheListedVersionIsNotDownloadedAgain()
	{
		PlayerPrefs.SetInt("freePath.txt", 1);

		List<string> asked = StartWithTheConfigHost();

		Assert.Contains(asked, line => line.Contains("/TD_1.0/v1.1.1_encrypt/updateInfo.txt?p="));
		Assert.DoesNotContain(asked, line => line.Contains("freePath.txt"));
		Assert.Equal(new[] { 1, 9, 17, 25, 33, 41, 49, 57, 65, 73 }, PlaneGrid.freePathDic["A1"]);
	}

	[Fact]
	public void J04_TitleScreenShowsItsButtonsAndATapLogsIn()
	{
		CartoonText title = null;
		Transform loginButton = null;
		EngineLoop.OnSceneLoad = name => { scenes.Add(name); if (name == "Cartoon") title = TitleScreen(out loginButton); };
		PlayerPrefs.SetInt("isMusicOff", 0);
		Data.isUseGuest = true;
		BootScene.Create();
		Run(() => title != null && title.mat.mainTexture != null);

		Assert.Same(title, CartoonText.self);
		Assert.Equal("Cartoon", title.mat.mainTexture.name);
		Assert.True(loginButton.gameObject.activeInHierarchy);
		Assert.True(title.bgTra.parent.gameObject.activeSelf);
		Assert.False(title.musicAs.isPlaying);
		Run(() => title.musicAs.isPlaying, 3f);

		Scenes.Tap(loginButton);
		Run(() => Application.loadedLevelName == "Loading");

		Assert.False(Data.isUseGuest);
		Assert.Equal("G:", NetworkRoutine.info.User_id.Substring(0, 2));
		Run(() => Application.loadedLevelName == "Main");
		Assert.Equal(1, Scenes.Sent(server, 0, 0));
	}

	[Fact]
	public void J07_MainHubLoadsItsRingAndShowsThePlayersCurrencies()
	{
		server.State["Guide_state"] = 1;
		server.State["Crystal"] = 321;
		RolePlane role = null;
		EngineLoop.OnSceneLoad = name => { if (name == "Main") role = MainHub(); };
		// the day's announcement page, which the hub may open over itself on the first visit
		using System.Net.HttpListener page = Scenes.ServeAnnouncement(200, new List<string>());

		StartGame();
		Run(() => PlaneManager.isCanTouch && Camera.main.cullingMask != 0 && role.gemTm.text != "");

		Assert.Equal(SCENE.main, Data.whichStep);
		Assert.Equal("StepPlane", StepPlane.self.mat.mainTexture.name);
		Assert.Equal("StepPlaneBg", StepPlane.self.stepPlaneBgMat.mainTexture.name);
		Assert.Equal("PlaneMain", StepPlane.self.planeMainMat.mainTexture.name);
		Assert.Same(role, RolePlane.self);
		Assert.Equal("321", role.gemTm.text);
		Assert.Equal("20000", role.goldTm.text);
		Assert.Equal("1", role.lvTm.text);
		Assert.True(role.topPlaneTra.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
