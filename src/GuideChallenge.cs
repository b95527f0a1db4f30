/*
 * Walks the player through challenge mode as a chain of steps, each started by the previous step's
 * tap action, touch event or polling loop: Begin_Routine, ClickChallengeDone,
 * ReadyChallenge_Routine, SelectChallenge_Routine, CheckSelected and End. Start registers Begin as
 * RolePlane's plane-over callback. Several steps wait frame by frame for another panel's static
 * self reference or state before going on. SelectChallenge_Routine moves the SlidePlane box
 * collider center by -4 on z, and End moves it back by +4, so the two must stay paired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideChallenge")]
public class GuideChallenge : Guide {
	/// <summary>
	/// Shared anchor for every message in this guide: 1.6 above StaticFunctions.rightBottom.y, at z
	/// -4.3.
	/// </summary>
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, -4.3f);
	
	protected override void Update ()
	{
		base.Update();
	}
	
	protected override IEnumerator Start ()
	{
		StartCoroutine(base.Start());
		RolePlane.planeOverAction = Begin;
		
		yield return null;
	}
	
	private void Begin()
	{
		StartCoroutine(Begin_Routine());
	}
	
	private IEnumerator Begin_Routine()
	{	
		// Waits until the main camera renders at least one layer (a nonzero cullingMask), then one
		// more frame.
		while(Camera.main.cullingMask == 0)
		{
			yield return null;
		}
		yield return null;
		
		AddCollider(null, 2);
		// Stays set until ClickChallengeDone_Routine clears it once RankPlane exists.
		StepPlane.self.isLimitDrag = true;
		yield return new WaitForSeconds(1);
		// Plays anim_Move at normal speed until it passes 0.333334, then pins
		// targetNormalizedNode, the clip time and animNormalizedTime to that same value so all
		// three agree on where the step view stops.
		StepPlane.self.moveStepAnim["anim_Move"].speed = 1;
		StepPlane.self.moveStepAnim.Play();
		while(StepPlane.self.moveStepAnim["anim_Move"].normalizedTime < (float)0.333334)
		{
			yield return null;
		}
		StepPlane.self.targetNormalizedNode = StepPlane.self.moveStepAnim["anim_Move"].normalizedTime = StepPlane.self.animNormalizedTime = (float)0.333334;
		StepPlane.self.moveStepAnim.Stop();
		yield return null;
		yield return null;
		
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.msg = "挑战模式已开放";
		mp.tapAction = HideTextMessage;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
		
		// The 3 second wait lets the message, which has a 0.5 second delay, show before the finger
		// appears.
		yield return new WaitForSeconds(3);
		Transform tr = StepPlane.self.transform.FindChild("man_Step");
		tr = tr.FindChild("tex_ChallengeStep");
		MoveToFront(tr, 2);
		// Finger sits 0.48 right of and 1 above the challenge step texture, one unit in front of
		// the main camera on z.
		Vector3 pos = tr.position+new Vector3(0.48f, 1, 0);
		pos.z = Camera.main.transform.position.z+1;
		StartCoroutine(FingerTap(pos));
		// Only a touch keyed "tex_ChallengeGoblin" moves the guide on to ClickChallengeDone.
		touchEvents.Add("tex_ChallengeGoblin", ClickChallengeDone);
	}
	
	private void ClickChallengeDone()
	{
		MoveToBack();
		HideTextMessage();
		HideArrow();
		
		StartCoroutine(ClickChallengeDone_Routine());
	}
	
	private IEnumerator ClickChallengeDone_Routine()
	{
		// Polls every frame until the rank panel has been created.
		while(RankPlane.self == null)
		{
			yield return null;
		}
		StepPlane.self.isLimitDrag = false;
		MsgParameter mp = new MsgParameter();
		mp.delay = 1;
		mp.msg = "这是排行榜,在这儿,你可与其他玩家一争高下";
		mp.tapAction = ReadyChallenge;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void ReadyChallenge()
	{
		StartCoroutine(ReadyChallenge_Routine());
	}
	
	private IEnumerator ReadyChallenge_Routine()
	{
		yield return new WaitForSeconds(1);
		HideTextMessage();
		Transform tr = RankPlane.self.transform.FindChild("btn_NormalChallenge");
		MoveToFront(tr, 1);
		StartCoroutine(FingerTap(tr.position+new Vector3(0.22f, -0.1f, -0.5f)));
		// Tapping btn_ReadyChallenge only hides the arrow; the guide advances only once
		// challengePlaneObj becomes active.
		touchEvents.Add("btn_ReadyChallenge", HideArrow);
		while(!ChallengePlane.self.challengePlaneObj.activeSelf)
		{
			yield return null;
		}
		MoveToBack();
		HideArrow();
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.msg = "在挑战中，你能够不断刷新自己的极限，并获得大量奖励";
		mp.tapAction = SelectChallenge;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void SelectChallenge()
	{
		StartCoroutine(SelectChallenge_Routine());
	}
	
	private IEnumerator SelectChallenge_Routine()
	{
		HideTextMessage();
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.msg = "点击可以选中一个挑战模式";
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
		// Reads slideObjArr[0], so the slide list needs at least one entry here.
		Transform tr = SlidePlane.self.slideObjArr[0].transform;
		StartCoroutine(FingerTap(tr.position+new Vector3(0, -0.2f, -0.2f), 1));
		
		yield return new WaitForSeconds(3);
		SlidePlane.self.DisableDrag();
		// Applied 3 seconds after the hint starts; End adds the 4 units back.
		SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 0, -4);
		StartCoroutine(CheckSelected());
	}
	
	private IEnumerator CheckSelected()
	{
		// Any change from the level captured here counts as a selection, so tapping the
		// already-selected level does not advance the guide.
		int preLevel = ChallengePlane.nowSelectLevel;
		while(ChallengePlane.nowSelectLevel == preLevel)
		{
			yield return null;
		}
		HideArrow();
		HideTextMessage();
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.msg = "干得好，你可以进行挑战，或返回战场继续闯关";
		mp.tapAction = End;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void End()
	{
		HideTextMessage();
		SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 0, 4);
		// Undoes the collider added with layer 2 in Begin_Routine.
		RemoveCollider(null);
		GuideManager.self.SaveGuideState("challenge");
		GuideManager.self.EndGuideChallenge();
	}
	
	/// <summary>
	/// Ends the guide through GuideManager even when the component is disabled before End runs.
	/// </summary>
	private void OnDisable()
	{
		GuideManager.self.EndGuideChallenge();
	}
}
