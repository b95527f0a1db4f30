// Stand-in for spine-unity's SkeletonDataAsset: the asset holding a skeleton's data (its JSON and atlas are not read here).
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject {
	public SkeletonData skeletonData;

	/// <summary>An asset given no data holds an empty skeleton named after it.</summary>
	public SkeletonData GetSkeletonData (bool quiet) {
		if (skeletonData == null) {
			skeletonData = new SkeletonData();
			skeletonData.name = name;
		}
		return skeletonData;
	}
}
