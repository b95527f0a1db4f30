/*
 * Plays the named animation on the image sprite, and the matching _CN or _EN text animation on the
 * text sprite.
 */
using UnityEngine;

public class BranchTower : MonoBehaviour {
	public SpriteManager SM ;

	public PackedSprite spriteImage ;
	public PackedSprite spriteText ;

	public void Init (string name) {
		string language = (Data.languageID == (int)Language.Chinese) ? "_CN" : "_EN";
		spriteImage.PlayAnim (name);
		spriteText.PlayAnim (name + "_text" + language);
	}
}
