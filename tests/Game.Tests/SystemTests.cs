// The system jobs J36-J43: settings, handbook, announcements, share, resume and back key.
// Their screens come from prefabs and scenes that are engine assets and are not written: the helpers
// build the objects those hold, with the project's own components and the inspector fields the code reads.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Xunit;

public class SystemTests : GameTest
{
	Camera mainCam, slideCam;
	// inactive holder: templates under it are like prefab assets (not running, cloned active)
	GameObject assets;

	void BuildCameras()
	{
		mainCam = Scenes.MainCamera();
		// the list camera looks at the rows placed at x = 100
		GameObject slide = new GameObject("SlideCamera");
		slide.transform.position = new Vector3(100f, 0f, -10f);
		slideCam = slide.AddComponent<Camera>();
		assets = new GameObject("Assets");
		assets.SetActive(false);
	}

	/// <summary>A SlidePlane under parent whose rows (at x = 100) are clones of row; the drag box is in front of the main camera.</summary>
	SlidePlane BuildSlidePlane(GameObject parent, GameObject row)
	{
		GameObject go = Scenes.Child(parent, "SlidePlane");
		SlidePlane slide = go.AddComponent<SlidePlane>();
		slide.planeCam = mainCam;
		slide.slideCam = slideCam;
		slide.topLeftTra = Scenes.Child(go, "TopLeft").transform;
		slide.topLeftTra.position = new Vector3(-3f, 2.5f, 0f);
		slide.bottomRightTra = Scenes.Child(go, "BottomRight").transform;
		slide.bottomRightTra.position = new Vector3(3f, -2.5f, 0f);
		slide.dragPointTra = Scenes.Child(go, "DragPoint").transform;
		slide.dragPointTra.position = new Vector3(100f, 0f, 0f);
		slide.dragCol = Scenes.Child(go, "DragBox").AddComponent<BoxCollider>();
		slide.dragCol.size = new Vector3(20f, 20f, 1f);
		row.transform.parent = go.transform;
		row.transform.position = new Vector3(100f, 2f, 0f);
		row.SetActive(false);
		slide.slidePrefabObj = row;
		return slide;
	}

	/// <summary>The settings screen of RolePlane's btn_Setting: SettingPlane with its slide list of SettingItem rows.</summary>
	SettingPlane BuildSettingPlane()
	{
		BuildCameras();
		new GameObject("PlaneHandle").AddComponent<PlaneHandle>();
		GameObject plane = new GameObject("SettingPlane");
		plane.SetActive(false);
		SettingPlane setting = plane.AddComponent<SettingPlane>();
		setting.manSliderTra = Scenes.Child(plane, "ManSlider").transform;
		setting.manPlaneBoxTra = Scenes.Child(plane, "ManPlaneBox").transform;

		GameObject row = new GameObject("SettingItem");
		SettingItem item = row.AddComponent<SettingItem>();
		item.itemIcons = new Texture2D[9];
		// the row texts name the item types, as the prefab's texts do in their own words
		item.itemContents = System.Enum.GetNames(typeof(SettingItemType));
		item.itemIcon = Scenes.Child(row, "Icon");
		item.itemIcon.AddComponent<MeshRenderer>();
		item.itemContentTm = Scenes.Child(row, "Content").AddComponent<TextMesh>();
		item.wordSetPs = Scenes.Child(row, "WordSet").AddComponent<PackedSprite>();
		GameObject onOff = Scenes.Child(row, "btn_SetOnOff");
		onOff.AddComponent<BoxCollider>();
		item.btnOnOffPs = onOff.AddComponent<PackedSprite>();
		GameObject set = Scenes.Child(row, "btn_Set");
		set.AddComponent<BoxCollider>();
		item.btnSet = set.AddComponent<UIButton>();
		item.handbookPlaneObj = BuildHandbookPlane();
		setting.slidePlane = BuildSlidePlane(setting.manSliderTra.gameObject, row);
		plane.SetActive(true);
		EngineLoop.Step();
		return setting;
	}

