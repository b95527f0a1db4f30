using UnityEngine;

public class FloatMessage
{
	private static FloatMessage instance;

	private Transform UIRoot;
	private Object prefab;
	private GameObject obj;

	/// <summary>
	/// Loads the prefab and finds "UI Root" on first use of Instance, and again whenever it has been
	/// destroyed; that object must exist by then or the constructor throws.
	/// </summary>
	FloatMessage()
	{
		prefab = Resources.Load("Prefabs/UICommon/float_message");
		UIRoot = GameObject.Find("UI Root").transform;
	}

	public static FloatMessage Instance
	{
		get
		{ 
			if (instance == null)
				instance = new FloatMessage();
			return instance;
		}
	}

	public void PlayFloatMessage(string msg)
	{
		if (UIRoot == null)
			UIRoot = GameObject.Find("UI Root").transform;
		PlayFloatMessage(msg, UIRoot);
	}

	public void PlayFloatMessage(string msg, Transform parent)
	{
		// Only one notice exists at a time: while the previous object is still alive, later
		// messages are dropped rather than queued.
		if (obj == null)
		{
			BaseAsset.SwitchUICameraDepthAndEvent(true);

			obj = GameObject.Instantiate(prefab) as GameObject;
			obj.transform.parent = parent;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<UILabel>().text = msg;
			obj.SetActive(true);
		}
	}
}
