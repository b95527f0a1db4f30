// Stand-in for spine-csharp's CurveTimeline: a keyed timeline whose segments ease linearly, stepped or by a bezier.
using System.Collections.Generic;

namespace Spine {
	abstract public class CurveTimeline : Timeline {
		const float LINEAR = 0, STEPPED = 1, BEZIER = 2;
		float[] curves; // type, cx1, cy1, cx2, cy2 for each segment between two frames.

		public int FrameCount { get { return curves.Length / 5 + 1; } }

		public CurveTimeline (int frameCount) {
			curves = new float[(frameCount - 1) * 5];
		}

		abstract public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);

		public void SetStepped (int frameIndex) {
			curves[frameIndex * 5] = STEPPED;
		}

		/// <summary>The control points are in 0-1 of the segment's time and value, as between (0,0) and (1,1).</summary>
		public void SetCurve (int frameIndex, float cx1, float cy1, float cx2, float cy2) {
			int i = frameIndex * 5;
			curves[i] = BEZIER;
			curves[i + 1] = cx1;
			curves[i + 2] = cy1;
			curves[i + 3] = cx2;
			curves[i + 4] = cy2;
		}

		public float GetCurvePercent (int frameIndex, float percent) {
			int i = frameIndex * 5;
			float type = curves[i];
			if (type == LINEAR) return percent;
			if (type == STEPPED) return 0;
			// Finds the bezier parameter whose x is percent by halving, then returns its y.
			float low = 0, high = 1, t = percent;
			for (int n = 0; n < 20; n++) {
				t = (low + high) / 2;
				if (Bezier(t, curves[i + 1], curves[i + 3]) < percent)
					low = t;
				else
					high = t;
			}
			return Bezier(t, curves[i + 2], curves[i + 4]);
		}

		static float Bezier (float t, float p1, float p2) {
			float u = 1 - t;
			return 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t;
		}
	}
}
