/*
 * Handles button releases on an in-game panel. When touch is enabled and Fire1 is released over a
 * raycast hit, the hit object's name picks the action: restart, return, continue, music, sound or
 * effects. Restart asks PveNet to begin the level again, and on success it calls UIButtonManager's
 * Restart_Press. Return loads a scene directly, calls ReturnSure, or first opens a confirmation
 * box. ReturnSure either sends challenge results or passes to ReturnAction, which picks the scene
 * to load or reports the level end through VictoryNet.EndPve. Subclasses supply the continue,
 * sound and effects behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePlaneManager : PlaneManager
{
	private static Dictionary<string, int> qx;

	protected override void Start()
	{
		base.Start();
		rayCamera = UIButtonManager.ubm.camera;
	}

	protected override void Update()
	{
		base.Update();
		if (!isCanTouch)
		{
			return;
		}
		// Acts only on the frame Fire1 is released, and only when the raycast hit something.
		if (!Input.GetButtonUp("Fire1") || !(hit.transform != null))
		{
			return;
		}
		switch (hit.transform.name)
		{
		case "btn_Restart":
			// In challenge mode the restart button does nothing.
			if (!StaticFunctions.JudgeChallenge())
			{
				PveNet.BeginPve(SelectLevel.li.id, SelectLevel.employInfo, RestartLevelSuccess);
			}
			break;
		case "btn_Return":
			if (Data.isUseGuest)
			{
				Loading.LoadLevelAsync("Cartoon", false);
			}
			else if (Pause.self == null)
			{
				ReturnSure();
			}
			else
			{
				// While the Pause panel is open, the return goes through confirmation box 21, with
				// ReturnSure passed as its callback.
				boxPlane.OpenSelectPlane(21, ReturnSure, null);
			}
			break;
		case "btn_Continue":
			ContinueFunction();
			break;
		case "btn_Music":
			PlaySoundFunction(0);
			break;
		case "btn_Sound":
			PlaySoundFunction(1);
			break;
		case "btn_Effects":
			// Passes the opposite of the current pause flag, so each press toggles effects.
			PlayEffectsFunction((!Global.isEffectsPause) ? true : false);
			break;
		}
	}

	protected virtual void ContinueFunction()
	{
	}

	protected virtual void PlaySoundFunction(int index)
	{
	}

	protected virtual void PlayEffectsFunction(bool play)
	{
	}

	private void RestartLevelSuccess()
	{
		UIButtonManager.ubm.Restart_Press();
	}

	private void ReturnSure()
	{
		SetTouch("ReturnSure", false);
		if (StaticFunctions.JudgeChallenge())
		{
			SetTouch(this, false);
			EndPlane.showPlane = EndPlane.ShowEndPlane.CHALLENGE_END_PLANE;
			// Sends the zero-based big level index, the current wave and the monster points, then
			// shows the end panel through the callback.
			ChallengeNet.SetChallenge(SelectLevel.li.bigLevel - 1, Director.curWaveNum, ChallengeNet.monsterPoint, UIButtonManager.ubm.ShowEndPlane);
		}
		else
		{
			ReturnAction();
		}
	}

	protected void ReturnAction()
	{
		SelectLevel.employMechInfo = null;
		if (Pause.self != null)
		{
			Pause.self.CloseThisPlane();
		}
		if (StaticFunctions.JudgeChallenge())
		{
			Data.slStep = 0;
		}
		// If the challenge guide is unfinished and level 1010 already has a star, the game resets
		// slStep and goes straight to Main.
		if (!GuideManager.dicGuideState["challenge"] && SelectLevel.li.id == 1010 && Data.levelStarInfo[1010] > 0)
		{
			Data.slStep = 0;
			Loading.LoadLevelAsync("Main", false);
		}
		else if (StaticFunctions.JudgeChallenge())
		{
			Loading.LoadLevelAsync("Main", false);
		}
		else if (EndPlane.showPlane == EndPlane.ShowEndPlane.PVE_VICTORY_PLANE && Global.isEnd)
		{
			Loading.LoadLevelAsync("Main", false);
		}
		else
		{
			// Sends -1 stars when the game has not ended and 0 when it has; EndPve treats only a
			// positive count as a win.
			int starNum = ((!Global.isEnd) ? (-1) : 0);
			VictoryNet.EndPve(SelectLevel.li.id, starNum);
		}
	}
}
