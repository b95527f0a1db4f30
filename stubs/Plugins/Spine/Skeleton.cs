// Stand-in for spine-csharp's Skeleton class: the posed bones and slots of one SkeletonData.
using System.Collections.Generic;

namespace Spine {
	public class Skeleton {
		public SkeletonData data;
		public List<Bone> bones = new List<Bone>();
		public List<Slot> slots = new List<Slot>();
		public bool flipX, flipY;

		public SkeletonData Data { get { return data; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }

		public Skeleton (SkeletonData data) {
			this.data = data;
			foreach (BoneData boneData in data.bones)
				bones.Add(new Bone(boneData, boneData.parent == null ? null : bones[data.bones.IndexOf(boneData.parent)]));
			foreach (SlotData slotData in data.slots)
				slots.Add(new Slot(slotData, bones[data.bones.IndexOf(slotData.boneData)]));
			UpdateWorldTransform();
		}

		/// <summary>Bones are in parent-first order, so each parent is done before its children.</summary>
		public void UpdateWorldTransform () {
			foreach (Bone bone in bones)
				bone.UpdateWorldTransform(flipX, flipY);
		}

		public void SetToSetupPose () {
			SetBonesToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetBonesToSetupPose () {
			foreach (Bone bone in bones)
				bone.SetToSetupPose();
		}

		public void SetSlotsToSetupPose () {
			foreach (Slot slot in slots)
				slot.SetToSetupPose();
		}

		/// <returns>May be null.</returns>
		public Bone FindBone (string boneName) {
			foreach (Bone bone in bones)
				if (bone.data.name == boneName) return bone;
			return null;
		}
	}
}
