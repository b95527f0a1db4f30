/*
 * Makes a sprite wander: RandomMove tweens it to a random x within 0.2 units of its start, facing
 * the way it walks, and ChangeFlag re-arms flag on arrival and picks the next target. Update
 * pauses the animation while Time.timeScale is 0 and resumes it at StaticFunctions.lastTimeScale.
 */
using UnityEngine;

public class Sheep : MonoBehaviour
{
	public float rateOfFly;
	
	private PackedSprite sprite;
	private Vector3 target = Vector3.zero;
	private Vector3 oriPos = Vector3.zero;
	private bool flag = false;
	private bool setGamePause = false;
	private bool setGameOn = false;
	private bool oldStatus;
	
	private void Start ()
	{
		flag = true;
		oriPos = transform.position;
		sprite = gameObject.GetComponent<PackedSprite>();
		RandomMove();
		Debug.Log ("Sheep:" + transform.position);
	}
	
	private void Update ()
	{
		if (Time.timeScale == 0 && !setGamePause)
		{
			setGamePause = true;
			setGameOn = false;
			// Remembers whether it was animating, so resuming only unpauses an animation that was
			// running.
			oldStatus = sprite.IsAnimating();
			sprite.PauseAnim();
		}

		// setGameOn starts false, so this branch runs on the first frame; oldStatus is false then,
		// so nothing is unpaused.
		if (Time.timeScale == StaticFunctions.lastTimeScale && !setGameOn) {
			setGameOn = true;
			setGamePause = false;
			if (oldStatus) {
				sprite.UnpauseAnim();
			}
		}
		
	}
	
	void RandomMove ()
	{
		if (flag)
		{
			flag = false;
			sprite.StopAnim();
			sprite.PlayAnim("SheepMove");
			target = new Vector3(Random.Range(oriPos.x - 0.2f, oriPos.x + 0.2f),transform.position.y,transform.position.z);
			if (transform.position.x > target.x) {
				transform.localScale = new Vector3(-1,1,1);
			} else {
				transform.localScale = new Vector3(1,1,1);
			}
			iTween.MoveTo(gameObject,iTween.Hash("position",target,"speed",0.05f,"easetype","linear","OnComplete","ChangeFlag"));
		}
	}
	
	void ChangeFlag ()
	{
		flag = true;
		RandomMove();
	}

}
