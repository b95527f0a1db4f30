/*
 * Counts down a pre-wave button: CountDown tweens perc from 0 to 100 over the given time and
 * pulses the scale, and ButtonPress uses how far that tween has got to pay out gold and shorten
 * skill cooldowns.
 */
using UnityEngine;

public class PreButton : MonoBehaviour
{
	private int maxPreGold = 30;
	private int finalGold;
	private float perc;
	private float endTime;
	private Transform _transform;

	private void OnEnable()
	{
		_transform = transform;
		// The ping-pong scale tween can be stopped by OnDisable mid-pulse, so the scale is reset
		// each time the button is enabled.
		_transform.localScale = new Vector3(1f, 1f, 1f);
		perc = 0;
	}

	public void ButtonPress()
	{
		if (Global.isPaused) { return; }
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
		if (Global.isStart) {
			// The remaining time is cast to int, so 4.8 seconds left passes 4.
			TowerSkillButton.ReduceCoolingTime((int)(endTime - Time.time));
		}
		Director.instance.isShowPreButton = false;
		if (perc != 0) {
			// Earlier presses pay more: with perc 40, 30 * 60 * 0.01 gives 18 gold before the
			// addition.
			finalGold = (int)Mathf.Round(maxPreGold * (100 - perc) * 0.01f);

			int savageStoneAddition = 0;
			{
				int level = ChallengePlane.GetStoreLevel(ChallengePropName.SAVAGE_STONE);

				if (level > 0) {
					savageStoneAddition = (int)ChallengeInfo.info.prop7[level - 1].propertyValue;
				}
			}
			finalGold += savageStoneAddition;

			if (finalGold > 0 && Director.curWaveNum != 1 && Global.instance != null) {
				Global.instance.ProduceGears(finalGold, _transform.localPosition);
			}
		}
	}

	/// <summary>
	/// count down 
	/// </summary>
	/// <param name="_count">time</param>
	public void CountDown(float _count)
	{
		endTime = Time.time + _count;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", _count, "easetype", "linear", "onupdate", "OnUpdate"));
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.5f, "easetype", "linear", "looptype", "pingPong"));
	}

	private void OnUpdate(float newValue)
	{
		perc = newValue;
	}

	private void OnDisable()
	{
		iTween.Stop(gameObject);
	}
}
