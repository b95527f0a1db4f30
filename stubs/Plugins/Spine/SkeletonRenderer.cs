// Stand-in for spine-unity's SkeletonRenderer: builds the Skeleton of its SkeletonDataAsset (drawing is not done here).
using Spine;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour {
	public SkeletonDataAsset skeletonDataAsset;
	public Skeleton skeleton;

	/// <summary>Built at once, so scripts on the same object can read the skeleton in their own Awake.</summary>
	public SkeletonRenderer () {
		Reset();
	}

	/// <summary>Without an asset the skeleton is empty: no bones, slots or animations.</summary>
	public virtual void Reset () {
		skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
	}

	public virtual void Awake () {
		if (skeletonDataAsset != null) Reset();
	}
}
