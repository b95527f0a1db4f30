// Stands in for SpriteManager 2 (with EZ GUI): sprites keep size, anchor, offset, colour and hidden state as data;
// animations are played by name or index, advanced by the sprite's Update and end with the completion delegate.
// Animation data comes from prefabs in the original; a name or index with no data is added as an empty animation,
// which ends on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_CENTER,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		LOWER_CENTER,
		LOWER_RIGHT,
		TEXTURE_OFFSET
	}

	public float width = 1f;
	public float height = 1f;
	public Vector3 offset = Vector3.zero;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public int drawLayer;
	public bool managed;
	protected bool m_hidden;
	private SpriteMesh m_mesh;

	protected ISpriteMesh m_spriteMesh
	{
		get
		{
			if (m_mesh == null || m_mesh.sprite != this)
			{
				m_mesh = new SpriteMesh(this);
			}
			return m_mesh;
		}
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	protected virtual void Awake()
	{
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void Setup(float w, float h)
	{
		SetSize(w, h);
	}

	public void SetOffset(Vector3 o)
	{
		offset = o;
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public void SetTexture(Texture2D tex)
	{
		if (renderer != null && renderer.material != null)
		{
			renderer.material.mainTexture = tex;
		}
	}

	// Lower left corner of the sprite in local space, from the anchor and offset.
	Vector3 LowerLeft()
	{
		float x = -0.5f * width;
		float y = -0.5f * height;
		switch (anchor)
		{
			case ANCHOR_METHOD.MIDDLE_LEFT: x = 0f; break;
			case ANCHOR_METHOD.MIDDLE_RIGHT: x = -width; break;
			case ANCHOR_METHOD.UPPER_CENTER: y = -height; break;
			case ANCHOR_METHOD.LOWER_CENTER: y = 0f; break;
			case ANCHOR_METHOD.LOWER_RIGHT: x = -width; y = 0f; break;
		}
		return new Vector3(x + offset.x, y + offset.y, offset.z);
	}

	public Vector3 GetCenterPoint()
	{
		return LowerLeft() + new Vector3(0.5f * width, 0.5f * height, 0f);
	}

	public Vector3 BottomRight
	{
		get { return LowerLeft() + new Vector3(width, 0f, 0f); }
	}
}

// The sprite's mesh: its material is the renderer's.
public class SpriteMesh : ISpriteMesh
{
	public readonly SpriteRoot sprite;

	public SpriteMesh(SpriteRoot owner)
	{
		sprite = owner;
	}

	public Material material
	{
		get { return sprite.renderer == null ? null : sprite.renderer.sharedMaterial; }
		set { if (sprite.renderer != null) sprite.renderer.sharedMaterial = value; }
	}
}

public class SimpleSprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
	{
		SetSize(w, h);
		lowerLeftPixel = lowerleftPixel;
		pixelDimensions = pixeldimensions;
	}
}

[Serializable]
public class UVAnimation
{
	public string name = "";
	public int frameCount;
	public float framerate = 30f;

	// Seconds for one pass through the frames.
	public float GetLength()
	{
		return framerate > 0f ? frameCount / framerate : 0f;
	}
}

public abstract class SpriteBase : SpriteRoot
{
	public List<UVAnimation> animations = new List<UVAnimation>();
	protected int m_curAnim = -1;
	float m_frame;
	bool m_animating;
	bool m_paused;
	float m_lastTime;
	AnimCompleteDelegate m_animCompleteDelegate;

	protected UVAnimation FindAnim(string name)
	{
		int i = animations.FindIndex(a => a.name == name);
		if (i < 0)
		{
			animations.Add(new UVAnimation { name = name });
			i = animations.Count - 1;
		}
		return animations[i];
	}

	void Begin(int index, int frame)
	{
		while (animations.Count <= index)
		{
			animations.Add(new UVAnimation { name = animations.Count.ToString() });
		}
		m_curAnim = index;
		m_frame = frame;
		m_animating = true;
		m_paused = false;
		m_lastTime = Time.realtimeSinceStartup;
	}

	public void PlayAnim(int index)
	{
		Begin(index, 0);
	}

	public void PlayAnim(string name)
	{
		PlayAnim(name, 0);
	}

	public void PlayAnim(string name, int frame)
	{
		Begin(animations.IndexOf(FindAnim(name)), frame);
	}

	// Frames are not drawn here, so reversed play differs only in order: it lasts as long.
	public void PlayAnimInReverse(string name)
	{
		PlayAnim(name, 0);
	}

	public void StopAnim()
	{
		m_animating = false;
		m_paused = false;
		m_frame = 0f;
	}

	public void PauseAnim()
	{
		m_paused = m_animating;
	}

	public void UnpauseAnim()
	{
		m_paused = false;
		m_lastTime = Time.realtimeSinceStartup;
	}

	public bool IsAnimating()
	{
		return m_animating && !m_paused;
	}

	public void SetFramerate(float fps)
	{
		if (m_curAnim >= 0)
		{
			animations[m_curAnim].framerate = fps;
		}
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		m_animCompleteDelegate = del;
	}

	// Drops the current animation, as when the sprite returns to a pool.
	public void Clear()
	{
		StopAnim();
		m_curAnim = -1;
	}

	protected virtual void Update()
	{
		if (!IsAnimating())
		{
			return;
		}
		UVAnimation anim = animations[m_curAnim];
		float now = Time.realtimeSinceStartup;
		m_frame += Mathf.Max(now - m_lastTime, 0f) * SpriteAnimationPump.timeScale * anim.framerate;
		m_lastTime = now;
		if (m_frame >= anim.frameCount)
		{
			m_animating = false;
			if (m_animCompleteDelegate != null)
			{
				m_animCompleteDelegate(this);
			}
		}
	}
}

public abstract class AutoSpriteBase : SpriteBase
{
	public int CurAnimIndex
	{
		get { return m_curAnim; }
	}

	public UVAnimation GetAnim(string name)
	{
		return FindAnim(name);
	}

	public UVAnimation GetCurAnim()
	{
		return m_curAnim < 0 ? null : animations[m_curAnim];
	}
}

public class PackedSprite : AutoSpriteBase
{
}

// Holds the speed of sprite animations: they run on time unscaled by Time.timeScale, times this timeScale.
public class SpriteAnimationPump : MonoBehaviour
{
	public static float timeScale = 1f;
}

// Keeps the sprites added to it (the original merges them into one mesh).
public class SpriteManager : MonoBehaviour
{
	public List<SpriteRoot> sprites = new List<SpriteRoot>();

	public SpriteRoot AddSprite(GameObject go)
	{
		SpriteRoot sprite = go.GetComponent<SpriteRoot>();
		if (sprite != null)
		{
			AddSprite(sprite);
		}
		return sprite;
	}

	public void AddSprite(SpriteRoot sprite)
	{
		if (!sprites.Contains(sprite))
		{
			sprites.Add(sprite);
		}
	}
}

public class SpriteText : MonoBehaviour
{
	public TextAsset font;
	public float characterSize = 1f;
	float m_characterSpacing = 1f;
	string m_text = "";

	public string Text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}

	public float CharacterSpacing
	{
		get { return m_characterSpacing; }
		set { m_characterSpacing = value; }
	}

	void Awake()
	{
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}
}
