using UnityEngine;

/// <summary>
/// The battle's pause plane, opened by UIButtonManager.Pause_Press. GamePlaneManager turns its
/// buttons into the calls below; self is null while it is closed.
/// </summary>
public class Pause : GamePlaneManager
{
	public static Pause self;

	private readonly string[] settingKey = {"isMusicOff", "isSoundOff"};

	/// <summary>
	/// The plane opens without an animation, so the end-of-opening call that freezes time is made
	/// at once.
	/// </summary>
	protected override void Start()
	{
		self = this;
		base.Start();
		UIButtonManager.ubm.CompleteAnim();
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	/// <summary>
	/// Time comes back first, so CompleteAnim sees the game running and restores music and touch.
	/// </summary>
	protected override void ContinueFunction()
	{
		StaticFunctions.BackTimeScale();
		Global.isPaused = false;
		UIButtonManager.ubm.RemoveCollider();
		UIButtonManager.ubm.CompleteAnim();
		CloseThisPlane();
	}

	/// <summary>
	/// Flips music (0) or sound (1) as the settings plane does. Music stays paused until the game
	/// continues, when CompleteAnim starts it again unless it is off.
	/// </summary>
	protected override void PlaySoundFunction(int index)
	{
		int changeValue = PlayerPrefs.GetInt(settingKey[index]) == 0 ? 1 : 0;
		PlayerPrefs.SetInt(settingKey[index], changeValue);
		if (index == 1)
		{
			NGUITools.soundVolume = changeValue == 0 ? 1 : 0;
		}
	}

	/// <summary>
	/// The button passes true while effects are on, so a press turns them off, and the next on.
	/// </summary>
	protected override void PlayEffectsFunction(bool play)
	{
		Global.isEffectsPause = play;
	}
}
