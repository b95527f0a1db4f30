/*
 * Makes the object drift around its starting local position. Every randomRate seconds it picks a
 * random point within moveLength on each axis and moves toward that point at a constant speed.
 */
using UnityEngine;
using System;

public class EagleText : MonoBehaviour {

	public float moveLength;
	public float speed;
	public float randomRate;

	private Vector2 nextPath;
	private Vector2 centerPoint;

	private float timeTemp;

	// Use this for initialization
	void Start () {
		centerPoint = new Vector2(this.transform.localPosition.x,this.transform.localPosition.y);
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - timeTemp> randomRate){
			RandomPath();
			timeTemp = Time.time;
		}
		// Until the first pick nextPath is zero, so the object heads for the local origin.
		Vector3 moveRatioNormalized = new Vector3(nextPath.x - this.transform.localPosition.x,nextPath.y - this.transform.localPosition.y,0).normalized;
		this.transform.Translate(moveRatioNormalized*speed*Time.deltaTime);
	}

	private void RandomPath()
	{
		nextPath = new Vector2(centerPoint.x + UnityEngine.Random.Range(-moveLength,moveLength),
		                       centerPoint.y + UnityEngine.Random.Range(-moveLength,moveLength));
	}
}
