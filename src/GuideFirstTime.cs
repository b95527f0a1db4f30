/*
 * Runs the first-time opening guide. Start hooks Text1 to RolePlane's plane-over callback only
 * while "firstTime" is unsaved. Text1 shows a masked message, and Text2 swaps only its text, then
 * points at the battle step. Tapping tex_BattleGoblin leads to Text4_Routine, which waits for the
 * level panel. Click3 hands off to the flag guide with 0, saves the state and ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideFirstTime")]
public class GuideFirstTime : Guide {
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, -4.3f);
	
	protected override void Update()
	{
		base.Update();
	}
	
	protected override IEnumerator Start()
	{
		StartCoroutine(base.Start());
		if (!GuideManager.dicGuideState["firstTime"])
		{
			RolePlane.planeOverAction = Text1;
		}
		yield return null;
	}
	
	private void Text1()
	{
		StepPlane.self.isLimitDrag = true;
		// Removed again in Click3 at the end of the guide.
		AddCollider(null, 2);
		
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.2f;
		mp.msg = "种种迹象表明,敌人即将大举入侵";
		mp.tapAction = Text2;
		mp.isTimeScale = false;
		mp.position = textMessagePosition;
		mp.isMask = true;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void Text2()
	{
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.2f;
		// Replaces the text of the message already shown by Text1.
		mp.isOnlyChangeText = true;
		mp.msg = "我们要死守国土,粉碎入侵者的野心!";
		mp.tapAction = HideTextMessage;
		mp.isTimeScale = false;
		// Same x and y as the shared anchor, but drawn at z -8.
		mp.position = new Vector3(textMessagePosition.x, textMessagePosition.y, -8);
		StartCoroutine(ShowTextMessageRoutine(mp));
		
		StartCoroutine(Text2_Routine());
	}
	
	private IEnumerator Text2_Routine()
	{
		yield return new WaitForSeconds(0.5f);
		Transform tr = StepPlane.self.transform.FindChild("man_Step");
		tr = tr.FindChild("tex_BattleStep");
		MoveToFront(tr, 2);
		// Finger sits 0.48 right of and 0.85 above the battle step texture, one unit in front of
		// the main camera.
		Vector3 pos = tr.position+new Vector3(0.48f, 0.85f, 0);
		pos.z = Camera.main.transform.position.z+1;
		StartCoroutine(FingerTap(pos));
		touchEvents.Add("tex_BattleGoblin", ClickBattleDone);
	}
	
	private void ClickBattleDone()
	{
		StepPlane.self.isLimitDrag = false;
		MoveToBack();
		HideArrow();
		HideTextMessage();
		StartCoroutine(Text4_Routine());
	}
	
	private IEnumerator Text4_Routine()
	{
		// The null check comes first, so isLevelPlaneShow is never read on a missing panel; it
		// rechecks every 0.2 seconds.
		while(LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		// Records on GuideManager that the guide has reached step 3.
		GuideManager.self.guideFirstTimeStep = 3;
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5F;
		mp.msg = "开始战斗吧!";
		mp.tapAction = Click3;
		mp.isTimeScale = false;
		mp.position = textMessagePosition;
		mp.isMask = true;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void Click3()
	{
		UnloadTextMessage();
		RemoveCollider(null);
		// Starts the flag guide with argument 0 before this guide is saved and ended.
		GuideManager.self.GuideFlag_Init(0);
		GuideManager.self.SaveGuideState("firstTime");
		GuideManager.self.EndGuideFirstTime();
	}
	
	private void OnDisable()
	{
		GuideManager.self.EndGuideFirstTime();
	}
}
