/*
 * Plays the sprite animation named after this object plus _CN when languageID is 1, otherwise plus
 * _EN.
 */
using UnityEngine;

public class Image : MonoBehaviour {
	public PackedSprite sprite;
	// Use this for initialization
	void Start () {
		if(sprite == null)
		{
			sprite = GetComponent<PackedSprite>();
		}
		if(Data.languageID == 1)
		{
			sprite.PlayAnim(gameObject.name +"_CN");
		}
		else
		{
			sprite.PlayAnim(gameObject.name +"_EN");
		}		
	}			
}
