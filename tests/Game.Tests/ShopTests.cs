// Main-menu jobs that talk to the server: shop (J19), draws and energy (J20),
// lucky shop (J21), daily sign-in (J31). Screens that come from prefabs are built here with the project's own
// components, holding only what the tested path reads.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test logs in first, then opens a screen through OpenGetPlane or OpenSignInPlane, or builds
/// UISignIn inline. It taps buttons, waits with Run for the reply to change the state, and finally
/// checks the client state, the requests sent and EngineLoop.Exceptions.
/// </summary>
public class ShopTests : GameTest
{
	/// <summary>
	/// This makes five sprites, name1 to name5, under parent, each with a word_Active text, and
	/// returns the texts. A sprite can be reached through its text's transform.parent.
	/// </summary>
	static TextMesh[] TextsWithSprites(string name, Transform parent)
	{
		return Enumerable.Range(1, 5).Select(i => Scenes.Child<TextMesh>(Scenes.Child<PackedSprite>(parent, name + i).transform, "word_Active")).ToArray();
	}

	/// <summary>
	/// The camera message boxes are tapped through. RolePlaneWithBox sets it, and every box tap
	/// must pass it, because the main camera does not see the boxes.
	/// </summary>
	Camera tapCamera;

	/// <summary>
	/// The hub in "Main" as the screens reach it: the step StepPlane sets, RolePlane.self (set by its Start) with
	/// its top bar, its tip box and the message box (BoxPlane) it holds.
	/// </summary>
	RolePlane RolePlaneWithBox()
	{
		Data.whichStep = SCENE.main;
		// the boot scene's tap effect with its camera (the message boxes' camera), away from the main camera
		RolePlane role = Scenes.Hub(new Vector3(-1000, 0, 0));
		tapCamera = TapEffect.self.cam;
		// its ok button off the screen's centre, where the shop's buttons are
		role.boxPlaneScript.selectPlaneObj.transform.FindChild("btn_SelectOk").localPosition = new Vector3(5, 3, 10);
		return role;
	}

