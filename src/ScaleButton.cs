/*
 * Gives a UIButton press feedback: Awake defaults the button and target to this object, records
 * the original scale and registers Delegate, which enlarges the target on press and restores it on
 * release, move-off or tap.
 */
using UnityEngine;

public class ScaleButton : MonoBehaviour {
	public UIButton button;
	public Transform trToScale;
	private Vector3 orgScale;
	public float scaleWidthPer = 1.3f;
	public float scaleHeightPer = 1.3f;

	void Awake () {
		if (button == null) {
			button = GetComponent<UIButton>();
		}
		if (trToScale == null) {
			trToScale = transform;
		}
		orgScale = trToScale.localScale;
		button.AddInputDelegate(Delegate);
	}

	void Delegate (ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"), 1f);
			// Sets an absolute scale, not a multiple of orgScale.
			trToScale.localScale = new Vector3(scaleWidthPer, scaleHeightPer, 1);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) {
			trToScale.localScale = orgScale;		
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || 
		    ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			trToScale.localScale = orgScale;
		}
	}
}
