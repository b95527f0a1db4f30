// J41 feature unlocks and tips, beside the single unlock on entering "Level" (WorkshopTests): the one-time unlock
// popup of OpenPlane, the level-map tips FunctionOpen puts on the map of "Main", and TipManager's queue when one
// level unlocks several features, and the skill a level opens, equipped and saved. The screens are prefabs and
// scenes of the editor: built here with the project's own components, holding what the tested path reads.
using System.Linq;
using UnityEngine;
using Xunit;

public class TipTests : GameTest
{
	// ---- OpenPlane: the one-time popup ----

	/// <summary>The popup prefab: OpenBox with its atlas material and the icon, name and explanation sprites.</summary>
	static GameObject OpenBoxPrefab()
	{
		GameObject go = new GameObject("OpenPlane");
		go.SetActive(false);
		OpenBox box = go.AddComponent<OpenBox>();
		box.unloadArrMat = new[] { Scenes.Mat("OpenPlane") };
		box.openIconPs = Scenes.Child<PackedSprite>(go, "openIcon");
		box.openNamePs = Scenes.Child<PackedSprite>(go, "openName");
		box.openExplainPs = Scenes.Child<PackedSprite>(go, "openExplain");
		EngineLoop.AddAsset("OpenPlane", go);
		return Resources.Load("OpenPlane") as GameObject;
	}

	static OpenBox[] Popups()
	{
		return Object.FindObjectsOfType(typeof(OpenBox)).Cast<OpenBox>().ToArray();
	}

	[Fact]
	public void J41_OpenPopupShowsOnceAndItsKeyKeepsItAway()
	{
		Data.playerCurLevel = 3;
		Scenes.Managers();
		Scenes.MainCamera();
		GameObject prefab = OpenBoxPrefab();

		Scenes.New<OpenPlane>("OpenPlane").openPlanePrefabObj = prefab;
		Run(() => Popups().Length == 1 && Popups()[0].gameObject.activeSelf && PlaneManager.isCanTouch);

		// level 3 opens "speed", the first entry of every sprite
		OpenBox box = Popups()[0];
		Assert.Equal(0, box.openIconPs.CurAnimIndex);
		Assert.Equal(0, box.openNamePs.CurAnimIndex);
		Assert.Equal(0, box.openExplainPs.CurAnimIndex);
		Assert.Equal("OpenPlane", box.unloadArrMat[0].mainTexture.name);
		Assert.Equal(1, PlayerPrefs.GetInt("speed"));

		// the next time the screen starts at that level, the key keeps the popup away
		Object.Destroy(box.gameObject);
		Scenes.New<OpenPlane>("OpenPlane").openPlanePrefabObj = prefab;
		EngineLoop.RunUntil(() => false, 0.5f);
		Assert.Empty(Popups());
		Assert.Empty(EngineLoop.Exceptions);
	}

	// ---- FunctionOpen on "Main": the tips on the level map ----

	/// <summary>
	/// The scene "Main" as far as the map reads it: the camera, the closed announcement, the map's LevelPlane,
	/// StepPlane's ring (its background and battle goblin) and the player icon on RolePlane's top bar, under which
	/// the map puts its star.
	/// </summary>
	static void MainScene()
	{
		Scenes.MainCamera();
		Scenes.ClosedAnnouncement();
		Scenes.Child(Scenes.Child(Scenes.Child(RolePlane.self.gameObject, "man_TopPlane"), "man_Info"), "tex_PlayerIcon");

		Scenes.BuildLevelPlane();

		StepPlane step = Scenes.Ring();
		Scenes.Child<SimpleSprite>(step.gameObject, "tex_PlaneBg");
		step.goblinPsArr = new[] { Scenes.Child<PackedSprite>(step.gameObject, "tex_BattleGoblin") };
		step.gameObject.SetActive(true);
	}

	static LevelTip[] Tips()
	{
		return Object.FindObjectsOfType(typeof(LevelTip)).Cast<LevelTip>().ToArray();
	}

