// Stand-in for spine-csharp's Slot: the current colour and attachment drawn on a bone.
namespace Spine {
	public class Slot {
		public SlotData data;
		public Bone bone;
		public float r, g, b, a;
		public string attachmentName;

		public Slot (SlotData data, Bone bone) {
			this.data = data;
			this.bone = bone;
			SetToSetupPose();
		}

		public void SetToSetupPose () {
			r = data.r;
			g = data.g;
			b = data.b;
			a = data.a;
			attachmentName = data.attachmentName;
		}
	}
}
