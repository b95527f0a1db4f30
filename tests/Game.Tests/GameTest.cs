// Shared set-up of the tests: the engine stand-in's loop, a fresh game server stand-in on loopback
// that the gate's host name points at, a fresh persistent-data folder, and the ways in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly GameServer server;
	readonly string dataDir;

	protected GameTest()
	{
		EngineLoop.Reset();
		EngineLoop.OnSceneLoad = null;
		// The game keeps these across a process; each test starts as a fresh program would.
		NetworkRoutine.isInited = false;
		NetworkRoutine.hasCompleteConnect = false;
		Data.whichStep = default(SCENE);
		Data.slStep = 0;
		PlaneManager.isCanTouch = true;
		RolePlane.hasShowAnn = false;
		FriendNet.friendInfoDic.Clear();
		FriendNet.friendInfoHireDic.Clear();
		// a bundle download the last test's end cut off would hold back this test's download of that bundle, and a bundle it
		// loaded would be there at once (a monster shown for display only takes its layer before it is marked so)
		((List<string>)typeof(AssetBundleManager).GetField("listLoading", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		((Dictionary<string, AssetBundle>)typeof(AssetBundleManager).GetField("dictAssetBundleRefs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataDir);
		server = new GameServer(0, 0, Path.Combine(AppContext.BaseDirectory, "player.json"));
		server.Start();
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "gate.game.example:9090=127.0.0.1:" + server.HttpPort + ";config.example=127.0.0.1:" + server.HttpPort);
	}

	/// <summary>The start as the program runs it: the boot scene, the player's tap on the title screen, the log-in, "Main".</summary>
	protected void StartGame()
	{
		BootScene.Create();
		Run(() => Application.loadedLevelName == "Cartoon");
		Data.isUseGuest = false;
		Startup.StartLoginMomo(true);
		Run(() => Application.loadedLevelName == "Main");
	}

	/// <summary>Logged in without the scenes: NetTransport on an object and NetworkRoutine's log-in against the server, with its friend list.</summary>
	protected void LogIn()
	{
		StaticFunctions.InitPhotoUrl();
		StaticFunctions.InitCacheUrl();
		new GameObject("NetTransport").AddComponent<NetTransport>();
		NetworkRoutine.NetInfoInit();
		NetworkRoutine.info.User_id = "G:00000001";
		NetworkRoutine.info.Server_address = "127.0.0.1";
		NetworkRoutine.info.Server_port = server.TcpPort;
		NetworkRoutine.ConnectToServer();
		// and the friend list the log-in asks for last: touch comes back with its reply
		Run(() => NetworkRoutine.HasCompleteConnect() && PlaneManager.isCanTouch);
	}

	protected static void Run(Func<bool> condition, float seconds = 30f)
	{
		Assert.True(EngineLoop.RunUntil(condition, seconds));
	}

	public virtual void Dispose()
	{
		// Let the replies still on their way arrive here, not in the next test.
		for (int i = 0; i < 5; i++) {
			EngineLoop.RunUntil(() => !NetTransport.IsTiming(), 15f);
			EngineLoop.Step();
		}
		// and let the last short connection close before the next test opens its own
		EngineLoop.RunUntil(() => NetTransport._client == null || NetTransport._client.Client == null, 15f);
		EngineLoop.Reset();
		server.Stop();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
