/*
 * Tints a sprite according to pointer events from the UIButton on the same object, which must be
 * there when Start runs; with no sprite assigned, the button itself is tinted.
 */
using UnityEngine;

public class PIUIButtonColor : MonoBehaviour {

	public SpriteRoot m_sprite;
	public Color m_press = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color m_normal = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public Color m_hover = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Vector3 m_scaleInit;

	// Use this for initialization
	void Start () {
		UIButton button = GetComponent<UIButton>();
		button.AddInputDelegate(InputEvent);
		if (m_sprite == null)
		{
			m_sprite = button;
		}
		m_sprite.Color = m_normal;
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Press shows m_press; tap, release-off and move-off return to m_normal; release and move show
	/// m_hover; other events leave the colour unchanged.
	/// </summary>
	void InputEvent(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			m_sprite.Color = m_press;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			m_sprite.Color = m_normal;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			m_sprite.Color = m_normal;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			m_sprite.Color = m_hover;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			m_sprite.Color = m_hover;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			m_sprite.Color = m_normal;
		}
	}
}
