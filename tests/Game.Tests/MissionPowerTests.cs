// J30 missions (MissionPlane -> MissionNet) and J32 physical power (the message box's purchase ->
// PhysicalPowerNet), against the server stand-in; the counter and countdown rules they rest on.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MissionPowerTests : GameTest
{
	RolePlane rolePlane;
	BoxPlane boxPlane;

	JsonObject LastSent(int mid, int aid)
	{
		return JsonNode.Parse(server.Requests.Last(r => r.mid == mid && r.aid == aid).json).AsObject();
	}

	static T New<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>The mission plane of RolePlane's btn_TaskIcon: its tabs and the slide list of MissionBox rows.</summary>
	MissionPlane BuildMissionPlane()
	{
		GameObject go = new GameObject("MissionPlane");
		go.SetActive(false);
		MissionPlane plane = go.AddComponent<MissionPlane>();
		plane.dailyTm = New<TextMesh>("dailyTm");
		plane.mainTm = New<TextMesh>("mainTm");
		plane.achievementTm = New<TextMesh>("achievementTm");
		plane.dailyRedPointPs = New<PackedSprite>("dailyRedPoint");
		plane.mainRedPointPs = New<PackedSprite>("mainRedPoint");
		plane.achievementPs = New<PackedSprite>("achievementRedPoint");
		plane.missionBtnBgArr = new[] { New<PackedSprite>("btn_DailyMission"), New<PackedSprite>("btn_MainMission"), New<PackedSprite>("btn_AchievementMission") };
		plane.exchangeClip = new AudioClip();

		MissionBox box = New<MissionBox>("MissionBox");
		box.nameTm = New<TextMesh>("name", box.transform);
		box.contentTm = New<TextMesh>("content", box.transform);
		box.rewardTm = New<TextMesh>("reward", box.transform);
		box.progressTm = New<TextMesh>("progress", box.transform);
		box.objMaskPs = New<PackedSprite>("mask", box.transform);
		box.wordGetRewardPs = New<PackedSprite>("word", box.transform);
		box.btnGetReward = New<UIButton>("btn_GetReward", box.transform);
		box.btnGetReward.gameObject.AddComponent<BoxCollider>();
		box.btnInProgress = new GameObject("btn_InProgress");
		box.btnInProgress.transform.parent = box.transform;
		box.missionPhoto = New<MeshRenderer>("photo", box.transform).gameObject;
		box.rewardIconArr = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };

		SlidePlane slide = New<SlidePlane>("SlidePlane", go.transform);
		slide.planeCam = New<Camera>("PlaneCamera");
		slide.slideCam = New<Camera>("SlideCamera");
		slide.topLeftTra = new GameObject("TopLeft").transform;
		slide.bottomRightTra = new GameObject("BottomRight").transform;
		slide.dragPointTra = new GameObject("DragPoint").transform;
		slide.dragCol = New<BoxCollider>("DragCollider");
		slide.slidePrefabObj = box.gameObject;
		plane.slidePlane = slide;
		go.SetActive(true);
		return plane;
	}

	/// <summary>The persistent RolePlane's top bar and its message box, with the camera the box casts from.</summary>
	void BuildRolePlane()
	{
		// the menus (StepPlane.Awake sets it in Main)
		Data.whichStep = SCENE.main;
		GameObject role = new GameObject("RolePlane");
		role.SetActive(false);
		rolePlane = role.AddComponent<RolePlane>();
		rolePlane.unloadArrMat = new Material[0];
		rolePlane.energyTm = New<TextMesh>("energyTm");
		rolePlane.gemTm = New<TextMesh>("gemTm");
		rolePlane.goldTm = New<TextMesh>("goldTm");
		rolePlane.lvTm = New<TextMesh>("lvTm");
		rolePlane.nameTm = New<TextMesh>("nameTm");
		rolePlane.nameTm.gameObject.AddComponent<MeshRenderer>();
		rolePlane.missionNumTm = New<TextMesh>("missionNumTm");
		rolePlane.missionRedPointPs = New<PackedSprite>("missionRedPoint");
		rolePlane.sysMsgRedPointPs = New<PackedSprite>("sysMsgRedPoint");
		rolePlane.playerIconMat = new Material((Shader)null);

		GameObject box = new GameObject("BoxPlane");
		box.SetActive(false);
		boxPlane = box.AddComponent<BoxPlane>();
		boxPlane.unloadArrMat = new Material[0];
		boxPlane.selectPlaneObj = new GameObject("SelectPlane");
		boxPlane.selectPlaneObj.transform.parent = box.transform;
		New<BoxCollider>("btn_SelectOk", boxPlane.selectPlaneObj.transform);
		boxPlane.infoPlaneObj = new GameObject("InfoPlane");
		boxPlane.addFriendPlaneObj = new GameObject("AddFriendPlane");
		boxPlane.employInfoPlaneObj = new GameObject("EmployInfoPlane");
		boxPlane.bagFullPlaneObj = new GameObject("BagFullPlane");
		boxPlane.firstPayPlaneObj = new GameObject("FirstPayPlane");
		boxPlane.selectWordTm = New<TextMesh>("selectWordTm");
		boxPlane.infoWordTm = New<TextMesh>("infoWordTm");
		boxPlane.showBoxAnim = box.AddComponent<Animation>();
		rolePlane.boxPlaneScript = boxPlane;
		RolePlane.self = rolePlane;

		GameObject tap = new GameObject("TapEffect");
		tap.transform.position = new Vector3(0f, 0f, -10f);
		TapEffect tapEffect = tap.AddComponent<TapEffect>();
		tapEffect.cam = tap.AddComponent<Camera>();
		tapEffect.trParticleSystem = new GameObject("ParticleSystem").transform;
		tapEffect.ps = tapEffect.trParticleSystem.gameObject.AddComponent<ParticleSystem>();
	}

	/// <summary>A tap in the middle of the screen, where the open message box's button sits.</summary>
	static void TapScreenCentre()
	{
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	// ---- J30 missions ----

	[Fact]
	public void J30_ClaimADailyMissionReward()
	{
		LogIn();
		MissionPlane plane = BuildMissionPlane();
		Run(() => MissionPlane.self == plane);
		Assert.Equal("1", plane.dailyTm.text);
		MissionBox box = plane.slidePlane.slideObjArr[0].GetComponent<MissionBox>();
		Assert.Equal(11001, box.missionSave.id);
		Assert.True(box.btnGetReward.gameObject.activeSelf);

		// the slide list's tap on the row's btn_GetReward
		plane.slidePlane.slideActionDic["btn_GetReward"](box.btnGetReward.gameObject);

		Run(() => Data.gold == 20500);
		Assert.Equal(11001, (int)LastSent(2, 30)["Id"]);
		Assert.Equal(MissionDoneType.GetRewardDone, MissionNet.missionInfoDic[11001].type);
		Assert.Equal(string.Empty, plane.dailyTm.text);
		Assert.False(plane.dailyRedPointPs.gameObject.activeSelf);
		Assert.Contains(plane.GetComponentsInChildren<AudioSource>(), a => a.clip == plane.exchangeClip);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J30_AMissionNotDoneCannotBeClaimed()
	{
		LogIn();
		bool rewarded = false;

		MissionNet.GetTaskReward(17001, () => rewarded = true);

		Run(() => server.Requests.Count == 2 && PlaneManager.isCanTouch);
		Assert.False(rewarded);
		Assert.Equal(20000, Data.gold);
		Assert.Equal(MissionDoneType.NotSatisfied, MissionNet.missionInfoDic[17001].type);
	}

	[Fact]
	public void MissionProgressIsItsCounterUpToTheGoal()
	{
		LogIn();
		Mission open = MissionNet.missionInfoDic[17001];
		Mission done = MissionNet.missionInfoDic[11001];
		List<Mission> missions = new List<Mission> { open, done };

		MissionNet.paramsArr[17] = 0;
		MissionNet.InitProgressRate(MissionNet.paramsArr, missions);
		Assert.Equal(0, open.progressRate);
		Assert.Equal(done.progressAll, done.progressRate);

		// a counter past the goal shows the goal
		MissionNet.paramsArr[17] = 5;
		MissionNet.InitProgressRate(MissionNet.paramsArr, missions);
		Assert.Equal(1, open.progressRate);

		// a reply's Task pairs set the states; its Activities count as reward messages
		MissionNet.RefreshMissionInfoDic(new[] { 17001, 1 });
		Assert.Equal(MissionDoneType.GetRewardNotDone, open.type);
		int messages = Data.SysMsgNum;
		MissionNet.RefreshActivityMission(new[] { 17001 });
		Assert.Equal(MissionDoneType.GetRewardDone, open.type);
		Assert.Equal(messages + 1, Data.SysMsgNum);
	}

	// ---- J32 physical power ----

	[Fact]
	public void J32_BuyPowerWhenALevelNeedsMore()
	{
		server.State["Phy_power"] = 0;
		LogIn();
		BuildRolePlane();
		SelectLevel.li = SelectLevel.GetLevelInfoByID(1001);
		LevelPlane.isHellMode = false;

		PveNet.BeginPve(1001, null);
		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(110, 0), boxPlane.selectWordTm.text);

		TapScreenCentre();

		Run(() => PhysicalPowerNet.PhysicalPower == 60);
		Assert.Equal(1, server.Requests.Count(r => r.mid == 2 && r.aid == 31));
		Assert.Equal(450, Data.gem);
		Assert.Equal(1, Data.PhyBuyNum);
		Assert.Equal("60/100", rolePlane.energyTm.text);
		Assert.Equal("450", rolePlane.gemTm.text);
		Assert.False(boxPlane.gameObject.activeSelf);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J32_BuyPowerWithoutGemsOffersGems()
	{
		server.State["Crystal"] = 10;
		LogIn();
		BuildRolePlane();
		int power = PhysicalPowerNet.PhysicalPower;

		PhysicalPowerNet.BuyPhysicalPower();

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(128), boxPlane.selectWordTm.text);
		Assert.Equal(power, PhysicalPowerNet.PhysicalPower);
		Assert.Equal(10, Data.gem);
		Assert.Equal(0, Data.PhyBuyNum);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void PowerComesBackOnePointPerCountdownUpToTheMaximum()
	{
		server.State["Phy_power"] = 59;
		server.State["Phy_lefttime"] = 10;
		LogIn();
		Assert.Equal("59/100 00:10", PhysicalPowerNet.showPhyTime);

		EngineLoop.Step(10f);
		Assert.Equal("60/100 05:00", PhysicalPowerNet.showPhyTime);

		// at the maximum there is no countdown and no more points
		PhysicalPowerNet.PhysicalPower = PhysicalPowerNet.MAX_POWER;
		EngineLoop.Step(600f);
		Assert.Equal("100/100", PhysicalPowerNet.showPhyTime);
	}
}
