// Stand-in for the iTween tween kit: its calls hand on to the game's own MuTween, which does the tweening.
using System.Collections;
using UnityEngine;

public class iTween : MuTween {
	/// <summary>
	/// Only four ease types here; iTween's own enum has many more, such as easeInQuad and punch.
	/// </summary>
	public enum EaseType {
		linear,
		spring,
		easeOutQuad,
		easeInCubic
	}

	public static new void MoveTo(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.MoveTo);
	}

	public static void MoveBy(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.MoveBy);
	}

	public static void MoveAdd(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.MoveAdd);
	}

	public static new void ScaleTo(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.ScaleTo);
	}

	public static new void RotateTo(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.RotateTo);
	}

	public static new void ValueTo(GameObject target, Hashtable args) {
		Launch<iTween>(target, args, MethodType.ValueTo);
	}

	public static new void Stop(GameObject target) {
		Halt<iTween>(target, null, false);
	}

	public static void Stop(GameObject target, bool includechildren) {
		Halt<iTween>(target, null, includechildren);
	}
}
