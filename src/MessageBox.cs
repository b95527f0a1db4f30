/*
 * Shows message boxes built from prefabs loaded from Resources under Prefabs/Box, keeping one
 * instance per prefab name in a static table and parenting it under a persistent SubBox object.
 * Every Box overload funnels into the nine-argument one, which gets the cached or new instance
 * through CreateBox and then has Draw store the callbacks, apply an optional pause and fill named
 * children with text or textures. OnOK and OnCancel run their callback and then OnClose, which
 * runs the close callback, lifts the pause and hides the box. Initialize must run before any Box
 * call, because AddBox reads the table and the SubBox object.
 */
using UnityEngine;
using System.Collections;

public class MessageBox : MonoBehaviour 
{
	public delegate void clickEvent(object[] param);

	/// <summary>
	/// True only while this box holds a pause it applied itself; OnClose lifts the pause only in
	/// that case.
	/// </summary>
	bool m_isPause;
	/// <summary>
	/// The same array goes to whichever of the three callbacks fires.
	/// </summary>
	object [] eventParams;
	public clickEvent m_onOK;
	public clickEvent m_onCancel;
	public clickEvent m_onClose;

	public enum PairType
	{
		Text,
		Image,
		Count,
	}

	/// <summary>
	/// Names a child by its Transform.Find path and says what to put there: a string for Text or a
	/// Texture2D for Image; Draw ignores Count entries.
	/// </summary>
	public struct Pair
	{
		public string m_obj;
		public PairType m_type;
		public object m_param;

		public Pair(string obj, PairType type, object param)
		{
			m_obj = obj; m_type = type; m_param = param;
		}
	}

	private static string path = "Prefabs/Box/";


	private void Awake()
	{

	}


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Replaces all three callbacks and the parameter array, so a second Box call on a box that is
	/// still showing drops the first call's callbacks.
	/// </summary>
	private void Draw(clickEvent onOK, clickEvent onCancel, clickEvent onClose, object [] eventParam, bool isClose, bool isCover, bool isPause, params Pair [] param)
	{
		m_onOK = onOK;
		m_onCancel = onCancel;
		m_onClose = onClose;
		eventParams = eventParam;
		// A redraw of a showing box keeps a pause it already applied.
		m_isPause = m_isPause || isPause;
		Global.isPaused = Global.isPaused || m_isPause;

		// Time is stopped only when this call asks for a pause; a redraw without isPause keeps the
		// pause flag but leaves the time scale alone.
		if (isPause == true)
		{
			StaticFunctions.ChangeTimeScale(0);
		}
		
		Transform closeTran = transform.Find("Close");
		if (closeTran != null)
		{
			closeTran.gameObject.SetActive(isClose);			
		}
		
		Transform coverTran = transform.Find("Cover");
		if (coverTran != null)
		{
			coverTran.gameObject.SetActive(isCover);
		}
		
		// Entries whose child or expected component is missing are skipped silently, while a
		// parameter of the wrong type makes the cast throw.
		for (int i=0; i<param.Length; ++i)
		{
			string obj = param[i].m_obj;
			PairType type = param[i].m_type;
		    object prarm =	param[i].m_param;

			Transform t = transform.Find(obj);
			if (t != null)
			{
				if (type == PairType.Text)
				{
					SpriteText s = t.GetComponent<SpriteText>();
					if (s != null)
					{
						s.Text = (string)prarm;
					}
				}
				else if (type == PairType.Image)
				{
					SimpleSpriteExtend s = t.GetComponent<SimpleSpriteExtend>();
					if (s != null)
					{
						s.Setup((Texture2D)prarm);
					}
				}
			}
		}
	}

	/// <summary>
	/// The close path runs after the OK callback, so a close callback also fires after OK or
	/// Cancel.
	/// </summary>
	void OnOK()
	{
		if (m_onOK != null)
		{
			m_onOK(eventParams);
		}
		OnClose();
	}
	
