// Stand-in for spine-csharp's TrackEntry: one animation playing on a track of an AnimationState.
namespace Spine {
	public class TrackEntry {
		internal Animation animation;
		internal bool loop, ended;
		internal float time, lastTime = -1;
		internal int loopCount;
		public float timeScale = 1;

		public Animation Animation { get { return animation; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }

		override public string ToString () {
			return animation == null ? "<none>" : animation.name;
		}
	}
}
