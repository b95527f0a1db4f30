// Main-menu jobs that talk to the server: J22 skills and the worker queue, J23 gunners and their
// equipment, J24 the mech workshop, J38 the gift code, J41 feature unlocks and tips (the "Level" scene from
// BattleTests' LevelScene, the unlock notice's prefab from Scenes).
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class WorkshopTests : GameTest
{
	RolePlane rolePlane;
	BoxPlane boxPlane;

	/// <summary>The persistent hub the jobs' replies reach (RolePlane's tip, top bar and message box), the tap
	/// effect's camera as the main camera.</summary>
	void BuildRolePlane()
	{
		rolePlane = Scenes.Hub(new Vector3(0f, 0f, -10f));
		boxPlane = rolePlane.boxPlaneScript;
		TapEffect.self.gameObject.tag = "MainCamera";
	}

	// ---- J22 skills, loadout, worker queue ----

	[Fact]
	public void J22_StrengthenSkill()
	{
		LogIn();
		BuildRolePlane();
		StrengPlane.showPlane = StrengPlane.ShowPlane.SKILL_PLANE;

		StrengNet.StrengSkill(0);

		Run(() => Data.strengLevelInfo[0][0] == 2);
		JsonObject sent = Scenes.LastSent(server, 3, 0);
		Assert.Equal(4, (int)sent["Type"]);
		Assert.Equal(new[] { 4000, 0 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(20000 - 200, Data.gold);
		Assert.Equal(120, StrengNet.gnomeTimeArr[0]);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J22_StrengthenSkillWithoutGoldOffersGold()
	{
		server.State["Gold"] = 0;
		LogIn();
		BuildRolePlane();
		StrengPlane.showPlane = StrengPlane.ShowPlane.SKILL_PLANE;

		StrengNet.StrengSkill(0);

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(100), boxPlane.selectWordTm.text);
		Assert.Equal(1, Data.strengLevelInfo[0][0]);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J22_StrengthenWithEveryWorkerBusyTellsToWait()
	{
		server.State["Streng_time"] = new JsonArray(30, 40);
		LogIn();
		BuildRolePlane();
		StrengPlane.showPlane = StrengPlane.ShowPlane.SKILL_PLANE;

		StrengNet.StrengSkill(1);

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(119), boxPlane.infoWordTm.text);
		Assert.Equal(1, Data.strengLevelInfo[0][1]);
	}

	[Fact]
	public void J22_ChangedSkillLoadoutIsSaved()
	{
		LogIn();
		Data.skillEquipInfo[0] = 2;
		Data.skillEquipInfo[1] = 1;

		StrengNet.SetSkillInfo();

		Run(() => Scenes.Sent(server, 2, 5) == 1);
		Assert.Equal("213", (string)Scenes.LastSent(server, 2, 5)["Skill_info"]);
		Run(() => (string)server.State["Skill_equiped"] == "213");
	}

	[Fact]
	public void J22_UnchangedSkillLoadoutIsNotSent()
	{
		LogIn();

		StrengNet.SetSkillInfo();
		EngineLoop.RunUntil(() => false, 0.5f);

		Assert.Equal(0, Scenes.Sent(server, 2, 5));
	}

	[Fact]
	public void J22_AccelerateBusyWorkerWithGems()
	{
		server.State["Streng_time"] = new JsonArray(90, 0);
		LogIn();
		BuildRolePlane();
		GnomeBox gnome = new GameObject("btn_Gnome0").AddComponent<GnomeBox>();

		gnome.ClickBox(0);
		Assert.Equal(GlobalTextInfo.GetGlobalText(111, "45"), boxPlane.selectWordTm.text);
		Scenes.TapCentre();

		Run(() => StrengNet.gnomeTimeArr[0] == 0);
		Assert.Equal(1, (int)Scenes.LastSent(server, 3, 1)["Queue_id"]);
		Assert.Equal(500 - 45, Data.gem);
		Assert.False(boxPlane.gameObject.activeSelf);
	}

	[Fact]
	public void J22_BuyWorker()
	{
		LogIn();
		BuildRolePlane();
		StrengNet.buyGnomeNum = 0;
		GnomeBox gnome = new GameObject("btn_Gnome2").AddComponent<GnomeBox>();

		gnome.ClickBox(2);
		Assert.Equal(GlobalTextInfo.GetGlobalText(118, "200"), boxPlane.selectWordTm.text);
		Scenes.TapCentre();

		Run(() => StrengNet.gnomeTimeArr.Length == 3);
		Assert.Equal(1, Scenes.Sent(server, 3, 2));
		Assert.Equal(1, StrengNet.buyGnomeNum);
		Assert.Equal(500 - 200, Data.gem);
	}

	// ---- J23 gunners and equipment ----

	GunnerEquipInfo BagEquip(int id)
	{
		return GunnerNet.equipInfoList.First(e => e.id == id && !GunnerNet.IsEquip(e));
	}

	/// <summary>In "Main" with the hub, the gunner screen (StrengPlane) opened on the first gunner as the hub's tower icon
	/// opens it, on the view a closed screen leaves (GUNNER): the parts of its prefab that view and the exchange list read,
	/// the list's row (a GunnerBox) and the exchange bar's button, after its first frame.</summary>
	StrengPlane OpenGunnerScreen()
	{
		Application.LoadLevel("Main");
		Run(() => Application.loadedLevelName == "Main");
		BuildRolePlane();
		GameObject go = new GameObject("StrengPlane");
		go.SetActive(false);
		StrengPlane plane = go.AddComponent<StrengPlane>();
		plane.unloadArrMat = new Material[0];
		plane.skillPlaneObj = Scenes.Child(go, "skillPlane");
		plane.gunnerPlaneObj = Scenes.Child(go, "gunnerPlane");
		plane.gnomePlaneObj = Scenes.Child(go, "gnomePlane");
		plane.gunnerEquipPlaneObj = Scenes.Child(go, "gunnerEquipPlane");
		plane.strengTriggerObj = Scenes.Child(go, "strengTrigger");
		plane.partManObj = Scenes.Child(go, "partMan");
		plane.sellBtnObj = Scenes.Child(go, "sell");
		plane.sellGoldTm = Scenes.Child<TextMesh>(Scenes.Child(go, "sellGold"), "word_SellGold");
		plane.arrowObjArr = new[] { Scenes.Child(go, "arrow0"), Scenes.Child(go, "arrow1") };
		plane.selectBoxPsArr = plane.gunnerSelectBoxPsArr = plane.triggerSelectPsArr = new PackedSprite[0];
		plane.gunnerPropertyTmArr = plane.equipLvTmArr = plane.towerLockTmArr = new TextMesh[0];
		plane.fragNumTmArr = plane.gunnerFragNumTmArr = Enumerable.Range(0, 4).Select(i => Scenes.Child<TextMesh>(go, "word_Frag" + i)).ToArray();
		plane.gunnerSuitPropertyTmArr = Enumerable.Range(0, 3).Select(i => Scenes.Child<TextMesh>(Scenes.Child(go, "suit" + i), "word_Suit")).ToArray();
		plane.infoPs = Scenes.Child<PackedSprite>(go, "info");
		plane.suitPs = Scenes.Child<PackedSprite>(go, "suitIcon");
		plane.gunnerPs = Scenes.Child<PackedSprite>(go, "gunner");
		plane.gunnerPlaneBoxPs = Scenes.Child<PlaneLocateManager>(go, "PlaneBox").gameObject.AddComponent<PackedSprite>();
		plane.slidePlane = Scenes.Slide(go);
		SlidePlane list = plane.gunnerSlidePlane = Scenes.Slide(Scenes.Child(go, "gunnerList"));
		list.bottomRightTra.gameObject.AddComponent<PlaneLocateManager>();
		list.slideCam = Scenes.Child<Camera>(list.transform, "SlideCamera");
		list.dragCol = Scenes.Child<BoxCollider>(list.transform, "dragCol");
		GunnerBox row = Scenes.Child<GunnerBox>(list.dragPointTra, "GunnerBox");
		Transform t = row.transform;
		row.iconPs = Scenes.Child<PackedSprite>(t, "icon");
		row.triggerPs = Scenes.Child<PackedSprite>(t, "trigger");
		row.nameBarPs = Scenes.Child<PackedSprite>(t, "nameBar");
		row.btnWordPs = Scenes.Child<PackedSprite>(t, "btnWord");
		row.moneyPs = Scenes.Child<PackedSprite>(t, "money");
		row.nameTm = Scenes.Child<TextMesh>(t, "word_Name");
		row.propertyTm = Scenes.Child<TextMesh>(t, "word_Property");
		row.propertyValueTm = Scenes.Child<TextMesh>(t, "word_PropertyValue");
		row.lvTm = Scenes.Child<TextMesh>(t, "word_Lv");
		row.suitValueTm = Scenes.Child<TextMesh>(Scenes.Child(t, "suit"), "word_SuitValue");
		row.strengGoldTm = Scenes.Child<TextMesh>(Scenes.Child(t, "price"), "word_StrengGold");
		row.hasEquipNumTm = Scenes.Child<TextMesh>(Scenes.Child(t, "owned"), "word_HasEquipNum");
		row.lockTm = Scenes.Child<TextMesh>(Scenes.Child(t, "lock"), "word_Lock");
		row.hasEquipObj = Scenes.Child(t, "hasEquip");
		row.starObjArr = new[] { Scenes.Child(Scenes.Child(t, "stars"), "star0") };
		list.slidePrefabObj = row.gameObject;
		Scenes.Button(go, "btn_ExchangBar", 0f, 3f, 0f);
		StrengPlane.showPlane = StrengPlane.ShowPlane.TOWER1_PLANE;
		StrengPlane.detailPlane = StrengPlane.GunnerDetailPlane.GUNNER;
		EngineLoop.AddAsset("StrengPlane", go);
		PlaneHandle.InstantiatePlane(go, false, null);
		EngineLoop.Step();
		return StrengPlane.self;
	}

	[Fact]
	public void J23_PutEquipmentOnGunner()
	{
		LogIn();
		BuildRolePlane();
		StrengPlane.showPlane = StrengPlane.ShowPlane.TOWER1_PLANE;
		GunnerNet.gunnerInfoArr[0].SetEquip(BagEquip(6001), 0);

		GunnerNet.ChangeEquip(StrengPlane.gunnerIndex);

		Run(() => !GunnerNet.gunnerInfoArr[0].IsChangeEquip());
		JsonObject sent = Scenes.LastSent(server, 5, 1);
		Assert.Equal(1, (int)sent["Type"]);
		Assert.Equal(new[] { 6001, 1, -1, 0, -1, 0 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(6001, (int)server.State["Gunner"][0]);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J23_StrengthenEquipment()
	{
		LogIn();
		BuildRolePlane();
		StrengPlane.showPlane = StrengPlane.ShowPlane.TOWER1_PLANE;
		GunnerEquipInfo equip = BagEquip(6001);

		StrengNet.StrengGunner(0, equip);

		Run(() => equip.lv == 2);
		JsonObject sent = Scenes.LastSent(server, 3, 0);
		Assert.Equal(0, (int)sent["Type"]);
		Assert.Equal(new[] { 6001, 1 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(20000 - 200, Data.gold);
		Assert.Equal(120, StrengNet.gnomeTimeArr[0]);
	}

	[Fact]
	public void J23_ExchangeFragmentsForEquipment()
	{
		LogIn();
		int count = GunnerNet.equipInfoList.Count;
		// the exchange bar lists the pieces gunner 1 can take (StrengNet.cs:9-34), each row with its piece's name
		StrengPlane gunners = OpenGunnerScreen();
		Scenes.Tap(gunners.transform.FindChild("btn_ExchangBar"));
		GunnerBox row = gunners.gunnerSlidePlane.slideObjArr[1].GetComponent<GunnerBox>();
		Assert.Equal(6011, row.equipInfo.id);
		Assert.Equal("Gunner gloves", row.nameTm.text);

		GunnerNet.ExchangeEquip(new GunnerEquipInfo(6001, 1));

		Run(() => GunnerNet.equipInfoList.Count == count + 1);
		Assert.Equal(6001, (int)Scenes.LastSent(server, 5, 4)["Id"]);
		Assert.Equal(10, GunnerNet.equipFragDic[6910].num);
		Assert.Equal(GlobalTextInfo.GetGlobalText(16), rolePlane.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J23_ExchangeWithTooFewFragmentsSaysSo()
	{
		server.State["GunnerFrag"] = new JsonArray(6910, 5);
		LogIn();
		BuildRolePlane();
		int count = GunnerNet.equipInfoList.Count;

		GunnerNet.ExchangeEquip(new GunnerEquipInfo(6001, 1));

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(131), boxPlane.infoWordTm.text);
		Assert.Equal(count, GunnerNet.equipInfoList.Count);
		Assert.Equal(5, GunnerNet.equipFragDic[6910].num);
	}

	[Fact]
	public void J23_SellEquipment()
	{
		LogIn();
		BuildRolePlane();
		GunnerEquipInfo equip = BagEquip(6001);
		GunnerNet.sellEquipList.Clear();
		GunnerNet.sellEquipList.Add(equip);

		GunnerNet.SellEquip();

		Run(() => !GunnerNet.equipInfoList.Contains(equip));
		Assert.Equal(new[] { 6001, 1 }, Scenes.Ints(Scenes.LastSent(server, 5, 3)["Id"]));
		Assert.Equal(20000 + 100, Data.gold);
		Assert.Empty(GunnerNet.sellEquipList);
		Assert.Equal(GlobalTextInfo.GetGlobalText(7), rolePlane.tipsTm.text);
	}

	// ---- J24 mech workshop ----

	ObjInfo BagMech(int id)
	{
		return MechNet.objInfoList.First(o => o.id == id);
	}

	[Fact]
	public void J24_StrengthenWornMech()
	{
		LogIn();
		BuildRolePlane();
		ObjInfo material = BagMech(3001);
		MechNet.currentStrengObjInfo = MechNet.currentMechInfo;
		MechNet.strengInfoArr[0] = material;

		MechNet.StrengObj();

		Run(() => MechNet.currentMechInfo.nowExp == 100);
		JsonObject sent = Scenes.LastSent(server, 4, 0);
		Assert.Equal(new[] { 1010, 0 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(new[] { 3001, 0 }, Scenes.Ints(sent["Mat"]));
		Assert.Equal(1, (int)sent["Type"]);
		Assert.Same(MechNet.currentMechInfo, MechNet.currentStrengObjInfo);
		Assert.DoesNotContain(material, MechNet.objInfoList);
		Assert.Null(MechNet.strengInfoArr[0]);
		Assert.Equal(20000 - 100, Data.gold);
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J24_StrengthenWithoutGoldOffersGold()
	{
		server.State["Gold"] = 0;
		LogIn();
		BuildRolePlane();
		MechNet.currentStrengObjInfo = MechNet.currentMechInfo;
		MechNet.strengInfoArr[0] = BagMech(3001);

		MechNet.StrengObj();

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(100), boxPlane.selectWordTm.text);
		Assert.Equal(0, MechNet.currentMechInfo.nowExp);
		Assert.Contains(MechNet.strengInfoArr[0], MechNet.objInfoList);
	}

	[Fact]
	public void J24_StrengthenWithAGoneMaterialReloadsTheBag()
	{
		LogIn();
		BuildRolePlane();
		MechNet.currentStrengObjInfo = MechNet.currentMechInfo;
		MechNet.strengInfoArr[0] = BagMech(3001);
		server.State["Mech_bag"] = new JsonArray(1020, 0);

		MechNet.StrengObj();

		Run(() => MechNet.objInfoList.Any(o => o.id == 1020));
		Assert.DoesNotContain(MechNet.objInfoList, o => o.id == 3001);
		Assert.Null(MechNet.currentStrengObjInfo);
		Assert.Equal(20000, Data.gold);
	}

	/// <summary>The workshop (MachinePlane) opened as the hub's mech icon opens it, on its mech screen: the parts of its prefab
	/// that screen reads (the mech's skeleton with one blank data asset per kind and star, icon, name, stars, properties, two
	/// skill slots and the equipment slots), after its first frame.</summary>
	static MachinePlane OpenWorkshop()
	{
		NumControlText.InitSceneObj();
		GameObject go = new GameObject("MachinePlane");
		go.SetActive(false);
		MachinePlane plane = go.AddComponent<MachinePlane>();
		plane.unloadArrMat = new Material[0];
		plane.planeObjArr = new[] { Scenes.Child(go, "man_MachinePlane") };
		plane.selectBarPsArr = plane.triggerMachinePsArr = new PackedSprite[0];
		plane.slidePlane = Scenes.Slide(go);
		plane.sellBtnObj = Scenes.Child(go, "btn_Sell");
		plane.machine2ExplainObj = Scenes.Child(go, "machine2Explain");
		plane.planeBoxPs = Scenes.Child<PlaneLocateManager>(go, "PlaneBox").gameObject.AddComponent<PackedSprite>();
		plane.machineAnim = Scenes.Child<SkeletonAnimation>(go, "anim_MachineAnim");
		plane.machineDataAssetArr = new SkeletonDataAsset[50];
		for (int i = 0; i < 50; i++)
		{
			plane.machineDataAssetArr[i] = new SkeletonDataAsset();
		}
		plane.machinePs = Icon(go, "Machine");
		plane.machineNamePs = Scenes.Child<PackedSprite>(go, "Name");
		GameObject stars = Scenes.Child(go, "Stars");
		plane.machineStarObjArr = new GameObject[5];
		plane.machinePropertyTmArr = new TextMesh[5];
		plane.machineEquipPsArr = new PackedSprite[3];
		plane.machineEquipLvTmArr = new TextMesh[3];
		for (int i = 0; i < 5; i++)
		{
			plane.machineStarObjArr[i] = Scenes.Child(stars, "Star" + i);
			plane.machinePropertyTmArr[i] = Scenes.Child<TextMesh>(go, "Property" + i);
			if (i < 3)
			{
				plane.machineEquipPsArr[i] = Icon(go, "Equip" + i);
				plane.machineEquipLvTmArr[i] = Scenes.Child<TextMesh>(go, "EquipLv" + i);
			}
		}
		plane.machineSkillNameTmArr = new[] { Scenes.Child<TextMesh>(go, "SkillName0"), Scenes.Child<TextMesh>(go, "SkillName1") };
		plane.machineSkillExplainTmArr = new[] { Scenes.Child<TextMesh>(go, "SkillExplain0"), Scenes.Child<TextMesh>(go, "SkillExplain1") };
		plane.machineSkillIconPsArr = new[] { Scenes.Child<PackedSprite>(go, "SkillIcon0"), Scenes.Child<PackedSprite>(go, "SkillIcon1") };
		plane.machineSkillNtArr = new[] { Scenes.Number(go, "SkillNum0"), Scenes.Number(go, "SkillNum1") };
		EngineLoop.AddAsset("MachinePlane", go);
		PlaneHandle.InstantiatePlane(go, false, null);
		EngineLoop.Step();
		return MachinePlane.self;
	}

	/// <summary>An icon sprite with the level badge every icon holds.</summary>
	static PackedSprite Icon(GameObject parent, string name)
	{
		PackedSprite icon = Scenes.Child<PackedSprite>(parent, name);
		Scenes.Number(icon.gameObject, "num_Level");
		return icon;
	}

	[Fact]
	public void J24_EvolveWornMech()
	{
		// the worn mech at three stars and its top level (30, MechInfo's Exp[29])
		server.State["Mech"] = new JsonArray(1012, 2900);
		LogIn();
		BuildRolePlane();
		MechNet.currentStrengObjInfo = MechNet.currentMechInfo;
		MechNet.evolutionInfoArr[0] = BagMech(3001);

		MechNet.EvolutionObj();

		Run(() => MechNet.currentMechInfo.id == 1013);
		Assert.Equal(1, (int)Scenes.LastSent(server, 4, 1)["Type"]);
		Assert.Same(MechNet.currentMechInfo, MechNet.evoltuionAfterObj);
		Assert.Null(MechNet.currentStrengObjInfo);
		Assert.DoesNotContain(MechNet.objInfoList, o => o.id == 3001);
		Assert.Equal(20000 - 500, Data.gold);
		Assert.True(PlaneManager.isCanTouch);
		Assert.Equal(4, MechNet.currentMechInfo.star);

		// the workshop shows the four-star mech (appearance 1013) with its two skills, the turbo one shown from star level 3
		MachinePlane workshop = OpenWorkshop();
		Assert.Equal("LV: 1 / 40", workshop.machinePropertyTmArr[0].text);
		Assert.Equal(new[] { "Blade walker IV skill 1", "Blade walker IV skill 2" }, workshop.machineSkillNameTmArr.Select(tm => tm.text));
		Assert.Equal("Skill 2 of the blade walker IV", workshop.machineSkillExplainTmArr[1].text);
		Assert.True(workshop.machineSkillNameTmArr[1].gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J24_ChangeMechLoadout()
	{
		server.State["Mech_bag"] = new JsonArray(3001, 0, 1020, 0);
		LogIn();
		BuildRolePlane();
		server.State["Fight"] = 150;
		MechNet.currentMechInfo = BagMech(1020);

		MechNet.ChangeObj();

		Run(() => MechNet.currentLastMechInfo.id == 1020);
		JsonObject sent = Scenes.LastSent(server, 4, 2);
		Assert.Equal(new[] { 1020, 0 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(1, (int)sent["Type"]);
		Assert.Equal(1020, (int)server.State["Mech"][0]);
		Assert.Equal(150, Data.fightPower);
	}

	[Fact]
	public void J24_SellMech()
	{
		LogIn();
		BuildRolePlane();
		ObjInfo sold = BagMech(3001);
		MechNet.sellInfoArr = new ObjInfo[MechNet.objInfoList.Count];
		MechNet.sellInfoArr[0] = sold;

		MechNet.SellMech();

		Run(() => Data.gold == 20000 + 100);
		Assert.Equal(new[] { 3001, 0 }, Scenes.Ints(Scenes.LastSent(server, 4, 4)["Id"]));
		Assert.DoesNotContain(sold, MechNet.objInfoList);
		Assert.Null(MechNet.sellInfoArr[0]);
		Assert.Equal(GlobalTextInfo.GetGlobalText(7), rolePlane.tipsTm.text);
		Assert.True(PlaneManager.isCanTouch);
	}

	// ---- J38 gift code ----

	ReceiveAwards giftPlane;

	/// <summary>The settings screen opens the gift-code window: the parts of its prefab the gift-code path reads.</summary>
	void OpenGiftCodeWindow()
	{
		// the number pool the Main hub sets up (StepPlane.Awake)
		NumControlText.InitSceneObj();
		SettingPlane setting = Scenes.New<SettingPlane>("SettingPlane");
		setting.gameObject.SetActive(false);
		SettingPlane.self = setting;
		GameObject window = new GameObject("ReceiveAwards");
		window.SetActive(false);
		giftPlane = window.AddComponent<ReceiveAwards>();
		giftPlane.btnGetReward = Scenes.New<UIButton>("btn_GetReward");
		giftPlane.btnConfirm = Scenes.New<UIButton>("btn_Confirm");
		giftPlane.btnClose = Scenes.New<UIButton>("btn_Close");
		giftPlane.textField = Scenes.New<UITextField>("textField");
		giftPlane.textField.gameObject.AddComponent<SpriteText>();
		giftPlane.rewardPlane = new GameObject("rewardPlane");
		giftPlane.rewardPlane.SetActive(false);
		giftPlane.enterCodePlane = new GameObject("enterCodePlane");
		giftPlane.frameInPs = Scenes.New<PackedSprite>("frameIn");
		giftPlane.frameOutPs = Scenes.New<PackedSprite>("frameOut");
		giftPlane.btnWordPs = Scenes.New<PackedSprite>("btnWord");
		giftPlane.crystalPs = Scenes.New<PackedSprite>("crystal");
		giftPlane.titleTm = Scenes.Child<TextMesh>(new GameObject("titleRow"), "title");
		giftPlane.titleStrArr = new[] { "Gift code", "Gift" };
		giftPlane.goldNt = Scenes.Number(new GameObject("goldRow"), "gold");
		giftPlane.crystalNt = Scenes.Number(new GameObject("crystalRow"), "crystal");
		giftPlane.energyItemPs = Scenes.Child<PackedSprite>(new GameObject("energyRow"), "energyItem");
		giftPlane.mechObjParentTra = new GameObject("mechObjs").transform;
		giftPlane.mechObjParentTra.parent = new GameObject("mechRow").transform;
		window.SetActive(true);
		EngineLoop.Step();
	}

	void EnterGiftCode(string code)
	{
		giftPlane.textField.Text = code;
		Scenes.TapControl(giftPlane.btnGetReward);
	}

	[Fact]
	public void J38_GiftCodeGivesItsReward()
	{
		LogIn();
		BuildRolePlane();
		OpenGiftCodeWindow();
		Assert.True(giftPlane.enterCodePlane.activeSelf);

		EnterGiftCode("ABCD1234");

		Run(() => giftPlane.rewardPlane.activeSelf);
		Assert.Equal("ABCD1234", (string)Scenes.LastSent(server, 2, 50)["Code"]);
		Assert.Equal(20000 + 1000, Data.gold);
		Assert.Equal(500 + 20, Data.gem);
		Assert.False(giftPlane.enterCodePlane.activeSelf);
		Assert.Equal("Gift", giftPlane.titleTm.text);
		Assert.True(giftPlane.goldNt.transform.parent.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(4), rolePlane.tipsTm.text);
		Run(() => rolePlane.goldTm.text == "21000");
		Assert.True(PlaneManager.isCanTouch);
	}

	[Fact]
	public void J38_UnknownGiftCodeIsRejected()
	{
		LogIn();
		BuildRolePlane();
		OpenGiftCodeWindow();

		EnterGiftCode("ZZZZ9999");

		Run(() => rolePlane.tipsTm.text == GlobalTextInfo.GetGlobalText(12));
		Assert.Equal(20000, Data.gold);
		Assert.False(giftPlane.rewardPlane.activeSelf);
	}

	[Fact]
	public void J38_GiftCodeOfWrongLengthIsNotSent()
	{
		LogIn();
		BuildRolePlane();
		OpenGiftCodeWindow();

		EnterGiftCode("ABC");

		Assert.Equal(GlobalTextInfo.GetGlobalText(14), rolePlane.tipsTm.text);
		EngineLoop.RunUntil(() => false, 0.5f);
		Assert.Equal(0, Scenes.Sent(server, 2, 50));
	}

	// ---- J41 feature unlocks and tips (FunctionOpen on the boot scene's guide object, run when "Level" loads) ----

	/// <summary>Logged in with the given unlock bits, the boot scene's guide object, then the level entered as LevelPlane.Battle does.</summary>
	void EnterLevelWithUnlocks(int unlockState, int levelId)
	{
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = unlockState;
		LogIn();
		Scenes.InfoBoxPrefab();
		Scenes.LoadLevel(levelId);
		Run(() => Application.loadedLevelName == "Level" && Global.instance.goMap != null);
	}

	[Fact]
	public void J41_ATowerReachedIsUnlockedWithItsNotice()
	{
		EnterLevelWithUnlocks(0, 1001);

		// level 1001 unlocks combine1to2 (bit 0) silently and cannonTower (bit 16) with its notice
		Run(() => Scenes.Sent(server, 2, 4) == 1);
		Assert.Equal(1 | 1 << 16, (int)Scenes.LastSent(server, 2, 4)["Unlock_state"]);
		Assert.Equal(1 | 1 << 16, FunctionOpen.unlockState);
		Assert.True(FunctionOpen.dicUnlockState["cannonTower"]);
		Assert.False(TouchManager.instance.canHit);
		Run(() => InfoBoxPlane.self != null && InfoBoxPlane.self.txtTitle.text == "炮塔解锁");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1 | 1 << 16, (int)server.State["Unlock_state"]);

		Scenes.TapControl(InfoBoxPlane.self.trBtnKnow.GetComponent<UIButton>());
		EngineLoop.Step();
		Assert.True(InfoBoxPlane.self == null);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(TouchManager.instance.canHit);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J41_AFeatureAlreadyUnlockedShowsNothing()
	{
		// combine1to2 (bit 0) and cannonTower (bit 16), the features of level 1001
		EnterLevelWithUnlocks(1 | 1 << 16, 1001);
		EngineLoop.RunUntil(() => false, 3f);

		Assert.Equal(1 | 1 << 16, FunctionOpen.unlockState);
		Assert.Equal(0, Scenes.Sent(server, 2, 4));
		Assert.True(InfoBoxPlane.self == null);
		Assert.Empty(TipManager.instance.unlockTipList);
		Assert.True(TouchManager.instance.canHit);
	}
}