	void OnCancel()
	{
		if (m_onCancel != null)
		{
			m_onCancel(eventParams);
		}
		OnClose();
	}
	
	void OnClose()
	{
		if (m_onClose != null)
		{
			m_onClose(eventParams);
		}

		// Example: a Box with isPause true stops time and sets m_isPause; OK then clears
		// Global.isPaused, calls BackTimeScale and clears the flag, so a later close skips this
		// block.
		if (m_isPause)
		{
            Global.isPaused = false;
			StaticFunctions.BackTimeScale();
			m_isPause = false;
		}

		// The instance is only deactivated, not destroyed, so it stays in the table and the next
		// Box with the same name shows it again.
		gameObject.SetActive(false);
	}

	void OnInput()
	{
	}

	static Hashtable m_table;

	/// <summary>
	/// Each call starts an empty table; an existing SubBox is kept as found, a new one is placed at
	/// z = -7, and either way SubBox survives scene loads.
	/// </summary>
	public static void Initialize()
	{
		m_table = new Hashtable();
        GameObject found = GameObject.Find("SubBox");
        if (found == null)
        {
            found = new GameObject("SubBox");
            found.transform.localPosition = Vector3.forward * -7;
        }
        DontDestroyOnLoad(found);
	}

	public static void Box(params Pair [] param)
	{
		Box("Box_One", param);
	}

	public static void Box(string box, params Pair [] param)
	{
		Box(box, null, true, true, param);
	}

	/// <summary>
	/// All the overloads end in the nine-argument one with isClose true; those without isCover and
	/// isPause pass true for both.
	/// </summary>
	public static void Box(string box, clickEvent eventOK, bool isCover, bool isPause, params Pair [] param)
	{
		Box(box, eventOK, null, null, null, true, isCover, isPause, param);
	}

	public static void Box(string box, clickEvent eventOK, clickEvent eventCancel, params Pair [] param)
	{
		Box(box, eventOK, eventCancel, true, true, param);
	}

	public static void Box(string box, clickEvent eventOK, clickEvent eventCancel, bool isCover, bool isPause, params Pair [] param)
	{
		Box(box, eventOK, eventCancel, null, null, true, isCover, isPause, param);
	}

	public static void Box(string box, clickEvent eventOK, clickEvent eventCancel, object [] eventParam, params Pair [] param)
	{
		Box(box, eventOK, eventCancel, eventParam, true, true, param);
	}

	public static void Box(string box, clickEvent eventOK, clickEvent eventCancel, object [] eventParam, bool isCover, bool isPause, params Pair [] param)
	{
		Box(box, eventOK, eventCancel, null, eventParam, true, isCover, isPause, param);
	}

	public static void Box(string box, clickEvent eventOK, clickEvent eventCancel, clickEvent eventClose, object [] eventParam, bool isClose, bool isCover, bool isPause, params Pair [] param)
	{
        MessageBox msgbox = CreateBox(box);
	    msgbox.Draw(eventOK, eventCancel, eventClose, eventParam, isClose, isCover, isPause, param);
	}

	/// <summary>
	/// Instantiates each prefab name only once; the cached or new instance is hidden, re-parented
	/// under SubBox and set to its local origin on every call.
	/// </summary>
	public static GameObject AddBox(string box)
	{
        GameObject found = GameObject.Find("SubBox");
        GameObject target = null;
        if (m_table.ContainsKey(box))
		{
			target = m_table[box] as GameObject;
		}
		else
		{
			target = Instantiate(Resources.Load(path + box)) as GameObject;
			m_table[box] = target;
		}
		target.SetActive(false);
		target.transform.parent = found.transform;
		target.transform.localPosition = Vector3.zero;

		return target;
	}

	public static MessageBox CreateBox(string box)
	{
		GameObject target = AddBox(box);
		target.SetActive(true);
		
		MessageBox box_tmp = target.GetComponent<MessageBox>();
		return box_tmp;
	}
}
