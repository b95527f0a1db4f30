// Stand-in for spine-csharp's AnimationStateData: the skeleton data an AnimationState plays from.
namespace Spine {
	public class AnimationStateData {
		internal SkeletonData skeletonData;

		public SkeletonData SkeletonData { get { return skeletonData; } }

		public AnimationStateData (SkeletonData skeletonData) {
			this.skeletonData = skeletonData;
		}
	}
}
