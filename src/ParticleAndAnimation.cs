/*
 * Plays every ParticleSystem and legacy Animation under this object once when it starts; the two
 * context-menu commands replay them all, either looping or once.
 */
using UnityEngine;

public class ParticleAndAnimation : MonoBehaviour {
	void Start () {
		PlayOnce();
	}

	[ContextMenu("Play Loop")]
	public void PlayLoop(){
		// Passing true also collects components on inactive children.
		ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var item in particles) {
			item.loop = true;
			item.Play();
		}
		Animation[] animations = this.GetComponentsInChildren<Animation>(true);
		foreach (var item in animations) {
			item.wrapMode = WrapMode.Loop;
			item.Play();
		}
	}
	[ContextMenu("Play Once")]
	public void PlayOnce(){
		ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var item in particles) {
			item.loop = false;
			item.Play();
		}
		Animation[] animations = this.GetComponentsInChildren<Animation>(true);
		foreach (var item in animations) {
			item.wrapMode = WrapMode.Once;
			item.Play();
		}
	}
}