	/// <summary>The handbook prefab: both preview scripts (disabled), one slide list, a monster row and a mech row of five boxes.</summary>
	GameObject BuildHandbookPlane()
	{
		GameObject plane = Scenes.Child(assets, "HandbookPlane");
		GameObject back = Scenes.Child(plane, "btn_RetunToSetting");
		back.transform.localPosition = new Vector3(4f, 4f, -1f);
		back.AddComponent<BoxCollider>();

		GameObject monsterRow = new GameObject("MonsterRow");
		PreViewPlane monsterLine = monsterRow.AddComponent<PreViewPlane>();
		monsterLine.previewMonsterBoxArr = new PreviewMonsterBox[5];
		GameObject mechRow = new GameObject("MechRow");
		PreViewPlane mechLine = mechRow.AddComponent<PreViewPlane>();
		mechLine.previewBoxArr = new PreViewBox[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject m = Scenes.Child(monsterRow, "item" + (i + 1));
			m.transform.localPosition = new Vector3(i - 2f, 0f, 0f);
			m.AddComponent<BoxCollider>();
			PreviewMonsterBox box = m.AddComponent<PreviewMonsterBox>();
			box.monsterPs = m.AddComponent<PackedSprite>();
			box.monsterBgPs = Scenes.Child(m, "Bg").AddComponent<PackedSprite>();
			monsterLine.previewMonsterBoxArr[i] = box;

			GameObject c = Scenes.Child(mechRow, "mechItem" + (i + 1));
			c.transform.localPosition = m.transform.localPosition;
			c.AddComponent<BoxCollider>();
			PreViewBox mech = c.AddComponent<PreViewBox>();
			mech.texMechPs = c.AddComponent<PackedSprite>();
			GameObject stars = Scenes.Child(c, "Stars");
			mech.starObjArr = new GameObject[] { Scenes.Child(stars, "Star1"), Scenes.Child(stars, "Star2"), Scenes.Child(stars, "Star3") };
			mech.levelNt = Scenes.Child(c, "Level").AddComponent<NumControlText>();
			mechLine.previewBoxArr[i] = mech;
		}
		SlidePlane slide = BuildSlidePlane(plane, monsterRow);
		mechRow.transform.parent = slide.transform;
		mechRow.transform.position = monsterRow.transform.position;
		mechRow.SetActive(false);

		MonsterPreviewPlane monsters = plane.AddComponent<MonsterPreviewPlane>();
		monsters.enabled = false;
		monsters.slidePlane = slide;
		monsters.slidePrefabObj = monsterRow;
		monsters.titleWordPs = Scenes.Child(plane, "Title").AddComponent<PackedSprite>();
		MechPreViewPlane mechs = plane.AddComponent<MechPreViewPlane>();
		mechs.enabled = false;
		mechs.slidePlane = slide;
		mechs.slidePrefabObj = mechRow;
		mechs.titleWordPs = monsters.titleWordPs;
		mechs.returnButton = Scenes.Child(plane, "btn_Return").AddComponent<UIButton>();
		BuildMechDetail(plane, mechs);
		return plane;
	}

	/// <summary>The handbook's mech detail panel (closed), off to the side at x = 200 under its own camera: the skeleton
	/// with one blank data asset per kind and star, the name, five stars, five property texts, two skill slots and btn_Close.</summary>
	void BuildMechDetail(GameObject plane, MechPreViewPlane mechs)
	{
		mechs.manMachineCam = Scenes.New<Camera>("MachineCam");
		mechs.manMachineCam.transform.position = new Vector3(200f, 0f, -10f);
		GameObject panel = mechs.machePlaneObj = Scenes.Child(plane, "MachinePlane");
		panel.transform.localPosition = new Vector3(200f, 0f, 0f);
		panel.SetActive(false);
		mechs.machineAnim = Scenes.Child<SkeletonAnimation>(panel, "anim_MachineAnim");
		mechs.machineDataAssetArr = new SkeletonDataAsset[20];
		for (int i = 0; i < 20; i++)
		{
			mechs.machineDataAssetArr[i] = new SkeletonDataAsset { name = "Mech" + i };
		}
		mechs.machineNamePs = Scenes.Child<PackedSprite>(panel, "Name");
		GameObject stars = Scenes.Child(panel, "Stars");
		mechs.machineStarObjArr = new GameObject[5];
		mechs.machinePropertyTmArr = new TextMesh[5];
		for (int i = 0; i < 5; i++)
		{
			mechs.machineStarObjArr[i] = Scenes.Child(stars, "Star" + (i + 1));
			mechs.machinePropertyTmArr[i] = Scenes.Child<TextMesh>(panel, "Property" + i);
		}
		mechs.machineSkillNameTmArr = new TextMesh[2];
		mechs.machineSkillExplainTmArr = new TextMesh[2];
		mechs.machineSkillIconPsArr = new PackedSprite[2];
		mechs.machineSkillNtArr = new NumControlText[2];
		for (int i = 0; i < 2; i++)
		{
			mechs.machineSkillNameTmArr[i] = Scenes.Child<TextMesh>(panel, "SkillName" + i);
			mechs.machineSkillExplainTmArr[i] = Scenes.Child<TextMesh>(panel, "SkillExplain" + i);
			mechs.machineSkillIconPsArr[i] = Scenes.Child<PackedSprite>(panel, "SkillIcon" + i);
			mechs.machineSkillNtArr[i] = Scenes.Number(panel, "SkillNum" + i);
		}
		Scenes.Button(panel, "btn_Close", -4f, 4f, -1f);
	}

