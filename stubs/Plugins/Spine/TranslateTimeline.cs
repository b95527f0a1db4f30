// Stand-in for spine-csharp's TranslateTimeline: keyed bone offsets from the setup position.
using System.Collections.Generic;

namespace Spine {
	public class TranslateTimeline : CurveTimeline {
		protected const int LAST_FRAME_TIME = -3;
		protected const int FRAME_X = 1;
		protected const int FRAME_Y = 2;

		internal int boneIndex;
		/// <summary>
		/// Only this internal field fills the frames in this stub, unlike spine-csharp, whose
		/// TranslateTimeline has a public SetFrame taking time, x and y.
		/// </summary>
		internal float[] frames; // time, x, y, ...


		public TranslateTimeline (int frameCount)
			: base(frameCount) {
			frames = new float[frameCount * 3];
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones[boneIndex];
			float x, y;
			if (time >= frames[frames.Length - 3]) { // Time is after last frame.
				x = frames[frames.Length - 2];
				y = frames[frames.Length - 1];
			} else {
				int frameIndex = Animation.binarySearch(frames, time, 3);
				float prevFrameX = frames[frameIndex - 2];
				float prevFrameY = frames[frameIndex - 1];
				float frameTime = frames[frameIndex];
				float percent = 1 - (time - frameTime) / (frames[frameIndex + LAST_FRAME_TIME] - frameTime);
				percent = GetCurvePercent(frameIndex / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));
				x = prevFrameX + (frames[frameIndex + FRAME_X] - prevFrameX) * percent;
				y = prevFrameY + (frames[frameIndex + FRAME_Y] - prevFrameY) * percent;
			}
			bone.x += (bone.data.x + x - bone.x) * alpha;
			bone.y += (bone.data.y + y - bone.y) * alpha;
		}
	}
}
