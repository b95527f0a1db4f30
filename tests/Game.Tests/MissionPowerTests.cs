// J30 missions (MissionPlane -> MissionNet) and J32 physical power (the message box's purchase ->
// PhysicalPowerNet), against the server stand-in; the counter and countdown rules they rest on.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that change the server's starting state do so before LogIn, so the log-in reply carries
/// the change. Once logged in, the starting values the assertions rely on are 20000 gold and 500
/// gems; the other tests in this file assert both.
/// </summary>
public class MissionPowerTests : GameTest
{
	/// <summary>
	/// These two are set only by BuildRolePlane and stay null in tests that do not call it.
	/// </summary>
	RolePlane rolePlane;
	BoxPlane boxPlane;

	/// <summary>The mission plane of RolePlane's btn_TaskIcon: its tabs and the slide list of MissionBox rows.</summary>
	MissionPlane BuildMissionPlane()
	{
		GameObject go = new GameObject("MissionPlane");
		// The object stays inactive while its fields are wired and is activated at the end. In
		// Unity, a component added to an inactive object does not get Awake or OnEnable until
		// activation, so the plane starts with every field already filled.
		go.SetActive(false);
		MissionPlane plane = go.AddComponent<MissionPlane>();
		plane.dailyTm = Scenes.New<TextMesh>("dailyTm");
		plane.mainTm = Scenes.New<TextMesh>("mainTm");
		plane.achievementTm = Scenes.New<TextMesh>("achievementTm");
		plane.dailyRedPointPs = Scenes.New<PackedSprite>("dailyRedPoint");
		plane.mainRedPointPs = Scenes.New<PackedSprite>("mainRedPoint");
		plane.achievementPs = Scenes.New<PackedSprite>("achievementRedPoint");
		plane.missionBtnBgArr = new[] { Scenes.New<PackedSprite>("btn_DailyMission"), Scenes.New<PackedSprite>("btn_MainMission"), Scenes.New<PackedSprite>("btn_AchievementMission") };
		plane.exchangeClip = new AudioClip();

		// The template row is given to the slide list as slidePrefabObj. The tests read the rows
		// the list makes from slideObjArr, not this object.
		MissionBox box = Scenes.New<MissionBox>("MissionBox");
		box.nameTm = Scenes.Child<TextMesh>(box.transform, "name");
		box.contentTm = Scenes.Child<TextMesh>(box.transform, "content");
		box.rewardTm = Scenes.Child<TextMesh>(box.transform, "reward");
		box.progressTm = Scenes.Child<TextMesh>(box.transform, "progress");
		box.objMaskPs = Scenes.Child<PackedSprite>(box.transform, "mask");
		box.wordGetRewardPs = Scenes.Child<PackedSprite>(box.transform, "word");
		box.btnGetReward = Scenes.Child<UIButton>(box.transform, "btn_GetReward");
		box.btnGetReward.gameObject.AddComponent<BoxCollider>();
		box.btnInProgress = Scenes.Child(box.transform, "btn_InProgress");
		box.missionPhoto = Scenes.Child<MeshRenderer>(box.transform, "photo").gameObject;
		box.rewardIconArr = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };

