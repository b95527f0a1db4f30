// Main-menu jobs that talk to the server: starter mech (J06), sweep (J17), shop (J19), draws and energy (J20),
// lucky shop (J21), daily sign-in (J31). Screens that come from prefabs are built here with the project's own
// components, holding only what the tested path reads.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	Camera mainCamera;

	/// <summary>The scene's main camera, looking down +z from the origin.</summary>
	Camera MainCamera()
	{
		if (mainCamera == null)
		{
			GameObject go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			mainCamera = go.AddComponent<Camera>();
		}
		return mainCamera;
	}

	/// <summary>A button: an object with a box collider under the parent, 10 in front of the camera.</summary>
	static Transform Button(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 10);
		go.AddComponent<BoxCollider>();
		return go.transform;
	}

	/// <summary>A press and release over the button as the player's finger gives it.</summary>
	void Tap(Transform button)
	{
		Tap(button, MainCamera());
	}

	void Tap(Transform button, Camera camera)
	{
		TapScreen(camera.WorldToScreenPoint(button.position));
	}

	static void TapScreen(Vector3 point)
	{
		Input.mousePosition = point;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	int RequestCount(int mid, int aid)
	{
		return server.Requests.Count(r => r.mid == mid && r.aid == aid);
	}

	static int[] Ints(JsonNode node)
	{
		return node.AsArray().Select(n => (int)n).ToArray();
	}

	[Fact]
	public void J06_PickStarterMech()
	{
		LogIn();
		MainCamera();
		GameObject plane = new GameObject("GuideSelectHero");
		plane.SetActive(false);
		GuideSelectHero picker = plane.AddComponent<GuideSelectHero>();
		picker.planeBg1 = new GameObject("planeBg1").AddComponent<PackedSprite>();
		picker.planeBg2 = new GameObject("planeBg2").AddComponent<PackedSprite>();
		picker.planeBg3 = new GameObject("planeBg3").AddComponent<PackedSprite>();
		Transform hero1 = Button("btn_Hero1", plane.transform, -2, 0);
		Transform ok = Button("btn_OK", plane.transform, 0, -3);
		bool done = false;
		picker.SetOKAction(() => done = true);
		plane.SetActive(true);

		Tap(ok);
		Tap(hero1);
		Tap(ok);
		Run(() => done);

		Assert.Equal(1, RequestCount(4, 5));
		Assert.Equal(1000, MechNet.currentMechInfo.id);
		Assert.Contains(MechNet.currentMechInfo, MechNet.objInfoList);
		Assert.Equal(new[] { 1000, 0 }, Ints(server.State["Mech"]));
		EngineLoop.Step();
		Assert.True(plane == null);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>The sweep dialog (a prefab in the game) for level 1001, as the level's opener leaves it.</summary>
	UISweep SweepDialog()
	{
		NumControlText.InitSceneObj();
		SweepInfo.SweepLevel = SelectLevel.levelList.First(l => l.id == 1001);
		GameObject go = new GameObject("UISweep");
		go.SetActive(false);
		UISweep sweep = go.AddComponent<UISweep>();
		sweep.list = new GameObject("list").AddComponent<UIScrollList>();
		sweep.itemObj = new GameObject("item");
		sweep.itemObj.AddComponent<UIListItem>();
		sweep.txtSweepCost = new GameObject("txtSweepCost").AddComponent<SpriteText>();
		sweep.txtSweepRewardExp = new GameObject("txtSweepRewardExp").AddComponent<SpriteText>();
		sweep.txtSweepRewardGold = new GameObject("txtSweepRewardGold").AddComponent<SpriteText>();
		sweep.btnClose = new GameObject("btnClose").AddComponent<UIButton>();
		sweep.btnStart = new GameObject("btnStart").AddComponent<UIButton>();
		sweep.btnSweep = new GameObject("btnSweep").AddComponent<UIButton>();
		sweep.numctl = new GameObject("numctl").AddComponent<NumControlText>();
		sweep.numctl.numPlane = new GameObject("num");
		sweep.numctl.numPlane.AddComponent<PackedSprite>();
		go.SetActive(true);
		EngineLoop.Step();
		return sweep;
	}

	static void TapControl(AutoSpriteControlBase control)
	{
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
	}

	[Fact]
	public void J17_SweepALevel()
	{
		LogIn();
		UISweep sweep = SweepDialog();
		sweep.list.ScrollToItem(2, 0);
		Assert.Equal("Costs 30 power and 3 gems", sweep.txtSweepCost.Text);
		Assert.Equal("300", sweep.txtSweepRewardGold.Text);

		TapControl(sweep.btnSweep);
		Run(() => RequestCount(2, 6) == 1);

		JsonNode request = JsonNode.Parse(server.Requests.Last().json);
		Assert.Equal(1001, (int)request["Level"]);
		Assert.Equal(3, (int)request["Sweep_num"]);
		Run(() => (int)server.State["Phy_power"] != 60);
		Assert.Equal(60 - 30, (int)server.State["Phy_power"]);
		Assert.Equal(500 - 3, (int)server.State["Crystal"]);
		EngineLoop.Step();
		Assert.True(sweep == null);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J17_SweepNeedsPowerForOneSweep()
	{
		LogIn();
		PhysicalPowerNet.PhysicalPower = 9;
		UISweep sweep = SweepDialog();

		Assert.False(sweep.btnSweep.controlIsEnabled);
		TapControl(sweep.btnSweep);
		EngineLoop.Step();
		Assert.Equal(0, RequestCount(2, 6));
		Assert.True(sweep != null);
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	static TextMesh[] TextsWithSprites(string name, Transform parent)
	{
		return Enumerable.Range(1, 5).Select(i => Child<TextMesh>("word_Active", Child<PackedSprite>(name + i, parent).transform)).ToArray();
	}

	Camera tapCamera;

	/// <summary>The boot scene's tap effect with its camera (the message boxes' camera), away from the main camera.</summary>
	void TapEffectCamera()
	{
		GameObject tap = new GameObject("TapEffect");
		tap.transform.position = new Vector3(-1000, 0, 0);
		TapEffect tapEffect = tap.AddComponent<TapEffect>();
		tapCamera = tapEffect.cam = tap.AddComponent<Camera>();
		tapEffect.ps = Child<ParticleSystem>("ParticleSystem", tap.transform);
		tapEffect.trParticleSystem = tapEffect.ps.transform;
	}

	/// <summary>
	/// The hub in "Main" as the screens reach it: the step StepPlane sets, RolePlane.self (set by its Start) with
	/// its top bar, its tip box and the message box (BoxPlane) it holds.
	/// </summary>
	RolePlane RolePlaneWithBox()
	{
		Data.whichStep = SCENE.main;
		TapEffectCamera();
		GameObject go = new GameObject("RolePlane");
		go.SetActive(false);
		RolePlane role = go.AddComponent<RolePlane>();
		role.unloadArrMat = new Material[0];
		role.tipsBoxPs = Child<PackedSprite>("tipsBox", Child("tips", go.transform).transform);
		role.tipsBoxPs.gameObject.AddComponent<Animation>();
		role.tipsTm = Child<TextMesh>("tipsWord", role.tipsBoxPs.transform);
		Transform top = Child("topPlane", go.transform).transform;
		role.energyTm = Child<TextMesh>("word_Energy", top);
		role.gemTm = Child<TextMesh>("word_Gem", top);
		role.goldTm = Child<TextMesh>("word_Gold", top);
		role.lvTm = Child<TextMesh>("word_Lv", top);
		role.nameTm = Child<TextMesh>("word_Name", top);
		role.playerIconMat = new Material((Shader)null);
		role.missionNumTm = Child<TextMesh>("word_MissionNum", top);
		role.missionRedPointPs = Child<PackedSprite>("missionRedPoint", top);
		role.sysMsgRedPointPs = Child<PackedSprite>("sysMsgRedPoint", top);

		GameObject boxObj = new GameObject("BoxPlane");
		boxObj.SetActive(false);
		BoxPlane box = boxObj.AddComponent<BoxPlane>();
		box.unloadArrMat = new Material[0];
		box.infoPlaneObj = Child("infoPlane", boxObj.transform);
		box.selectPlaneObj = Child("selectPlane", boxObj.transform);
		box.infoWordTm = Child<TextMesh>("word_Info", box.infoPlaneObj.transform);
		box.selectWordTm = Child<TextMesh>("word_Select", box.selectPlaneObj.transform);
		box.showBoxAnim = boxObj.AddComponent<Animation>();
		foreach (string name in new[] { "addFriendPlane", "employInfoPlane", "bagFullPlane", "firstPayPlane" })
		{
			Child(name, boxObj.transform).SetActive(false);
		}
		box.addFriendPlaneObj = boxObj.transform.FindChild("addFriendPlane").gameObject;
		box.employInfoPlaneObj = boxObj.transform.FindChild("employInfoPlane").gameObject;
		box.bagFullPlaneObj = boxObj.transform.FindChild("bagFullPlane").gameObject;
		box.firstPayPlaneObj = boxObj.transform.FindChild("firstPayPlane").gameObject;
		Button("btn_SelectOk", box.selectPlaneObj.transform, 5, 3);
		role.boxPlaneScript = box;
		RolePlane.self = role;
		return role;
	}

	/// <summary>
	/// The shop screen (a prefab in the game) opened on the given page as RolePlane opens it, with the objects
	/// its pages read and its buttons in front of the main camera.
	/// </summary>
	GetPlane OpenGetPlane(GetPlane.PlaneKind kind)
	{
		NumControlText.InitSceneObj();
		MainCamera();
		RolePlaneWithBox();
		GameObject go = new GameObject("GetPlane");
		go.SetActive(false);
		Transform t = go.transform;
		GetPlane plane = go.AddComponent<GetPlane>();
		plane.unloadArrMat = new Material[0];
		plane.planeObj = new[] { Child("DrawPlane", t), Child("GemPlane", t), Child("GoldPlane", t) };
		plane.planeBtnPsArr = new[] { Child<PackedSprite>("btn_TriggerBg1", t), Child<PackedSprite>("btn_TriggerBg2", t), Child<PackedSprite>("btn_TriggerBg3", t) };

		GameObject slideCamera = Child("SlideCamera", t);
		slideCamera.transform.position = new Vector3(1000, 0, 0);
		SlidePlane slide = plane.slidePlane = Child<SlidePlane>("SlidePlane", t);
		slide.slideCam = slideCamera.AddComponent<Camera>();
		slide.topLeftTra = Child("topLeft", slide.transform).transform;
		slide.bottomRightTra = Child("bottomRight", slide.transform).transform;
		slide.dragPointTra = Child("dragPoint", slide.transform).transform;
		slide.dragCol = Child<BoxCollider>("dragCol", slideCamera.transform);
		plane.planeLocateTra = Child("planeLocate", t).transform;
		plane.explainTm = Child<TextMesh>("word_Explain", Child("explain", t).transform);
		plane.mechPreViewPlaneObj = Child("mechPreViewPlane", t);
		plane.luckShopPlaneObj = Child("luckShopPlane", t);
		plane.luckDrawEnterObj = Child("luckDrawEnter", plane.planeObj[0].transform);
		plane.rotateBgTra = Child("rotateBg", t).transform;
		plane.luckDrawRotateTra = Child("luckDrawRotate", t).transform;

		plane.drawPlaneObj = Child("drawPlane", plane.planeObj[0].transform);
		plane.gemDrawRedPointObj = Child("gemDrawRedPoint", t);
		plane.friendPointRedPointObj = Child("friendPointRedPoint", t);
		plane.gemDrawOnePs = Child<PackedSprite>("gemDrawOne", t);
		plane.gemDrawOneTakeTm = Child<TextMesh>("word_GemDrawOneTake", t);
		plane.nowPointNumTm = Child<TextMesh>("word_NowPoint", t);
		plane.maxTaskFriendPointTm = Child<TextMesh>("word_MaxTaskFriendPoint", t);
		foreach (string name in new[] { "pointDraw", "gemDraw", "energyDraw" })
		{
			NumControlText number = Child<NumControlText>(name, t);
			number.numPlane = new GameObject("num");
			number.numPlane.AddComponent<PackedSprite>();
		}
		plane.pointDrawNt = t.FindChild("pointDraw").GetComponent<NumControlText>();
		plane.gemDrawNt = t.FindChild("gemDraw").GetComponent<NumControlText>();
		plane.energyDrawNt = t.FindChild("energyDraw").GetComponent<NumControlText>();
		plane.takeGemBarPs = Child<PackedSprite>("takeGemBar", t);
		plane.takeGemNumTm = Child<TextMesh>("word_TakeGemNum", t);

		plane.gemActiveTmArr = TextsWithSprites("gemActive", plane.planeObj[1].transform);
		plane.goldActiveTmArr = TextsWithSprites("goldActive", plane.planeObj[2].transform);
		plane.monthTitleTm = Child<TextMesh>("word_MonthTitle", plane.planeObj[1].transform);
		plane.monthContentTm = Child<TextMesh>("word_MonthContent", plane.planeObj[1].transform);

		DrawEffect effect = plane.drawEffect = Child<DrawEffect>("DrawEffect", t);
		effect.okBtnObj = Child("btn_Ok", effect.transform);
		effect.drawBoxPs = Child<PackedSprite>("drawBox", effect.transform);
		effect.drawBoxPs.gameObject.AddComponent<Animation>();
		effect.getObjInfoPs = Child<PackedSprite>("getObjInfo", effect.transform);
		effect.getObjInfoPs.gameObject.AddComponent<Animation>();
		Child<ParticleSystem>("par_GetObjEffect", effect.getObjInfoPs.transform);
		effect.openBoomPar = Child<ParticleSystem>("openBoom", effect.transform);
		effect.openBoxFrontPar = Child<ParticleSystem>("openBoxFront", effect.transform);
		effect.openBoxBehindPar = Child<ParticleSystem>("openBoxBehind", effect.transform);
		effect.openBoxSou = effect.gameObject.AddComponent<AudioSource>();
		effect.gameObject.SetActive(false);

		plane.maskObj = Child("mask", plane.luckShopPlaneObj.transform);
		plane.getPlaneObj = Child("getPlane", plane.luckShopPlaneObj.transform);
		plane.getPlaneObj.AddComponent<Animation>();
		plane.getObjNameTm = Child<TextMesh>("word_GetObjName", plane.getPlaneObj.transform);
		plane.objExplainTm = Child<TextMesh>("word_ObjExplain", plane.luckShopPlaneObj.transform);
		plane.getPrefabObj = Child("getObj", plane.luckShopPlaneObj.transform);
		plane.getPrefabObj.AddComponent<PackedSprite>();
		Child<TextMesh>("word_Num", plane.getPrefabObj.transform);
		Child("btn_GetObjBox", plane.getPrefabObj.transform);
		plane.luckDrawNumTm = Child<TextMesh>("word_LuckDrawNum", plane.luckShopPlaneObj.transform);
		plane.drawStatusTm = Child<TextMesh>("word_DrawStatus", plane.luckShopPlaneObj.transform);
		plane.refreshTimeTm = Child<TextMesh>("word_RefreshTime", plane.luckShopPlaneObj.transform);
		plane.luckDrawCurve = new AnimationCurve();
		plane.luckDrawPar = Child<ParticleSystem>("luckDrawPar", plane.luckShopPlaneObj.transform);
		Button("btn_GoLuckShop", plane.luckDrawEnterObj.transform, 0, 3);
		Button("btn_LuckBuy", plane.luckShopPlaneObj.transform, -2, -3);
		Button("btn_Refresh", plane.luckShopPlaneObj.transform, 2, -3);

		string[] drawButtons = { "btn_GemDrawOne", "btn_GemDrawTen", "btn_PointDrawOne", "btn_PointDrawTen", "btn_EnergyDrawTen" };
		for (int i = 0; i < drawButtons.Length; i++)
		{
			Button(drawButtons[i], plane.planeObj[0].transform, 2 * i - 4, 0);
		}
		for (int i = 0; i < 5; i++)
		{
			Button("btn_Buy" + (i + 1), plane.planeObj[1].transform, 2 * i - 4, 0);
			Button("btn_Buy" + (i + 1), plane.planeObj[2].transform, 2 * i - 4, 0);
		}
		Button("btn_MouthCard", plane.planeObj[1].transform, 0, -3);

		GetPlane.currentPlaneKind = kind;
		PlaneManager.isCanTouch = true;
		go.SetActive(true);
		EngineLoop.Step();
		return plane;
	}

	/// <summary>Taps the named button on the screen's shown page.</summary>
	void TapOn(GameObject page, string name)
	{
		Tap(page.GetComponentsInChildren<Transform>().First(c => c.name == name));
	}

	[Fact]
	public void J20_DrawOneMechWithGems()
	{
		server.State["DrawInfo"] = 1;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int owned = MechNet.objInfoList.Count;
		Assert.Equal("250", plane.gemDrawOneTakeTm.text);

		TapOn(plane.planeObj[0], "btn_GemDrawOne");
		Run(() => Data.gem != 500);

		Assert.Equal(0, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 4 && r.aid == 3).json)["Type"]);
		Assert.Equal(500 - 250, Data.gem);
		Assert.Equal(owned + 1, MechNet.objInfoList.Count);
		Assert.True(plane.drawEffect.gameObject.activeSelf);
		Run(() => plane.drawEffect.okBtnObj.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J20_BuyEnergy()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int energy = MechNet.objInfoList.Count(o => o.id == 3001);

		TapOn(plane.planeObj[0], "btn_EnergyDrawTen");
		Run(() => Data.gem != 500);

		Assert.Equal(1, RequestCount(4, 6));
		Assert.Equal(480, Data.gem);
		Assert.Equal(energy + 1, MechNet.objInfoList.Count(o => o.id == 3001));
		Assert.Equal("Purchase complete", RolePlane.self.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J20_PointDrawNeedsFriendPoints()
	{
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
		server.State["Crystal"] = 5;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GOLD_PLANE);

		TapOn(plane.planeObj[2], "btn_Buy1");
		Run(() => PlaneManager.boxPlane.gameObject.activeSelf);
		Assert.Equal("Not enough gems. Buy gems?", PlaneManager.boxPlane.selectWordTm.text);
		Assert.Equal(20000, Data.gold);

		EngineLoop.Step();
		Tap(PlaneManager.boxPlane.transform.FindChild("selectPlane").FindChild("btn_SelectOk"), tapCamera);
		Assert.Equal(GetPlane.PlaneKind.GEM_PLANE, GetPlane.currentPlaneKind);
		Assert.True(plane.planeObj[1].activeSelf);
		Assert.False(PlaneManager.boxPlane.gameObject.activeSelf);
	}

	[Fact]
	public void J19_GemPurchaseCannotPayOnThisPlatform()
	{
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.GEM_PLANE);
		int sent = server.Requests.Count;

		TapOn(plane.planeObj[1], "btn_Buy1");

		Assert.True(PlaneManager.boxPlane.gameObject.activeSelf);
		Assert.Equal("Payment is not available", PlaneManager.boxPlane.infoWordTm.text);
		Assert.Equal(sent, server.Requests.Count);
		Assert.Equal(500, Data.gem);
	}

	[Fact]
	public void J19_MonthCardIsNotSoldWhileMoreThanFiveDaysRemain()
	{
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
		server.State["Crystal"] = 800;
		server.State["MonthlyCard"] = 30;
		server.State["PayState"] = new JsonArray(0, 1, 1, 1, 1);
		server.State["GemBuy"] = new JsonArray(10, 0, 0, 0, 0);
		bool paid = false;

		ShopNet.EndPay(() => paid = true);
		Run(() => paid);

		Assert.Equal(1, RequestCount(2, 19));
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
		ShopNet.shopObjArr = null;
		LogIn();
		server.State["Lucky_list"] = new JsonArray(Enumerable.Range(0, 12).SelectMany(i => new JsonNode[] { 3001, 1 }).ToArray());
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		int energy = MechNet.objInfoList.Count(o => o.id == 3001);

		TapOn(plane.planeObj[0], "btn_GoLuckShop");
		Run(() => GetPlane.currentPlaneKind == GetPlane.PlaneKind.SHOP_PLANE);
		Assert.Equal(0, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 2 && r.aid == 10).json)["Type"]);
		Assert.True(plane.luckShopPlaneObj.activeSelf);
		Assert.Equal(12, ShopNet.shopObjArr.Length);
		Assert.Equal("30", plane.luckDrawNumTm.text);
		Assert.StartsWith("Refresh in ", plane.refreshTimeTm.text);
		Assert.InRange(ShopNet.refreshSecond, 3590, 3600);

		TapOn(plane.luckShopPlaneObj, "btn_LuckBuy");
		Run(() => plane.getPlaneObj.activeSelf);
		Assert.Equal(1, RequestCount(2, 9));
		Assert.Equal(470, Data.gem);
		Assert.Equal(energy + 1, MechNet.objInfoList.Count(o => o.id == 3001));
		Assert.Equal("Energy core", plane.getObjNameTm.text);

		TapScreen(Vector3.zero);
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
		server.State["Draw_pool"] = new JsonArray(1020);

		TapOn(plane.luckShopPlaneObj, "btn_Refresh");
		Run(() => Data.gem != 500);

		Assert.Equal(1, (int)JsonNode.Parse(server.Requests.Last(r => r.mid == 2 && r.aid == 10).json)["Type"]);
		Assert.Equal(490, Data.gem);
		Assert.All(ShopNet.shopObjArr, o => Assert.Equal(1020, o.id));
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J21_LuckDrawWithoutEnoughGems()
	{
		ShopNet.shopObjArr = null;
		LogIn();
		GetPlane plane = OpenGetPlane(GetPlane.PlaneKind.DRAW_PLANE);
		TapOn(plane.planeObj[0], "btn_GoLuckShop");
		Run(() => GetPlane.currentPlaneKind == GetPlane.PlaneKind.SHOP_PLANE);
		server.State["Crystal"] = 20;
		int owned = MechNet.objInfoList.Count;

		TapOn(plane.luckShopPlaneObj, "btn_LuckBuy");
		Run(() => PlaneManager.boxPlane.gameObject.activeSelf);

		Assert.Equal("Not enough gems. Buy gems?", PlaneManager.boxPlane.selectWordTm.text);
		Assert.Equal(owned, MechNet.objInfoList.Count);
		Assert.False(plane.getPlaneObj.activeSelf);
	}

	/// <summary>The daily sign-in screen (a prefab in the game) as the hub opens it: seven reward slots and its button.</summary>
	SignInPlane OpenSignInPlane()
	{
		MainCamera();
		RolePlaneWithBox();
		GameObject go = new GameObject("SignInPlane");
		go.SetActive(false);
		SignInPlane plane = go.AddComponent<SignInPlane>();
		plane.unloadArrMat = new Material[0];
		plane.getObjArr = new GameObject[7];
		plane.getPsArr = new PackedSprite[7];
		plane.getTmArr = new TextMesh[7];
		for (int i = 0; i < 7; i++)
		{
			Transform day = Child("day" + (i + 1), go.transform).transform;
			plane.getObjArr[i] = Child("got", day);
			plane.getPsArr[i] = Child<PackedSprite>("reward", day);
			plane.getTmArr[i] = Child<TextMesh>("word_Reward", day);
		}
		plane.rotateBg = Child("rotateBg", go.transform).transform;
		Button("btn_GetReward", go.transform, 0, -3);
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
		Assert.Equal(plane.getObjArr[0].transform.parent, plane.rotateBg.parent);

		Tap(plane.transform.FindChild("btn_GetReward"));
		Run(() => Data.IsSigned);

		Assert.Equal(1, RequestCount(2, 20));
		Assert.Equal(1, Data.Sign_num);
		Assert.Equal(20500, Data.gold);
		Assert.Equal("Reward received", RolePlane.self.tipsTm.text);
		EngineLoop.Step();
		Assert.True(plane == null);
		Assert.True(PlaneManager.isCanTouch);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J31_SignInOncePerDay()
	{
		LogIn();
		SignInPlane plane = OpenSignInPlane();
		server.State["Is_signed"] = 1;

		Tap(plane.transform.FindChild("btn_GetReward"));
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
		board.psRewardPrefab = Child<PackedSprite>("reward", go.transform);
		Child<PackedSprite>("isSigned", board.psRewardPrefab.transform);
		Child<SpriteText>("lbl_num", board.psRewardPrefab.transform);
		UIButton button = Child<UIButton>("btn_SignIn", go.transform);
		button.scriptWithMethodToInvoke = board;
		button.methodToInvoke = "OnPressSignIn";
		go.SetActive(true);
		EngineLoop.Step();
		Assert.Equal("2000", go.transform.FindChild("reward0").FindChild("lbl_num").GetComponent<SpriteText>().Text);

		TapControl(button);
		Run(() => Data.IsSigned);

		Assert.Equal(1, RequestCount(2, 20));
		Assert.Equal(1, Data.Sign_num);
		Assert.True(board == null);
	}
}
