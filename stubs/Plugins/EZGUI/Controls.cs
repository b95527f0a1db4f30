// Stands in for EZ GUI: controls (button, progress bar, text field), the UI manager and its camera list.
// Input reaches a control through OnInput, as the UI manager delivers it: the registered input delegates are
// called, and a button sends its methodToInvoke to scriptWithMethodToInvoke on a TAP.
using System.Collections.Generic;
using UnityEngine;

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	bool m_controlIsEnabled = true;
	object m_data;
	SpriteText m_spriteText;
	EZInputDelegate m_inputDelegate;
	protected EZValueChangedDelegate m_changeDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public object Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	// The label: a SpriteText on the control or a child, made when there is none.
	public SpriteText spriteText
	{
		get
		{
			if (m_spriteText == null)
			{
				m_spriteText = GetComponentInChildren<SpriteText>();
			}
			if (m_spriteText == null)
			{
				GameObject go = new GameObject("Text");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				m_spriteText = go.AddComponent<SpriteText>();
			}
			return m_spriteText;
		}
	}

	public virtual string Text
	{
		get { return spriteText.Text; }
		set { spriteText.Text = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate += del;
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate = del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate += del;
	}

	// Delivers one pointer event to the control; a disabled control takes none.
	public virtual void OnInput(POINTER_INFO ptr)
	{
		if (!controlIsEnabled)
		{
			return;
		}
		if (m_inputDelegate != null)
		{
			m_inputDelegate(ref ptr);
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	public override void OnInput(POINTER_INFO ptr)
	{
		base.OnInput(ptr);
		if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && scriptWithMethodToInvoke != null && methodToInvoke != "")
		{
			scriptWithMethodToInvoke.SendMessage(methodToInvoke, SendMessageOptions.RequireReceiver);
		}
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	float m_value;

	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}

// A changed text calls the value-changed delegates.
public class UITextField : AutoSpriteControlBase
{
	public override string Text
	{
		get { return base.Text; }
		set
		{
			string old = base.Text;
			base.Text = value;
			if (base.Text != old && m_changeDelegate != null)
			{
				m_changeDelegate(this);
			}
		}
	}
}

public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask;
	public float rayDepth;
}

// One per scene; made on first use when the scene has none.
public class UIManager : MonoBehaviour
{
	static UIManager s_instance;
	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	// Inserts the camera at index; a shorter list is first padded with empty entries (the scene's UI camera sits at 0).
	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
		List<EZCameraSettings> list = new List<EZCameraSettings>(uiCameras);
		EZCameraSettings settings = new EZCameraSettings();
		settings.camera = cam;
		settings.mask = mask;
		settings.rayDepth = depth;
		while (list.Count < index)
		{
			list.Add(new EZCameraSettings());
		}
		list.Insert(Mathf.Max(index, 0), settings);
		uiCameras = list.ToArray();
	}

	public void RemoveCamera(int index)
	{
		if (index >= 0 && index < uiCameras.Length)
		{
			List<EZCameraSettings> list = new List<EZCameraSettings>(uiCameras);
			list.RemoveAt(index);
			uiCameras = list.ToArray();
		}
	}
}