		// The slide list is built on the plane's own object, and its cameras and drag collider
		// must be set before go.SetActive(true) below.
		SlidePlane slide = Scenes.Slide(go);
		slide.planeCam = Scenes.New<Camera>("PlaneCamera");
		slide.slideCam = Scenes.New<Camera>("SlideCamera");
		slide.dragCol = Scenes.New<BoxCollider>("DragCollider");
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
		rolePlane = Scenes.Hub(new Vector3(0f, 0f, -10f));
		// The message box is taken from the hub itself, so boxPlane is the object BeginPve's
		// prompt opens on.
		boxPlane = rolePlane.boxPlaneScript;
	}

	// ---- J30 missions ----

	[Fact]
	public void J30_ClaimADailyMissionReward()
	{
		LogIn();
		MissionPlane plane = BuildMissionPlane();
		// Run steps frames until MissionPlane.self is this plane, that is, until its start-up has
		// run. Only then are the tab texts and rows filled.
		Run(() => MissionPlane.self == plane);
		// Before the claim, the daily tab shows "1" for mission 11001, which can be claimed. After
		// the claim it shows an empty text and its red point goes off.
		Assert.Equal("1", plane.dailyTm.text);
		MissionBox box = plane.slidePlane.slideObjArr[0].GetComponent<MissionBox>();
		// The first row holds mission 11001, and its reward button is shown because that reward
		// can be taken.
		Assert.Equal(11001, box.missionSave.id);
		Assert.True(box.btnGetReward.gameObject.activeSelf);

		// the slide list's tap on the row's btn_GetReward
		plane.slidePlane.slideActionDic["btn_GetReward"](box.btnGetReward.gameObject);

		// Starting from 20000 gold, a balance of 20500 means mission 11001 paid 500 gold.
		Run(() => Data.gold == 20500);
		// LastSent returns the last request with these two ids, and the claim request carries the
		// mission id in its Id field.
		Assert.Equal(11001, (int)Scenes.LastSent(server, 2, 30)["Id"]);
		Assert.Equal(MissionDoneType.GetRewardDone, MissionNet.missionInfoDic[11001].type);
		Assert.Equal(string.Empty, plane.dailyTm.text);
		Assert.False(plane.dailyRedPointPs.gameObject.activeSelf);
		Assert.Contains(plane.GetComponentsInChildren<AudioSource>(), a => a.clip == plane.exchangeClip);
		// Touch is given back once the claim's reply has been handled, so the player can tap
		// again.
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J30_AMissionNotDoneCannotBeClaimed()
	{
		LogIn();
		bool rewarded = false;

		// Mission 17001 is NotSatisfied after log-in, yet the claim is still sent to the server.
		MissionNet.GetTaskReward(17001, () => rewarded = true);

		// Log-in sends two requests, so a count of 3 plus touch given back means the refused claim
		// has been answered. The callback must not run.
		Run(() => server.Requests.Count == 3 && PlaneManager.isCanTouch);
		Assert.False(rewarded);
		Assert.Equal(20000, Data.gold);
		Assert.Equal(MissionDoneType.NotSatisfied, MissionNet.missionInfoDic[17001].type);
	}

	[Fact]
	public void J30_AMissionDoneByPlayIsClaimedOnce()
	{
		// mission 17001 (strengthen a mech) asks for 2, and the bag holds 2 materials
		server.State["Missions"][1]["ProgressRate"] = 2;
		server.State["Mech_bag"] = new JsonArray(3001, 0, 3001, 0);
		LogIn();
		BuildRolePlane();
		MechNet.currentStrengObjInfo = MechNet.currentMechInfo;
		// Each pass uses up one material. After the first pass the mission is still NotSatisfied;
		// after the second it has reached its goal of 2 and becomes GetRewardNotDone. The array
		// gives the state expected after each pass, in that order.
		foreach (MissionDoneType state in new[] { MissionDoneType.NotSatisfied, MissionDoneType.GetRewardNotDone })
		{
			// Every pass picks a fresh 3001 from the bag list, which still holds one after the
			// first is used.
			MechNet.strengInfoArr[0] = MechNet.objInfoList.First(o => o.id == 3001);
			MechNet.StrengObj();
			// The material slot is cleared once the strengthening reply is handled, and that marks
			// the end of the pass.
			Run(() => MechNet.strengInfoArr[0] == null && PlaneManager.isCanTouch);
			Assert.Equal(state, MissionNet.missionInfoDic[17001].type);
		}

		int claims = 0;
		MissionNet.GetTaskReward(17001, () => claims++);
		Run(() => claims == 1 && PlaneManager.isCanTouch);
		// The gems go from 500 to 510, so this mission pays 10 gems.
		Assert.Equal(510, Data.gem);
		// a second claim is refused (125)
		MissionNet.GetTaskReward(17001, () => claims++);
		// A count of two (2,30) requests means the second claim was sent and answered. Its
		// callback did not run, so claims stays 1.
		Run(() => Scenes.Sent(server, 2, 30) == 2 && PlaneManager.isCanTouch);
		Assert.Equal(1, claims);
		// The server's own Crystal value is also still 510, so the refused claim paid nothing.
		Assert.Equal(510, (int)server.State["Crystal"]);
	}

	[Fact]
	public void MissionProgressIsItsCounterUpToTheGoal()
	{
		LogIn();
		// At log-in, 17001 is not done and 11001 has already been claimed.
		Mission open = MissionNet.missionInfoDic[17001];
		Mission done = MissionNet.missionInfoDic[11001];
		List<Mission> missions = new List<Mission> { open, done };

		// Index 17 of paramsArr is the counter that mission 17001's progress is read from.
		MissionNet.paramsArr[17] = 0;
		MissionNet.InitProgressRate(MissionNet.paramsArr, missions);
		Assert.Equal(0, open.progressRate);
		// A mission that is already done shows its full progress whatever the counter holds.
		Assert.Equal(done.progressAll, done.progressRate);

		// a counter past the goal shows the goal
		MissionNet.paramsArr[17] = 5;
		MissionNet.InitProgressRate(MissionNet.paramsArr, missions);
		// With this log-in state the goal is 1, so a counter of 5 shows as 1.
		Assert.Equal(1, open.progressRate);

		// a reply's Task pairs set the states; its Activities count as reward messages
		MissionNet.RefreshMissionInfoDic(new[] { 17001, 1 });
		// The pair {17001, 1} moves the mission to GetRewardNotDone, meaning its reward is
		// waiting.
		Assert.Equal(MissionDoneType.GetRewardNotDone, open.type);
		int messages = Data.SysMsgNum;
		MissionNet.RefreshActivityMission(new[] { 17001 });
		Assert.Equal(MissionDoneType.GetRewardDone, open.type);
		// Each id in the activity list marks that mission claimed and adds one system message.
		Assert.Equal(messages + 1, Data.SysMsgNum);
	}

	// ---- J32 physical power ----

	[Fact]
	public void J32_BuyPowerWhenALevelNeedsMore()
	{
		// With no power, BeginPve cannot start level 1001, so it opens the purchase prompt on the
		// message box.
		server.State["Phy_power"] = 0;
		LogIn();
		BuildRolePlane();
		SelectLevel.li = SelectLevel.GetLevelInfoByID(1001);
		LevelPlane.isHellMode = false;

		PveNet.BeginPve(1001, null);
		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(110, 0), boxPlane.selectWordTm.text);

		// BuildRolePlane leaves btn_SelectOk where Scenes.Hub puts it (ShopTests moves it off
		// centre), so a tap at the screen's centre confirms the purchase.
		Scenes.TapCentre();

		// The power goes from 0 to 60 after one (2,31) purchase, at a cost of 500 - 450 = 50 gems,
		// and the buy counter rises to 1.
		Run(() => PhysicalPowerNet.PhysicalPower == 60);
		Assert.Equal(1, Scenes.Sent(server, 2, 31));
		Assert.Equal(450, Data.gem);
		Assert.Equal(1, Data.PhyBuyNum);
		Assert.Equal("60/100", rolePlane.energyTm.text);
		Assert.Equal("450", rolePlane.gemTm.text);
		Assert.False(boxPlane.gameObject.activeSelf);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void PowerComesBackOnePointPerCountdownUpToTheMaximum()
	{
		// The player logs in one point short of 60 with 10 seconds left on the countdown, shown as
		// "59/100 00:10".
		server.State["Phy_power"] = 59;
		server.State["Phy_lefttime"] = 10;
		LogIn();
		Assert.Equal("59/100 00:10", PhysicalPowerNet.showPhyTime);

		// Ten seconds end the countdown: one point is added and the next countdown starts at
		// 05:00, which is 300 seconds.
		EngineLoop.Step(10f);
		Assert.Equal("60/100 05:00", PhysicalPowerNet.showPhyTime);

		// at the maximum there is no countdown and no more points
		PhysicalPowerNet.PhysicalPower = PhysicalPowerNet.MAX_POWER;
		// At MAX_POWER, 600 seconds (two full countdowns) add nothing, and the text loses its
		// timer.
		EngineLoop.Step(600f);
		Assert.Equal("100/100", PhysicalPowerNet.showPhyTime);
	}
}
