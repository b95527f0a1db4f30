/*
 * Shows one monster preview: the level picks the background frame and the name picks the monster
 * animation.
 */
using UnityEngine;

public class PreviewMonsterBox : MonoBehaviour {

	public PackedSprite monsterPs;
	public PackedSprite monsterBgPs;

	public string monsterName;

	public void Init(string name, int showLevel){
		monsterName = name;
		monsterBgPs.PlayAnim(showLevel);
		monsterPs.PlayAnim (name);
	}
}
