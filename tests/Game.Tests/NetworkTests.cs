// NetworkRoutine and the game server stand-in: the log-in's state in the parsers' classes, one
// request of each family back to its handler through NetTransport, an unknown reply and an error
// Result.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	JsonObject LastSent(int mid, int aid)
	{
		return JsonNode.Parse(server.Requests.Last(r => r.mid == mid && r.aid == aid).json).AsObject();
	}

	static JsonArray Ints(params int[] values)
	{
		return new JsonArray(values.Select(v => (JsonNode)v).ToArray());
	}

	[Fact]
	public void J03_LogInFillsTheParsersClasses()
	{
		server.State["Mech2"] = Ints(1020, 0);
		server.State["Gunner"] = Ints(Enumerable.Range(0, 30).Select(i => i == 0 ? 6002 : i == 1 ? 2 : i % 2 == 0 ? -1 : 0).ToArray());
		server.State["Queue_buynum"] = 1;
		server.State["Streng_time"] = Ints(0, 30);
		server.State["Skill_equiped"] = "120";
		server.State["Skill_level"] = Ints(2, 1, 1, 1, 1);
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
		Assert.Equal(new[] { 0, 30 }, StrengNet.gnomeTimeArr);
		Assert.Equal(new[] { 1, 2, 0 }, Data.skillEquipInfo);
		Assert.Equal(new[] { 2, 1, 1, 1, 1 }, Data.strengLevelInfo[0]);
		Assert.Equal(12, ChallengeNet.highWave[0]);
		Assert.Equal(340, ChallengeNet.highPoint[0]);
		Assert.True(ActiveNet.hasFirstGemDraw);
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, ActiveNet.firstPayArr);
		Assert.Equal(100, ChallengeRankReward.GetMaxRank());
		Assert.True((bool)typeof(FraudCheckText).GetField("isCheckFraud", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Assert.Equal(5, GuideManager.guideState);
		Assert.True(GuideManager.dicGuideState["level0"]);
		Assert.Equal(3, FunctionOpen.unlockState);
		Assert.Equal(2, MissionNet.missionInfoDic.Count);
	}

	[Fact]
	public void GameInfoReplyReachesItsHandler()
	{
		LogIn();
		// the prologue's end: the guide state is saved, then Main loads
		GuideManager.SetGuideState("level0", true);
		GuideManager.isSetLevel0 = true;

		GuideManager.SetGuideState_Net();

		Run(() => Application.loadedLevelName == "Main");
		Assert.Equal(1, (int)LastSent(2, 3)["Guide_state"]);
		Assert.Equal(1, (int)server.State["Guide_state"]);
		Assert.False(GuideManager.isSetLevel0);
	}

	[Fact]
	public void StrengthenReplyReachesItsHandler()
	{
		LogIn();

		StrengNet.BuyGnome();

		Run(() => StrengNet.buyGnomeNum == 1);
		Assert.Equal(new[] { 0, 0, 0 }, StrengNet.gnomeTimeArr);
		Assert.Equal(450, Data.gem);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void MechReplyReachesItsHandler()
	{
		LogIn();
		ObjInfo energy = MechNet.objInfoList.First(o => o.id == 3001);
		MechNet.sellInfoArr = new ObjInfo[] { energy };

		MechNet.SellMech();

		Run(() => Data.gold == 20100);
		Assert.Equal(new[] { 3001, 0 }, LastSent(4, 4)["Id"].AsArray().Select(n => (int)n).ToArray());
		Assert.DoesNotContain(energy, MechNet.objInfoList);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void GunnerReplyReachesItsHandler()
	{
		LogIn();
		GunnerEquipInfo equip = GunnerNet.equipInfoList.First(e => e.id == 6001);
		GunnerNet.sellEquipList.Add(equip);

		GunnerNet.SellEquip();

		Run(() => Data.gold == 20100);
		Assert.DoesNotContain(equip, GunnerNet.equipInfoList);
		Assert.Empty(GunnerNet.sellEquipList);
	}

	[Fact]
	public void FriendReplyReachesItsHandler()
	{
		LogIn();
		Data.FriendRequestMsgNum = 0;

		FriendNet.cs_load_friend_request_list();

		Run(() => Data.FriendRequestMsgNum == 1);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void SocialReplyReachesItsHandler()
	{
		LogIn();
		bool invited = false;
		FriendNet.invite_play_game_callback = () => invited = true;

		FriendNet.cs_invite_play_game("M:00000009");

		Run(() => invited);
		Assert.Equal(210, Data.friendPoint);
		Assert.Equal("M:00000009", (string)LastSent(7, 0)["Momo_id"]);
		FriendNet.invite_play_game_callback = null;
	}

	[Fact]
	public void ChallengeReplyReachesItsHandler()
	{
		LogIn();
		ChallengeNet.challengeKind = ChallengeKind.NORMAL;
		SelectLevel.li = SelectLevel.GetLevelInfoByID(1011);
		bool saved = false;

		ChallengeNet.SetChallenge(0, 12, 340, () => saved = true);

		Run(() => saved);
		Assert.Equal(new[] { 1011, 12, 340 }, LastSent(8, 1)["Info"].AsArray().Select(n => (int)n).ToArray());
		Assert.Equal(20000 + 120, Data.gold);
		Assert.Equal(12, ChallengeNet.highWave[0]);
		Assert.Equal(340, ChallengeNet.highPoint[0]);
	}

	[Fact]
	public void MessageReplyReachesItsHandler()
	{
		LogIn();
		int sent = MissionNet.paramsArr[12];
		bool done = false;

		MessageNet.cs_SendPhysicalPowerMessage("G:00000002", () => done = true);

		Run(() => done);
		Assert.Equal(sent + 1, MissionNet.paramsArr[12]);
		Assert.True(server.State["Pp_sent"].AsObject().ContainsKey("G:00000002"));
	}

	[Fact]
	public void UnknownReplyIsDroppedAndTheNextRequestGoesOn()
	{
		LogIn();

		// (4,9) has no handler: the stand-in answers it, the client drops the reply
		NetworkRoutine.AddOneTask(new Task(4, 9, null, "v1/mech/none&"));
		StrengNet.BuyGnome();

		Run(() => StrengNet.buyGnomeNum == 1);
		Assert.Equal(new[] { (4, 9), (3, 2) }, server.Requests.Skip(1).Select(r => (r.mid, r.aid)).ToArray());
	}

	[Fact]
	public void ErrorResultLeavesTheStateAndGivesTouchBack()
	{
		LogIn();

		// a worker queue that does not exist: the server answers BAD_PARAM
		StrengNet.AccelerateStreng(5);

		Run(() => server.Requests.Count == 2 && PlaneManager.isCanTouch);
		Assert.Equal(500, Data.gem);
		Assert.Equal(new[] { 0, 0 }, StrengNet.gnomeTimeArr);
	}
}
