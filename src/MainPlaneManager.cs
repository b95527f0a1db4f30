/*
 * Base for main-menu panels. The newest instance is stored in a static field so UpdateBaseInfo can
 * refresh it, along with StrengPlane's instance, through the overridable SetBaseInfo. The class
 * also gives subclasses a slide-in tween, a slide-out Close coroutine that hands callbacks to
 * CloseMainPlane, and two coroutines that fade alpha one frame at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainPlaneManager : PlaneManager
{
	protected const int DRAG_LAYER = 31;

	private static MainPlaneManager self;

	protected override void Start()
	{
		self = this;
		base.Start();
		SetBaseInfo();
	}

	protected override void Update()
	{
		base.Update();
		if (!isCanTouch || hasClick)
		{
			return;
		}
	}

	public static void UpdateBaseInfo()
	{
		if (self != null)
		{
			self.SetBaseInfo();
		}
		// The StrengPlane instance is cast to this type, so that cast requires it to derive from
		// MainPlaneManager.
		if (StrengPlane.self != null)
		{
			((MainPlaneManager)StrengPlane.self).SetBaseInfo();
		}
	}

	protected virtual void SetBaseInfo()
	{
	}

	protected void InitMove()
	{
		// The default start sits above the view at y 10 and z -3.2.
		InitMove(new Vector3(0f, 10f, -3.2f));
	}

	protected void InitMove(Vector3 startPos)
	{
		base.transform.position = startPos;
		// After a 0.2 s delay, the panel slides to y 0 over 0.2 s with an exponential ease-out.
		MuTween.MoveTo(base.gameObject, MuTween.Hash("y", 0f, "time", 0.2f, "easetype", MuEaseType.easeOutExpo, "delay", 0.2f));
	}

	protected virtual void ControlCloseButtonPos()
	{
	}

	protected IEnumerator Close(params Action[] overFunction)
	{
		// The panel slides up to y 10, waits out the tween's 0.2 s, parks at y 20 and then passes
		// the callbacks to CloseMainPlane.
		iTween.MoveTo(base.gameObject, iTween.Hash("y", 10, "time", 0.2f, "easetype", "linear"));
		yield return new WaitForSeconds(0.2f);
		base.transform.position = new Vector3(base.transform.position.x, 20f, base.transform.position.z);
		CloseMainPlane(overFunction);
	}

	protected IEnumerator ChangeAlphaWithSprite(bool isDecreasing, float speed, params PackedSprite[] changeArrPs)
	{
		int sign = ((!isDecreasing) ? 1 : (-1));
		while (true)
		{
			// Reads alpha from the first sprite only, then writes white with that alpha to every
			// sprite; for example, with speed 2 and a 0.05 s frame, a fade-out goes from 1 to 0.9.
			float lastAlpha = changeArrPs[0].Color.a;
			lastAlpha += Time.deltaTime * speed * (float)sign;
			Color nextCol = new Color(1f, 1f, 1f, lastAlpha);
			PackedSprite[] array = changeArrPs;
			foreach (PackedSprite i in array)
			{
				i.Color = nextCol;
			}
			// The loop ends on the frame alpha reaches or passes 0 or 1, and the value is not
			// clamped, so it can end slightly outside that range.
			if (isDecreasing)
			{
				if (lastAlpha <= 0f)
				{
					break;
				}
			}
			else if (lastAlpha >= 1f)
			{
				break;
			}
			yield return null;
		}
	}

	protected IEnumerator ChangeAlphaWithMaterial(string colShaderName, bool isDecreasing, float speed, bool isShare, params GameObject[] changeArrObj)
	{
		int sign = ((!isDecreasing) ? 1 : (-1));
		while (true)
		{
			Material mat = ((!isShare) ? changeArrObj[0].renderer.material : changeArrObj[0].renderer.sharedMaterial);
			Color nextCol = changeArrObj[0].renderer.sharedMaterial.GetColor(colShaderName);
			float lastAlpha = nextCol.a;
			lastAlpha += Time.deltaTime * speed * (float)sign;
			// With isShare the first object's shared material is written once; otherwise each
			// object's own material instance is set.
			if (isShare)
			{
				mat.SetColor(colShaderName, new Color(nextCol.r, nextCol.g, nextCol.b, lastAlpha));
			}
			else
			{
				GameObject[] array = changeArrObj;
				foreach (GameObject i in array)
				{
					i.renderer.material.SetColor(colShaderName, new Color(nextCol.r, nextCol.g, nextCol.b, lastAlpha));
				}
			}
			if (isDecreasing)
			{
				if (lastAlpha <= 0f)
				{
					break;
				}
			}
			else if (lastAlpha >= 1f)
			{
				break;
			}
			yield return null;
		}
	}
}
