/*
 * Teaches the fireball skill during wave 2. Start loads the finger asset, finds the FireBall
 * button, fills its cooldown and turns off tower and hero attacks. Update calls FirstWave once,
 * when monsters are on the ground in wave 2. Tapping that message starts the drag hint, and
 * Global.fireBallAction sends the skill's completion to EndDragFireBall. EndDragFireBall restores
 * attacks and skill statuses, rebuilds the free grid list and saves the "fireBall" state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideFireBall")]
public class GuideFireBall : Guide {
	private bool flag;
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, 0);
	/// <summary>
	/// Stays 3 when none of bottom buttons 3 to 5 is named "FireBall".
	/// </summary>
	private int fireballIndex = 3;

	protected override IEnumerator Start()
	{
		StartCoroutine(base.Start());
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Finger"));
		// Checks every 0.1 seconds, so InitFinger runs only once the bundle reports loaded.
		while(!AssetBundleManager.IsLoaded("Guide/Finger")) { yield return new WaitForSeconds(0.1F); }
		InitFinger();
		
		for (int i = 3; i <= 5; i++)
		{
			if (UIButtonManager.ubm.bottomButtons[i].name == "FireBall")
			{
				fireballIndex = i;
				break;
			}
		}
		UIButtonManager.ubm.bottomButtons[fireballIndex].GetComponent<TowerSkillButton>().CD_Full();
		Global.isTowerCanAttack = false;
		Global.isHeroCanAttack = false;
	}
	
	protected override void Update()
	{
		base.Update();
		// The flag makes this fire only on the first frame that meets the condition.
		if (Global.monsterNumOnGrand > 0 && Director.curWaveNum == 2 && !flag)
		{
			flag = true;
			FirstWave();
		}
	}
	
	private void FirstWave()
	{
		MsgParameter mp = new MsgParameter();
		mp.delay = 5;
		mp.isMask = true;
		mp.msg = "让他们尝尝火球术的威力!";
		mp.tapAction = DragFireBall;
		mp.isTimeScale = true;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void DragFireBall()
	{
		StartCoroutine(DragFireBall_Routine());
	}
	
	private IEnumerator DragFireBall_Routine()
	{
		yield return new WaitForSeconds(0.3F);
		UnloadTextMessage();
		
		Director.isWaitingDragSkill = true;
		// Sets eight statuses at once; EndDragFireBall resets all eight to 0.
		TowerSkillButton.SetStatuss(new int[]{1,1,1,1,0,2,2,2});
		Player.instance.SetGear(0);
		UIButtonManager.ubm.bottomButtons[fireballIndex].GetComponent<TowerSkillButton>().CD_Empty();
		vecFingerStart = UIButtonManager.ubm.bottomButtons[fireballIndex].position;
		// Started by name with argument 19, from the FireBall button position stored just above.
		StartCoroutine("FingerDrag", 19);
		Global.fireBallAction = EndDragFireBall;
	}
	
	private void EndDragFireBall()
	{
		NoFinger();
		Global.isTowerCanAttack = true;
		Global.isHeroCanAttack = true;
		Director.isWaitingDragSkill = false;
		TowerSkillButton.SetStatuss(new int[]{0,0,0,0,0,0,0,0});
		Player.instance.SetGear(0);
		
		// Keeps only freeListTest indices with no placed tower; for example {4,5,6} with a tower
		// on 5 gives {4,6}.
		PlaneGrid.freeSpace.Clear();
		foreach(int nGrid in PlaneGrid.freeListTest)
		{
			if (!Global.placedTower.ContainsKey(nGrid))
			{
				PlaneGrid.freeSpace.Add(nGrid);
			}
		}
		
		GuideManager.self.SaveGuideState("fireBall");
		GuideManager.self.EndGuideFireBall();
	}
	
	private void OnDisable()
	{
		// Ends the guide through GuideManager also when the component is disabled early.
		GuideManager.self.EndGuideFireBall();
	}
}
