// Stand-in for spine-csharp's EventTimeline: events keyed at times of an animation, fired as the track passes them.
using System.Collections.Generic;

namespace Spine {
	public class EventTimeline : Timeline {
		float[] times;
		Event[] events;

		public EventTimeline (int frameCount) {
			times = new float[frameCount];
			events = new Event[frameCount];
		}

		public void SetFrame (int frameIndex, float time, Event e) {
			times[frameIndex] = time;
			events[frameIndex] = e;
		}

		/// <summary>Adds the events keyed after lastTime up to time. A looping animation that wrapped round (time below
		/// lastTime) passed the keys after lastTime and those up to time. A new track starts at lastTime -1.</summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha) {
			if (firedEvents == null) return;
			bool wrapped = time < lastTime;
			for (int i = 0; i < times.Length; i++) {
				bool afterLast = times[i] > lastTime, upToNow = times[i] <= time;
				if (wrapped ? afterLast || upToNow : afterLast && upToNow) firedEvents.Add(events[i]);
			}
		}
	}
}
