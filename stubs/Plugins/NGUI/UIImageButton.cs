// Stands in for NGUI 3.x buttons: UIImageButton and NGUIButton (the project's name for NGUI's UIButton).
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string disabledSprite;
	bool mEnabled = true;

	// A disabled button shows its disabled sprite and its collider stops taking touches.
	public bool isEnabled
	{
		get
		{
			return mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			if (target != null)
				target.spriteName = value ? normalSprite : disabledSprite;
		}
	}
}

// The scripts only hold it in fields.
public class NGUIButton : MonoBehaviour
{
}
