/*
 * Gives other code one public call that destroys the whole GameObject this sits on.
 */
using UnityEngine;

public class SelfFunction : MonoBehaviour {

	public void DestroySelf()
	{
		Destroy (gameObject);
	}
}