	[Fact]
	public void J41_MapTipsShowForLockedFeaturesOfTheAreaAndGoWithTheMap()
	{
		// all guides done; the cannon tower (bit 16) unlocked, the magic tower and the multi-arrow tower not
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = 1 << 16;
		LogIn();
		Scenes.Managers();
		GameObject guide = new GameObject("GuideManager");
		guide.AddComponent<GuideManager>();
		guide.AddComponent<FunctionOpen>();
		Object.DontDestroyOnLoad(Scenes.Hub(new Vector3(-1000, 0, 0)));
		Scenes.MapPoolPrefabs(null);
		FriendNet.friendInfoDic.Clear();
		LevelPlane.isHellMode = false;
		// back from a level of area 1: the map opens there
		Data.slStep = 1;
		EngineLoop.OnSceneLoad = name => { if (name == "Main") MainScene(); };

		Application.LoadLevel("Main");
		Run(() => LevelPlane.self != null && LevelPlane.self.isLevelPlaneShow && Tips().Count(t => t.simpleSprite.renderer.material.mainTexture != null) == 2);

		LevelPlane plane = LevelPlane.self;
		LevelTip[] tips = Tips();
		Assert.Equal(new[] { "clo_magicTower_tip", "clo_ArrowTower41_tip" }, tips.Select(t => t.simpleSprite.renderer.material.mainTexture.name).ToArray());
		Assert.All(tips, t => Assert.Same(plane.curMap.transform, t.transform.parent));
		// on their levels' flags, raised, or lowered where the level before has no stars (1009)
		LevelInfo magic = SelectLevel.GetLevelInfoByID(1003, false);
		LevelInfo arrow = SelectLevel.GetLevelInfoByID(1010, false);
		Assert.Equal(new Vector3(magic.posX + 0.01f, magic.posY + 0.68f, -3.5f), tips[0].transform.position);
		Assert.Equal(new Vector3(arrow.posX + 0.01f, arrow.posY + 0.3f, -3.5f), tips[1].transform.position);

		// the map closes: its tips go back to the pool
		plane.CloseThisPlane();
		Run(() => !plane.isLevelPlaneShow);
		EngineLoop.Step();
		Assert.Empty(Tips());
		Assert.Empty(EngineLoop.Exceptions);
	}

	// ---- FunctionOpen on "Level": TipManager's queue of unlock notices ----

	static void Know()
	{
		Scenes.TapControl(InfoBoxPlane.self.trBtnKnow.GetComponent<UIButton>());
		EngineLoop.Step();
	}

	[Fact]
	public void J41_TheUnlockNoticesOfALevelComeOneAfterAnother()
	{
		// combine1to2 (bit 0), cannonTower (bit 16) and magicTower (bit 17) unlocked before
		int before = 1 | 1 << 16 | 1 << 17;
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = before;
		LogIn();
		Scenes.InfoBoxPrefab();
		Scenes.LoadLevel(1006);

		// level 1006 unlocks combine2to3 (bit 1) and the power slot (bit 9), each with its notice, in one request
		Run(() => Application.loadedLevelName == "Level" && Scenes.Sent(server, 2, 4) == 1);
		Assert.Equal(before | 1 << 1 | 1 << 9, (int)Scenes.LastSent(server, 2, 4)["Unlock_state"]);
		Assert.Equal(2, TipManager.instance.unlockTipList.Count);
		Run(() => InfoBoxPlane.self != null && InfoBoxPlane.self.txtTitle.text == "三级合成解锁");
		Assert.False(TouchManager.instance.canHit);

		// the second waits for the first to be closed, and the battle's input stays off until the last
		Know();
		Assert.True(InfoBoxPlane.self == null);
		Assert.False(TouchManager.instance.canHit);
		Run(() => InfoBoxPlane.self != null && InfoBoxPlane.self.txtTitle.text == "能量槽解锁");
		Assert.Single(TipManager.instance.unlockTipList);
		Know();
		Assert.Empty(TipManager.instance.unlockTipList);
		Assert.True(TouchManager.instance.canHit);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// ---- FunctionOpen on "Level": the skill a level opens ----

	[Fact]
	public void J41_ASkillOpenedByTheLevelIsEquippedAndSaved()
	{
		// all guides done, no unlocks, an empty loadout
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = 0;
		server.State["Skill_equiped"] = "000";
		LogIn();
		Scenes.InfoBoxPrefab();
		Scenes.LoadLevel(2001);

		// level 2001 opens the fire ball (skill 1): it takes the first free slot and the loadout is saved
		Run(() => Application.loadedLevelName == "Level" && Scenes.Sent(server, 2, 5) == 1);
		Assert.Equal("100", (string)Scenes.LastSent(server, 2, 5)["Skill_info"]);
		Assert.Equal(new[] { 1, 0, 0 }, Data.skillEquipInfo);
		Run(() => (string)server.State["Skill_equiped"] == "100");
		Assert.True(FunctionOpen.dicUnlockState["fireBall"]);
	}

	[Fact]
	public void J41_AFullLoadoutKeepsItsSkillsAndSendsNothing()
	{
		server.State["Guide_state"] = 0x1fff;
		server.State["Unlock_state"] = 0;
		server.State["Skill_equiped"] = "234";
		LogIn();
		Scenes.InfoBoxPrefab();
		Scenes.LoadLevel(2001);

		// no slot is free for the fire ball: the loadout stays as the server has it, and no request goes
		Run(() => Application.loadedLevelName == "Level" && Scenes.Sent(server, 2, 4) == 1);
		Assert.Equal(new[] { 2, 3, 4 }, Data.skillEquipInfo);
		Assert.Equal(0, Scenes.Sent(server, 2, 5));
	}
}
