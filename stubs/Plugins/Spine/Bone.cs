// Stand-in for spine-csharp's Bone: the local pose of one bone and its transform in skeleton space.
using System;

namespace Spine {
	public class Bone {
		public BoneData data;
		public Bone parent;
		public float x, y, rotation, scaleX, scaleY;
		public float worldX, worldY, worldRotation, worldScaleX, worldScaleY;
		float m00, m01, m10, m11;

		public Bone (BoneData data, Bone parent) {
			this.data = data;
			this.parent = parent;
			SetToSetupPose();
		}

		/// <summary>Computes the world transform from the local pose and the parent's world transform.</summary>
		public void UpdateWorldTransform (bool flipX, bool flipY) {
			if (parent != null) {
				worldX = x * parent.m00 + y * parent.m01 + parent.worldX;
				worldY = x * parent.m10 + y * parent.m11 + parent.worldY;
				worldScaleX = parent.worldScaleX * scaleX;
				worldScaleY = parent.worldScaleY * scaleY;
				worldRotation = parent.worldRotation + rotation;
			} else {
				worldX = flipX ? -x : x;
				worldY = flipY ? -y : y;
				worldScaleX = scaleX;
				worldScaleY = scaleY;
				worldRotation = rotation;
			}
			double radians = worldRotation * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			m00 = cos * worldScaleX;
			m10 = sin * worldScaleX;
			m01 = -sin * worldScaleY;
			m11 = cos * worldScaleY;
			if (flipX) {
				m00 = -m00;
				m01 = -m01;
			}
			if (flipY) {
				m10 = -m10;
				m11 = -m11;
			}
		}

		public void SetToSetupPose () {
			x = data.x;
			y = data.y;
			rotation = data.rotation;
			scaleX = data.scaleX;
			scaleY = data.scaleY;
		}
	}
}
