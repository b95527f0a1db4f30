/*
 * Shows text, springs it upward by height over 0.7 seconds, then despawns itself to the pool.
 */
using UnityEngine;

public class DamageNum : MonoBehaviour {
	public TextMesh textMesh;

	public void ShowNum(string text, float height = 0.4f) {
		textMesh.text = text;
		iTween.MoveTo (gameObject, iTween.Hash ("y", transform.position.y + height, "time", 0.7f, "easetype", "spring", "oncomplete", "DestroySelf"));
	}

	void DestroySelf() {
		PI.PoolManager.Despawn (gameObject);
	}
}
