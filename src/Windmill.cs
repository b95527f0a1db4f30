/*
 * Places a windmill sprite at a depth based on its y, toggles its animation when the player clicks
 * it on layer 14, and pauses it while Time.timeScale is 0, resuming only if it was animating
 * before the pause.
 */
using UnityEngine;

public class Windmill : MonoBehaviour {
	public PackedSprite sprite;
	bool setGamePause;
	bool setGameOn;
	bool oldStatus;
	// Use this for initialization
	void Start () {
		Vector3 vec = transform.position;

			vec.z = (transform.position.y - StaticFunctions.topY)*0.001f;
			transform.position = vec;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)){
			SetAnimState();
		}
		if(Time.timeScale == 0 && !setGamePause){
			setGamePause = true;
			setGameOn = false;
			oldStatus = sprite.IsAnimating();
			sprite.PauseAnim();
		}
		// The two flags let each pause or resume transition act once instead of on every frame.
		if(Time.timeScale == StaticFunctions.lastTimeScale && !setGameOn){
			setGameOn = true;
			setGamePause = false;
			if(oldStatus==true)
				sprite.UnpauseAnim();
		}
	}
	void SetAnimState(){
		Ray ray;  
		RaycastHit hit;  
		hit = new RaycastHit();  
		ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast(ray.origin, ray.direction, out hit,100,1<<14) && hit.collider.gameObject == gameObject){
			if(sprite.IsAnimating()){
				sprite.PauseAnim();
			}else{
				sprite.UnpauseAnim();
			}
		}
	}
}
