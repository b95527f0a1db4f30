/*
 * Plays the sprite's first animation when the object is clicked, or after a random 3 to 9 second
 * wait, and skips either trigger while an animation is already playing; the completion callback
 * then stops the animation and clears itself.
 */
using UnityEngine;
using System.Collections;

public class Home : MonoBehaviour
{
	public PackedSprite sprite;
	
	// Use this for initialization
	void Start () 
	{
		Vector3 trans_pos = transform.position;
		// Derives z from height relative to topY, so y 2 below topY gives z -0.002.
		trans_pos.z = (transform.position.y - StaticFunctions.topY) * 0.001f;
		transform.position = trans_pos;		
	
		StartCoroutine(RandomPlayAnim());
	}
	
	// Update is called once per frame
	void Update () {	
		if(Input.GetMouseButtonDown(0))
		{
			SetAnimState();
		}
	}
	
	void SetAnimState()
	{
		Ray ray;
		RaycastHit hit = new RaycastHit();
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Only colliders on layer 14 within 100 units count.
		if (Physics.Raycast(ray.origin, ray.direction, out hit, 100, 1 << 14)) 
		{
			if(hit.collider.gameObject == gameObject && !sprite.IsAnimating())
			{
				sprite.PlayAnim(0);
				sprite.SetAnimCompleteDelegate(AnimComplete);
			}
		}
	}
	
	IEnumerator RandomPlayAnim()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(3,10));
			if(!sprite.IsAnimating())
			{
				sprite.PlayAnim(0);
				sprite.SetAnimCompleteDelegate(AnimComplete);
			}
		}
	}
	
	void AnimComplete(SpriteBase sb)
	{				
		sb.StopAnim();
		sb.SetAnimCompleteDelegate(null);	
	}		
}
