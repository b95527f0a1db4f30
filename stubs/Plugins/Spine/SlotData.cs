// Stand-in for spine-csharp's SlotData: the setup colour and attachment of one slot.
namespace Spine {
	public class SlotData {
		public string name;
		public BoneData boneData;
		public float r = 1, g = 1, b = 1, a = 1;
		public string attachmentName;

		public SlotData (string name, BoneData boneData) {
			this.name = name;
			this.boneData = boneData;
		}
	}
}
