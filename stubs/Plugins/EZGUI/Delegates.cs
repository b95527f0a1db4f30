// Stands in for EZ GUI / SpriteManager 2: the delegates, the pointer record and the interfaces the scripts use.
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate void AnimCompleteDelegate(SpriteBase sprite);

public delegate void ItemSnappedDelegate(IUIListObject item);

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		RELEASE_OUTSIDE,
		DRAG
	}

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
}

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	object Data { get; set; }
}

public interface IUIListObject : IUIObject
{
}

public interface ISpriteMesh
{
	Material material { get; set; }
}
