/*
 * In play mode, Awake applies a draw layer and a size to the SpriteRoot components on this object,
 * or also on all its children, inactive ones included, when m_inchildrenFlag is set. The isPlaying
 * check makes Awake do nothing in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteControl : MonoBehaviour {

	public bool m_drawLayerFlag;
	public int m_drawLayer;
	public Vector3 size = new Vector3(120, 120, 1);
	public bool m_sizeSwitch;
	public bool m_sizeSwitchFlag = false;
	public bool m_inchildrenFlag = false;

	public static bool m_drawGizmos = false;

	void Awake () {
	
		if (Application.isPlaying)
		{
			SpriteRoot [] spriteArr;
			if (m_inchildrenFlag)
			{
				spriteArr = gameObject.GetComponentsInChildren<SpriteRoot>(true);
			}
			else
			{
				spriteArr = gameObject.GetComponents<SpriteRoot>();
			}

			Debug.Log(gameObject.name + "  " + spriteArr.Length + "  " + m_sizeSwitchFlag);
			foreach (SpriteRoot sprite in spriteArr)
			{
				if (m_drawLayerFlag)
				{
					sprite.drawLayer = m_drawLayer;
				}
				if (m_sizeSwitch)
				{
					// Bakes size into the sprite's width, height and BoxCollider, then resets the
					// scale to one; e.g. width 1 with size.x 120 becomes 120 at scale 1.
					if (m_sizeSwitchFlag == false)
					{
						if (sprite != null)
						{
							sprite.width *= size.x;
							sprite.height *= size.y;
							BoxCollider collider = sprite.collider as BoxCollider;
							if (collider != null)
							{
								Vector3 v = collider.size;
								v.x *= size.x;
								v.y *= size.y;
								collider.size = v;
							}

							sprite.transform.localScale = Vector3.one;
						}
					}
				}
				else
				{
					// Without the switch, size becomes the transform scale and the sprite
					// dimensions stay as they are.
					sprite.transform.localScale = size;
				}
			}

			// Being a serialized field, the flag carries true into copies made with Instantiate,
			// so their sizes are not multiplied again.
			if (m_sizeSwitchFlag == false)
			{
				m_sizeSwitchFlag = true;
			}
		}
	}
	
	void Start () {
	}
	
	void Update () {
	}
}
