/*
 * Sets a game mode button's look and input from four integer states, building animation names from
 * the GameObject name plus a state and language suffix.
 */
using UnityEngine;

public class GameModeButton : MonoBehaviour {

	public PackedSprite sprite;
	IUIObject control;

	// Use this for initialization
	void Start () {
		// With several children, the last child's PackedSprite wins, and a last child without one
		// leaves sprite null.
		foreach (Transform transform in base.transform)
		{ 
			sprite = transform.GetComponent<PackedSprite>();
		}
		control = (IUIObject)GetComponent(typeof(IUIObject));
		sprite.PlayAnim(gameObject.name + "_Normal_CN");

	}

	public void SetButtonStatus(int status)
	{

		switch (status)
		{
			case 0: //0为隐藏
				control.controlIsEnabled = false;
				sprite.Hide(true);
				break;
			case 1://1为可用
				sprite.Hide(false);
				control.controlIsEnabled = true;
				// languageID 1 selects the _CN animations and any other value selects _EN; status
				// values outside 0 to 3 change nothing.
				if (Data.languageID == 1)
				{
					sprite.PlayAnim(gameObject.name + "_Normal_CN");
				}
				else
				{
					sprite.PlayAnim(gameObject.name + "_Normal_EN");
				}
				break;
			case 2://2为激活
				sprite.Hide(false);
				control.controlIsEnabled = true;
				if (Data.languageID == 1)
				{
					sprite.PlayAnim(gameObject.name + "_Active_CN");
				}
				else
				{
					sprite.PlayAnim(gameObject.name + "_Active_EN");
				}
				break;
			case 3://3为锁定
				sprite.Hide(false);
				sprite.PlayAnim("Locked");
				control.controlIsEnabled = false;
				break;
		}
	}

	void OnDisable()
	{
		sprite.Clear();
	}
}
