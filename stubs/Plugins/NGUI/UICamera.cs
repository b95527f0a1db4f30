// Stands in for NGUI 3.x UICamera and UIRoot: the registries of event cameras and UI roots, and the current touch.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject pressed;	// the object the touch went down on
		public GameObject last;		// the object the touch is over now
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	void Awake()
	{
		list.Add(this);
		if (currentCamera == null)
			currentCamera = GetComponent<Camera>();
	}

	void OnDestroy()
	{
		list.Remove(this);
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
