// Stand-in for spine-csharp's SkeletonData: the bones, slots and animations a skeleton is built from.
using System.Collections.Generic;

namespace Spine {
	public class SkeletonData {
		public string name;
		public List<BoneData> bones = new List<BoneData>(); // Parents come before their children.
		public List<SlotData> slots = new List<SlotData>();
		public List<Animation> animations = new List<Animation>();

		public List<Animation> Animations { get { return animations; } }

		/// <returns>May be null.</returns>
		public Animation FindAnimation (string animationName) {
			foreach (Animation animation in animations)
				if (animation.name == animationName) return animation;
			return null;
		}
	}
}
