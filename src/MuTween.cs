using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One tween on the object it is added to. After "delay" seconds it takes the position ("position",
/// "x", "y", "z"; world space unless "islocal"), the local scale ("scale", "x"...), the rotation angles
/// ("rotation", "x"...) or a number ("from", "to") to the target in "time" seconds (1 by default) or at
/// "speed" units a second, eased by "easetype" (easeOutExpo by default). MoveBy and MoveAdd move by
/// "x", "y", "z" instead. "onupdate" gets each value of a ValueTo and "oncomplete" runs at the end; each
/// is a delegate or a method name sent to the object, or to "onupdatetarget"/"oncompletetarget" with
/// "oncompleteparams". "looptype" loop starts over and pingPong turns back, both without an end.
/// "ignoretimescale" runs on real time. Keys may be written in any case. A tween that starts while
/// another of its kind is moving the same object stops that one, except for ValueTo.
/// </summary>
public class MuTween : MonoBehaviour {
	public MethodType type;
	private Hashtable args;
	private MuEaseType easeType = MuEaseType.easeOutExpo;
	private LoopType loopType = LoopType.none;
	private bool isLocal, ignoreTimeScale, isRunning, isStopped, isReverse;
	private float elapsed, duration, lastRealTime;
	private float fromValue, toValue;
	private Vector3 fromVector, toVector;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i].ToString().ToLower()] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch<MuTween>(target, args, MethodType.MoveTo);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch<MuTween>(target, args, MethodType.ScaleTo);
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Launch<MuTween>(target, args, MethodType.RotateTo);
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		Launch<MuTween>(target, args, MethodType.ValueTo);
	}

	public static void Stop(GameObject target) {
		Halt<MuTween>(target, null, false);
	}

	public static void Stop(GameObject target, MethodType type) {
		Halt<MuTween>(target, type, false);
	}

	/// <summary>
	/// T is the tween class the caller's kit adds, so each kit finds and stops only its own tweens.
	/// </summary>
	protected static void Launch<T>(GameObject target, Hashtable args, MethodType type) where T : MuTween {
		T tween = target.AddComponent<T>();
		tween.type = type;
		tween.args = args;
		if (args.Contains("easetype")) {
			tween.easeType = (MuEaseType)Enum.Parse(typeof(MuEaseType), args["easetype"].ToString(), true);
		}
		if (args.Contains("looptype")) {
			tween.loopType = (LoopType)Enum.Parse(typeof(LoopType), args["looptype"].ToString(), true);
		}
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.elapsed = -Number("delay", args, 0);
		tween.lastRealTime = Time.realtimeSinceStartup;
	}

	protected static void Halt<T>(GameObject target, MethodType? type, bool includeChildren) where T : MuTween {
		foreach (MuTween tween in target.GetComponents<MuTween>()) {
			if (tween.GetType() == typeof(T) && (type == null || tween.type == type)) {
				tween.Remove();
			}
		}
		if (includeChildren) {
			foreach (Transform child in target.transform) {
				Halt<T>(child.gameObject, type, true);
			}
		}
	}

	void Update() {
		if (isStopped) {
			return;
		}
		if (ignoreTimeScale) {
			elapsed += Time.realtimeSinceStartup - lastRealTime;
			lastRealTime = Time.realtimeSinceStartup;
		} else {
			elapsed += Time.deltaTime;
		}
		if (elapsed < 0) {
			return;
		}
		if (!isRunning) {
			Begin();
		}
		if (elapsed < duration) {
			Apply(Percent());
			return;
		}
		if (loopType == LoopType.none) {
			Apply(1);
			Remove();
			Call("oncomplete", "oncompletetarget", args["oncompleteparams"]);
			return;
		}
		elapsed = duration > 0 ? elapsed % duration : 0;
		if (loopType == LoopType.pingPong) {
			isReverse = !isReverse;
		}
		Apply(Percent());
	}

	/// <summary>
	/// The share of the way along, counted back from the end while a pingPong returns. A zero-length
	/// tween is always at its end.
	/// </summary>
	private float Percent() {
		float percent = duration > 0 ? elapsed / duration : 1;
		return isReverse ? 1 - percent : percent;
	}

	/// <summary>
	/// Reads where the object is when the delay is over, so tweens queued by delay chain on.
	/// </summary>
	private void Begin() {
		isRunning = true;
		if (type != MethodType.ValueTo) {
			foreach (MuTween other in GetComponents<MuTween>()) {
				if (other != this && other.isRunning && other.type == type && other.GetType() == GetType()) {
					other.Remove();
				}
			}
		}
		float distance;
		switch (type) {
			case MethodType.ValueTo:
				fromValue = Number("from", args, 0);
				toValue = Number("to", args, 0);
				distance = Mathf.Abs(toValue - fromValue);
				break;
			case MethodType.ScaleTo:
				fromVector = transform.localScale;
				toVector = Target(fromVector, "scale");
				distance = Vector3.Distance(fromVector, toVector);
				break;
			case MethodType.RotateTo:
				fromVector = isLocal ? transform.localEulerAngles : transform.eulerAngles;
				toVector = Target(fromVector, "rotation");
				distance = Vector3.Distance(fromVector, toVector);
				break;
			case MethodType.MoveTo:
				fromVector = Position;
				toVector = Target(fromVector, "position");
				distance = Vector3.Distance(fromVector, toVector);
				break;
			default:
				fromVector = Position;
				toVector = fromVector + Target(Vector3.zero, "amount");
				distance = Vector3.Distance(fromVector, toVector);
				break;
		}
		duration = args.Contains("speed") ? distance / Number("speed", args, 1) : Number("time", args, 1);
	}

	private void Apply(float percent) {
		float eased = Ease(easeType, percent);
		Vector3 vector = fromVector + (toVector - fromVector) * eased;
		switch (type) {
			case MethodType.ValueTo:
				Call("onupdate", "onupdatetarget", fromValue + (toValue - fromValue) * eased);
				break;
			case MethodType.ScaleTo:
				transform.localScale = vector;
				break;
			case MethodType.RotateTo:
				if (isLocal) {
					transform.localEulerAngles = vector;
				} else {
					transform.eulerAngles = vector;
				}
				break;
			default:
				Position = vector;
				break;
		}
	}

	private void Remove() {
		isStopped = true;
		Destroy(this);
	}

	private void Call(string key, string targetKey, object value) {
		object handler = args[key];
		if (handler == null) {
			return;
		}
		if (handler is Action) {
			((Action)handler)();
		} else if (handler is Action<float>) {
			((Action<float>)handler)((float)value);
		} else {
			GameObject receiver = args[targetKey] as GameObject ?? gameObject;
			receiver.SendMessage(handler.ToString(), value, SendMessageOptions.DontRequireReceiver);
		}
	}

	private Vector3 Position {
		get {
			return isLocal ? transform.localPosition : transform.position;
		}
		set {
			if (isLocal) {
				transform.localPosition = value;
			} else {
				transform.position = value;
			}
		}
	}

	private Vector3 Target(Vector3 vector, string key) {
		if (args.Contains(key)) {
			vector = (Vector3)args[key];
		}
		vector.x = Number("x", args, vector.x);
		vector.y = Number("y", args, vector.y);
		vector.z = Number("z", args, vector.z);
		return vector;
	}

	private static float Number(string key, Hashtable args, float defaultValue) {
		return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	/// <summary>
	/// Maps the share of the time gone (0 to 1) to the share of the way gone; 0 gives 0 and 1 gives 1.
	/// spring overshoots by about a fifth near 0.4 and settles back, e.g. 0.4 gives 1.22.
	/// </summary>
	public static float Ease(MuEaseType easeType, float t) {
		switch (easeType) {
			case MuEaseType.linear:
				return t;
			case MuEaseType.easeOutQuad:
				return t * (2 - t);
			case MuEaseType.easeInCubic:
				return t * t * t;
			case MuEaseType.spring:
				return 1 - Mathf.Pow(1 - t, 3) * (float)Math.Cos(2.5 * Math.PI * t);
			default:
				return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		}
	}
}