	/// <summary>A tap on the list row of the given setting: press on the drag box, release on the row's button.</summary>
	void TapSetting(SettingPlane setting, SettingItemType type)
	{
		foreach (GameObject row in setting.slidePlane.slideObjArr)
		{
			foreach (Transform button in row.transform)
			{
				if (button.gameObject.activeSelf && button.name.StartsWith("btn_Set") && row.GetComponent<SettingItem>().itemContentTm.text == type.ToString())
				{
					Scenes.Tap(button, slideCam);
					return;
				}
			}
		}
		Assert.Fail("no row " + type);
	}

	void ResetSettings()
	{
		// the config folder, set at the boot as Startup does
		StaticFunctions.InitCacheUrl();
		PlaneManager.isCanTouch = true;
		Data.whichStep = SCENE.nothing;
		PlayerPrefs.DeleteKey("isMusicOff");
		PlayerPrefs.DeleteKey("isSoundOff");
		NGUITools.soundVolume = 1f;
	}

	[Fact]
	public void J36_SettingsTurnMusicAndSoundOffInPlayerPrefs()
	{
		ResetSettings();
		Data.isMomoUser = false;
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.Music);
		TapSetting(setting, SettingItemType.Sound);
		Assert.Equal(1, PlayerPrefs.GetInt("isMusicOff"));
		Assert.Equal(1, PlayerPrefs.GetInt("isSoundOff"));
		Assert.Equal(0f, NGUITools.soundVolume);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J36_SignOutGoesBackToCartoon()
	{
		LogIn();
		ResetSettings();
		Data.isMomoUser = true;
		PlayerPrefs.SetString("IsMomoUserLogin", "1");
		RolePlane.hasShowAnn = true;
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.BindAccountOrSignOut);
		Run(() => Application.loadedLevelName == "Cartoon");
		Assert.False(NetworkRoutine.isInited);
		Assert.Equal(0, PlayerPrefs.GetInt("IsMomoUserLogin"));
		Assert.False(RolePlane.hasShowAnn);
		Assert.Empty(FriendNet.friendInfoDic);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J36_AGuestHasNoSignOutItem()
	{
		ResetSettings();
		Data.isMomoUser = false;
		SettingPlane setting = BuildSettingPlane();
		Assert.Equal(6, setting.slidePlane.slideObjArr.Length);
		Assert.DoesNotContain(setting.slidePlane.slideObjArr, row => row.GetComponent<SettingItem>().itemContentTm.text == "BindAccountOrSignOut");
	}

	[Fact]
	public void J37_HandbookShowsTheMonsterPreviewAndGoesBack()
	{
		ResetSettings();
		Data.isMomoUser = false;
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.MonsterPreview);
		EngineLoop.Step();
		MonsterPreviewPlane handbook = setting.GetComponentInChildren<MonsterPreviewPlane>();
		Assert.True(handbook.enabled);
		Assert.False(setting.manSliderTra.gameObject.activeSelf);
		// PreviewMonsterInfo: TuFu, LieHu, DaShaGuai on one page
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		Assert.Equal("TuFu", page.previewMonsterBoxArr[0].monsterName);
		Assert.Equal("DaShaGuai", page.previewMonsterBoxArr[2].monsterName);
		Assert.False(page.previewMonsterBoxArr[3].gameObject.activeSelf);

