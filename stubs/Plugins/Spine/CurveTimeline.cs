// Stand-in for spine-csharp's CurveTimeline: a keyed timeline whose segments ease linearly, stepped or by a bezier.
using System.Collections.Generic;

namespace Spine {
	abstract public class CurveTimeline : Timeline {
		const float LINEAR = 0, STEPPED = 1, BEZIER = 2;
		float[] curves; // type, cx1, cy1, cx2, cy2 for each segment between two frames.

		public CurveTimeline (int frameCount) {
			curves = new float[(frameCount - 1) * 5];
		}

		abstract public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);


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
