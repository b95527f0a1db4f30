// Stand-in for spine-csharp's Event: an event keyed in an animation, passed to AnimationState.Event.
namespace Spine {
	public class Event {
		public string Name { get; private set; }

		public Event (string name) {
			Name = name;
		}

		override public string ToString () {
			return Name;
		}
	}
}
