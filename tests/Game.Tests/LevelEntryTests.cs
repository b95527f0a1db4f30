// Level entry jobs: prologue and guide state (J05), starting a level (J10), hell mode for adventure
// levels (J35) and challenge mode (J34). The screens come from prefabs and scenes that are engine assets
// and are not written: the helpers build the objects those hold, with the project's own components and
// the inspector fields the tested path reads. The tests stop once "Level" is loaded.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class LevelEntryTests : GameTest
{
	/// <summary>The scene's main camera.</summary>
	static void MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>The level-select screen of the "Main" scene, with what Awake, Start and Battle read.</summary>
	static LevelPlane BuildLevelPlane()
	{
		GameObject go = new GameObject("LevelPlane");
		go.SetActive(false);
		LevelPlane plane = go.AddComponent<LevelPlane>();
		plane.modeButton = Child(go, "btn_Mode").AddComponent<UIButton>();
		plane.modeSprite = Child(go, "ModeSprite").AddComponent<PackedSprite>();
		plane.objSM = Child(go, "SM");
		plane.objSM.AddComponent<MeshRenderer>();
		plane.objMap1 = Child(go, "Map1");
		plane.objMap2 = Child(go, "Map2");
		foreach (GameObject map in new[] { plane.objMap1, plane.objMap2 })
		{
			map.AddComponent<SimpleSprite>();
			map.AddComponent<BoxCollider>();
		}
		go.SetActive(true);
		EngineLoop.Step();
		return plane;
	}

	/// <summary>RolePlane's message box (PlaneManager.boxPlane) with its info and select panels.</summary>
	static BoxPlane BuildBoxPlane()
	{
		GameObject tap = new GameObject("TapEffect");
		tap.AddComponent<TapEffect>().cam = tap.AddComponent<Camera>();
		GameObject role = new GameObject("RolePlane");
		role.SetActive(false);
		RolePlane.self = role.AddComponent<RolePlane>();
		RolePlane.self.unloadArrMat = new Material[0];
		GameObject go = Child(role, "BoxPlane");
		go.transform.parent = null;
		go.SetActive(false);
		BoxPlane box = go.AddComponent<BoxPlane>();
		box.unloadArrMat = new Material[0];
		box.selectPlaneObj = Child(go, "SelectPlane");
		box.infoPlaneObj = Child(go, "InfoPlane");
		box.selectWordTm = Child(go, "SelectWord").AddComponent<TextMesh>();
		box.infoWordTm = Child(go, "InfoWord").AddComponent<TextMesh>();
		box.showBoxAnim = go.AddComponent<Animation>();
		RolePlane.self.boxPlaneScript = box;
		return box;
	}

	public override void Dispose()
	{
		EngineLoop.OnSceneLoad = null;
		base.Dispose();
	}

	static JsonObject LastRequest(GameServer server, int mid, int aid)
	{
		return JsonNode.Parse(server.Requests.Last(r => r.mid == mid && r.aid == aid).json).AsObject();
	}

	/// <summary>A normal-mode adventure level chosen with no hired friend.</summary>
	static void ChooseLevel(int id)
	{
		Data.isChallengeMode = false;
		SelectLevel.li = SelectLevel.GetLevelInfoByID(id, LevelPlane.isHellMode);
		SelectLevel.employInfo = null;
		SelectLevel.employMechInfo = null;
	}

	[Fact]
	public void J05_PrologueBeforeLevel0IsPassed()
	{
		server.State["Guide_state"] = 0;
		NetworkRoutine.isInited = false;
		LevelPlane.isHellMode = false;
		StartGame();
		Run(() => Application.loadedLevelName == "Level");

		Assert.Equal(1000, SelectLevel.li.id);
		Assert.False(GuideManager.dicGuideState["level0"]);
		Assert.NotNull(GuideManager.self.gl0);
	}

	[Fact]
	public void J05_PrologueEndSendsGuideStateAndGoesToMain()
	{
		server.State["Guide_state"] = 0;
		LogIn();
		new GameObject("GuideManager").AddComponent<GuideManager>();
		EngineLoop.OnSceneLoad = name => { if (name == "Main") MainCamera(); };
		Data.isUseGuest = false;

		// the prologue's last step (GuideLevel0.Victory3)
		GuideManager.isSetLevel0 = true;
		GuideManager.self.SaveGuideState("level0");
		Run(() => Application.loadedLevelName == "Main");

		Assert.Equal(1, (int)LastRequest(server, 2, 3)["Guide_state"]);
		Assert.Equal(1, (int)server.State["Guide_state"]);
		Assert.Equal(1, GuideManager.guideState);
		Assert.True(GuideManager.dicGuideState["level0"]);
		Assert.False(GuideManager.isSetLevel0);
	}

	[Fact]
	public void J10_StartLevelSendsBeginPveAndLoadsLevel()
	{
		LogIn();
		MainCamera();
		BuildLevelPlane();
		LevelPlane.isHellMode = false;
		ChooseLevel(1001);

		LevelButton.EnterLevel();
		Run(() => Application.loadedLevelName == "Level");

		JsonObject sent = LastRequest(server, 2, 40);
		Assert.Equal(1001, (int)sent["Level"]);
		Assert.False(sent.ContainsKey("EmployID"));
		Assert.Equal(54, PhysicalPowerNet.PhysicalPower);
		Assert.Equal(54, (int)server.State["Phy_power"]);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J10_NotEnoughPowerOffersToBuyAndStaysInMain()
	{
		LogIn();
		MainCamera();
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
		MainCamera();
		// the mode the player chose last time, kept per user
		PlayerPrefs.SetInt(NetworkRoutine.info.User_id + "mode", 1);
		BuildLevelPlane();
		Assert.True(LevelPlane.isHellMode);
		Assert.Equal(Data.hellLevelStarInfo[1001], Data.currentLevelStarInfo[1001]);
		ChooseLevel(1001);

		LevelButton.EnterLevel();
		Run(() => Application.loadedLevelName == "Level");

		Assert.Equal(-1001, (int)LastRequest(server, 2, 40)["Level"]);
		Assert.NotNull(SelectLevel.li.hellInfo);
	}

	[Fact]
	public void J35_HellModeStaysLockedUntilLevel4010HasStars()
	{
		LogIn();
		MainCamera();
		LevelPlane plane = BuildLevelPlane();
		plane.trHell = Child(plane.gameObject, "Hell").transform;
		LevelPlane.isHellMode = false;
		Assert.Equal(0, Data.levelStarInfo[4010]);

		plane.modeButton.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		EngineLoop.Step();

		Assert.False(LevelPlane.isHellMode);
		Assert.Equal(0, PlayerPrefs.GetInt(NetworkRoutine.info.User_id + "mode"));
	}

	[Fact]
	public void J34_ChallengeSendsBeginChallengeAndLoadsLevel()
	{
		LogIn();
		MainCamera();
		ChallengeNet.challengeKind = ChallengeKind.HELL;
		ChallengeNet.employFriendInfo = null;
		ChallengePlane.nowSelectLevel = 0;

		ChallengeNet.BeginChallenge(ChallengePlane.nowSelectLevel);
		Run(() => Application.loadedLevelName == "Level");

		Assert.Equal(-1011, (int)LastRequest(server, 8, 0)["Chl_id"]);
		Assert.Equal(1011, SelectLevel.li.id);
		Assert.NotNull(SelectLevel.li.hellInfo);
		Assert.Equal(50, PhysicalPowerNet.PhysicalPower);
		Assert.False(ChallengeNet.isSkip);
	}

	[Fact]
	public void J34_SweepSendsSkipChallengeAndStartsAtTheBestWave()
	{
		JsonArray waves = server.State["Chl_wave"].AsArray();
		waves[0] = 25;
		waves[1] = 900;
		LogIn();
		MainCamera();
		ChallengeNet.challengeKind = ChallengeKind.NORMAL;
		ChallengeNet.employFriendInfo = null;
		ChallengePlane.nowSelectLevel = 0;

		ChallengeNet.SkipChallenge(ChallengePlane.nowSelectLevel);
		Run(() => Application.loadedLevelName == "Level");

		Assert.Equal(1011, (int)LastRequest(server, 8, 2)["Chl_id"]);
		Assert.Equal(1011, SelectLevel.li.id);
		Assert.True(ChallengeNet.isSkip);
		Assert.Equal(25, Director.curWaveNum);
		Assert.Equal(900, ChallengeNet.monsterPoint);
	}

	[Fact]
	public void J34_ChallengeWithoutPowerOffersToBuy()
	{
		LogIn();
		MainCamera();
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
}
