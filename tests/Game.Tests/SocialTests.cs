// Friends, messages and rank (J25-J29, J33) on the editor's off-device paths: the social SDK does not
// answer here, so where a job waits for it the test answers as the SDK does, by a message to the
// MomoMsgManager object.
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
	GameObject momo;

	/// <summary>Logged in, with the Main scene's NGUI root and camera, the float-message prefab and the SDK bridge.</summary>
	void OpenMain()
	{
		LogIn();
		FriendNet.friendInfoDic.Clear();
		FriendNet.friendInfoHireDic.Clear();
		FriendNet.lstFriendRequest.Clear();
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		Scenes.Child<Camera>(root, "Camera").gameObject.AddComponent<UICamera>();
		// the float-message prefab holds a label
		GameObject message = new GameObject("float_message");
		message.SetActive(false);
		message.AddComponent<UILabel>();
		EngineLoop.AddAsset("Prefabs/UICommon/float_message", message);
		// a fresh program has not made the float message yet (it keeps the UI Root and prefab it found first)
		typeof(FloatMessage).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		momo = new GameObject("MomoMsgManager");
		momo.AddComponent<MomoMsgManager>();
		EngineLoop.Step();
	}

	/// <summary>A list row prefab of a MomoListItem kind: the name bar with name, distance, sex and icon.</summary>
	static T MomoRow<T>() where T : MomoListItem
	{
		GameObject row = new GameObject("row");
		T item = row.AddComponent<T>();
		GameObject bar = Scenes.Child(row, "tex_NameBar");
		item.label = Scenes.Child<UILabel>(bar, "lb_Name");
		item.lb_distance = Scenes.Child<UILabel>(bar, "lb_distance");
		item.tex_Sex = Scenes.Child<UISprite>(bar, "tex_Sex");
		item.tex_Icon = Scenes.Child<UITexture>(bar, "tex_Icon");
		row.SetActive(false);
		return item;
	}

	static T List<T>(GameObject itemPrefab) where T : InfiniteListPopulator
	{
		T list = new GameObject(typeof(T).Name).AddComponent<T>();
		list.itemPrefab = itemPrefab;
		return list;
	}

	static T[] Rows<T>(InfiniteListPopulator list) where T : Component
	{
		return list.GetComponentsInChildren<T>().ToArray();
	}

	/// <summary>The friend-request list loaded from the server, its rows filled from the SDK's profiles of the requesters
	/// (';'-separated).</summary>
	FriendRequestLIstItem[] FriendRequestsShown(out FriendRequestsListPopulator list, string profiles)
	{
		OpenMain();
		list = List<FriendRequestsListPopulator>(MomoRow<FriendRequestLIstItem>().gameObject);
		EngineLoop.Step();
		list.SetData();
		Run(() => Data.FriendRequestMsgNum == profiles.Split(';').Length);
		// the SDK answers with the requesters' profiles
		momo.SendMessage("_MomoGetUserListSuccessCallback", profiles);
		return Rows<FriendRequestLIstItem>(list);
	}

	/// <summary>The friend-request list with its one request, from G:00000003.</summary>
	FriendRequestLIstItem FriendRequestShown(out FriendRequestsListPopulator list)
	{
		return FriendRequestsShown(out list, "{\"Id\":\"G:00000003\",\"Name\":\"Three\"}").Single();
	}

	[Fact]
	public void J26_FriendRequestsLoadAndAccept()
	{
		FriendRequestsListPopulator list;
		FriendRequestLIstItem row = FriendRequestShown(out list);
		Assert.Equal("Three", row.label.text);

		row.SendMessage("OnClickAccept");
		Run(() => Data.FriendRequestMsgNum == 0);
		Assert.Equal(FriendType.GameFriend, FriendNet.friendInfoDic["G:00000003"].friendType);
		Assert.Empty(FriendNet.lstFriendRequest);
		Assert.Contains("G:00000003", server.State["Friends"].AsObject().Select(p => p.Key));
	}

	[Fact]
	public void J26_RejectFriendRequest()
	{
		FriendRequestsListPopulator list;
		FriendRequestShown(out list).SendMessage("OnClickReject");
		Run(() => Data.FriendRequestMsgNum == 0);
		Assert.True(Scenes.Sent(server, 6, 14) > 0);
		Assert.Empty(Rows<FriendRequestLIstItem>(list));
		Assert.False(FriendNet.friendInfoDic.ContainsKey("G:00000003"));
		Assert.Empty(server.State["Friend_requests"].AsObject());
	}

	[Fact]
	public void J26_AcceptWhenFriendListIsFull()
	{
		FriendRequestsListPopulator list;
		FriendRequestLIstItem row = FriendRequestShown(out list);
		server.State["Friend_max"] = 1;
		row.SendMessage("OnClickAccept");
		Run(() => Scenes.Sent(server, 6, 13) > 0 && PlaneManager.isCanTouch);
		Run(() => GameObject.Find("float_message(Clone)") != null);
		Assert.Equal(Localization.instance.Get("FRIEND_FULL"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);
		Assert.Equal(1, Data.FriendRequestMsgNum);
		Assert.False(FriendNet.friendInfoDic.ContainsKey("G:00000003"));
		Assert.Single(Rows<FriendRequestLIstItem>(list));
	}

	[Fact]
	public void J27_InviteMomoFriend()
	{
		OpenMain();
		server.State["Invited"] = new System.Text.Json.Nodes.JsonObject { ["M2"] = 1 };
		InviteMomoFriendListItem rowPrefab = MomoRow<InviteMomoFriendListItem>();
		rowPrefab.btn_Invite = Scenes.Child<UIImageButton>(rowPrefab.gameObject, "btn_Invite").gameObject.AddComponent<UIImageButtonEnable>();
		rowPrefab.btn_Invite.target = rowPrefab.btn_Invite.GetComponent<UIImageButton>();
		InviteMomoFriendInfiniteListPopulator list = List<InviteMomoFriendInfiniteListPopulator>(rowPrefab.gameObject);
		list.topTip = Scenes.Child<UILabel>(list.gameObject, "topTip");
		Run(() => Scenes.Sent(server, 7, 1) > 0 && PlaneManager.isCanTouch == false && list.topTip.text != "");
		Assert.Contains("3", list.topTip.text);
		// the SDK answers with the friends who do not play yet
		momo.SendMessage("MomoSuccessFunction", "{\"Id\":\"M2\",\"Name\":\"Two\"};{\"Id\":\"M1\",\"Name\":\"One\"}");
		InviteMomoFriendListItem[] rows = Rows<InviteMomoFriendListItem>(list);
		Assert.Equal(new[] { "One", "Two" }, rows.Select(r => r.label.text));
		Assert.False(rows[1].btn_Invite.target.isEnabled);

		rows[0].SendMessage("OnClickInvite");
		momo.SendMessage("MomoSuccessFunction", "");
		Run(() => Data.friendPoint == 210);
		Assert.Contains(server.Requests, r => r.mid == 7 && r.aid == 0 && r.json.Contains("\"Momo_id\":\"M1\""));
		Assert.False(rows[0].btn_Invite.target.isEnabled);
	}

	[Fact]
	public void J27_InviteRefusedBySdk()
	{
		OpenMain();
		InviteMomoFriendListItem row = MomoRow<InviteMomoFriendListItem>();
		row.btn_Invite = Scenes.Child<UIImageButton>(row.gameObject, "btn_Invite").gameObject.AddComponent<UIImageButtonEnable>();
		row.gameObject.SetActive(true);
		row.Init(new MomoUserInfo("M1", "One", false, "1"));
		row.SendMessage("OnClickInvite");
		momo.SendMessage("MomoFailFunction", "-1");
		EngineLoop.Step();
		Assert.True(PlaneManager.isCanTouch);
		Assert.Equal(Localization.instance.Get("InviteFail"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);
		Assert.False(Scenes.Sent(server, 7, 0) > 0);
	}

	/// <summary>A game friend known from the SDK, with the game's card of him.</summary>
	static void GameFriend(string id)
	{
		Data.AddMomoInfo("{\"Id\":\"" + id + "\",\"Name\":\"Two\"}", FriendType.GameFriend);
		FriendNet.friendInfoDic[id].gameUserInfo = new GameUserInfo(null, null, 0, 0, 0, 0, 0, 0);
	}

	[Fact]
	public void J28_SendEnergyToFriend()
	{
		OpenMain();
		GameFriend("G:00000002");
		FriendListItem row = FriendRow();
		row.Init("G:00000002");
		Assert.Equal("Two", row.lb_Name.text);

		row.SendMessage("OnClickPhysicalPower");
		Run(() => row.btn_sendEnergy.isEnabled == false);
		Assert.Contains(server.Requests, r => r.mid == 9 && r.aid == 0 && r.json.Contains("\"ReceiverId\":\"G:00000002\""));
		Assert.True(FriendNet.friendInfoDic["G:00000002"].gameUserInfo.isSendPhy);
		Assert.Equal(Localization.instance.Get("SendSuccessFully"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);

		// logged in again, the friend list's card of the friend shows its energy button off
		Data.UpdateGameData();
		Run(() => NetworkRoutine.HasCompleteConnect() && PlaneManager.isCanTouch);
		Assert.False(Shown<GameFriendInfiniteListPopulator>().Single().btn_sendEnergy.isEnabled);
	}

	/// <summary>A row of the friend lists: the name bar, the mech, the challenge score and the send-energy button.</summary>
	static FriendListItem FriendRow()
	{
		GameObject rowObj = new GameObject("row");
		FriendListItem row = MomoRowParts(rowObj, rowObj.AddComponent<FriendListItem>());
		row.lb_Name = row.label;
		row.lb_sumChallengeScore = Scenes.Child<UILabel>(rowObj, "lb_sumChallengeScore");
		row.tex_Hero = Scenes.Child<UISprite>(rowObj, "tex_Hero");
		row.btn_sendEnergy = Scenes.Child<UIImageButton>(rowObj, "btn_sendEnergy");
		row.btn_sendEnergy.gameObject.AddComponent<BoxCollider>();
		return row;
	}

	static T MomoRowParts<T>(GameObject row, T item) where T : InfiniteItemBehavior
	{
		GameObject bar = Scenes.Child(row, "tex_NameBar");
		item.label = Scenes.Child<UILabel>(bar, "lb_Name");
		Scenes.Child<UILabel>(bar, "lb_distance");
		Scenes.Child<UISprite>(bar, "tex_Sex");
		Scenes.Child<UITexture>(bar, "tex_Icon");
		return item;
	}

	/// <summary>The energy-gift list loaded from the server, one gift from a friend (or the gifts the server holds).</summary>
	PhysicalPowerInfiniteListPopulator EnergyGiftsShown(int gifts = 1)
	{
		OpenMain();
		GameFriend("G:00000002");
		PhysicalPowerNet.PhysicalPower = 60;
		PhysicalPowerListItem rowPrefab = MomoRow<PhysicalPowerListItem>();
		rowPrefab.lb_time = Scenes.Child<UILabel>(rowPrefab.gameObject, "lb_time");
		rowPrefab.tex_FriendType = Scenes.Child<UISprite>(rowPrefab.gameObject, "tex_FriendType");
		PhysicalPowerInfiniteListPopulator list = List<PhysicalPowerInfiniteListPopulator>(rowPrefab.gameObject);
		list.TopTips = Scenes.Child<UILabel>(list.gameObject, "TopTips");
		Run(() => Data.PpMsgNum == gifts && Scenes.Sent(server, 6, 11) > 0 && PlaneManager.isCanTouch);
		return list;
	}

	[Fact]
	public void J28_GiftsFromSendersNotYetKnownShowTheNamesTheSdkAnswers()
	{
		// two gifts from players the game has no profile of: each row asks the SDK for its sender
		server.State["Pp_messages"] = JsonNode.Parse("{\"G:00000005\": [5, 1700000000], \"G:00000006\": [5, 1700000001]}");
		PhysicalPowerInfiniteListPopulator list = EnergyGiftsShown(2);
		momo.SendMessage("_MomoGetUserInfoSuccessCallback", "{\"Id\":\"G:00000005\",\"Name\":\"Five\"}");
		momo.SendMessage("_MomoGetUserInfoSuccessCallback", "{\"Id\":\"G:00000006\",\"Name\":\"Six\"}");
		Assert.Equal(new[] { "Five", "Six" }, Rows<PhysicalPowerListItem>(list).Select(r => r.label.text).OrderBy(n => n));
		Assert.Equal("Six", FriendNet.friendInfoDic["G:00000006"].momoUserInfo.name);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J28_ClaimOneEnergyGift()
	{
		PhysicalPowerInfiniteListPopulator list = EnergyGiftsShown();
		PhysicalPowerListItem row = Rows<PhysicalPowerListItem>(list).Single();
		Assert.Equal("Two", row.label.text);
		Assert.Equal("GameFriend", row.tex_FriendType.spriteName);

		row.SendMessage("OnClickBtn_PhysicalPower");
		Run(() => Data.PpMsgNum == 0);
		Assert.Contains(server.Requests, r => r.mid == 9 && r.aid == 2 && r.json.Contains("\"TargetUserid\":\"G:00000002\"") && r.json.Contains("\"Timestamp\":1700000000"));
		Assert.Equal(65, PhysicalPowerNet.PhysicalPower);
		Assert.Empty(Rows<PhysicalPowerListItem>(list));
	}

	[Fact]
	public void J28_ClaimAllEnergyGifts()
	{
		PhysicalPowerInfiniteListPopulator list = EnergyGiftsShown();
		list.SendMessage("OnClickBtn_TakeAll");
		Run(() => Data.PpMsgNum == 0);
		Assert.True(Scenes.Sent(server, 9, 3) > 0);
		Assert.Equal(65, PhysicalPowerNet.PhysicalPower);
		Assert.Empty(server.State["Pp_messages"].AsObject());
	}

	[Fact]
	public void J28_EnergyFullClaimsNothing()
	{
		PhysicalPowerInfiniteListPopulator list = EnergyGiftsShown();
		PhysicalPowerNet.PhysicalPower = 100;
		Rows<PhysicalPowerListItem>(list).Single().SendMessage("OnClickBtn_PhysicalPower");
		list.SendMessage("OnClickBtn_TakeAll");
		EngineLoop.Step();
		Assert.False(Scenes.Sent(server, 9, 2) > 0 || Scenes.Sent(server, 9, 3) > 0);
		Assert.Equal(Localization.instance.Get("ENERGY_FULL"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);
	}

	[Fact]
	public void J28_ClaimGiftThatIsGone()
	{
		PhysicalPowerInfiniteListPopulator list = EnergyGiftsShown();
		server.State["Pp_messages"].AsObject().Clear();
		Rows<PhysicalPowerListItem>(list).Single().SendMessage("OnClickBtn_PhysicalPower");
		Run(() => Data.PpMsgNum == 0);
		Assert.Equal(Localization.instance.Get("PPMSG_NOT_EXIST"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);
		Assert.Equal(60, PhysicalPowerNet.PhysicalPower);
		Assert.Empty(Rows<PhysicalPowerListItem>(list));
	}

	/// <summary>The system-message list loaded from the server: one message with a gift.</summary>
	SystemInfiniteListPopulator SystemMessagesShown()
	{
		OpenMain();
		Data.monthlyCard = 0;
		GameObject rowObj = new GameObject("row");
		SystemInfoListItem row = rowObj.AddComponent<SystemInfoListItem>();
		row.sysMsgTitleLabel = Scenes.Child<UILabel>(rowObj, "title");
		row.sysMsgTextLabel = Scenes.Child<UILabel>(rowObj, "text");
		row.texIconArr = new Texture2D[3];
		row.sysIcon = Scenes.Child<UITexture>(rowObj, "sysIcon");
		row.lbTakeSp = Scenes.Child<UISprite>(rowObj, "lbTake");
		row.maskSp = Scenes.Child<UISprite>(rowObj, "mask");
		row.btnTake = Scenes.Child<UIImageButton>(rowObj, "btnTake");
		rowObj.SetActive(false);
		SystemInfiniteListPopulator list = List<SystemInfiniteListPopulator>(rowObj);
		Run(() => Rows<SystemInfoListItem>(list).Length == 1 && PlaneManager.isCanTouch);
		return list;
	}

	[Fact]
	public void J29_ClaimOneSystemMessage()
	{
		SystemInfiniteListPopulator list = SystemMessagesShown();
		SystemInfoListItem row = Rows<SystemInfoListItem>(list).Single();
		Assert.Equal("Welcome", row.sysMsgTitleLabel.text);
		Assert.Equal("tex_GetReward", row.lbTakeSp.spriteName);
		Assert.Equal(1, Data.SysMsgNum);

		row.SendMessage("OnClickGetReward");
		Run(() => Data.SysMsgNum == 0);
		Assert.Contains(server.Requests, r => r.mid == 9 && r.aid == 5 && r.json.Contains("\"Id\":1"));
		Assert.Equal(20500, Data.gold);
		Assert.Equal(510, Data.gem);
		Assert.Equal("tex_GetRewardDone", Rows<SystemInfoListItem>(list).Single().lbTakeSp.spriteName);
	}

	[Fact]
	public void J29_ClaimAllSystemMessages()
	{
		SystemInfiniteListPopulator list = SystemMessagesShown();
		list.SendMessage("OnClickBtn_TakeAll");
		Run(() => Data.SysMsgNum == 0);
		Assert.True(Scenes.Sent(server, 9, 6) > 0);
		Assert.Equal(20500, Data.gold);
		Assert.Equal(510, Data.gem);
		Assert.Empty(server.State["Sys_messages"].AsObject());
	}

	[Fact]
	public void J29_ClaimMessageThatIsGone()
	{
		SystemInfiniteListPopulator list = SystemMessagesShown();
		server.State["Sys_messages"].AsObject().Clear();
		Rows<SystemInfoListItem>(list).Single().SendMessage("OnClickGetReward");
		Run(() => Scenes.Sent(server, 9, 5) > 0 && PlaneManager.isCanTouch);
		Run(() => GameObject.Find("float_message(Clone)") != null);
		Assert.Equal(Localization.instance.Get("RESP_SYS_MSG_NOT_EXIST"), GameObject.Find("float_message(Clone)").GetComponent<UILabel>().text);
		Assert.Equal(20000, Data.gold);
		Assert.Equal(1, Data.SysMsgNum);
	}

	/// <summary>The persistent RolePlane as far as the tip it shows reads it (the tap effect's camera places the
	/// tips), and the main camera.</summary>
	static void RolePlaneForTips()
	{
		Scenes.Hub(Vector3.zero).isShowFriendCardPlane = false;
		Scenes.MainCamera(z: 0f);
	}

	/// <summary>The player-card prefab: its texts, sprites, buttons and its own camera at z -10 looking at the buttons.</summary>
	static GameObject PlayerCardPrefab()
	{
		GameObject card = new GameObject("PlayerCardPlane");
		card.SetActive(false);
		PlayerCardPlane plane = card.AddComponent<PlayerCardPlane>();
		plane.unloadArrMat = new Material[0];
		plane.playerSexPs = Scenes.Child<PackedSprite>(card, "sex");
		plane.friendTypePs = Scenes.Child<PackedSprite>(card, "friendType");
		plane.playerNameTm = Scenes.Child<TextMesh>(card, "name");
		plane.playerNameTm.gameObject.AddComponent<MeshRenderer>();
		plane.playerDisTm = Scenes.Child<TextMesh>(card, "distance");
		plane.playerIdTm = Scenes.Child<TextMesh>(card, "id");
		plane.headPhotoObj = Scenes.Child<MeshRenderer>(card, "headPhoto").gameObject;
		plane.showBoxAnim = card.AddComponent<Animation>();
		plane.camPlayerCardPlane = Scenes.Child<Camera>(card, "cam");
		plane.camPlayerCardPlane.transform.position = new Vector3(0, 0, -10);
		plane.btnAddFriend = Scenes.Child<UIButton>(card, "btn_AddFriend");
		plane.btnAddMomoFriend = Scenes.Child<UIButton>(card, "btn_AddMoMoFriend");
		plane.btnDeleteFriend = Scenes.Child<UIButton>(card, "btn_DeleteFriend");
		plane.btnApplication = new GameObject("btnApplication");
		plane.btnApplication.transform.parent = card.transform;
		// the buttons side by side, 3 units apart, off the camera's centre
		float x = 3f;
		foreach (UIButton button in new[] { plane.btnAddFriend, plane.btnAddMomoFriend, plane.btnDeleteFriend })
		{
			button.gameObject.AddComponent<BoxCollider>();
			button.transform.localPosition = new Vector3(x, 0, 0);
			x += 3f;
		}
		EngineLoop.AddAsset("PlayerCardPlane", card);
		return card;
	}

	/// <summary>Taps the button through the input at the screen's centre, where it is moved at its depth: pressed in one frame, released in the next.</summary>
	static void Tap(GameObject button)
	{
		button.transform.position = new Vector3(0, 0, button.transform.position.z);
		Scenes.TapCentre();
	}

	[Fact]
	public void J25_DeleteFriendOnPlayerCard()
	{
		OpenMain();
		Data.AddMomoInfo("{\"Id\":\"G:00000002\",\"Name\":\"Two\"}", FriendType.GameFriend);
		RolePlaneForTips();
		RolePlane.self.playerCardPlanePrefabObj = PlayerCardPrefab();
		PlayerCardPlane.self = null;
		RolePlane.self.ShowFriendCardPlane(FriendNet.friendInfoDic["G:00000002"]);
		Run(() => PlayerCardPlane.self != null);
		Assert.True(PlayerCardPlane.self.btnDeleteFriend.gameObject.activeSelf);
		Assert.False(PlayerCardPlane.self.btnAddFriend.gameObject.activeSelf);

		Tap(PlayerCardPlane.self.btnDeleteFriend.gameObject);
		Run(() => FriendNet.friendInfoDic["G:00000002"].friendType == FriendType.NearBy);
		Assert.Contains(server.Requests, r => r.mid == 6 && r.aid == 15 && r.json.Contains("\"Friend_id\":\"G:00000002\""));
		Assert.False(server.State["Friends"].AsObject().ContainsKey("G:00000002"));
		Assert.Equal(GlobalTextInfo.GetGlobalText(6), RolePlane.self.tipsTm.text);
	}

	[Fact]
	public void J25_AddFriendFromPlayerCard()
	{
		OpenMain();
		Data.AddMomoInfo("{\"Id\":\"G:00000003\",\"Name\":\"Three\"}", FriendType.NearBy);
		RolePlaneForTips();
		RolePlane.self.playerCardPlanePrefabObj = PlayerCardPrefab();
		PlayerCardPlane.self = null;
		SelectLevel.employInfo = null;
		ChallengeNet.employFriendInfo = null;
		RolePlane.self.ShowFriendCardPlane(FriendNet.friendInfoDic["G:00000003"]);
		Run(() => PlayerCardPlane.self != null);
		Assert.True(PlayerCardPlane.self.btnAddFriend.gameObject.activeSelf);

		Tap(PlayerCardPlane.self.btnAddFriend.gameObject);
		Run(() => FriendNet.friendInfoDic["G:00000003"].isApplication);
		Assert.Contains(server.Requests, r => r.mid == 6 && r.aid == 12 && r.json.Contains("\"Friend_id\":\"G:00000003\"") && !r.json.Contains("Employ"));
		Assert.True(server.State["Sent_requests"].AsObject().ContainsKey("G:00000003"));
		Assert.True(PlayerCardPlane.self.btnApplication.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(2), RolePlane.self.tipsTm.text);
	}

	/// <summary>The rows of a friend list of the friend screen.</summary>
	static FriendListItem[] Shown<T>() where T : InfiniteListPopulator
	{
		T list = List<T>(FriendRow().gameObject);
		EngineLoop.Step();
		return Rows<FriendListItem>(list);
	}

	[Fact]
	public void J25_TheServersFriendsShowFromTheLogInInTheFriendAndHireLists()
	{
		// two friends in the server's state, with their mechs and challenge scores; past the guides
		server.State["Guide_state"] = 0x1fff;
		server.State["Friends"] = JsonNode.Parse("{\"G:00000002\": {\"1\": [1010, 0], \"2\": [0, 0, 90, 0, 0, 0, 0, 0]}, \"G:00000003\": {\"1\": [1030, 0], \"2\": [0, 0, 250, 0, 0, 0, 0, 0]}}");
		momo = new GameObject("MomoMsgManager");
		momo.AddComponent<MomoMsgManager>();
		LogIn();
		// the SDK answers with the profiles of the friends the game asks it for
		momo.SendMessage("_MomoGetUserInfoSuccessCallback", "{\"Id\":\"G:00000002\",\"Name\":\"Two\"}");
		momo.SendMessage("_MomoGetUserInfoSuccessCallback", "{\"Id\":\"G:00000003\",\"Name\":\"Three\"}");

		FriendListItem[] game = Shown<GameFriendInfiniteListPopulator>();
		Assert.Equal(new[] { "Two", "Three" }, game.Select(r => r.lb_Name.text));
		Assert.Equal(new[] { "1010", "1030_1031_1032" }, game.Select(r => r.tex_Hero.spriteName));
		Assert.Equal(new[] { "90", "250" }, game.Select(r => r.lb_sumChallengeScore.text));
		// the SDK's log-in names the user, and its authorized Momo friends, answered after the friend list, hold G:00000003
		Data.InitMyUserInfo("{\"Id\":\"G:00000001\",\"Name\":\"Me\"}");
		momo.SendMessage("MomoSuccessFunction", "{\"Id\":\"G:00000003\",\"Name\":\"Three\"}");
		Assert.Equal("Three", Shown<MomoFriendListPopulator>().Single().lb_Name.text);
		Assert.Equal(FriendType.MomoGameFriend, FriendNet.friendInfoDic["G:00000003"].friendType);
		// logged in again, the friend list loaded again leaves him a Momo game friend
		Data.UpdateGameData();
		Run(() => Scenes.Sent(server, 6, 10) == 2 && NetworkRoutine.HasCompleteConnect() && PlaneManager.isCanTouch);
		Assert.Equal(FriendType.MomoGameFriend, FriendNet.friendInfoDic["G:00000003"].friendType);
		Assert.Equal("Three", Shown<MomoFriendListPopulator>().Single().lb_Name.text);

		// level 1-5's "Go on" opens the hire list with both
		LevelPlane.isHellMode = false;
		LevelEntryTests.MainMap();
		LevelDetailPlane detail = LevelEntryTests.OpenLevelDetail(1005);
		Scenes.Tap(detail.levelDetailInfo.btnGoOnTra.gameObject);
		Assert.Equal(new[] { "G:00000002", "G:00000003" }, detail.slidePlane.slideObjArr.Select(o => o.GetComponent<HireMechPLane>().friendInfoSave.momoUserInfo.id).OrderBy(id => id));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J25_AcceptedFriendsAndTheSdksFriendShowInTheFriendListsWithTheirCards()
	{
		// requests from G:00000003 and G:00000004, whose cards hold their mech and challenge score
		server.State["Friend_requests"]["G:00000004"] = 1;
		server.State["Players"]["G:00000003"]["2"][2] = 120;
		server.State["Players"]["G:00000004"] = JsonNode.Parse("{\"1\": [1030, 0], \"2\": [0, 0, 250, 0, 0, 0, 0, 0]}");
		FriendRequestsListPopulator requests;
		FriendRequestsShown(out requests, "{\"Id\":\"G:00000003\",\"Name\":\"Three\"};{\"Id\":\"G:00000004\",\"Name\":\"Four\"}");
		// the SDK's log-in names the user, and the game asks it for the user's Momo friends: it answers G:00000003
		Data.InitMyUserInfo("{\"Id\":\"G:00000001\",\"Name\":\"Me\"}");
		momo.SendMessage("MomoSuccessFunction", "{\"Id\":\"G:00000003\",\"Name\":\"Three\"}");

		// both accepted; the SDK answers with the profile of the new friend the game asks it for
		Rows<FriendRequestLIstItem>(requests)[0].SendMessage("OnClickAccept");
		Run(() => Data.FriendRequestMsgNum == 1);
		Rows<FriendRequestLIstItem>(requests).Single().SendMessage("OnClickAccept");
		Run(() => Data.FriendRequestMsgNum == 0);
		momo.SendMessage("_MomoGetUserInfoSuccessCallback", "{\"Id\":\"G:00000004\",\"Name\":\"Four\"}");

		FriendListItem[] game = Shown<GameFriendInfiniteListPopulator>();
		Assert.Equal(new[] { "Three", "Four" }, game.Select(r => r.lb_Name.text));
		Assert.Equal(new[] { "1020", "1030_1031_1032" }, game.Select(r => r.tex_Hero.spriteName));
		Assert.Equal(new[] { "120", "250" }, game.Select(r => r.lb_sumChallengeScore.text));
		FriendListItem momoFriend = Shown<MomoFriendListPopulator>().Single();
		Assert.Equal(new[] { "Three", "1020", "120" }, new[] { momoFriend.lb_Name.text, momoFriend.tex_Hero.spriteName, momoFriend.lb_sumChallengeScore.text });
		Assert.Empty(EngineLoop.Exceptions);
	}

	// ---- J33 rank ----

	/// <summary>The list's row: photo, name, distance, sex, medal, mech, energy mark, background, score and rank.</summary>
	static RankBox RankRow(GameObject parent)
	{
		RankBox row = Scenes.Child<RankBox>(parent, "RankBox");
		GameObject go = row.gameObject;
		row.photoObj = Scenes.Child<MeshRenderer>(go, "photo").gameObject;
		row.nameTm = Scenes.Child<TextMesh>(go, "name");
		row.distanceTm = Scenes.Child<TextMesh>(go, "distance");
		row.sexPs = Scenes.Child<PackedSprite>(go, "sex");
		row.rankMedalPs = Scenes.Child<PackedSprite>(go, "rankMedal");
		row.mechPs = Scenes.Child<PackedSprite>(go, "mech");
		row.phySendPs = Scenes.Child<PackedSprite>(go, "btn_SendPhy");
		row.boxBgPs = Scenes.Child<PackedSprite>(go, "boxBg");
		row.scoreNt = Scenes.Number(go, "score");
		row.rankNt = Scenes.Number(go, "rank");
		return row;
	}

	/// <summary>The world-rank reward window prefab: title, reward rows (gold, crystal), frame and confirm button.</summary>
	static GameObject RankRewardPrefab()
	{
		GameObject window = new GameObject("ReceiveAwards");
		window.SetActive(false);
		ReceiveAwards awards = window.AddComponent<ReceiveAwards>();
		awards.btnConfirm = Scenes.Child<UIButton>(window, "btn_Confirm");
		awards.titleRewardTm = Scenes.Child<TextMesh>(Scenes.Child<Transform>(window, "title").gameObject, "titleReward");
		awards.rewardPlane = Scenes.Child<Transform>(window, "rewardPlane").gameObject;
		awards.rewardPlane.SetActive(false);
		awards.btnWordPs = Scenes.Child<PackedSprite>(window, "btnWord");
		awards.goldNt = Scenes.Number(Scenes.Child<Transform>(window, "gold").gameObject, "goldNum");
		awards.crystalNt = Scenes.Number(Scenes.Child<Transform>(window, "crystal").gameObject, "crystalNum");
		awards.crystalPs = Scenes.Child<PackedSprite>(awards.crystalNt.transform.parent.gameObject, "crystalIcon");
		awards.frameInPs = Scenes.Child<PackedSprite>(window, "frameIn");
		awards.frameOutPs = Scenes.Child<PackedSprite>(window, "frameOut");
		EngineLoop.AddAsset("ReceiveAwards", window);
		return window;
	}

	/// <summary>The challenge prefab the ring opens: RankPlane with its LOCAL and WORLD tabs, the challenge plane,
	/// the reward window and the list (SlidePlane, below the tabs) with its row.</summary>
	internal static GameObject RankPlanePrefab()
	{
		GameObject prefab = new GameObject("RankPlane");
		prefab.SetActive(false);
		RankPlane rank = prefab.AddComponent<RankPlane>();
		rank.challengePlaneObj = Scenes.Child<Transform>(prefab, "ChallengePlane").gameObject;
		rank.triggerBgPsArr = new[] { Scenes.Child<PackedSprite>(prefab, "btn_TriggerBar1"), Scenes.Child<PackedSprite>(prefab, "btn_TriggerBar2") };
		foreach (PackedSprite tab in rank.triggerBgPsArr)
		{
			tab.gameObject.AddComponent<BoxCollider>();
			tab.transform.localPosition = new Vector3(0, 3, 0);
		}
		rank.receiveAwardsObj = RankRewardPrefab();
		SlidePlane slide = rank.slidePlane = Scenes.Child<SlidePlane>(prefab, "SlidePlane");
		slide.transform.localPosition = new Vector3(0, -3, 0);
		slide.slideCam = Scenes.Child<Camera>(slide.gameObject, "slideCam");
		slide.topLeftTra = Scenes.Child<Transform>(slide.gameObject, "topLeft");
		slide.bottomRightTra = Scenes.Child<Transform>(slide.gameObject, "bottomRight");
		slide.dragPointTra = Scenes.Child<Transform>(slide.gameObject, "dragPoint");
		slide.dragCol = slide.gameObject.AddComponent<BoxCollider>();
		slide.slidePrefabObj = RankRow(slide.gameObject).gameObject;
		EngineLoop.AddAsset("RankPlane", prefab);
		return prefab;
	}

	/// <summary>
	/// Main's hub after the log-in, past level 1-10 and the first guide: RolePlane's tips and top bar, the ring
	/// (its textures loaded) with the challenge prefab; then the challenge goblin is tapped and RankPlane opens.
	/// </summary>
	void OpenRankPlane()
	{
		server.State["Guide_state"] = 1;
		JsonObject stars = new JsonObject();
		for (int level = 1001; level <= 1010; level++)
			stars[level.ToString()] = 3;
		server.State["Level_star"] = stars;
		OpenMain();
		Data.InitMyUserInfo("{\"Id\":\"G:00000001\",\"Name\":\"Me\"}");
		Data.slStep = 0;
		RolePlaneForTips();
		Camera.main.transform.position = new Vector3(0, 0, -10);
		new GameObject("PlaneHandle").AddComponent<PlaneHandle>();
		Scenes.ClosedAnnouncement();

		StepPlane step = Scenes.Ring();
		GameObject ring = step.gameObject;
		step.clickChallengeSou = ring.GetComponent<AudioSource>();
		step.goblinPsArr = new[] { Scenes.Child<PackedSprite>(ring, "tex_BattleGoblin"), Scenes.Child<PackedSprite>(ring, "tex_ChallengeGoblin") };
		step.goblinPsArr[1].gameObject.AddComponent<BoxCollider>();
		step.challengePrefabObj = RankPlanePrefab();
		ring.SetActive(true);
		Run(() => step.planeMainMat.mainTexture != null && PlaneManager.isCanTouch);

		Tap(step.goblinPsArr[1].gameObject);
		Run(() => RankPlane.self != null);
	}

	static RankBox[] RankRows()
	{
		return RankPlane.self.slidePlane.slideObjArr.Select(o => o.GetComponent<RankBox>()).ToArray();
	}

	[Fact]
	public void J33_LocalRankListsThePlayers()
	{
		OpenRankPlane();
		Tap(RankPlane.self.triggerBgPsArr[0].gameObject);
		Assert.False(PlaneManager.isCanTouch);
		// the SDK answers with the ranked users and the player's own rank
		momo.SendMessage("MomoSuccessFunction", "{\"Id\":\"G:00000002\",\"Name\":\"Two\"};{\"Id\":\"G:00000003\",\"Name\":\"Three\"};7;0");
		Run(() => RankRows().Length == 2 && PlaneManager.isCanTouch);
		Assert.Contains(server.Requests, r => r.mid == 2 && r.aid == 60 && r.json.Contains("\"Ids\":[\"G:00000002\",\"G:00000003\"]"));
		Assert.Equal(new[] { "Two", "Three" }, RankRows().Select(r => r.nameTm.text));
		Assert.Equal(new[] { 1, 2 }, RankRows().Select(r => r.peopleInfo.rank));
		Assert.Equal(1020, RankRows()[1].peopleInfo.gameUserInfo.mechInfo.id);
		Assert.True(RankRows()[0].rankMedalPs.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J33_EmptyRankingShowsNoRows()
	{
		OpenRankPlane();
		Tap(RankPlane.self.triggerBgPsArr[1].gameObject);
		momo.SendMessage("MomoSuccessFunction", "");
		Assert.Empty(RankRows());
		Assert.True(PlaneManager.isCanTouch);
		Assert.False(Scenes.Sent(server, 2, 60) > 0);
	}

	/// <summary>The world-rank reward window RankPlane opens for the player's world rank (5), tapped on its confirm button.</summary>
	ReceiveAwards ClaimRankReward()
	{
		OpenRankPlane();
		Run(() => ReceiveAwards.self != null && ReceiveAwards.self.rewardPlane.activeSelf);
		ReceiveAwards window = ReceiveAwards.self;
		Scenes.TapControl(window.btnConfirm);
		Run(() => Scenes.Sent(server, 8, 4) > 0);
		return window;
	}

	[Fact]
	public void J33_ClaimWorldRankReward()
	{
		ReceiveAwards window = ClaimRankReward();
		Assert.Contains(GlobalTextInfo.GetGlobalText(20038, 5), window.titleRewardTm.text);
		Assert.Equal(4, window.goldNt.Length);
		Assert.Equal(2, window.crystalNt.Length);

		Run(() => Data.WorldRank == 0);
		Assert.Equal(21000, Data.gold);
		Assert.Equal(550, Data.gem);
		Assert.Equal("21000", RolePlane.self.goldTm.text);
		Assert.Equal(GlobalTextInfo.GetGlobalText(4), RolePlane.self.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J33_RankRewardAlreadyClaimed()
	{
		server.State["Rank_reward_got"] = 1;
		ClaimRankReward();
		Run(() => RolePlane.self.tipsTm.text == GlobalTextInfo.GetGlobalText(11));
		Assert.Equal(20000, Data.gold);
		Assert.Equal(5, Data.WorldRank);
	}
}
