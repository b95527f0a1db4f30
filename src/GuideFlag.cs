/*
 * Points the player at a level flag and then at the GoOn button of the level detail panel.
 * GuideClickFlag stores the level index and starts watching for the panel. It waits for the flag
 * drop, then taps the flag. Once isArrowOnFlag is set, Update shows the arrow only while the level
 * panel is visible, still and on level 1. If the panel closes without GoOn, CloseGoOn restarts the
 * cycle at the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideFlag")]
public class GuideFlag : Guide {
	private int levelIndex;
	/// <summary>
	/// Set 0.5 seconds after a flag tap starts; cleared when the detail panel opens or GoOn is
	/// clicked.
	/// </summary>
	public bool isArrowOnFlag = false;
	
	/// <summary>
	/// Makes the GoOn finger appear only on the first opening; later openings only re-register the
	/// touch event.
	/// </summary>
	private bool isGoOnPlaneHasOpened = false;
	
	protected override void Update()
	{
		base.Update();
		
		CheckFlag_Update();
	}
	
	public void GuideClickFlag(int _levelIndex)
	{
		StartCoroutine(ShowArrow_Routine(_levelIndex));
	}
	
	private IEnumerator ShowArrow_Routine(int _levelIndex)
	{
		levelIndex = _levelIndex;
		Transform tr = LevelPlane.self.levelButtons[levelIndex].transform;
		
		// Started before waiting on the flag drop, so a panel opened early is still caught.
		StartCoroutine(ToClickGoOn_Routine());
		while(!LevelPlane.self.isFlagDownDone)
		{
			yield return new WaitForSeconds(0.2f);
		}
		StartCoroutine(FingerTap(tr.position+new Vector3(0.2f, -0.05f, -0.5f), 0.2f));
		StartCoroutine(FlagOnLevel_Delay());
	}
	
	private IEnumerator FlagOnLevel_Delay()
	{
		yield return new WaitForSeconds(0.5f);
		isArrowOnFlag = true;
	}
	
	private void CheckFlag()
	{
		// Runs every frame while isArrowOnFlag is set, so the arrow follows the panel's state.
		if (LevelPlane.self.isLevelPlaneShow && !LevelPlane.self.isMoving && LevelPlane.self.curLevel == 1)
		{
			ShowArrow();
		}
		else
		{
			HideArrow();
		}
	}
	
	private void CheckFlag_Update()
	{
		if (isArrowOnFlag)
		{
			CheckFlag();
		}
	}
	
	private IEnumerator ToClickGoOn_Routine()
	{
		while(LevelDetailPlane.self == null)
		{
			yield return null;
		}
		isArrowOnFlag = false;
		HideArrow();
		StartCoroutine(CheckPlaneClose());
		touchEvents.Add("btn_GoOn", AfterClickGoOn);
		if (isGoOnPlaneHasOpened)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		isGoOnPlaneHasOpened = true;
		Transform tr = LevelDetailPlane.self.transform.FindChild("LevelDetailInfo");
		tr = tr.FindChild("content");
		tr = tr.FindChild("btn_GoOn");
		StartCoroutine(FingerTap(tr.position+new Vector3(0.42f, -0.12f, -0.1f), 0.2f));
	}
	
	private IEnumerator CheckPlaneClose()
	{
		while(LevelDetailPlane.self != null)
		{
			yield return null;
		}
		CloseGoOn();
	}
	
	private void AfterClickGoOn()
	{
		isArrowOnFlag = false;
		HideArrow();
		// Clears every registered touch event, so closing the panel afterwards leaves nothing
		// pending here.
		touchEvents.Clear();
	}
	
	private void CloseGoOn()
	{
		HideArrow();
		touchEvents.Clear();
		StartCoroutine(ToClickGoOn_Routine());
		Transform tr = LevelPlane.self.levelButtons[levelIndex].transform;
		StartCoroutine(FingerTap(tr.position+new Vector3(0.2f, -0.05f, -0.5f), 0.2f));
		StartCoroutine(FlagOnLevel_Delay());
	}
}
