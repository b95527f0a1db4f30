// NetworkRoutine and the game server stand-in: the log-in's state in the parsers' classes, a challenge's
// result and an energy gift (its mission counter) back to their handlers through NetTransport, an
// unknown reply and an error Result.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

public class NetworkTests : GameTest
{
	/// <summary>
	/// Wraps ints as a JsonArray, the shape the server state's list fields take.
	/// </summary>
	static JsonArray Ints(params int[] values)
	{
		return new JsonArray(values.Select(v => (JsonNode)v).ToArray());
	}

	[Fact]
	public void J03_LogInFillsTheParsersClasses()
	{
		server.State["Mech2"] = Ints(1020, 0);
		// This gives 30 ints: index 0 is 6002 and index 1 is 2, then the rest alternate -1 and 0,
		// starting with -1 at index 2. After log-in, the first gunner's first equipment reads id
		// 6002 at level 2.
		server.State["Gunner"] = Ints(Enumerable.Range(0, 30).Select(i => i == 0 ? 6002 : i == 1 ? 2 : i % 2 == 0 ? -1 : 0).ToArray());
		server.State["Queue_buynum"] = 1;
		// the second worker's time ends in 30 s (Streng_time: Unix seconds)
		server.State["Streng_time"] = Ints(0, (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 30);
		// The string "120" becomes the array {1, 2, 0}, one element per digit.
		server.State["Skill_equiped"] = "120";
		server.State["Skill_level"] = Ints(2, 1, 1, 1, 1);
		// Of the 32 ints, the first two (wave 12 and 340 points) become highWave[0] and
		// highPoint[0].
		server.State["Chl_wave"] = Ints(Enumerable.Range(0, 32).Select(i => i == 0 ? 12 : i == 1 ? 340 : 0).ToArray());
		server.State["DrawInfo"] = 1;
		server.State["PayState"] = Ints(1, 0, 0, 0, 0);
		server.State["AlarmNotice"] = new JsonArray("Power", "Your power is full", "3600");
		server.State["FraudCheck"] = 1;
		server.State["Guide_state"] = 5;
		server.State["Unlock_state"] = 3;

		LogIn();

		Assert.Equal(1010, MechNet.currentMechInfo.id);
		Assert.Equal(1020, MechNet.currentMech2Info.id);
		Assert.Contains(MechNet.objInfoList, o => o.id == 3001);
		Assert.Equal(20, GunnerNet.equipFragDic[6910].num);
		Assert.Equal(6002, GunnerNet.gunnerInfoArr[0].equipInfoArr[0].id);
		Assert.Equal(2, GunnerNet.gunnerInfoArr[0].equipInfoArr[0].lv);
		Assert.Equal(2, GunnerNet.equipInfoList.Count);
		Assert.Equal(1, StrengNet.buyGnomeNum);
		Assert.Equal(0, StrengNet.gnomeTimeArr[0]);
		// The range of 29 to 30 allows for a second passing between setting Streng_time and
		// parsing it.
		Assert.InRange(StrengNet.gnomeTimeArr[1], 29, 30);
		Assert.Equal(new[] { 1, 2, 0 }, Data.skillEquipInfo);
		Assert.Equal(new[] { 2, 1, 1, 1, 1 }, Data.strengLevelInfo[0]);
		Assert.Equal(12, ChallengeNet.highWave[0]);
		Assert.Equal(340, ChallengeNet.highPoint[0]);
		Assert.True(ActiveNet.hasFirstGemDraw);
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, ActiveNet.firstPayArr);
		Assert.Equal(100, ChallengeRankReward.GetMaxRank());
		// isCheckFraud is private and static, so it is read through reflection.
		Assert.True((bool)typeof(FraudCheckText).GetField("isCheckFraud", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Assert.Equal(5, GuideManager.guideState);
		Assert.True(GuideManager.dicGuideState["level0"]);
		Assert.Equal(3, FunctionOpen.unlockState);
		// Log-in loads two missions, 11001 and 17001, which the mission tests rely on.
		Assert.Equal(2, MissionNet.missionInfoDic.Count);
	}

	[Fact]
	public void ChallengeReplyReachesItsHandler()
	{
		LogIn();
		ChallengeNet.challengeKind = ChallengeKind.NORMAL;
		SelectLevel.li = SelectLevel.GetLevelInfoByID(1011);
		bool saved = false;

		// The arguments are slot 0, wave 12 and 340 points. The request's Info is {level 1011, 12,
		// 340}, and the reply adds 120 gold.
		ChallengeNet.SetChallenge(0, 12, 340, () => saved = true);

		Run(() => saved);
		Assert.Equal(new[] { 1011, 12, 340 }, Scenes.Ints(Scenes.LastSent(server, 8, 1)["Info"]));
		Assert.Equal(20000 + 120, Data.gold);
		Assert.Equal(12, ChallengeNet.highWave[0]);
		Assert.Equal(340, ChallengeNet.highPoint[0]);
	}

	[Fact]
	public void MessageReplyReachesItsHandler()
	{
		LogIn();
		// Index 12 counts energy gifts sent. The value is saved first so the test can check for
		// exactly one more.
		int sent = MissionNet.paramsArr[12];
		bool done = false;

		MessageNet.cs_SendPhysicalPowerMessage("G:00000002", () => done = true);

		Run(() => done);
		Assert.Equal(sent + 1, MissionNet.paramsArr[12]);
		// The server keeps the recipient under Pp_sent.
		Assert.True(server.State["Pp_sent"].AsObject().ContainsKey("G:00000002"));
	}

	[Fact]
	public void UnknownReplyIsDroppedAndTheNextRequestGoesOn()
	{
		LogIn();

		// (4,9) has no handler: the stand-in answers it, the client drops the reply
		NetworkRoutine.AddOneTask(new Task(4, 9, null, "v1/mech/none&"));
		// BuyGnome is queued behind the unhandled (4,9) task.
		StrengNet.BuyGnome();

		Run(() => StrengNet.buyGnomeNum == 1);
		// The first two requests are from log-in. After them, (4,9) and then (3,2) went out, so
		// the dropped reply did not hold up the queue.
		Assert.Equal(new[] { (4, 9), (3, 2) }, server.Requests.Skip(2).Select(r => (r.mid, r.aid)).ToArray());
	}

	[Fact]
	public void ErrorResultLeavesTheStateAndGivesTouchBack()
	{
		LogIn();

		// a worker queue that does not exist: the server answers BAD_PARAM
		StrengNet.AccelerateStreng(5);

		// The third request's error reply has been handled once touch is back.
		Run(() => server.Requests.Count == 3 && PlaneManager.isCanTouch);
		// The gems and both worker times stay as log-in left them.
		Assert.Equal(500, Data.gem);
		Assert.Equal(new[] { 0, 0 }, StrengNet.gnomeTimeArr);
	}
}
