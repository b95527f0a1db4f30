// Stands in for NGUI 3.x widgets: UIRect (+AnchorPoint), UIWidget, UILabel, UISprite, UITexture, UIAtlas.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		internal UIWidget targetWidget;
		internal Camera targetCamera;

		// relative: 0 = target's left/bottom edge, 1 = its right/top edge; absolute: offset in pixels.
		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = (int)System.Math.Floor(absolute + 0.5f);
		}

		internal float Edge(bool horizontal)
		{
			Vector3 c = target.position;
			float half = 0f;
			if (targetWidget != null)
				half = (horizontal ? targetWidget.width : targetWidget.height) * 0.5f;
			else if (targetCamera != null)
				half = horizontal ? targetCamera.orthographicSize * Screen.width / Screen.height : targetCamera.orthographicSize;
			float center = horizontal ? c.x : c.y;
			return center - half + 2f * half * relative + absolute;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public Transform cachedTransform
	{
		get { return transform; }
	}

	// Looks up what each anchor target is (a widget or a camera) for UpdateAnchors.
	public void ResetAnchors()
	{
		foreach (AnchorPoint a in new AnchorPoint[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
		{
			a.targetWidget = a.target != null ? a.target.GetComponent<UIWidget>() : null;
			a.targetCamera = a.target != null ? a.target.GetComponent<Camera>() : null;
		}
	}

	public abstract void UpdateAnchors();
}

public class UIWidget : UIRect
{
	public int width = 100;
	public int height = 100;

	// Places each anchored edge on its target (positions in world space, sizes in the same units); unanchored edges keep their place.
	public override void UpdateAnchors()
	{
		Vector3 pos = cachedTransform.position;
		float l = pos.x - width * 0.5f, r = pos.x + width * 0.5f;
		float b = pos.y - height * 0.5f, t = pos.y + height * 0.5f;
		if (leftAnchor.target != null) l = leftAnchor.Edge(true);
		if (rightAnchor.target != null) r = rightAnchor.Edge(true);
		if (bottomAnchor.target != null) b = bottomAnchor.Edge(false);
		if (topAnchor.target != null) t = topAnchor.Edge(false);
		width = (int)System.Math.Round(r - l);
		height = (int)System.Math.Round(t - b);
		cachedTransform.position = new Vector3((l + r) * 0.5f, (b + t) * 0.5f, pos.z);
	}

	// Snaps the widget to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	// A texture is pixel-perfect at its own size.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
	}
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;

	public Texture texture
	{
		get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
	}
}