	/// <summary>
	/// The shop screen (a prefab in the game) opened on the given page as RolePlane opens it, with the objects
	/// its pages read and its buttons in front of the main camera.
	/// </summary>
	GetPlane OpenGetPlane(GetPlane.PlaneKind kind)
	{
		NumControlText.InitSceneObj();
		Scenes.MainCamera(z: 0f);
		// The hub must exist before the plane starts, because the purchase tips and message boxes
		// the tests read belong to it.
		RolePlaneWithBox();
		GameObject go = new GameObject("GetPlane");
		// The object stays inactive while wiring, as in MissionPlane, so the plane's start-up sees
		// every field. It is activated at the end and given one frame.
		go.SetActive(false);
		Transform t = go.transform;
		GetPlane plane = go.AddComponent<GetPlane>();
		plane.unloadArrMat = new Material[0];
		// Page order is 0 for draws, 1 for gems and 2 for gold, and the tests reach each page by
		// this index.
		plane.planeObj = new[] { Scenes.Child(t, "DrawPlane"), Scenes.Child(t, "GemPlane"), Scenes.Child(t, "GoldPlane") };
		plane.planeBtnPsArr = new[] { Scenes.Child<PackedSprite>(t, "btn_TriggerBg1"), Scenes.Child<PackedSprite>(t, "btn_TriggerBg2"), Scenes.Child<PackedSprite>(t, "btn_TriggerBg3") };

		SlidePlane slide = plane.slidePlane = Scenes.Slide(go);
		slide.slideCam = Scenes.Child<Camera>(t, "SlideCamera");
		// The slide camera sits at x 1000, apart from the main camera at the origin and the hub at
		// x -1000, so a tap through one camera does not land on another's objects.
		slide.slideCam.transform.position = new Vector3(1000, 0, 0);
		slide.dragCol = Scenes.Child<BoxCollider>(slide.slideCam.transform, "dragCol");
		plane.planeLocateTra = Scenes.Child(t, "planeLocate").transform;
		plane.explainTm = Scenes.Child<TextMesh>(Scenes.Child(t, "explain").transform, "word_Explain");
		plane.mechPreViewPlaneObj = Scenes.Child(t, "mechPreViewPlane");
		plane.luckShopPlaneObj = Scenes.Child(t, "luckShopPlane");
		plane.luckDrawEnterObj = Scenes.Child(plane.planeObj[0], "luckDrawEnter");
		plane.rotateBgTra = Scenes.Child(t, "rotateBg").transform;
		plane.luckDrawRotateTra = Scenes.Child(t, "luckDrawRotate").transform;

		plane.drawPlaneObj = Scenes.Child(plane.planeObj[0], "drawPlane");
		plane.gemDrawRedPointObj = Scenes.Child(t, "gemDrawRedPoint");
		plane.friendPointRedPointObj = Scenes.Child(t, "friendPointRedPoint");
		plane.gemDrawOnePs = Scenes.Child<PackedSprite>(t, "gemDrawOne");
		plane.gemDrawOneTakeTm = Scenes.Child<TextMesh>(t, "word_GemDrawOneTake");
		plane.nowPointNumTm = Scenes.Child<TextMesh>(t, "word_NowPoint");
		plane.maxTaskFriendPointTm = Scenes.Child<TextMesh>(t, "word_MaxTaskFriendPoint");
		plane.pointDrawNt = Scenes.Number(go, "pointDraw");
		plane.gemDrawNt = Scenes.Number(go, "gemDraw");
		plane.energyDrawNt = Scenes.Number(go, "energyDraw");
		plane.takeGemBarPs = Scenes.Child<PackedSprite>(t, "takeGemBar");
		plane.takeGemNumTm = Scenes.Child<TextMesh>(t, "word_TakeGemNum");

		plane.gemActiveTmArr = TextsWithSprites("gemActive", plane.planeObj[1].transform);
		plane.goldActiveTmArr = TextsWithSprites("goldActive", plane.planeObj[2].transform);
		plane.monthTitleTm = Scenes.Child<TextMesh>(plane.planeObj[1], "word_MonthTitle");
		plane.monthContentTm = Scenes.Child<TextMesh>(plane.planeObj[1], "word_MonthContent");

		// The draw effect is built with the animations and particle systems its sequence uses,
		// then left inactive, so the draw test can see it become active.
		DrawEffect effect = plane.drawEffect = Scenes.Child<DrawEffect>(t, "DrawEffect");
		effect.okBtnObj = Scenes.Child(effect.transform, "btn_Ok");
		effect.drawBoxPs = Scenes.Child<PackedSprite>(effect.transform, "drawBox");
		effect.drawBoxPs.gameObject.AddComponent<Animation>();
		effect.getObjInfoPs = Scenes.Child<PackedSprite>(effect.transform, "getObjInfo");
		effect.getObjInfoPs.gameObject.AddComponent<Animation>();
		// This particle child is kept in no field and is created only because the tested path
		// reads it from the children.
		Scenes.Child<ParticleSystem>(effect.getObjInfoPs.transform, "par_GetObjEffect");
		effect.openBoomPar = Scenes.Child<ParticleSystem>(effect.transform, "openBoom");
		effect.openBoxFrontPar = Scenes.Child<ParticleSystem>(effect.transform, "openBoxFront");
		effect.openBoxBehindPar = Scenes.Child<ParticleSystem>(effect.transform, "openBoxBehind");
		effect.openBoxSou = effect.gameObject.AddComponent<AudioSource>();
		effect.gameObject.SetActive(false);

		plane.maskObj = Scenes.Child(plane.luckShopPlaneObj, "mask");
		plane.getPlaneObj = Scenes.Child(plane.luckShopPlaneObj, "getPlane");
		plane.getPlaneObj.AddComponent<Animation>();
		plane.getObjNameTm = Scenes.Child<TextMesh>(plane.getPlaneObj, "word_GetObjName");
		plane.objExplainTm = Scenes.Child<TextMesh>(plane.luckShopPlaneObj, "word_ObjExplain");
		plane.getPrefabObj = Scenes.Child(plane.luckShopPlaneObj, "getObj");
		plane.getPrefabObj.AddComponent<PackedSprite>();
		// Like the particle above, these children of the get prefab are only created, not assigned
		// to fields.
		Scenes.Child<TextMesh>(plane.getPrefabObj, "word_Num");
		Scenes.Child(plane.getPrefabObj, "btn_GetObjBox");
		plane.luckDrawNumTm = Scenes.Child<TextMesh>(plane.luckShopPlaneObj, "word_LuckDrawNum");
		plane.drawStatusTm = Scenes.Child<TextMesh>(plane.luckShopPlaneObj, "word_DrawStatus");
		plane.refreshTimeTm = Scenes.Child<TextMesh>(plane.luckShopPlaneObj, "word_RefreshTime");
		plane.luckDrawCurve = new AnimationCurve();
		plane.luckDrawPar = Scenes.Child<ParticleSystem>(plane.luckShopPlaneObj, "luckDrawPar");
		// Scenes.Button takes a parent, a name and a position. The luck shop's entry button is at
		// (0, 3), its buy button at (-2, -3) and its refresh button at (2, -3), all at z 10.
		Scenes.Button(plane.luckDrawEnterObj, "btn_GoLuckShop", 0, 3, 10);
		Scenes.Button(plane.luckShopPlaneObj, "btn_LuckBuy", -2, -3, 10);
		Scenes.Button(plane.luckShopPlaneObj, "btn_Refresh", 2, -3, 10);

		string[] drawButtons = { "btn_GemDrawOne", "btn_GemDrawTen", "btn_PointDrawOne", "btn_PointDrawTen", "btn_EnergyDrawTen" };
		for (int i = 0; i < drawButtons.Length; i++)
		{
			// For i = 0 to 4, x = 2i - 4 gives -4, -2, 0, 2 and 4, so the five draw buttons never
			// overlap.
			Scenes.Button(plane.planeObj[0], drawButtons[i], 2 * i - 4, 0, 10);
		}
		for (int i = 0; i < 5; i++)
		{
			// The gem and gold pages reuse the same five positions. Each test opens only one page,
			// and TapOn looks the button up on that page.
			Scenes.Button(plane.planeObj[1], "btn_Buy" + (i + 1), 2 * i - 4, 0, 10);
			Scenes.Button(plane.planeObj[2], "btn_Buy" + (i + 1), 2 * i - 4, 0, 10);
		}
		Scenes.Button(plane.planeObj[1], "btn_MouthCard", 0, -3, 10);

		// The page is chosen before activation, because the plane's start-up reads
		// currentPlaneKind.
		GetPlane.currentPlaneKind = kind;
		PlaneManager.isCanTouch = true;
		go.SetActive(true);
		// One frame lets the plane's start-up run and fill the page before the test reads it.
		EngineLoop.Step();
		return plane;
	}

