/*
 * Replays the sprite's first animation forever, alternating waits of 3 and 1.5 seconds; smokeSum
 * is even before the first wait, so the sequence starts with 3.
 */
using UnityEngine;
using System.Collections;

public class SmokeText : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine(SmokeControl());
	}
	
	IEnumerator SmokeControl ()
	{
		PackedSprite smokeSprite = GetComponent<PackedSprite>();
		int smokeSum = 0;
		float waitSeconds = 0;
		while (true)
		{
			if (smokeSum%2 == 0) {
				waitSeconds = 3;
			} else {
				waitSeconds = 1.5f;
			}
			yield return new WaitForSeconds(waitSeconds);
			smokeSum ++;
			smokeSprite.PlayAnim(0);
			yield return null;
		}
	}
}
