/*
 * Adjusts a panel to the shared static offset planeLocateOffsetY. It either moves the object's y
 * position or changes a PackedSprite's height, depending on locateKind. This runs once, in Awake,
 * in Start, or at the end of the first frame, and never for NIL.
 */
using System.Collections;
using UnityEngine;

public class PlaneLocateManager : MonoBehaviour
{
	public enum LocateKind
	{
		POSITION = 0,
		LENGTH = 1
	}

	public enum LocateDir
	{
		TOP = 0,
		BOTTOM = 1
	}

	public enum LocateTiming
	{
		START = 0,
		START_END_FRAME = 1,
		AWAKE = 2,
		NIL = 3
	}

	public LocateKind locateKind;

	public LocateDir locateDir;

	public LocateTiming locateTiming;

	public float locateScale = 1f;

	public static float planeLocateOffsetY;

	private void Awake()
	{
		if (locateTiming == LocateTiming.AWAKE)
		{
			LocatePos();
		}
	}

	private IEnumerator Start()
	{
		switch (locateTiming)
		{
		case LocateTiming.START:
			LocatePos();
			break;
		case LocateTiming.START_END_FRAME:
			// Waits for the end of the first frame, after every Start has run, before adjusting.
			yield return new WaitForEndOfFrame();
			LocatePos();
			break;
		default:
			yield break;
		}
	}

	private void LocatePos()
	{
		switch (locateKind)
		{
		case LocateKind.POSITION:
		{
			Vector3 position = base.transform.position;
			position.y = GetLocatePos(locateDir, position.y, locateScale);
			base.transform.position = position;
			break;
		}
		case LocateKind.LENGTH:
		{
			PackedSprite component = GetComponent<PackedSprite>();
			float size = GetLocatePlaneLength(this, component.height, locateScale);
			// The width is kept; only the height changes.
			component.SetSize(component.width, size);
			break;
		}
		}
	}

	public static float GetLocatePos(PlaneLocateManager locateManager, float posY, float locateScale = 1f)
	{
		return GetLocatePos(locateManager.locateDir, posY, locateScale);
	}

	public static float GetLocatePos(LocateDir dir, float posY, float locateScale = 1f)
	{
		// TOP moves up by offset times scale, and BOTTOM moves down by twice that; with offset
		// 0.5, a y of 3 becomes 3.5 or 2.
		int num = ((dir != LocateDir.TOP) ? (-2) : 1);
		posY += (float)num * planeLocateOffsetY * locateScale;
		return posY;
	}

	public static float GetLocatePlaneLength(PlaneLocateManager locateManager, float size, float locateScale = 1f)
	{
		float result = size;
		// An offset of zero leaves the size unchanged.
		if (planeLocateOffsetY != 0f)
		{
			// Signs are the reverse of GetLocatePos; with offset 0.5 and scale 1, a size of 10
			// becomes 8 for TOP and 11 for BOTTOM.
			int num = ((locateManager.locateDir != LocateDir.TOP) ? 1 : (-2));
			result = size + (float)num * planeLocateOffsetY * 2f * locateScale;
		}
		return result;
	}
}
