// Stand-in for spine-csharp's BoneData: the setup pose of one bone.
namespace Spine {
	public class BoneData {
		public BoneData parent;
		public string name;
		public float x, y, rotation, scaleX = 1, scaleY = 1;

		public BoneData (string name, BoneData parent) {
			this.name = name;
			this.parent = parent;
		}
	}
}
