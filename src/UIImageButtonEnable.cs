/*
 * Switches every UIImageButton under this object on or off together, using target as the reference
 * state.
 */
using UnityEngine;

public class UIImageButtonEnable : MonoBehaviour {

	public UIImageButton target;

	public bool isEnabled
	{
		get
		{
			return target.isEnabled;
		}
		set
		{
			// When target already has the requested state, nothing changes.
			if (target.isEnabled != value)
			{
				UIImageButton [] arr = GetComponentsInChildren<UIImageButton>();
				foreach(UIImageButton btn in arr)
				{
					btn.isEnabled = value;
				}
			}
		}
	}

	void OnEnable()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UIImageButton>();
		}
	}
}
