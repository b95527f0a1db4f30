/*
 * Sets up a gem shop button: Init enables it, names the object after the gem count, plays that
 * count's sprite animation and an optional tip, and keeps the callback that Press invokes with the
 * count.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour {
	public UIButton control;
	public PackedSprite spriteNumber;
	public PackedSprite spriteDisable;
	public PackedSprite spriteTip;

	private int gemNumber;
	private System.Action<int> action;

	public void Init (System.Action<int> _action, int _gemNumber, string tip) {
		SetStatus(true);

		gemNumber = _gemNumber;
		gameObject.name = gemNumber.ToString();
		
		spriteNumber.PlayAnim(gameObject.name);
		if (tip != null)
		{
			spriteTip.Hide(false);
			spriteTip.PlayAnim(tip);
		}
		else
		{
			spriteTip.Hide(true);
		}

		if (_action != null) {
			action = _action;
		} else {
			action = null;
		}
	}
	
	void Press ()
	{
		if (action != null) {
			action (gemNumber);
		}
	}

	public void SetStatus(bool b)
	{
		// true hides the disabled overlay and enables input; false does the reverse.
		spriteDisable.Hide(b);
		control.controlIsEnabled = b;
	}
}
