// Starts the game the way the engine does: the boot scene, then frames until "Main" or a time limit.
// Start the game server stand-in first and point the gate's host name at it (see README).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float limit = args.Length > 0 ? float.Parse(args[0]) : 120f;
		BootScene.Create();
		string scene = Application.loadedLevelName;
		Console.WriteLine("scene: " + scene);
		bool reached = EngineLoop.RunUntil(() => {
			if (Application.loadedLevelName != scene) {
				scene = Application.loadedLevelName;
				Console.WriteLine("scene: " + scene);
				if (scene == "Cartoon") {
					// The title screen's scene is not here: the player's tap on btn_MomoLogin does what CartoonText.Update does.
					Console.WriteLine("tap: btn_MomoLogin");
					Data.isUseGuest = false;
					Startup.StartLoginMomo(true);
				}
			}
			return scene == "Main";
		}, limit);
		Console.WriteLine("player: id " + NetworkRoutine.info.User_id + ", level " + Data.playerCurLevel + ", gold " + Data.gold
			+ ", gems " + Data.gem + ", power " + PhysicalPowerNet.PhysicalPower + ", sign-ins " + Data.Sign_num);
		Console.WriteLine(reached ? "reached Main" : "did not reach Main within " + limit + " s");
		return reached ? 0 : 1;
	}
}
