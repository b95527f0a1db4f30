// Stand-in for spine-csharp's AnimationState: plays one animation per track and reports start, end, complete and events.
using System.Collections.Generic;

namespace Spine {
	/// <summary>
	/// Start fires when SetAnimation puts an entry on a track, End when the entry is replaced or, for a
	/// non-looping one, right after it completes (the entry stays current, holding its last pose).
	/// Complete fires on each pass through the animation; a zero-length looping one completes on every
	/// Apply that follows a step forward in time.
	/// </summary>
	public class AnimationState {
		public delegate void StartEndDelegate (AnimationState state, int trackIndex);
		public delegate void EventDelegate (AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		AnimationStateData data;
		List<TrackEntry> tracks = new List<TrackEntry>();
		List<Event> events = new List<Event>();
		float timeScale = 1;

		public AnimationStateData Data { get { return data; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		public AnimationState (AnimationStateData data) {
			this.data = data;
		}

		public void Update (float delta) {
			delta *= timeScale;
			foreach (TrackEntry entry in tracks)
				if (entry != null) entry.time += delta * entry.timeScale;
		}

		/// <summary>Callbacks may set animations, so each track is read again after them.</summary>
		public void Apply (Skeleton skeleton) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks[i];
				if (entry == null) continue;
				float duration = entry.animation.duration;
				events.Clear();
				entry.animation.Apply(skeleton, entry.lastTime, entry.time, entry.loop, events);
				foreach (Event e in events.ToArray())
					if (Event != null) Event(this, i, e);

				bool complete;
				if (entry.loop)
					complete = duration == 0 ? entry.time > entry.lastTime : (int)(entry.time / duration) > (int)(System.Math.Max(entry.lastTime, 0) / duration);
				else
					complete = entry.lastTime < duration && entry.time >= duration;
				entry.lastTime = entry.time;
				if (!complete) continue;
				entry.loopCount = duration == 0 ? entry.loopCount + 1 : (int)(entry.time / duration);
				if (Complete != null) Complete(this, i, entry.loopCount);
				if (!entry.loop && tracks[i] == entry) EndEntry(i, entry);
			}
		}

		/// <returns>May be null.</returns>
		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>A name the skeleton data does not hold plays as an empty animation of zero length.</summary>
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null) animation = new Animation(animationName, new List<Timeline>(), 0);
			return SetAnimation(trackIndex, animation, loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			TrackEntry current = tracks[trackIndex];
			if (current != null) EndEntry(trackIndex, current);
			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.loop = loop;
			tracks[trackIndex] = entry;
			if (Start != null) Start(this, trackIndex);
			return entry;
		}

		void EndEntry (int trackIndex, TrackEntry entry) {
			if (entry.ended) return;
			entry.ended = true;
			if (End != null) End(this, trackIndex);
		}
	}
}
