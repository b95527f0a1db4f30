// The system jobs J36-J43: settings, handbook, announcements, share, notifications, resume and back key.
// Their screens come from prefabs and scenes that are engine assets and are not written: the helpers
// build the objects those hold, with the project's own components and the inspector fields the code reads.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class SystemTests : GameTest
{
	Camera mainCam, slideCam;
	// inactive holder: templates under it are like prefab assets (not running, cloned active)
	GameObject assets;

	void BuildCameras()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		mainCam = cam.AddComponent<Camera>();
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
		GameObject go = Child(parent, "SlidePlane");
		SlidePlane slide = go.AddComponent<SlidePlane>();
		slide.planeCam = mainCam;
		slide.slideCam = slideCam;
		slide.topLeftTra = Child(go, "TopLeft").transform;
		slide.topLeftTra.position = new Vector3(-3f, 2.5f, 0f);
		slide.bottomRightTra = Child(go, "BottomRight").transform;
		slide.bottomRightTra.position = new Vector3(3f, -2.5f, 0f);
		slide.dragPointTra = Child(go, "DragPoint").transform;
		slide.dragPointTra.position = new Vector3(100f, 0f, 0f);
		slide.dragCol = Child(go, "DragBox").AddComponent<BoxCollider>();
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
		setting.manSliderTra = Child(plane, "ManSlider").transform;
		setting.manPlaneBoxTra = Child(plane, "ManPlaneBox").transform;

		GameObject row = new GameObject("SettingItem");
		SettingItem item = row.AddComponent<SettingItem>();
		item.itemIcons = new Texture2D[9];
		// the row texts name the item types, as the prefab's texts do in their own words
		item.itemContents = System.Enum.GetNames(typeof(SettingItemType));
		item.itemIcon = Child(row, "Icon");
		item.itemIcon.AddComponent<MeshRenderer>();
		item.itemContentTm = Child(row, "Content").AddComponent<TextMesh>();
		item.wordSetPs = Child(row, "WordSet").AddComponent<PackedSprite>();
		GameObject onOff = Child(row, "btn_SetOnOff");
		onOff.AddComponent<BoxCollider>();
		item.btnOnOffPs = onOff.AddComponent<PackedSprite>();
		GameObject set = Child(row, "btn_Set");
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
		GameObject plane = Child(assets, "HandbookPlane");
		GameObject back = Child(plane, "btn_RetunToSetting");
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
			GameObject m = Child(monsterRow, "item" + (i + 1));
			m.transform.localPosition = new Vector3(i - 2f, 0f, 0f);
			m.AddComponent<BoxCollider>();
			PreviewMonsterBox box = m.AddComponent<PreviewMonsterBox>();
			box.monsterPs = m.AddComponent<PackedSprite>();
			box.monsterBgPs = Child(m, "Bg").AddComponent<PackedSprite>();
			monsterLine.previewMonsterBoxArr[i] = box;

			GameObject c = Child(mechRow, "mechItem" + (i + 1));
			c.AddComponent<BoxCollider>();
			PreViewBox mech = c.AddComponent<PreViewBox>();
			mech.texMechPs = c.AddComponent<PackedSprite>();
			GameObject stars = Child(c, "Stars");
			mech.starObjArr = new GameObject[] { Child(stars, "Star1"), Child(stars, "Star2"), Child(stars, "Star3") };
			mech.levelNt = Child(c, "Level").AddComponent<NumControlText>();
			mechLine.previewBoxArr[i] = mech;
		}
		SlidePlane slide = BuildSlidePlane(plane, monsterRow);
		mechRow.transform.parent = slide.transform;
		mechRow.SetActive(false);

		MonsterPreviewPlane monsters = plane.AddComponent<MonsterPreviewPlane>();
		monsters.enabled = false;
		monsters.slidePlane = slide;
		monsters.slidePrefabObj = monsterRow;
		monsters.titleWordPs = Child(plane, "Title").AddComponent<PackedSprite>();
		MechPreViewPlane mechs = plane.AddComponent<MechPreViewPlane>();
		mechs.enabled = false;
		mechs.slidePlane = slide;
		mechs.slidePrefabObj = mechRow;
		mechs.titleWordPs = monsters.titleWordPs;
		mechs.returnButton = Child(plane, "btn_Return").AddComponent<UIButton>();
		mechs.manMachineCam = mainCam;
		return plane;
	}

	/// <summary>The InfoBoxPlane prefab as the monster details fill it: texts, sprites, the rows AdaptivePosition places and the close button wired to ButtonPress.</summary>
	static InfoBoxPlane BuildInfoBoxPlane()
	{
		GameObject plane = new GameObject("InfoBoxPlane");
		plane.SetActive(false);
		InfoBoxPlane box = plane.AddComponent<InfoBoxPlane>();
		box.image1 = Child(plane, "Image").AddComponent<SimpleSprite>();
		box.trTitle = Child(plane, "Title").transform;
		box.txtTitle = Child(box.trTitle.gameObject, "Text").AddComponent<TextMesh>();
		box.txtTitle.gameObject.AddComponent<MeshRenderer>();
		box.trInfo3 = Child(plane, "Info3").transform;
		box.txtInfo3_1 = Child(box.trInfo3.gameObject, "Text1").AddComponent<TextMesh>();
		box.txtInfo3_1.gameObject.AddComponent<MeshRenderer>();
		box.txtInfo3_2 = Child(box.trInfo3.gameObject, "Text2").AddComponent<TextMesh>();
		box.txtInfo3_3 = Child(box.trInfo3.gameObject, "Text3").AddComponent<TextMesh>();
		box.bgBigTitle = Child(plane, "BgBigTitle").AddComponent<PackedSprite>();
		box.bgBigTitle2 = Child(plane, "BgBigTitle2").AddComponent<PackedSprite>();
		box.bgTitle = Child(plane, "BgTitle").AddComponent<PackedSprite>();
		box.bgInfo1 = Child(plane, "BgInfo1").AddComponent<PackedSprite>();
		box.bgInfo2 = Child(plane, "BgInfo2").AddComponent<PackedSprite>();
		box.bgInfo3 = Child(plane, "BgInfo3").AddComponent<PackedSprite>();
		box.bgInfo4 = Child(plane, "BgInfo4").AddComponent<PackedSprite>();
		box.bgInfo5 = Child(plane, "BgInfo5").AddComponent<PackedSprite>();
		box.skillIcon = Child(box.trInfo3.gameObject, "SkillIcon").AddComponent<PackedSprite>();
		box.weaknessIcon = Child(box.trInfo3.gameObject, "WeaknessIcon").AddComponent<PackedSprite>();
		box.featureImg = new PackedSprite[0];
		box.bg1 = Child(plane, "Bg1").AddComponent<PackedSprite>();
		box.bg2 = Child(plane, "Bg2").AddComponent<PackedSprite>();
		box.bg3 = Child(plane, "Bg3").AddComponent<PackedSprite>();
		box.trBtnKnow = Child(plane, "btn_Know").transform;
		UIButton know = box.trBtnKnow.gameObject.AddComponent<UIButton>();
		know.scriptWithMethodToInvoke = box;
		know.methodToInvoke = "ButtonPress";
		EngineLoop.AddAsset("InfoBoxPlane", plane);
		return box;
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
					Tap(slideCam.WorldToScreenPoint(button.position));
					return;
				}
			}
		}
		Assert.Fail("no row " + type);
	}

	static void Tap(Vector3 screenPoint)
	{
		Input.mousePosition = screenPoint;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static void TapOn(Camera cam, Transform target)
	{
		Tap(cam.WorldToScreenPoint(target.position));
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

		TapOn(mainCam, handbook.transform.Find("btn_RetunToSetting"));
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
		BuildInfoBoxPlane();
		SettingPlane setting = BuildSettingPlane();
		TapSetting(setting, SettingItemType.MonsterPreview);
		EngineLoop.Step();
		MonsterPreviewPlane handbook = setting.GetComponentInChildren<MonsterPreviewPlane>();
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		TapOn(slideCam, page.previewMonsterBoxArr[0].transform);
		// the tip bundle TuFu_Tip is read, then the box is made under the settings plane
		Run(() => setting.GetComponentInChildren<InfoBoxPlane>() != null);
		InfoBoxPlane box = setting.GetComponentInChildren<InfoBoxPlane>();
		// MonsterInfo of "1_TuFu"
		Assert.Equal("屠夫", box.txtTitle.text);
		Assert.Equal("A slow butcher.", box.txtInfo3_1.text);
		Assert.Equal("Magic.", box.txtInfo3_3.text);
		Assert.False(box.bg3.IsHidden());
		Assert.False(box.bgInfo3.IsHidden());
		Assert.NotNull(box.image1.renderer.material.mainTexture);
		Assert.Equal(LayerMask.NameToLayer("TapEffect"), box.gameObject.layer);

		box.trBtnKnow.GetComponent<UIButton>().OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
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
		// PreviewMechInfo: 1000, 1010, 1020, 1030 on one page
		PreViewPlane page = handbook.slidePlane.slideObjArr[0].GetComponent<PreViewPlane>();
		Assert.Equal(1000, page.previewBoxArr[0].mechIdSave);
		Assert.Equal(1030, page.previewBoxArr[3].mechIdSave);
		Assert.False(page.previewBoxArr[4].gameObject.activeSelf);

		handbook.returnButton.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
		EngineLoop.Step();
		Assert.True(handbook == null);
		Assert.True(setting.manSliderTra.gameObject.activeSelf);
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>The announcement page on loopback, with the host of InitAnnouncement's URL pointed at it; answers status and keeps the asked paths.</summary>
	HttpListener ServeAnnouncement(int status, List<string> asked)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		listener.BeginGetContext(Answer, null);
		void Answer(IAsyncResult ar)
		{
			HttpListenerContext context;
			try { context = listener.EndGetContext(ar); } catch (Exception) { return; }
			lock (asked) asked.Add(context.Request.Url.PathAndQuery);
			context.Response.StatusCode = status;
			byte[] page = System.Text.Encoding.UTF8.GetBytes("<html><body>News</body></html>");
			context.Response.OutputStream.Write(page, 0, page.Length);
			context.Response.Close();
			listener.BeginGetContext(Answer, null);
		}
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", Environment.GetEnvironmentVariable("UNITY_HOST_MAP") + ";announcements.example=127.0.0.1:" + port);
		return listener;
	}

	/// <summary>The Main scene's announcement objects: InitAnnouncement with its web view, and the Announcement panel with its close button.</summary>
	Announcement BuildAnnouncement()
	{
		BuildCameras();
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
		GameObject web = new GameObject("InitAnnouncement");
		web.AddComponent<Kogarasi.WebView.WebViewBehavior>();
		web.AddComponent<InitAnnouncement>();
		GameObject panel = new GameObject("Announcement");
		panel.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.1f);
		Announcement announcement = panel.AddComponent<Announcement>();
		announcement.trLeftTop = Child(panel, "LeftTop").transform;
		announcement.trLeftTop.localPosition = new Vector3(-3f, 2f, 0f);
		GameObject close = Child(panel, "btn_CloseAnnouncement");
		close.transform.localPosition = new Vector3(3f, 2f, -1f);
		close.AddComponent<BoxCollider>();
		return announcement;
	}

	[Fact]
	public void J39_AnnouncementPageLoadsShowsAndCloses()
	{
		List<string> asked = new List<string>();
		using (HttpListener page = ServeAnnouncement(200, asked))
		{
			PlaneManager.isCanTouch = true;
			Announcement announcement = BuildAnnouncement();
			Run(() => InitAnnouncement.self.isAnnouncementLoadDone);
			Assert.StartsWith("/android-activities/?p=", asked[0]);
			// as StepPlane does once Main's texture is in
			announcement.StartCoroutine(Announcement.SetAnnouncement());
			EngineLoop.Step();
			Assert.True(announcement.gameObject.activeSelf);
			TapOn(mainCam, announcement.transform.Find("btn_CloseAnnouncement"));
			Assert.False(announcement.gameObject.activeSelf);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void J39_AFailedAnnouncementPageIsNeverMarkedLoaded()
	{
		List<string> asked = new List<string>();
		using (HttpListener page = ServeAnnouncement(404, asked))
		{
			BuildAnnouncement();
			Run(() => { lock (asked) return asked.Count == 1; });
			EngineLoop.RunUntil(() => false, 1f);
			Assert.False(InitAnnouncement.self.isAnnouncementLoadDone);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void J42_NotificationsOfTheLoginReplyAreLeftToTheDevice()
	{
		// two notices (title, text, seconds) in the login reply; on the editor platform the code hands
		// none to the device (SetNotification and SavePreferences are Android-only), so the log-in goes on
		server.State["AlarmNotice"] = new System.Text.Json.Nodes.JsonArray("Power", "Your power is full", "3600", "Gift", "A gift waits", "7200");
		LogIn();
		Assert.True(NetworkRoutine.isInited);
		Assert.Empty(EngineLoop.Exceptions);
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
		Data.whichStep = SCENE.main;
		new GameObject("XCodeMsgManager").AddComponent<XCodeMsgManager>();
		Announcement announcement = BuildAnnouncement();
		announcement.gameObject.SetActive(false);
		// the Main scene's RolePlane (not started here) with its message box, and TapEffect's camera
		GameObject tap = new GameObject("TapEffect");
		tap.SetActive(false);
		TapEffect.self = tap.AddComponent<TapEffect>();
		TapEffect.self.cam = mainCam;
		GameObject role = new GameObject("RolePlane");
		role.SetActive(false);
		RolePlane.self = role.AddComponent<RolePlane>();
		RolePlane.self.unloadArrMat = new Material[0];
		GameObject box = new GameObject("BoxPlane");
		box.SetActive(false);
		BoxPlane boxPlane = box.AddComponent<BoxPlane>();
		boxPlane.unloadArrMat = new Material[0];
		boxPlane.selectPlaneObj = Child(box, "SelectPlane");
		boxPlane.infoPlaneObj = Child(box, "InfoPlane");
		boxPlane.selectWordTm = Child(boxPlane.selectPlaneObj, "Word").AddComponent<TextMesh>();
		boxPlane.showBoxAnim = box.AddComponent<Animation>();
		RolePlane.self.boxPlaneScript = boxPlane;

		Input.SetKeyDown(KeyCode.Escape);
		EngineLoop.Step();
		Assert.True(box.activeSelf);
		Assert.True(boxPlane.selectPlaneObj.activeSelf);
		Assert.Equal(GlobalTextInfo.GetGlobalText(113), boxPlane.selectWordTm.text);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
