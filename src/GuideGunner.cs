/*
 * Guides the gunner equipment screen. If the challenge guide is still pending (unsaved, level 1010
 * starred, level 2001 unstarred), Start waits until that no longer holds and then calls Begin
 * directly; otherwise Begin waits for RolePlane's plane-over callback. Begin_Routine points at the
 * tower icon and waits for StrengPlane. Tip1 and Tip2 then show images over the strengthen and
 * exchange bars. Tip3's message leads to End, which saves "gunner".
 */
using UnityEngine;
using System.Collections;

public class GuideGunner : Guide {
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, 1);
	
	protected override void Update ()
	{
		base.Update();
	}
	
	protected override IEnumerator Start ()
	{
		StartCoroutine(base.Start());
		// For example, with challenge unsaved, 1010 at 2 stars and 2001 at 0, the guide waits here
		// instead of hooking the callback.
		if (!GuideManager.dicGuideState["challenge"] && Data.levelStarInfo[1010] > 0 && Data.levelStarInfo[2001] == 0)
		{
			while(!GuideManager.dicGuideState["challenge"] && (Data.levelStarInfo[1010] > 0 && Data.levelStarInfo[2001] == 0))
			{
				yield return null;
			}
			Begin();
		}
		else
		{
			RolePlane.planeOverAction = Begin;
		}		
		yield return null;
	}
	
	private void Begin()
	{
		StartCoroutine(Begin_Routine());
	}
	
	private IEnumerator Begin_Routine()
	{	
		// Waits for a nonzero cullingMask, then one more frame, before showing anything.
		while(Camera.main.cullingMask == 0)
		{
			yield return null;
		}
		yield return null;
		AddCollider(null, 2);
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		// Text messages here use TapEffect's transform as their camera.
		mp.trCamera = TapEffect.self.transform;
		mp.msg = "报告长官，防御塔强化系统已全面升级";
		mp.tapAction = HideTextMessage;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
		yield return new WaitForSeconds(2);
		Transform tr = RolePlane.self.transform.FindChild("man_BottoPlane");
		tr = tr.FindChild("btn_TowerIcon");
		MoveToFront(tr, 1);
		StartCoroutine(FingerTap(tr.position+new Vector3(0.22f, -0.1f, -0.5f)));
		// The tower-icon hint and message stay up until the strengthen panel exists.
		while(StrengPlane.self == null)
		{
			yield return null;
		}
		HideTextMessage();
		MoveToBack();
		HideArrow();
		mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.trCamera = TapEffect.self.transform;
		mp.msg = "在这里，你可更换炮手装备";
		mp.tapAction = Tip1;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void Tip1()
	{
		HideTextMessage();
		Transform tr = StrengPlane.self.transform.FindChild("GunnerPlane");
		tr = tr.FindChild("man_PlaneBox");
		tr = tr.FindChild("tex_Line");
		tr = tr.FindChild("btn_StrengBar");
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.tapAction = Tip2;
		mp.trParent = tr.parent;
		mp.layer = tr.gameObject.layer;
		mp.animName = "Guide/strengthenGunner";
		// Uses local space under the bar's parent, which is also the image's parent: 0.5 up and
		// 0.3 toward the camera; Tip2 uses 0.6 up.
		mp.position = tr.localPosition + new Vector3(0, 0.5f, -0.3f);
		StartCoroutine(ShowSimpleImage(mp));
	}
	
	private void Tip2()
	{
		DestroySimpleImage();
		Transform tr = StrengPlane.self.transform.FindChild("GunnerPlane");
		tr = tr.FindChild("man_PlaneBox");
		tr = tr.FindChild("tex_Line");
		tr = tr.FindChild("btn_ExchangBar");
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.tapAction = Tip3;
		mp.trParent = tr.parent;
		mp.layer = tr.gameObject.layer;
		mp.animName = "Guide/exchangeGunner";
		mp.position = tr.localPosition + new Vector3(0, 0.6f, -0.3f);
		StartCoroutine(ShowSimpleImage(mp));
	}
	
	private void Tip3()
	{
		DestroySimpleImage();
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.trCamera = TapEffect.self.transform;
		mp.msg = "炮手装备直接影响防御塔强度，4~5星的装备还具有套装效果哦!";
		mp.tapAction = End;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void End()
	{
		// Saves the state before the collider and guide are torn down.
		GuideManager.self.SaveGuideState("gunner");
		HideTextMessage();
		RemoveCollider(null);
		GuideManager.self.EndGuideGunner();
	}
	
	private void OnDisable()
	{
		GuideManager.self.EndGuideGunner();
	}
}
