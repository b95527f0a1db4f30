// What several test files build or do the same way: objects with components, the finger's taps, the main
// camera, the persistent hub (TapEffect, RolePlane and its message box), the boot scene's managers, the
// level load, and the requests the server saw.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;

static class Scenes
{
	/// <summary>A new object under the parent (at the root with none).</summary>
	internal static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	internal static GameObject Child(GameObject parent, string name)
	{
		return Child(parent.transform, name);
	}

	/// <summary>A new object under the parent with the component (its own Transform for T = Transform).</summary>
	internal static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	internal static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child<T>(parent.transform, name);
	}

	/// <summary>A new object at the root with the component.</summary>
	internal static T New<T>(string name) where T : Component
	{
		return Child<T>((Transform)null, name);
	}

	/// <summary>A hit target: a box collider at the local position under the parent.</summary>
	internal static GameObject Button(GameObject parent, string name, float x, float y, float z)
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = new Vector3(x, y, z);
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>A digit display with the digit object it clones.</summary>
	internal static NumControlText Number(GameObject parent, string name)
	{
		NumControlText number = Child<NumControlText>(parent, name);
		number.numPlane = new GameObject("num");
		number.numPlane.AddComponent<PackedSprite>();
		return number;
	}

	/// <summary>A list (SlidePlane) under the parent with its corner and drag-point objects.</summary>
	internal static SlidePlane Slide(GameObject parent)
	{
		SlidePlane slide = Child<SlidePlane>(parent, "SlidePlane");
		slide.topLeftTra = Child(slide.transform, "topLeft").transform;
		slide.bottomRightTra = Child(slide.transform, "bottomRight").transform;
		slide.dragPointTra = Child(slide.transform, "dragPoint").transform;
		return slide;
	}

	internal static Material Mat(string name = "")
	{
		return new Material((Shader)null) { name = name };
	}

	/// <summary>The scene's main camera looking down +z from (0, 0, z).</summary>
	internal static Camera MainCamera(string name = "Main Camera", float z = -10f)
	{
		GameObject go = new GameObject(name);
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, z);
		return go.AddComponent<Camera>();
	}

	/// <summary>A press and release of the finger at the screen point: pressed in one frame, released in the next.</summary>
	internal static void TapScreen(Vector3 point)
	{
		Input.mousePosition = point;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	/// <summary>A tap over the object as the camera (the main one with none) sees it.</summary>
	internal static void Tap(Transform target, Camera cam = null)
	{
		TapScreen((cam != null ? cam : Camera.main).WorldToScreenPoint(target.position));
	}

	internal static void Tap(GameObject target, Camera cam = null)
	{
		Tap(target.transform, cam);
	}

	/// <summary>A tap in the middle of the screen.</summary>
	internal static void TapCentre()
	{
		TapScreen(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
	}

	/// <summary>An EZ GUI control's tap as its input delegate gets it.</summary>
	internal static void TapControl(AutoSpriteControlBase control)
	{
		control.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP });
	}

	/// <summary>The boot scene's tap effect at the position, with its camera (the message boxes' camera) and particles.</summary>
	internal static TapEffect TapEffectAt(Vector3 position)
	{
		GameObject go = new GameObject("TapEffect");
		go.transform.position = position;
		TapEffect tapEffect = go.AddComponent<TapEffect>();
		tapEffect.cam = go.AddComponent<Camera>();
		tapEffect.ps = Child<ParticleSystem>(go, "ParticleSystem");
		tapEffect.trParticleSystem = tapEffect.ps.transform;
		return tapEffect;
	}

	/// <summary>RolePlane's message box (PlaneManager.boxPlane), closed: its info and select panels with their words,
	/// the select panel's ok and cancel buttons, the other panels.</summary>
	internal static BoxPlane MessageBox()
	{
		GameObject go = new GameObject("BoxPlane");
		go.SetActive(false);
		BoxPlane box = go.AddComponent<BoxPlane>();
		box.unloadArrMat = new Material[0];
		box.selectPlaneObj = Child(go, "selectPlane");
		box.infoPlaneObj = Child(go, "infoPlane");
		box.selectWordTm = Child<TextMesh>(box.selectPlaneObj, "word_Select");
		box.infoWordTm = Child<TextMesh>(box.infoPlaneObj, "word_Info");
		Child<BoxCollider>(box.selectPlaneObj, "btn_SelectOk");
		Button(box.selectPlaneObj, "btn_Cancel", 1.5f, 0f, 0f);
		box.addFriendPlaneObj = Child(go, "addFriendPlane");
		box.employInfoPlaneObj = Child(go, "employInfoPlane");
		box.bagFullPlaneObj = Child(go, "bagFullPlane");
		box.firstPayPlaneObj = Child(go, "firstPayPlane");
		box.showBoxAnim = go.AddComponent<Animation>();
		return box;
	}

	/// <summary>The persistent hub as the menus' replies reach it: the tap effect at the position and RolePlane.self
	/// (not started) with its tip box, its top bar and the message box.</summary>
	internal static RolePlane Hub(Vector3 tapEffectAt)
	{
		TapEffectAt(tapEffectAt);
		GameObject go = new GameObject("RolePlane");
		go.SetActive(false);
		RolePlane role = go.AddComponent<RolePlane>();
		role.unloadArrMat = new Material[0];
		role.tipsBoxPs = Child<PackedSprite>(Child(go, "tips"), "tipsBox");
		role.tipsBoxPs.gameObject.AddComponent<Animation>();
		role.tipsTm = Child<TextMesh>(role.tipsBoxPs.transform, "tipsWord");
		Transform top = Child(go, "topPlane").transform;
		role.energyTm = Child<TextMesh>(top, "word_Energy");
		role.gemTm = Child<TextMesh>(top, "word_Gem");
		role.goldTm = Child<TextMesh>(top, "word_Gold");
		role.lvTm = Child<TextMesh>(top, "word_Lv");
		role.nameTm = Child<TextMesh>(top, "word_Name");
		role.nameTm.gameObject.AddComponent<MeshRenderer>();
		role.playerIconMat = Mat();
		role.missionNumTm = Child<TextMesh>(top, "word_MissionNum");
		role.sysMsgNumTm = Child<TextMesh>(top, "word_SysMsgNum");
		role.missionRedPointPs = Child<PackedSprite>(top, "missionRedPoint");
		role.sysMsgRedPointPs = Child<PackedSprite>(top, "sysMsgRedPoint");
		role.boxPlaneScript = MessageBox();
		RolePlane.self = role;
		return role;
	}

	/// <summary>The announcement page on loopback, with the host of InitAnnouncement's URL pointed at it; answers status and keeps the asked paths.</summary>
	internal static HttpListener ServeAnnouncement(int status, List<string> asked)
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
	internal static Announcement Announcement()
	{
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

	/// <summary>Main's announcement panel, closed.</summary>
	internal static Announcement ClosedAnnouncement()
	{
		GameObject go = new GameObject("Announcement");
		go.AddComponent<BoxCollider>();
		Announcement announcement = go.AddComponent<Announcement>();
		go.SetActive(false);
		return announcement;
	}

	/// <summary>Main's ring (StepPlane), not yet active: its sound, materials and animation, no goblins.</summary>
	internal static StepPlane Ring()
	{
		GameObject go = new GameObject("StepPlane");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		StepPlane step = go.AddComponent<StepPlane>();
		step.mat = Mat("StepPlane");
		step.stepPlaneBgMat = Mat("StepPlaneBg");
		step.planeMainMat = Mat("PlaneMain");
		step.moveStepAnim = go.AddComponent<Animation>();
		step.goblinPsArr = step.stepPsArr = step.pvpEffectPsArr = new PackedSprite[0];
		return step;
	}

	/// <summary>The InfoBoxPlane prefab (a notice or a monster's details): its backgrounds, picture, title, info rows,
	/// icons and the "got it" button wired to ButtonPress.</summary>
	internal static InfoBoxPlane InfoBoxPrefab()
	{
		GameObject go = new GameObject("InfoBoxPlane");
		go.SetActive(false);
		InfoBoxPlane box = go.AddComponent<InfoBoxPlane>();
		box.bg1 = Child<PackedSprite>(go, "bg1");
		box.bg2 = Child<PackedSprite>(go, "bg2");
		box.bg3 = Child<PackedSprite>(go, "bg3");
		box.bgTitle = Child<PackedSprite>(go, "bgTitle");
		box.bgBigTitle = Child<PackedSprite>(go, "bgBigTitle");
		box.bgBigTitle2 = Child<PackedSprite>(go, "bgBigTitle2");
		box.bgInfo1 = Child<PackedSprite>(go, "bgInfo1");
		box.bgInfo2 = Child<PackedSprite>(go, "bgInfo2");
		box.bgInfo3 = Child<PackedSprite>(go, "bgInfo3");
		box.bgInfo4 = Child<PackedSprite>(go, "bgInfo4");
		box.bgInfo5 = Child<PackedSprite>(go, "bgInfo5");
		box.featureImg = new PackedSprite[0];
		box.image1 = Child<SimpleSprite>(go, "image1");
		box.trTitle = Child(go, "title").transform;
		box.txtTitle = Child<TextMesh>(box.trTitle, "txtTitle");
		box.txtTitle.gameObject.AddComponent<MeshRenderer>();
		box.trInfo = Child(go, "info").transform;
		box.txtInfo = Child<TextMesh>(box.trInfo, "txtInfo");
		box.txtInfo.gameObject.AddComponent<MeshRenderer>();
		box.trInfo3 = Child(go, "info3").transform;
		box.txtInfo3_1 = Child<TextMesh>(box.trInfo3, "txtInfo3_1");
		box.txtInfo3_1.gameObject.AddComponent<MeshRenderer>();
		box.txtInfo3_2 = Child<TextMesh>(box.trInfo3, "txtInfo3_2");
		box.txtInfo3_3 = Child<TextMesh>(box.trInfo3, "txtInfo3_3");
		box.skillIcon = Child<PackedSprite>(box.trInfo3, "skillIcon");
		box.weaknessIcon = Child<PackedSprite>(box.trInfo3, "weaknessIcon");
		UIButton know = Child<UIButton>(go, "btn_Know");
		know.scriptWithMethodToInvoke = box;
		know.methodToInvoke = "ButtonPress";
		box.trBtnKnow = know.transform;
		EngineLoop.AddAsset("InfoBoxPlane", go);
		return box;
	}

	/// <summary>The boot scene's loader, bundle manager and sound manager.</summary>
	internal static void Managers()
	{
		new GameObject("PlaneHandle").AddComponent<PlaneHandle>();
		new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
		new GameObject("MySoundManager").AddComponent<MySoundManager>();
	}

	/// <summary>The boot scene's objects the battle uses, then the level loaded as LevelPlane.Battle does ("Level" from LevelScene).</summary>
	internal static void LoadLevel(int levelId)
	{
		BattleBootObjects();
		LevelPlane.isHellMode = false;
		SelectLevel.li = SelectLevel.levelList.Find(l => l.id == levelId);
		Loading.LoadLevelAsync("Level");
	}

	/// <summary>The boot scene's objects the battle uses; "Level" is built from LevelScene when it loads.</summary>
	internal static void BattleBootObjects()
	{
		Managers();
		GameObject guide = new GameObject("GuideManager");
		guide.AddComponent<GuideManager>();
		guide.AddComponent<FunctionOpen>();
		new GameObject("Global").AddComponent<Global>();
		EngineLoop.OnSceneLoad = name => { if (name == "Level") LevelScene.Build(); };
	}

	/// <summary>The guides' prefabs: the arrow (Resources "Guide/Arrow"), the message board ("Guide/TextMessage": the board, its
	/// text and mask) and the goblin who speaks (the main asset of bundle Guide/Goblin: a skeleton whose one blank animation
	/// is the one the guide plays).</summary>
	internal static void GuidePrefabs()
	{
		GameObject arrow = new GameObject("Arrow");
		arrow.SetActive(false);
		arrow.AddComponent<MeshRenderer>();
		arrow.AddComponent<PackedSprite>();
		EngineLoop.AddAsset("Guide/Arrow", arrow);
		GameObject finger = new GameObject("Finger");
		finger.SetActive(false);
		finger.AddComponent<MeshRenderer>();
		EngineLoop.AddAsset("Guide/Finger", finger);
		GameObject message = new GameObject("TextMessage");
		message.SetActive(false);
		GameObject board = Child(message, "Board");
		board.AddComponent<Animation>();
		board.AddComponent<MeshRenderer>();
		board.AddComponent<PackedSprite>();
		Child<TextMesh>(message, "Text");
		Child(message, "Mask");
		EngineLoop.AddAsset("Guide/TextMessage", message);
		// the goblin and the witch who talk on the board (bundles Guide/Goblin, Guide/Emo)
		foreach (string name in new[] { "Goblin", "Emo" })
		{
			GameObject speaker = new GameObject(name);
			speaker.SetActive(false);
			SkeletonAnimation skeleton = speaker.AddComponent<SkeletonAnimation>();
			skeleton.skeletonDataAsset = new SkeletonDataAsset { skeletonData = new Spine.SkeletonData() };
			skeleton.skeletonDataAsset.skeletonData.animations.Add(new Spine.Animation("animation", new System.Collections.Generic.List<Spine.Timeline>(), 0f));
			EngineLoop.AddAsset(name, speaker);
		}
	}

	/// <summary>The level-select screen of the "Main" scene, with what Awake, Start and Battle read.</summary>
	internal static LevelPlane BuildLevelPlane()
	{
		GameObject go = new GameObject("LevelPlane");
		go.SetActive(false);
		LevelPlane plane = go.AddComponent<LevelPlane>();
		plane.modeButton = Scenes.Child(go, "btn_Mode").AddComponent<UIButton>();
		plane.modeSprite = Scenes.Child(go, "ModeSprite").AddComponent<PackedSprite>();
		plane.objSM = Scenes.Child(go, "SM");
		plane.objSM.AddComponent<MeshRenderer>();
		plane.objMap1 = Scenes.Child(go, "Map1");
		plane.objMap2 = Scenes.Child(go, "Map2");
		foreach (GameObject map in new[] { plane.objMap1, plane.objMap2 })
		{
			map.AddComponent<SimpleSprite>();
			map.AddComponent<BoxCollider>();
			map.AddComponent<MeshRenderer>();
		}
		plane.trHell = Scenes.Child(go, "Hell").transform;
		plane.buttonLeft = Scenes.Child<UIButton>(go, "btn_Left");
		plane.buttonRight = Scenes.Child<UIButton>(go, "btn_Right");
		// the arrows call the plane's page turns
		plane.buttonLeft.scriptWithMethodToInvoke = plane.buttonRight.scriptWithMethodToInvoke = plane;
		plane.buttonLeft.methodToInvoke = "Left_Press";
		plane.buttonRight.methodToInvoke = "Right_Press";
		go.SetActive(true);
		return plane;
	}

	/// <summary>The pool prefabs of the map page: the level flag (opening the given detail prefab), the windmill and the tip.</summary>
	internal static void MapPoolPrefabs(GameObject levelDetailPrefab)
	{
		GameObject flag = new GameObject("LevelButton");
		flag.SetActive(false);
		flag.AddComponent<BoxCollider>();
		LevelButton lb = flag.AddComponent<LevelButton>();
		lb.levelDetailPlane = levelDetailPrefab;
		lb.control = flag.AddComponent<UIButton>();
		lb.sprite = Scenes.Child<PackedSprite>(flag, "flag");
		lb.starObj = new[] { Scenes.Child(flag, "star1"), Scenes.Child(flag, "star2"), Scenes.Child(flag, "star3") };
		lb.btnfriendHead = Scenes.Child<UIButton>(flag, "btn_FriendHead");
		lb.btnfriendHead.gameObject.SetActive(false);
		lb.otherFramePs = Scenes.Child<PackedSprite>(flag, "otherFrame");
		lb.otherHeadObj = Scenes.Child(flag, "otherHead");
		EngineLoop.AddAsset("LevelButton", flag);
		GameObject windmill = new GameObject("Windmill");
		windmill.SetActive(false);
		windmill.AddComponent<PackedSprite>();
		EngineLoop.AddAsset("Windmill", windmill);
		GameObject tip = new GameObject("LevelTip");
		tip.SetActive(false);
		LevelTip levelTip = tip.AddComponent<LevelTip>();
		levelTip.control = tip.AddComponent<UIButton>();
		levelTip.simpleSprite = Scenes.Child<SimpleSprite>(tip, "image");
		levelTip.simpleSprite.gameObject.AddComponent<MeshRenderer>();
		EngineLoop.AddAsset("LevelTip", tip);
	}

	/// <summary>How many requests (mid, aid) the server saw.</summary>
	internal static int Sent(GameServer server, int mid, int aid)
	{
		return server.Requests.Count(r => r.mid == mid && r.aid == aid);
	}

	/// <summary>The JSON of the last request (mid, aid) the server saw.</summary>
	internal static JsonObject LastSent(GameServer server, int mid, int aid)
	{
		return JsonNode.Parse(server.Requests.Last(r => r.mid == mid && r.aid == aid).json).AsObject();
	}

	internal static int[] Ints(JsonNode node)
	{
		return node.AsArray().Select(n => (int)n).ToArray();
	}
}
