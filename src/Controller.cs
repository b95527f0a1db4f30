/*
 * At random whole-second intervals, picks a random free grid index and sends DisappearWithVolution
 * to any tower placed there. It then reschedules itself.
 */
using UnityEngine;
using System.Collections;

public class Controller : MonoBehaviour {
	
	private float rateOfFly;
	private int rangeStart = 3;
	private int rangeEnd = 6;
	
	// Use this for initialization
	void Start () {
		// Both bounds are ints, so the maximum is exclusive and the wait is 3, 4 or 5 seconds.
		rateOfFly = Random.Range(rangeStart, rangeEnd);
		StartCoroutine(AppearVolution());
	}
	
	IEnumerator AppearVolution() {
		yield return new WaitForSeconds(rateOfFly);
		
		// Skip this pass if freeSpace is empty, since Range(0, 0) returns 0.
		if(PlaneGrid.freeSpace.Count > 0)
		{
			int randomNum = Random.Range(0, PlaneGrid.freeSpace.Count); // >= min && < max 
			int index = PlaneGrid.freeSpace[randomNum];
			GameObject go = null;
			if(Global.placedTower.TryGetValue( index, out go))
			{
				go.SendMessage("DisappearWithVolution", SendMessageOptions.DontRequireReceiver);
			}
		}
		rateOfFly	= Random.Range(rangeStart, rangeEnd);
		// Each pass starts a fresh coroutine rather than looping.
		StartCoroutine(AppearVolution());
	}
}
