// Stand-in for spine-unity's SkeletonAnimation: a SkeletonRenderer whose AnimationState advances each frame.
using Spine;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer {
	public bool loop;
	public float timeScale = 1;
	public Spine.AnimationState state;
	string _animationName;

	/// <summary>Setting a name plays it on track 0 now; Reset plays it again on the new state.</summary>
	public string AnimationName {
		get {
			TrackEntry entry = state == null ? null : state.GetCurrent(0);
			return entry == null ? _animationName : entry.Animation.Name;
		}
		set {
			_animationName = value;
			if (state != null && !string.IsNullOrEmpty(value)) state.SetAnimation(0, value, loop);
		}
	}

	public override void Reset () {
		base.Reset();
		state = new Spine.AnimationState(new AnimationStateData(skeleton.Data));
		if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
	}

	/// <summary>The state built with the object plays the name given in the prefab.</summary>
	public override void Awake () {
		base.Awake();
		if (state.GetCurrent(0) == null && !string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
	}

	public virtual void Update () {
		state.Update(Time.deltaTime * timeScale);
		state.Apply(skeleton);
		skeleton.UpdateWorldTransform();
	}
}
