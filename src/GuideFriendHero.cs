/*
 * Guides hiring a friend's mech. Update starts SelectFriendHero once, when the detail panel is
 * open on the level matching showFriendListLevelID and the slide list has entries. Every entry but
 * the first is then disabled. After a mech is hired, the guide points at the begin-battle button.
 * ClickStartBattle removes the testID entries from both FriendNet dictionaries and ends the guide.
 * ClickFlag separately hands off to the flag guide with 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideFriendHero")]
public class GuideFriendHero : Guide {
	private bool isSelectFriendHero = false;
	
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, 7.6f);
	
	protected override IEnumerator Start ()
	{
		StartCoroutine(base.Start());
		yield return null;
	}
	
	protected override void Update ()
	{
		base.Update();
		// isSelectFriendHero makes this fire once; each self reference is null-checked before its
		// members are read, apart from LevelPlane.
		if (!isSelectFriendHero && LevelDetailPlane.self != null && LevelPlane.self.isLevelPlaneShow && SlidePlane.self != null && SelectLevel.li.id == GuideManager.showFriendListLevelID && SlidePlane.self.slideObjArr.Length > 0)
		{
			isSelectFriendHero = true;
			StartCoroutine(SelectFriendHero());
		}
	}

	public void ClickFlag()
	{
		StartCoroutine(ClickFlag_Routine());
	}
	
	private IEnumerator ClickFlag_Routine()
	{
		while(LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
		{
			yield return new WaitForSeconds(0.2f);
		}
		yield return new WaitForSeconds(0.5f);
		GuideManager.self.GuideFlag_Init(3);
	}
	
	private IEnumerator SelectFriendHero()
	{
		touchEvents.Clear();
		AddCollider(null, 2);
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.2f;
		mp.msg = "你能够与其他战友们的机甲并肩作战!";
		mp.tapAction = UnloadTextMessage;
		mp.position = new Vector3(textMessagePosition.x, textMessagePosition.y, 0);
		StartCoroutine(ShowTextMessageRoutine(mp));
		
		Transform tr = SlidePlane.self.slideObjArr[0].transform;
		// The tap hint is placed relative to the slide camera's transform.
		StartCoroutine(FingerTap2(tr.position+new Vector3(0.25f, -0.15f, -0.2f), 2, SlidePlane.self.slideCam.transform));
		yield return new WaitForSeconds(2);
		// Starts at 1, so only the first entry keeps its root and headPhoto colliders enabled.
		for (int i = 1; i < SlidePlane.self.slideObjArr.Length; i++)
		{
			DisableScrollButton(SlidePlane.self.slideObjArr[i].transform);
		}
		SlidePlane.self.DisableDrag();
		// Moves the collider center by -3 on z; ClickFriendHero_Routine adds the 3 back once a
		// mech is hired.
		SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 0, -3);
		StartCoroutine(ClickFriendHero_Routine());
	}
	
	private void DisableScrollButton(Transform tr)
	{
		tr.collider.enabled = false;
		tr.FindChild("headPhoto").collider.enabled = false;
	}
	
	private IEnumerator ClickFriendHero_Routine()
	{
		// Polls every frame until a hired mech's info is set.
		while(SelectLevel.employMechInfo == null)
		{
			yield return null;
		}
		SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 0, 3);
		MoveToBack();
		HideArrow();
		Transform tr = SlidePlane.self.transform.parent.FindChild("PlaneBox");
		tr = tr.FindChild("man_PLaneBox");
		tr = tr.FindChild("btn_BeginBattle");
		MoveToFront(tr, 1);
		StartCoroutine(FingerTap2(tr.position+new Vector3(0.42f, -0.12f, -0.2f), 0.1f, SlidePlane.self.planeCam.transform));
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.3f;
		mp.tapAction = DestroySimpleImage;
		mp.animName = "Guide/startBattleTwo";
		mp.trCamera = SlidePlane.self.planeCam.transform;
		mp.position = new Vector3(tr.position.x, tr.position.y+0.6f, 1);
		StartCoroutine(ShowSimpleImage(mp));
		touchEvents.Add("btn_BeginBattle", ClickStartBattle);
	}
	
	private void ClickStartBattle()
	{
		RemoveCollider(null);
		DestroySimpleImage();
		MoveToBack();
		HideArrow();
		
		// Removes the testID entry from both the hire and info dictionaries.
		FriendNet.friendInfoHireDic.Remove(LevelDetailPlane.testID);
		FriendNet.friendInfoDic.Remove(LevelDetailPlane.testID);
		GuideManager.self.EndGuideFriendHero();
	}
	
	private void OnDisable()
	{
		GuideManager.self.EndGuideFriendHero();
	}
}
