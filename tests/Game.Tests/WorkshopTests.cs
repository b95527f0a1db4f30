// Main-menu jobs that talk to the server: J22 skills and the worker queue, J23 gunners and their
// equipment (from the start, on the strengthen screen the hub's icons open, StartTests' hub), J24 the mech workshop,
// J38 the gift code, J41 feature unlocks and tips (the "Level" scene from BattleTests' LevelScene, the unlock notice's
// prefab from Scenes).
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

	// ---- the strengthen screen (StrengPlane) the hub's skill and tower icons open ----

	GameObject skillIcon, towerIcon;

	/// <summary>The start, past the guides, levels 1-1 to 2-1 won (the skills open after 2-1) and signed in today, with the
	/// day's announcement seen: the hub of "Main" (StartTests.MainHub) with its message box and the bottom bar's skill and
	/// tower icons, which open StrengPlane's prefab.</summary>
	void StartAtHub()
	{
		server.State["Guide_state"] = 0x1fff;
		JsonObject stars = new JsonObject { ["2001"] = 3 };
		for (int level = 1001; level <= 1010; level++)
			stars[level.ToString()] = 3;
		server.State["Level_star"] = stars;
		server.State["Is_signed"] = 1;
		RolePlane.hasShowAnn = true;
		// as a fresh program: no bar offset yet, and the gunner screen opens on its gunner view
		PlaneLocateManager.planeLocateOffsetY = 0f;
		StrengPlane.detailPlane = StrengPlane.GunnerDetailPlane.GUNNER;
		EngineLoop.OnSceneLoad = name =>
		{
			if (name != "Main") return;
			rolePlane = StartTests.MainHub();
			boxPlane = rolePlane.boxPlaneScript = Scenes.MessageBox();
			// the top bar at the screen's top edge, as Main lays it out (RolePlane.PlaneLocate then finds no offset)
			rolePlane.topPlaneTra.position = new Vector3(0f, 5f, 0f);
			rolePlane.strengPlanePrefabObj = StrengPrefab();
			skillIcon = Scenes.Button(rolePlane.bottomPlaneTra.gameObject, "btn_SkillIcon", -1f, 0.5f, 0f);
			towerIcon = Scenes.Button(rolePlane.bottomPlaneTra.gameObject, "btn_TowerIcon", 1f, 0.5f, 0f);
		};
		StartGame();
		// the ring shown, the guides' touch shield gone from the camera
		Run(() => PlaneManager.isCanTouch && Camera.main.cullingMask != 0 && Camera.main.collider == null);
	}

	/// <summary>The hub's icon tapped, until the strengthen screen it opens has slid in.</summary>
	static StrengPlane Open(GameObject icon)
	{
		Scenes.Tap(icon);
		Run(() => StrengPlane.self != null && Mathf.Abs(StrengPlane.self.transform.position.x) < 0.01f);
		return StrengPlane.self;
	}

	/// <summary>A tap on the named button of the list's row.</summary>
	static void TapRow(SlidePlane list, int row, string button)
	{
		Scenes.Tap(list.slideObjArr[row].transform.Find(button), list.slideCam);
	}

	/// <summary>StrengPlane's prefab: its three boxes (the skills worn, or the gunners) over the skill view (its list of
	/// StrengBox rows) and the gunner view: its bars (gunner, strengthen, exchange), the gunner's equipment slots with their stars and levels,
	/// its properties, suit and fragments, and the list of GunnerBox rows the bars open. Buttons face the main camera; a
	/// list's rows lie at x = 1000 before the list's own camera.</summary>
	static GameObject StrengPrefab()
	{
		GameObject go = new GameObject("StrengPlane");
		go.SetActive(false);
		StrengPlane plane = go.AddComponent<StrengPlane>();
		plane.unloadArrMat = new Material[0];
		plane.strengSuccessClip = plane.sellClip = new AudioClip();
		plane.infoPs = Scenes.Child<PackedSprite>(go, "info");
		plane.arrowObjArr = new[] { Scenes.Child(go, "arrowSkill"), Scenes.Child(go, "arrowTower") };
		plane.selectBoxPsArr = new PackedSprite[3];
		plane.selectRemoveObjArr = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			plane.selectBoxPsArr[i] = Scenes.Button(go, "btn_SelectBox" + i, i * 2f - 2f, 3f, 0f).AddComponent<PackedSprite>();
			plane.selectRemoveObjArr[i] = Scenes.Child(plane.selectBoxPsArr[i].gameObject, "remove");
		}
		plane.gnomePlaneObj = Scenes.Child(go, "gnomePlane");
		plane.gnomeBoxArr = new GnomeBox[0];
		plane.skillPlaneObj = Scenes.Child(go, "skillPlane");
		plane.slidePlane = List(plane.skillPlaneObj, SkillRow());

		GameObject gunner = plane.gunnerPlaneObj = Scenes.Child(go, "gunnerPlane");
		plane.gunnerSelectBoxPsArr = new[] { "btn_GunnerBar", "btn_StrengBar", "btn_ExchangBar" }
			.Select((name, i) => Scenes.Button(gunner, name, i * 2f - 2f, 4f, 0f).AddComponent<PackedSprite>()).ToArray();
		plane.gunnerPlaneBoxPs = Scenes.Child<PlaneLocateManager>(gunner, "gunnerPlaneBox").gameObject.AddComponent<PackedSprite>();
		plane.gunnerPs = Scenes.Child<PackedSprite>(gunner, "gunner");
		GameObject slots = plane.gunnerEquipPlaneObj = Scenes.Child(gunner, "gunnerEquipPlane");
		plane.equipIconPsArr = new PackedSprite[3];
		plane.equipLvTmArr = new TextMesh[3];
		GameObject[][] stars = new GameObject[3][];
		for (int i = 0; i < 3; i++)
		{
			plane.equipIconPsArr[i] = Scenes.Child<PackedSprite>(slots, "btn_EquipObj" + i);
			plane.equipLvTmArr[i] = Scenes.Child<TextMesh>(slots, "equipLv" + i);
			stars[i] = Stars(plane.equipIconPsArr[i].gameObject);
		}
		plane.equipStar1ObjArr = stars[0];
		plane.equipStar2ObjArr = stars[1];
		plane.equipStar3ObjArr = stars[2];
		plane.gunnerPropertyTmArr = Enumerable.Range(0, 3).Select(i => Scenes.Child<TextMesh>(slots, "property" + i)).ToArray();
		plane.gunnerSuitPropertyTmArr = Enumerable.Range(0, 3).Select(i => Shown(slots, "suitProperty" + i)).ToArray();
		plane.suitPs = Scenes.Child<PackedSprite>(slots, "suit");
		plane.towerLockTmArr = new[] { Shown(slots, "towerLock0"), Shown(slots, "towerLock1") };
		plane.fragNumTmArr = Enumerable.Range(0, 4).Select(i => Scenes.Child<TextMesh>(gunner, "fragNum" + i)).ToArray();
		plane.gunnerFragNumTmArr = Enumerable.Range(0, 4).Select(i => Scenes.Child<TextMesh>(slots, "gunnerFragNum" + i)).ToArray();
		plane.strengTriggerObj = Scenes.Child(gunner, "strengTrigger");
		plane.triggerSelectPsArr = new[] { Scenes.Child<PackedSprite>(plane.strengTriggerObj, "btn_TriggerSelect0"), Scenes.Child<PackedSprite>(plane.strengTriggerObj, "btn_TriggerSelect1") };
		plane.partManObj = Scenes.Child(gunner, "partMan");
		plane.bagObj = Scenes.Child(gunner, "bag");
		plane.sellBtnObj = Scenes.Child(gunner, "btn_Sell");
		plane.sellGoldTm = Shown(gunner, "sellGold");
		plane.gunnerSlidePlane = List(gunner, GunnerRow());
		plane.gunnerSlidePlane.bottomRightTra.gameObject.AddComponent<PlaneLocateManager>();
		EngineLoop.AddAsset("StrengPlane", go);
		return go;
	}

	/// <summary>A list under parent: its rows (clones of row) at x = 1000 before its own camera, and its drag box over
	/// the screen behind the screen's buttons.</summary>
	static SlidePlane List(GameObject parent, GameObject row)
	{
		SlidePlane list = Scenes.Slide(parent);
		list.topLeftTra.localPosition = new Vector3(-3f, 2f, 0f);
		list.bottomRightTra.localPosition = new Vector3(3f, -3f, 0f);
		list.slideCam = Scenes.Child<Camera>(list.transform, "SlideCamera");
		list.slideCam.transform.localPosition = new Vector3(1000f, 0f, -10f);
		list.dragCol = Scenes.Child<BoxCollider>(list.transform, "DragBox");
		list.dragCol.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		list.dragCol.size = new Vector3(20f, 20f, 0.1f);
		row.SetActive(false);
		row.transform.parent = list.transform;
		row.transform.localPosition = new Vector3(1000f, 1.9f, 0f);
		list.slidePrefabObj = row;
		return list;
	}

	/// <summary>A skill row: icon, name, text, price, lock, the property's numbers and its strengthen button.</summary>
	static GameObject SkillRow()
	{
		GameObject row = new GameObject("StrengBox");
		StrengBox box = row.AddComponent<StrengBox>();
		box.iconPs = Scenes.Child<PackedSprite>(row, "icon");
		box.skillAddObj = Scenes.Child(row, "skillAdd");
		box.nameTm = Scenes.Child<TextMesh>(row, "name");
		box.explainTm = Scenes.Child<TextMesh>(row, "explain");
		box.goldTm = Scenes.Child<TextMesh>(row, "gold");
		box.lockTm = Shown(row, "lock");
		box.propertySumNt = Scenes.Number(row, "propertySum");
		box.propertyAddNt = Scenes.Number(row, "propertyAdd");
		Scenes.Button(row, "btn_Streng", 0f, 0f, -0.1f);
		return row;
	}

	/// <summary>An equipment row: icon, tick, name bar, button word, price icon, texts, stars and its strengthen or exchange
	/// button.</summary>
	static GameObject GunnerRow()
	{
		GameObject row = new GameObject("GunnerBox");
		GunnerBox box = row.AddComponent<GunnerBox>();
		box.iconPs = Scenes.Child<PackedSprite>(row, "icon");
		box.triggerPs = Scenes.Child<PackedSprite>(row, "trigger");
		box.nameBarPs = Scenes.Child<PackedSprite>(row, "nameBar");
		box.btnWordPs = Scenes.Child<PackedSprite>(row, "btnWord");
		box.moneyPs = Scenes.Child<PackedSprite>(row, "money");
		box.nameTm = Scenes.Child<TextMesh>(row, "name");
		box.propertyTm = Scenes.Child<TextMesh>(row, "property");
		box.propertyValueTm = Scenes.Child<TextMesh>(row, "propertyValue");
		box.lvTm = Scenes.Child<TextMesh>(row, "lv");
		box.suitValueTm = Shown(row, "suitValue");
		box.strengGoldTm = Shown(row, "strengGold");
		box.hasEquipNumTm = Shown(row, "hasEquipNum");
		box.lockTm = Shown(row, "lock");
		box.hasEquipObj = Scenes.Child(row, "hasEquip");
		box.starObjArr = Stars(row);
		Scenes.Button(row, "btn_SlideBtn", 0f, 0f, -0.1f);
		return row;
	}

	/// <summary>A text under its own holder, which the screen shows and hides.</summary>
	static TextMesh Shown(GameObject parent, string name)
	{
		return Scenes.Child<TextMesh>(Scenes.Child(parent, name + "Box"), name);
	}

	/// <summary>Five stars under one holder.</summary>
	static GameObject[] Stars(GameObject parent)
	{
		GameObject stars = Scenes.Child(parent, "Stars");
		return Enumerable.Range(0, 5).Select(i => Scenes.Child(stars, "Star" + i)).ToArray();
	}

	// ---- J22 skills, loadout, worker queue ----

	[Fact]
	public void J22_StrengthenSkill()
	{
		server.State["Skill_level"] = new JsonArray(5, 1, 1, 1, 1);
		// both workers' times ended a minute ago (Streng_time: when each ends, Unix seconds)
		int ended = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60;
		server.State["Streng_time"] = new JsonArray(ended, ended);
		StartAtHub();
		StrengPlane plane = Open(skillIcon);
		StrengBox fireBall = plane.slidePlane.slideObjArr[0].GetComponent<StrengBox>();
		Assert.EndsWith(" LV5", fireBall.nameTm.text);
		Assert.Equal("500", fireBall.goldTm.text);

		TapRow(plane.slidePlane, 0, "btn_Streng");

		Run(() => Data.strengLevelInfo[0][0] == 6);
		JsonObject sent = Scenes.LastSent(server, 3, 0);
		Assert.Equal(4, (int)sent["Type"]);
		Assert.Equal(new[] { 4000, 0 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(20000 - 600, Data.gold);
		// (a second may tick in the reply's frame)
		Assert.InRange(StrengNet.gnomeTimeArr[0], 359, 360);
		Assert.True(PlaneManager.isCanTouch);
		// the skill screen drawn again: the skill at level 6 and its next price (StrengInfo1's level 6)
		Assert.EndsWith(" LV6", fireBall.nameTm.text);
		Assert.Equal("600", fireBall.goldTm.text);
		Assert.Equal(GlobalTextInfo.GetGlobalText(0), rolePlane.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);

		// the worker's time counts down a second a second, and a log-in again starts no second countdown
		CountsDownAMinute();
		Data.UpdateGameData();
		Run(() => NetworkRoutine.HasCompleteConnect() && PlaneManager.isCanTouch);
		CountsDownAMinute();
	}

	/// <summary>A minute on, the first worker's time is a minute less (give or take the second a tick may fall on).</summary>
	static void CountsDownAMinute()
	{
		int left = StrengNet.gnomeTimeArr[0];
		EngineLoop.RunUntil(() => false, 60f);
		Assert.InRange(StrengNet.gnomeTimeArr[0], left - 61, left - 59);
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
		int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		server.State["Streng_time"] = new JsonArray(now + 30, now + 40);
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

		// changed back to the layout the log-in read, it is saved again
		Data.skillEquipInfo[0] = 1;
		Data.skillEquipInfo[1] = 2;
		StrengNet.SetSkillInfo();

		Run(() => (string)server.State["Skill_equiped"] == "123");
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
		server.State["Streng_time"] = new JsonArray((int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 90, 0);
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
		Assert.InRange(StrengNet.gnomeTimeArr[0], 119, 120);
	}

	/// <summary>The server's Gunner: the first gunner wearing the (id, level) pairs given, every other slot empty.</summary>
	static JsonArray FirstGunnerWears(params int[] pairs)
	{
		return new JsonArray(Enumerable.Range(0, 30).Select(i => (JsonNode)(i < pairs.Length ? pairs[i] : i % 2 == 0 ? -1 : 0)).ToArray());
	}

	[Fact]
	public void J23_StrengthenWornEquipmentPastLevel5()
	{
		// the first gunner wears a 6001 at level 5, and the bag holds another
		server.State["Gunner"] = FirstGunnerWears(6001, 5);
		server.State["GunnerEquip"] = new JsonArray(6001, 5);
		StartAtHub();
		StrengPlane plane = Open(towerIcon);
		Assert.Equal("LV5/70", plane.equipLvTmArr[0].text);

		// the strengthen bar lists the gunner's own pieces, each with its price (StrengInfo2: a 2-star piece)
		Scenes.Tap(plane.gunnerSelectBoxPsArr[1].gameObject);
		GunnerBox row = plane.gunnerSlidePlane.slideObjArr[0].GetComponent<GunnerBox>();
		Assert.Same(GunnerNet.gunnerInfoArr[0].equipInfoArr[0], row.equipInfo);
		Assert.Equal("1000", row.strengGoldTm.text);

		TapRow(plane.gunnerSlidePlane, 0, "btn_SlideBtn");

		Run(() => row.equipInfo.lv == 6);
		JsonObject sent = Scenes.LastSent(server, 3, 0);
		Assert.Equal(1, (int)sent["Type"]);
		Assert.Equal(new[] { 6001, 5 }, Scenes.Ints(sent["Id"]));
		// the server raised the worn copy, not the bag's
		Assert.Equal(new[] { 6001, 6 }, Scenes.Ints(server.State["Gunner"]).Take(2));
		Assert.Equal(new[] { 6001, 5 }, Scenes.Ints(server.State["GunnerEquip"]));
		Assert.Equal(20000 - 600, Data.gold);
		// the row at level 6 with its next price
		Assert.Equal("LV6/70", row.lvTm.text);
		Assert.Equal("1200", row.strengGoldTm.text);
		Assert.Equal(GlobalTextInfo.GetGlobalText(0), rolePlane.tipsTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J23_FullSuitAtLevel60ShowsItsBonus()
	{
		// the first gunner logs in wearing the 4-star attack suit at level 60 (of 90)
		server.State["Gunner"] = FirstGunnerWears(6003, 60, 6013, 60, 6023, 60);
		StartAtHub();
		// its sale price, a tenth of StrengInfo4's level 60
		Assert.Equal(2400, GunnerNet.gunnerInfoArr[0].equipInfoArr[0].sellGold);

		StrengPlane plane = Open(towerIcon);

		Assert.Equal(new[] { "LV60/90", "LV60/90", "LV60/90" }, plane.equipLvTmArr.Select(tm => tm.text));
		Assert.Equal(1, plane.suitPs.CurAnimIndex);
		Assert.All(plane.gunnerSuitPropertyTmArr, tm => Assert.Equal("+10%", tm.text));
		Assert.All(plane.gunnerSuitPropertyTmArr, tm => Assert.True(tm.transform.parent.gameObject.activeSelf));
		// each kind's property: its piece's 5 + 0.5 a level past 1, and the suit's 10
		Assert.Equal(new[] { "+44.5%", "+44.5%", "+44.5%" }, plane.gunnerPropertyTmArr.Select(tm => tm.text));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J23_ExchangeFragmentsForEquipment()
	{
		server.State["GunnerFrag"] = new JsonArray(6911, 15, 6912, 15);
		StartAtHub();
		StrengPlane plane = Open(towerIcon);
		int count = GunnerNet.equipInfoList.Count;

		// the exchange bar lists what the first gunner may wear; the fourth is 6002, a 3-star attack piece: 10 (ExchangePart
		// of its kind) of the 3-star fragments (frame 2)
		Scenes.Tap(plane.gunnerSelectBoxPsArr[2].gameObject);
		GunnerBox row = plane.gunnerSlidePlane.slideObjArr[3].GetComponent<GunnerBox>();
		Assert.Equal(6002, row.equipInfo.id);
		Assert.Equal("Fine gunner sword", row.nameTm.text);
		Assert.Equal("10", row.strengGoldTm.text);
		Assert.Equal(2, row.moneyPs.CurAnimIndex);

		TapRow(plane.gunnerSlidePlane, 3, "btn_SlideBtn");

		Run(() => GunnerNet.equipInfoList.Count == count + 1);
		Assert.Equal(6002, (int)Scenes.LastSent(server, 5, 4)["Id"]);
		Assert.Equal(6002, GunnerNet.equipInfoList.Last().id);
		Assert.Equal(5, GunnerNet.equipFragDic[6912].num);
		Assert.Equal(15, GunnerNet.equipFragDic[6911].num);
		// the screen's fragment counts (6911-6914) and the row's count of that piece
		Assert.Equal("5", plane.fragNumTmArr[1].text);
		Assert.Equal(GlobalTextInfo.GetGlobalText(519) + 1, row.hasEquipNumTm.text);
		Assert.Equal(GlobalTextInfo.GetGlobalText(16), rolePlane.tipsTm.text);
	}

	[Fact]
	public void J23_ExchangeWithTooFewFragmentsSaysSo()
	{
		// 6001 takes 10 of the 2-star fragments
		server.State["GunnerFrag"] = new JsonArray(6911, 5);
		LogIn();
		BuildRolePlane();
		int count = GunnerNet.equipInfoList.Count;

		GunnerNet.ExchangeEquip(new GunnerEquipInfo(6001, 1));

		Run(() => boxPlane.gameObject.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(131), boxPlane.infoWordTm.text);
		Assert.Equal(count, GunnerNet.equipInfoList.Count);
		Assert.Equal(5, GunnerNet.equipFragDic[6911].num);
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
	/// skill slots and the equipment slots), the tabs of the mech and evolve screens, the evolve screen and the list with
	/// its OK, after its first frame.</summary>
	static MachinePlane OpenWorkshop()
	{
		MachinePlane.showPlane = MachinePlane.ShowPlane.MACHINE_PLANE;
		MachinePlane.planeDetail = MachinePlane.PlaneDetail.NIL;
		NumControlText.InitSceneObj();
		GameObject go = new GameObject("MachinePlane");
		go.SetActive(false);
		MachinePlane plane = go.AddComponent<MachinePlane>();
		plane.unloadArrMat = new Material[0];
		plane.planeObjArr = new[] { "man_MachinePlane", "man_StrengPlane", "man_EvolvePlane", "man_ScrollPlane" }.Select(n => Scenes.Child(go, n)).ToArray();
		plane.selectBarPsArr = plane.triggerMachinePsArr = new PackedSprite[0];
		Scenes.Button(go, "btn_MachinePlane", -2.5f, 4f, 0f);
		Scenes.Button(go, "btn_EvolvePlane", 2.5f, 4f, 0f);
		plane.slidePlane = LevelEntryTests.List(go, go);
		plane.slidePlane.slidePrefabObj = MechRow(plane.slidePlane.gameObject);
		plane.slideBottomLocate = Scenes.Child<PlaneLocateManager>(go, "slideBottom");
		plane.slideOkObj = Scenes.Button(go, "btn_SlideOk", 2.5f, -4f, 0f);
		plane.strengBoxObj = Scenes.Child(go, "strengBox");
		plane.triggerBtnPsArr = Enumerable.Range(0, 4).Select(i => Scenes.Child<PackedSprite>(go, "trigger" + i)).ToArray();
		plane.triggerNumTm = Scenes.Child<TextMesh>(go, "triggerNum");
		EvolveScreen(plane, plane.planeObjArr[2]);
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

	/// <summary>Five stars in their holder.</summary>
	static GameObject[] Stars(GameObject parent, string name)
	{
		GameObject holder = Scenes.Child(parent, name);
		return Enumerable.Range(0, 5).Select(i => Scenes.Child(holder, "Star" + i)).ToArray();
	}

	/// <summary>Texts in their holder, the first with its renderer.</summary>
	static TextMesh[] Texts(GameObject parent, string name, int count)
	{
		GameObject holder = Scenes.Child(parent, name);
		TextMesh[] texts = Enumerable.Range(0, count).Select(i => Scenes.Child<TextMesh>(holder, name + i)).ToArray();
		texts[0].gameObject.AddComponent<MeshRenderer>();
		return texts;
	}

	/// <summary>A row of the workshop's list (MachineBox), tapped in the list's camera: icon, tick, name, stars, properties,
	/// tip and exp.</summary>
	static GameObject MechRow(GameObject parent)
	{
		GameObject row = Scenes.Button(parent, "btn_ScrollObjBg", 1000, 0.43f, 14);
		MachineBox box = row.AddComponent<MachineBox>();
		box.objIconPs = Icon(row, "objIcon");
		box.triggerPs = Scenes.Child<PackedSprite>(row, "trigger");
		box.nameTm = Scenes.Child<TextMesh>(row, "name");
		box.starObjArr = Stars(row, "stars");
		box.propertyTmArr = Texts(row, "property", 5);
		box.infoTipTm = Texts(row, "infoTip", 1)[0];
		box.expTm = Texts(row, "exp", 1)[0];
		return row;
	}

	/// <summary>The evolve screen: the target's icon, name, stars and properties, the two material slots (the buttons that open
	/// their list) with their stars, the evolved mech's preview, the gold, the evolve button and the effects.</summary>
	static void EvolveScreen(MachinePlane plane, GameObject screen)
	{
		plane.evolveObjPs = Icon(screen, "EvolveObj");
		plane.evolveAfterObjPs = Icon(screen, "EvolveAfterObj");
		plane.evolveNamePs = Scenes.Child<PackedSprite>(screen, "EvolveName");
		plane.evolveAfterNamePs = Scenes.Child<PackedSprite>(screen, "EvolveAfterName");
		plane.evolveStarObjArr = Stars(screen, "EvolveStars");
		plane.evolveAfterStarObjArr = Stars(screen, "EvolveAfterStars");
		plane.material1StarObjArr = Stars(screen, "Material1Stars");
		plane.material2StarObjArr = Stars(screen, "Material2Stars");
		plane.evolvePropertyTmArr = Texts(screen, "EvolveProperty", 5);
		plane.evolvePropertyAfterTmArr = Texts(screen, "EvolveAfterProperty", 5);
		plane.evolveGoldTm = Scenes.Child<TextMesh>(screen, "EvolveGold");
		plane.evolveBoxPsArr = new PackedSprite[2];
		for (int i = 0; i < 2; i++)
		{
			plane.evolveBoxPsArr[i] = Icon(Scenes.Button(screen, "btn_EvolveBox" + i, 3f * i - 1.5f, -2f, 0f), "EvolveBox");
		}
		Scenes.Button(screen, "btn_Evolve", 0f, -4f, 0f);
		plane.evolveEffectPosTra = Scenes.Child(screen, "evolveEffectPos").transform;
		plane.evolutionEffectObj = Scenes.Child(screen, "evolutionEffect");
		plane.equipDestroyEffectObj = Scenes.Child(screen, "equipDestroyEffect");
		plane.evolutionEffectObj.SetActive(false);
		plane.equipDestroyEffectObj.SetActive(false);
	}

	[Fact]
	public void J24_EvolveTheWornMechOnTheWorkshopsEvolveScreen()
	{
		// the worn mech and two more in the bag at three stars and their top level (30, MechInfo's Exp[29]); evolving opens
		// with level 1008's stars
		server.State["Mech"] = new JsonArray(1012, 2900);
		server.State["Mech_bag"] = new JsonArray(1012, 2900, 1012, 2900);
		server.State["Level_star"]["1008"] = 1;
		LogIn();
		BuildRolePlane();
		MachinePlane workshop = OpenWorkshop();
		SlidePlane list = workshop.slidePlane;

		// the evolve tab opens the list of what can evolve; the worn mech taken, the screen shows MechInfo's gold for it
		Scenes.Tap(GameObject.Find("btn_EvolvePlane"));
		Scenes.Tap(list.slideObjArr.Single(r => r.GetComponent<MachineBox>().myObjInfo == MechNet.currentMechInfo), list.slideCam);
		Assert.Same(MechNet.currentMechInfo, MechNet.currentStrengObjInfo);
		Assert.Equal(MechInfo.self.evolveGold[2].ToString(), workshop.evolveGoldTm.text);

		// with its material slots empty, evolve shows box 2 and sends nothing
		Scenes.Tap(GameObject.Find("btn_Evolve"));
		Assert.Equal(GlobalTextInfo.GetGlobalText(102), boxPlane.infoWordTm.text);
		Assert.True(PlaneManager.isCanTouch);

		// the first slot's list holds the two in the bag; both taken, then OK and evolve
		Scenes.Tap(GameObject.Find("btn_EvolveBox0"));
		Assert.Equal(2, list.slideObjArr.Length);
		foreach (GameObject row in list.slideObjArr)
		{
			Scenes.Tap(row, list.slideCam);
		}
		Scenes.Tap(GameObject.Find("btn_SlideOk"));
		Assert.All(MechNet.evolutionInfoArr, m => Assert.Equal(1012, m.id));
		Scenes.Tap(GameObject.Find("btn_Evolve"));

		Run(() => MechNet.currentMechInfo.id == 1013);
		JsonObject sent = Scenes.LastSent(server, 4, 1);
		Assert.Equal(1, Scenes.Sent(server, 4, 1));
		Assert.Equal(new[] { 1012, 2900 }, Scenes.Ints(sent["Id"]));
		Assert.Equal(new[] { 1012, 2900, 1012, 2900 }, Scenes.Ints(sent["Mat"]));
		Assert.Equal(1, (int)sent["Type"]);
		Assert.Same(MechNet.currentMechInfo, MechNet.evoltuionAfterObj);
		Assert.DoesNotContain(MechNet.objInfoList, o => o.id == 1012);
		Assert.Equal(20000 - 500, Data.gold);
		Assert.Equal(4, MechNet.currentMechInfo.star);
		// the effect ends with the evolved mech on the screen and the evolve tip
		Run(() => rolePlane.tipsTm.text == GlobalTextInfo.GetGlobalText(5));
		Assert.Equal("LV: 1 / 40", workshop.evolvePropertyAfterTmArr[0].text);

		// the mech tab shows the four-star mech (appearance 1013) with its two skills, the turbo one shown from star level 3
		Scenes.Tap(GameObject.Find("btn_MachinePlane"));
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
