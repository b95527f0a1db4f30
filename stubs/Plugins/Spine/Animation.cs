// Stand-in for spine-csharp's Animation: named timelines applied to a skeleton over a duration.
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		public string name;
		public List<Timeline> timelines;
		public float duration;

		public string Name { get { return name; } }

		public Animation (string name, List<Timeline> timelines, float duration) {
			this.name = name;
			this.timelines = timelines;
			this.duration = duration;
		}

		/// <summary>Poses the skeleton at time; a looping animation wraps both times into its duration.</summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events) {
			if (loop && duration != 0) {
				time %= duration;
				lastTime %= duration;
			}
			foreach (Timeline timeline in timelines)
				timeline.Apply(skeleton, lastTime, time, events, 1);
		}

		/// <summary>Frames are step floats long and start with their time; returns the index of the first frame
		/// after the first one whose time is greater than target. Times are ascending.</summary>
		internal static int binarySearch (float[] values, float target, int step) {
			int low = 1, high = values.Length / step - 1;
			while (low < high) {
				int middle = (low + high) >> 1;
				if (values[middle * step] > target)
					high = middle;
				else
					low = middle + 1;
			}
			return low * step;
		}
	}
}