	/// <summary>Taps the named button on the screen's shown page.</summary>
	void TapOn(GameObject page, string name)
	{
		// First throws if the page has no child of that name. The tap goes through Scenes.Tap's
		// default camera, not tapCamera.
		Scenes.Tap(page.GetComponentsInChildren<Transform>().First(c => c.name == name));
	}

	[Fact]
	public void J20_DrawOneMechWithGems()
	{
		// DrawInfo 1 is read into ActiveNet.hasFirstGemDraw at log-in (see NetworkTests), and the
		// single gem draw then costs 250.
		server.State["DrawInfo"] = 1;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int owned = MechNet.objInfoList.Count;
		Assert.Equal("250", plane.gemDrawOneTakeTm.text);

		TapOn(plane.planeObj[0], "btn_GemDrawOne");
		// Run waits for the draw's reply by watching the gems leave 500.
		Run(() => Data.gem != 500);

		// A request with ids (4,3) and Type 0 is the single gem draw.
		Assert.Equal(0, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 4 && r.aid == 3).json)["Type"]);
		Assert.Equal(500 - 250, Data.gem);
		Assert.Equal(owned + 1, MechNet.objInfoList.Count);
		Assert.True(plane.drawEffect.gameObject.activeSelf);
		// The effect first shows its box and reveal, and only then its ok button.
		Run(() => plane.drawEffect.okBtnObj.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J20_BuyEnergy()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		// Energy is counted as the 3001 entries in the bag list.
		int energy = MechNet.objInfoList.Count(o => o.id == 3001);

		TapOn(plane.planeObj[0], "btn_EnergyDrawTen");
		Run(() => Data.gem != 500);

		Assert.Equal(1, Scenes.Sent(server, 4, 6));
		// One (4,6) purchase takes the gems from 500 to 480, a cost of 20, and adds one 3001.
		Assert.Equal(480, Data.gem);
		Assert.Equal(energy + 1, MechNet.objInfoList.Count(o => o.id == 3001));
		Assert.Equal("Purchase complete", RolePlane.self.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J20_PointDrawNeedsFriendPoints()
	{
		// This is one point short of the 200 the page shows, so the draw is refused without
		// changing the points or the list.
		server.State["Friendpoint"] = 199;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int owned = MechNet.objInfoList.Count;
		Assert.Equal("200", plane.maxTaskFriendPointTm.text);

		TapOn(plane.planeObj[0], "btn_PointDrawOne");
		Run(() => PlaneManager.boxPlane.gameObject.activeSelf);

		Assert.Equal("Not enough friend points", PlaneManager.boxPlane.infoWordTm.text);
		Assert.Equal(199, Data.friendPoint);
		Assert.Equal(owned, MechNet.objInfoList.Count);
		Assert.False(plane.drawEffect.gameObject.activeSelf);
	}

	[Fact]
	public void J19_BuyGoldWithGems()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GOLD_PLANE);

		// btn_Buy2 sends Buy_id 2, which turns 20 gems into 2000 gold.
		TapOn(plane.planeObj[2], "btn_Buy2");
		Run(() => Data.gold != 20000);

		Assert.Equal(2, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 2 && r.aid == 21).json)["Buy_id"]);
		Assert.Equal(22000, Data.gold);
		Assert.Equal(480, Data.gem);
		Assert.Equal("Purchase complete", RolePlane.self.tipsTm.text);
		Assert.True(PlaneManager.isCanTouch);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J19_BuyGoldWithoutEnoughGemsOffersTheGemPage()
	{
		// Five gems are too few for btn_Buy1, so the box offers the gem page instead of buying.
		server.State["Crystal"] = 5;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GOLD_PLANE);

		TapOn(plane.planeObj[2], "btn_Buy1");
		Run(() => PlaneManager.boxPlane.gameObject.activeSelf);
		Assert.Equal("Not enough gems. Buy gems?", PlaneManager.boxPlane.selectWordTm.text);
		Assert.Equal(20000, Data.gold);

		// A frame passes before the box's ok button is tapped.
		EngineLoop.Step();
		// The ok button was moved to (5, 3, 10) by RolePlaneWithBox and is hit through tapCamera.
		// Confirming switches the shop to the gem page and closes the box.
		Scenes.Tap(PlaneManager.boxPlane.transform.FindChild("selectPlane").FindChild("btn_SelectOk"), tapCamera);
		Assert.Equal(GetPlane.PlaneKind.GEM_PLANE, GetPlane.currentPlaneKind);
		Assert.True(plane.planeObj[1].activeSelf);
		Assert.False(PlaneManager.boxPlane.gameObject.activeSelf);
	}

	[Fact]
	public void J19_GemPurchaseCannotPayOnThisPlatform()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GEM_PLANE);
		// The request count is saved to show that the tap sends nothing.
		int sent = server.Requests.Count;

		TapOn(plane.planeObj[1], "btn_Buy1");

		// The box is asserted without Run, so it opens in the same call as the tap.
		Assert.True(PlaneManager.boxPlane.gameObject.activeSelf);
		Assert.Equal("Payment is not available", PlaneManager.boxPlane.infoWordTm.text);
		Assert.Equal(sent, server.Requests.Count);
		Assert.Equal(500, Data.gem);
	}

	[Fact]
	public void J19_MonthCardIsNotSoldWhileMoreThanFiveDaysRemain()
	{
		// Twenty days are more than five, so the card cannot be bought again.
		server.State["MonthlyCard"] = 20;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GEM_PLANE);
		Assert.Equal("Month card: 20 days left", plane.monthContentTm.text);

		TapOn(plane.planeObj[1], "btn_MouthCard");

		Assert.Equal("Your month card has not run out yet", PlaneManager.boxPlane.infoWordTm.text);
		Assert.Equal(20, Data.monthlyCard);
	}

	[Fact]
	public void J19_EndPayTakesTheStoreCredit()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GEM_PLANE);
		// These values change only after the page is open, so they can reach the client only
		// through EndPay's reply.
		server.State["Crystal"] = 800;
		server.State["MonthlyCard"] = 30;
		server.State["PayState"] = new JsonArray(0, 1, 1, 1, 1);
		server.State["GemBuy"] = new JsonArray(10, 0, 0, 0, 0);
		bool paid = false;

		ShopNet.EndPay(() => paid = true);
		Run(() => paid);

		// EndPay sends one (2,19) request. Its reply sets the gems, month card and first-pay
		// flags, and the top bar and gem page are refreshed from them.
		Assert.Equal(1, Scenes.Sent(server, 2, 19));
		Assert.Equal(800, Data.gem);
		Assert.Equal("800", RolePlane.self.gemTm.text);
		Assert.Equal(30, Data.monthlyCard);
		Assert.Equal(new[] { 0, 1, 1, 1, 1 }, ActiveNet.firstPayArr);
		Assert.Equal("Month card: 30 days left", plane.monthContentTm.text);
		Assert.True(plane.gemActiveTmArr[0].transform.parent.gameObject.activeSelf);
		Assert.True(plane.gemActiveTmArr[1].transform.parent.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J21_LuckyShop()
	{
		// shopObjArr is static, so it is cleared here; otherwise a list from another test would
		// carry over.
		ShopNet.shopObjArr = null;
		LogIn();
		// Twelve (1040, 1) pairs give twelve shop items. They are set after log-in, so only the
		// shop request returns them.
		server.State["Lucky_list"] = new JsonArray(Enumerable.Range(0, 12).SelectMany(i => new JsonNode[] { 1040, 1 }).ToArray());
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int owned = MechNet.objInfoList.Count(o => o.id == 1040);

		TapOn(plane.planeObj[0], "btn_GoLuckShop");
		Run(() => GetPlane.currentPlaneKind == GetPlane.PlaneKind.SHOP_PLANE);
		// A (2,10) request with Type 0 loads the lucky shop, and Type 1 (see the refresh test)
		// refreshes it.
		Assert.Equal(0, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 2 && r.aid == 10).json)["Type"]);
		Assert.True(plane.luckShopPlaneObj.activeSelf);
		Assert.Equal(12, ShopNet.shopObjArr.Length);
		Assert.Equal("30", plane.luckDrawNumTm.text);
		Assert.StartsWith("Refresh in ", plane.refreshTimeTm.text);
		// The range of 3590 to 3600 allows for seconds passing before the check.
		Assert.InRange(ShopNet.refreshSecond, 3590, 3600);

		TapOn(plane.luckShopPlaneObj, "btn_LuckBuy");
		Run(() => plane.getPlaneObj.activeSelf);
		Assert.Equal(1, Scenes.Sent(server, 2, 9));
		// One lucky purchase takes the gems from 500 to 470 and adds one mech 1040.
		Assert.Equal(470, Data.gem);
		Assert.Equal(owned + 1, MechNet.objInfoList.Count(o => o.id == 1040));
		// the drawn mech's name (GetPlane.cs:526)
		Assert.Equal("Egg bomber", plane.getObjNameTm.text);

		// A tap anywhere closes the get panel, and touch comes back after that.
		Scenes.TapScreen(Vector3.zero);
		Run(() => PlaneManager.isCanTouch);
		Assert.False(plane.getPlaneObj.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J21_RefreshTheLuckyShop()
	{
		ShopNet.shopObjArr = null;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		TapOn(plane.planeObj[0], "btn_GoLuckShop");
		Run(() => GetPlane.currentPlaneKind == GetPlane.PlaneKind.SHOP_PLANE);
		// The pool is changed only after the shop is open, so only the refresh reply brings 1020.
		server.State["Draw_pool"] = new JsonArray(1020);

		TapOn(plane.luckShopPlaneObj, "btn_Refresh");
		Run(() => Data.gem != 500);

		Assert.Equal(1, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 2 && r.aid == 10).json)["Type"]);
		// A refresh costs 10 gems, going from 500 to 490, and fills every slot from the one-id
		// pool.
		Assert.Equal(490, Data.gem);
		Assert.All(ShopNet.shopObjArr, o => Assert.Equal(1020, o.id));
		Assert.True(PlaneManager.isCanTouch);
	}

	/// <summary>The daily sign-in screen (a prefab in the game) as the hub opens it: seven reward slots and its button.</summary>
	SignInPlane OpenSignInPlane()
	{
		Scenes.MainCamera(z: 0f);
		RolePlaneWithBox();
		GameObject go = new GameObject("SignInPlane");
		go.SetActive(false);
		SignInPlane plane = go.AddComponent<SignInPlane>();
		plane.unloadArrMat = new Material[0];
		// There are seven days, each holding a "got" marker, a reward sprite and a reward text,
		// indexed 0 to 6 for days 1 to 7.
		plane.getObjArr = new GameObject[7];
		plane.getPsArr = new PackedSprite[7];
		plane.getTmArr = new TextMesh[7];
		for (int i = 0; i < 7; i++)
		{
			Transform day = Scenes.Child(go, "day" + (i + 1)).transform;
			plane.getObjArr[i] = Scenes.Child(day, "got");
			plane.getPsArr[i] = Scenes.Child<PackedSprite>(day, "reward");
			plane.getTmArr[i] = Scenes.Child<TextMesh>(day, "word_Reward");
		}
		plane.rotateBg = Scenes.Child(go, "rotateBg").transform;
		Scenes.Button(go, "btn_GetReward", 0, -3, 10);
		PlaneManager.isCanTouch = true;
		go.SetActive(true);
		EngineLoop.Step();
		return plane;
	}

	[Fact]
	public void J31_DailySignIn()
	{
		LogIn();
		SignInPlane plane = OpenSignInPlane();
		Assert.Equal("500 gold", plane.getTmArr[0].text);
		Assert.Equal("10 gems", plane.getTmArr[1].text);
		Assert.Equal("Energy core", plane.getTmArr[3].text);
		// rotateBg starts under the plane's root and ends under day 1's slot, so the plane's
		// start-up moved it onto the current day.
		Assert.Equal(plane.getObjArr[0].transform.parent, plane.rotateBg.parent);

		Scenes.Tap(plane.transform.FindChild("btn_GetReward"));
		Run(() => Data.IsSigned);

		Assert.Equal(1, Scenes.Sent(server, 2, 20));
		Assert.Equal(1, Data.Sign_num);
		// Day 1 pays 500 gold, taking the total from 20000 to 20500.
		Assert.Equal(20500, Data.gold);
		Assert.Equal("Reward received", RolePlane.self.tipsTm.text);
		EngineLoop.Step();
		// Unity's == on a destroyed object gives true against null, so this checks the plane
		// closed itself after the sign-in.
		Assert.True(plane == null);
		Assert.True(PlaneManager.isCanTouch);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J31_SignInOncePerDay()
	{
		LogIn();
		SignInPlane plane = OpenSignInPlane();
		// The flag is set after the plane is open, so the server refuses the sign-in. The client
		// still marks the day signed, but it gains nothing.
		server.State["Is_signed"] = 1;

		Scenes.Tap(plane.transform.FindChild("btn_GetReward"));
		Run(() => Data.IsSigned);

		Assert.Equal(0, Data.Sign_num);
		Assert.Equal(20000, Data.gold);
		EngineLoop.Step();
		Assert.True(plane == null);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J31_SignInBoardSendsTheSignIn()
	{
		LogIn();
		GameObject go = new GameObject("UISignIn");
		go.SetActive(false);
		UISignIn board = go.AddComponent<UISignIn>();
		board.psRewardPrefab = Scenes.Child<PackedSprite>(go, "reward");
		Scenes.Child<PackedSprite>(board.psRewardPrefab.transform, "isSigned");
		Scenes.Child<SpriteText>(board.psRewardPrefab.transform, "lbl_num");
		UIButton button = Scenes.Child<UIButton>(go, "btn_SignIn");
		// The button calls OnPressSignIn on the board by name when tapped.
		button.scriptWithMethodToInvoke = board;
		button.methodToInvoke = "OnPressSignIn";
		go.SetActive(true);
		EngineLoop.Step();
		// After one frame the board has made reward0 from its prefab, showing 2000.
		Assert.Equal("2000", go.transform.FindChild("reward0").FindChild("lbl_num").GetComponent<SpriteText>().Text);

		Scenes.TapControl(button);
		Run(() => Data.IsSigned);

		Assert.Equal(1, Scenes.Sent(server, 2, 20));
		Assert.Equal(1, Data.Sign_num);
		// The board destroys itself after a successful sign-in.
		Assert.True(board == null);
	}
}
