using UnityEngine;

/// <summary>
/// A monster's life bar. Value is the life left, from 0 to 1, and is shown by the x scale of the
/// fill sprite, a child set in the prefab.
/// </summary>
public class MyLifeBar : MonoBehaviour
{
	public Transform fill;

	private float _value = 1f;
	public float Value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp01(value);
			if (fill != null)
			{
				fill.localScale = new Vector3(_value, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// The pooled monster comes back with a full bar.
	/// </summary>
	public void OnDespawn()
	{
		Value = 1f;
	}
}
