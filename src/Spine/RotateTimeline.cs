/*
 * Keys one bone's rotation over time and moves the bone toward the keyed angle added to its setup
 * rotation. Angles are wrapped into -180 to 180 so the bone turns the short way, and alpha blends
 * the result with the current pose.
 */
using System.Collections.Generic;

namespace Spine {
	public class RotateTimeline : CurveTimeline {
		protected static int LAST_FRAME_TIME = -2;
		protected static int FRAME_VALUE = 1;

		internal int boneIndex;
		internal float[] frames; // time, value, ...

		public int BoneIndex {
			get {
				return boneIndex;
			}
			set {
				boneIndex = value;
			}
		}

		public float[] Frames {
			get {
				return frames;
			}
			set {
				frames = value;
			}
		}

		public RotateTimeline (int frameCount)
			: base(frameCount) {
			// Each key takes two floats, time then angle, so 3 keys take 6 slots and SetFrame(2,
			// ...) writes slots 4 and 5.
			frames = new float[frameCount << 1];
		}

		/** Sets the time and value of the specified keyframe. */
		public void SetFrame (int frameIndex, float time, float angle) {
			frameIndex <<= 1;
			frames[frameIndex] = time;
			frames[frameIndex + 1] = angle;
		}

		/** Sets the value for the specified time. */
		override public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones[boneIndex];

			if (time >= frames[frames.Length - 2]) { // Time is after last frame.
				float amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
				while (amount > 180)
					amount -= 360;
				while (amount < -180)
					amount += 360;
				bone.rotation += amount * alpha;
				return;
			}

			// Interpolate between the last frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 2);
			// frameIndex is the time slot of the key after time, so the previous key's angle is
			// one slot before it and its time two slots before.
			float lastFrameValue = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			// Example: previous key at 1, next at 2, time 1.25 gives 1 - (-0.75 / -1) = 0.25.
			float percent = 1 - (time - frameTime) / (frames[frameIndex + LAST_FRAME_TIME] - frameTime);
			percent = GetCurvePercent((frameIndex >> 1) - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			// Wrapping makes a step from 170 to -170 a 20-degree turn rather than -340.
			float amount2 = frames[frameIndex + FRAME_VALUE] - lastFrameValue;
			while (amount2 > 180)
				amount2 -= 360;
			while (amount2 < -180)
				amount2 += 360;
			amount2 = bone.data.rotation + (lastFrameValue + amount2 * percent) - bone.rotation;
			while (amount2 > 180)
				amount2 -= 360;
			while (amount2 < -180)
				amount2 += 360;
			// Alpha 1 applies the whole change and 0.5 applies half of it.
			bone.rotation += amount2 * alpha;
		}
	}
}