		Scenes.Tap(handbook.transform.Find("btn_RetunToSetting"), mainCam);
		EngineLoop.Step();
		Assert.True(handbook == null);
		Assert.True(setting.manSliderTra.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J37_TappingAMonsterOpensItsDetailBox()
	{
		ResetSettings();
		Data.isMomoUser = false;
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
		Scenes.InfoBoxPrefab();
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.MonsterPreview);
		EngineLoop.Step();
		MonsterPreviewPlane handbook = setting.GetComponentInChildren<MonsterPreviewPlane>();
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		Scenes.Tap(page.previewMonsterBoxArr[2].transform, slideCam);
		// the tip bundle DaShaGuai_Tip is read, then the box is made under the settings plane
		Run(() => setting.GetComponentInChildren<InfoBoxPlane>() != null);
		InfoBoxPlane box = setting.GetComponentInChildren<InfoBoxPlane>();
		// MonsterInfo of "1_DaShaGuai"
		Assert.Equal("大沙怪", box.txtTitle.text);
		Assert.Equal("A sand giant.", box.txtInfo3_1.text);
		Assert.Equal("Magic.", box.txtInfo3_3.text);
		Assert.False(box.bg3.IsHidden());
		Assert.False(box.bgInfo3.IsHidden());
		Assert.NotNull(box.image1.renderer.material.mainTexture);
		Assert.Equal(LayerMask.NameToLayer("TapEffect"), box.gameObject.layer);

		Scenes.TapControl(box.trBtnKnow.GetComponent<UIButton>());
		EngineLoop.Step();
		Assert.True(box == null);
		Assert.True(handbook.enabled);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J37_HandbookShowsTheMechPreviewAndGoesBack()
	{
		ResetSettings();
		Data.isMomoUser = false;
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.MechPreview);
		EngineLoop.Step();
		MechPreViewPlane handbook = setting.GetComponentInChildren<MechPreViewPlane>();
		Assert.True(handbook.enabled);
		// PreviewMechInfo: 1000-1040 on the first page, 1050-1070 and the four-star 1093 on the second
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		Assert.Equal(1000, page.previewBoxArr[0].mechIdSave);
		Assert.Equal(1040, page.previewBoxArr[4].mechIdSave);
		page = handbook.slidePlane.slideObjArr[1].GetComponent<PreViewPlane>();
		Assert.Equal(1093, page.previewBoxArr[3].mechIdSave);
		Assert.False(page.previewBoxArr[4].gameObject.activeSelf);

		Scenes.TapControl(handbook.returnButton);
		EngineLoop.Step();
		Assert.True(handbook == null);
		Assert.True(setting.manSliderTra.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J37_TappingAMechOpensItsDetails()
	{
		ResetSettings();
		// the digits' pool, as Main's StepPlane sets it up
		NumControlText.InitSceneObj();
		Data.isMomoUser = false;
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.MechPreview);
		EngineLoop.Step();
		MechPreViewPlane handbook = setting.GetComponentInChildren<MechPreViewPlane>();
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		// mech 1010 (kind 1, one star) at full experience: level 10 of MechInfo row 101
		Scenes.Tap(page.previewBoxArr[1].transform, slideCam);
		Assert.True(handbook.machePlaneObj.activeSelf);
		Assert.Same(handbook.manMachineCam, UIManager.instance.uiCameras[1].camera);
		Assert.Same(handbook.machineDataAssetArr[5], handbook.machineAnim.skeletonDataAsset);
		Assert.Equal("1010", handbook.machineNamePs.GetCurAnim().name);
		Assert.Equal(new[] { true, false, false, false, false }, Array.ConvertAll(handbook.machineStarObjArr, star => star.activeSelf));
		Assert.Equal(new[] { "LV: 10 / 10", "228", "120", "110", "36.25" }, Array.ConvertAll(handbook.machinePropertyTmArr, tm => tm.text));
		Assert.Equal("Blade walker skill 1", handbook.machineSkillNameTmArr[0].text);
		Assert.Equal("Skill 1 of the blade walker", handbook.machineSkillExplainTmArr[0].text);
		// its value, property 4 ("36.25"), one digit sprite a character
		Assert.Equal(5, handbook.machineSkillNtArr[0].Length);
		// a one-star mech has no turbo skill
		Assert.False(handbook.machineSkillNameTmArr[1].gameObject.activeSelf);
		Assert.Equal("", handbook.machineSkillExplainTmArr[1].text);

		Scenes.Tap(handbook.machePlaneObj.transform.Find("btn_Close"), handbook.manMachineCam);
		Assert.False(handbook.machePlaneObj.activeSelf);
		Assert.DoesNotContain(UIManager.instance.uiCameras, settings => settings.camera == handbook.manMachineCam);
		Assert.True(handbook.enabled);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>The Main scene's cameras and sound, with its announcement objects.</summary>
	Announcement BuildAnnouncement()
	{
		BuildCameras();
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
		return Scenes.Announcement();
	}

	[Fact]
	public void J39_AnnouncementPageLoadsShowsAndCloses()
	{
		List<string> asked = new List<string>();
		using (HttpListener page = Scenes.ServeAnnouncement(200, asked))
		{
			PlaneManager.isCanTouch = true;
			Announcement announcement = BuildAnnouncement();
			Run(() => InitAnnouncement.self.isAnnouncementLoadDone);
			Assert.StartsWith("/android-activities/?p=", asked[0]);
			// as StepPlane does once Main's texture is in
			announcement.StartCoroutine(Announcement.SetAnnouncement());
			EngineLoop.Step();
			Assert.True(announcement.gameObject.activeSelf);
			Scenes.Tap(announcement.transform.Find("btn_CloseAnnouncement"), mainCam);
			Assert.False(announcement.gameObject.activeSelf);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void J39_AFailedAnnouncementPageIsNeverMarkedLoaded()
	{
		List<string> asked = new List<string>();
		using (HttpListener page = Scenes.ServeAnnouncement(404, asked))
		{
			BuildAnnouncement();
			Run(() => { lock (asked) return asked.Count == 1; });
			EngineLoop.RunUntil(() => false, 1f);
			Assert.False(InitAnnouncement.self.isAnnouncementLoadDone);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void J43_ResumeInMenusLogsInAgainAndReloadsTheState()
	{
		LogIn();
		// the log-in's reply is handled before its socket thread closes the short connection
		// (NetTransport.cs:252, 288); a device resumes long after, once the program's own next
		// connection could start (CallFunction: no client socket left)
		Run(() => NetTransport._client.Client == null);
		XCodeMsgManager manager = new GameObject("XCodeMsgManager").AddComponent<XCodeMsgManager>();
		Data.whichStep = SCENE.main;
		server.State["Gold"] = 12345;
		// the native side's message on resume
		manager.ApplicationDidBecomeActive();
		Assert.False(NetworkRoutine.HasCompleteConnect());
		Run(NetworkRoutine.HasCompleteConnect);
		Assert.Equal(2, server.Requests.FindAll(r => r.mid == 0 && r.aid == 0).Count);
		Assert.Equal(12345, Data.gold);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J43_ResumeBeforeTheLoginDoesNotConnect()
	{
		NetworkRoutine.isInited = false;
		NetworkRoutine.hasCompleteConnect = false;
		Data.whichStep = SCENE.main;
		new GameObject("XCodeMsgManager").AddComponent<XCodeMsgManager>().ApplicationDidBecomeActive();
		EngineLoop.RunUntil(() => false, 1f);
		Assert.Empty(server.Requests);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void J43_BackKeyInMenusAsksToQuit()
	{
		// the config folder the box's text is read from, set at the boot as Startup does
		StaticFunctions.InitCacheUrl();
		Data.whichStep = SCENE.main;
		new GameObject("XCodeMsgManager").AddComponent<XCodeMsgManager>();
		Announcement announcement = BuildAnnouncement();
		announcement.gameObject.SetActive(false);
		// the Main scene's RolePlane (not started here) with its message box, and TapEffect's camera
		BoxPlane boxPlane = Scenes.Hub(new Vector3(0f, 0f, -10f)).boxPlaneScript;
		GameObject box = boxPlane.gameObject;

		Input.SetKeyDown(KeyCode.Escape);
		EngineLoop.Step();
		Assert.True(box.activeSelf);
		Assert.True(boxPlane.selectPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(113), boxPlane.selectWordTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
