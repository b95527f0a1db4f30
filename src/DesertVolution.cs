/*
 * Plays a two-second shrink, fade and spin on this pooled sprite, optionally shrinking a placed
 * tower with it, then despawns both. Began starts an iTween value from 1 to 0 that calls OnUpdate
 * each step and Despawn at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using PI;

public class DesertVolution : MonoBehaviour {
	PackedSprite sprite;
	Transform _transform;
	
	private GameObject target;
	private int targetIndex;

	void OnEnable () {
		sprite = GetComponent<PackedSprite>();
		_transform = transform;
		target = null;
	}
	
	/// <summary>
	/// The tower is cleared only if it is still active: its grid index returns to the free cells
	/// and leaves the roadblock set.
	/// </summary>
	void Despawn () {
		if (target != null && target.activeInHierarchy)
		{
		Global.placedTower.Remove(targetIndex);			//清除放置的塔	
		PlaneGrid.freeSpace.Add(targetIndex);			//添加空格子
		PlaneGrid.roadblocks.Remove(targetIndex);		//移外拦路的
		PoolManager.Despawn(target);		
		}
		
		PoolManager.Despawn(gameObject);
	}

	public void Began (int _targetIndex, GameObject _target)
	{
		target = _target;
		targetIndex = _targetIndex;
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "easetype", "linear", "time", 2f, "onupdate", "OnUpdate", "oncomplete", "Despawn"));
	}

	public void Began ()
	{
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "easetype", "linear", "time", 2f, "onupdate", "OnUpdate", "oncomplete", "Despawn"));
	}
	
	void OnUpdate (float newValue)
	{
		// At v=1 the scale and alpha are 1; at v=0 the scale is 0.3 and alpha 0.5. The spin falls
		// from about 5730 degrees to 0.
		float scaleVal = (newValue * 0.7f) + 0.3f;
		_transform.localScale = new Vector3 (scaleVal, scaleVal, 1.0f);
		if (target != null && target.activeSelf)
		{		
		target.transform.localScale = new Vector3 (scaleVal, scaleVal, 1.0f);
		}
		Color c = new Color (1, 1, 1, newValue * 0.5f + 0.5f);
		sprite.SetColor (c);
		float rotVal = newValue * Mathf.Rad2Deg;
		_transform.rotation = Quaternion.Euler(0f,0f,rotVal * 100);
	}
}
