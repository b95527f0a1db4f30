/*
 * Runs a looping volcano eruption that rains fireballs onto random cells of PlaneGrid and leaves
 * stone obstacles where they hit free cells. VolcanoFire plays the eruption sprite and spawns the
 * fireballs, and FireBallRun moves each one down with iTween. FireBallRunOver then
 * FireBallBombOver play the impact and move the cell from freeSpace into roadblocks. Update lets
 * the player tap stones on layer 22 to clear them, counting taps per stone in FireBallStones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PI;
public class Volcano : MonoBehaviour {
	public PackedSprite sprite;
	private float duration;
	private int tapNum;
	private int fireBallNumber;
	/// <summary>
	/// Maps each stone on the grid to the taps it has received; a stone is removed once it reaches
	/// tapNum.
	/// </summary>
	Dictionary<GameObject,int> FireBallStones = new Dictionary<GameObject, int>();

	// Use this for initialization
	void Start () {
		duration = 20f;
		tapNum = 1;
		fireBallNumber = 5;
		StartCoroutine("VolcanoFire");
	}
    /// <summary>
    /// Each call starts another independent loop alongside the one started in Start.
    /// </summary>
    public void StartVolcanoFire() {
        StartCoroutine(VolcanoFire());
    }
	IEnumerator VolcanoFire () {
		while (true) {
			if(Global.isEnd){
				yield break;
			}else if(Global.isPaused){
				yield return new WaitForSeconds(2f);
				continue;
			}
			// Before the game starts, the loop waits 60 seconds once and then erupts without
			// checking isStart again.
			if(!Global.isStart){
				yield return new WaitForSeconds(60f);
			}
			sprite.Hide(false);
			sprite.PlayAnim("Fire");
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("volcano"));
			sprite.SetAnimCompleteDelegate(FireOver);
			yield return new WaitForSeconds(3f);
			for(int i = 0; i < fireBallNumber; i++){
				// Random.Range with ints excludes the maximum, so indices run from 1 to
				// columnCount*rowCount-1 and cell 0 is never targeted; a 6 by 8 grid gives 1 to
				// 47.
				int posIndex = UnityEngine.Random.Range(1, PlaneGrid.columnCount*PlaneGrid.rowCount);
				Vector3 vec = PlaneGrid.gridPos[posIndex];
				vec = new Vector3(vec.x,vec.y + 10f,-0.12f);
				// Fireballs spawn 10 units above their cell, and FireBallRun moves them back down
				// onto it.
				GameObject objFireBall = PoolManager.Spawn("FireBall",vec);
				FireBallRun(objFireBall);
			}
			yield return new WaitForSeconds(duration);
		}
	}
	void FireOver(SpriteBase sb){
		sb.SetAnimCompleteDelegate(null);
		sb.Hide(true);
	}
	void FireBallRun(GameObject objFireBall){
		PackedSprite gprite = objFireBall.GetComponent<PackedSprite>();
		gprite.PlayAnim("Fall");
		Transform dest = objFireBall.transform;
		Vector3 vec = new Vector3(dest.position.x,dest.position.y - 10f,-0.12f);
		// Speed is picked between 10 and 15 units per second; on arrival iTween calls
		// FireBallRunOver on this component with the fireball's sprite.
		iTween.MoveTo(objFireBall,iTween.Hash("position",vec,"speed",UnityEngine.Random.Range(10f,15f),
		              "easetype", "linear","oncomplete","FireBallRunOver","oncompleteparams",gprite,"oncompletetarget",gameObject));
	}
	void FireBallRunOver(PackedSprite ps){
		ps.PlayAnim("Bomb");
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("stoneDown"));
		ps.SetAnimCompleteDelegate(FireBallBombOver);
	}
	void FireBallBombOver(SpriteBase sb){
		Vector3 vec = sb.transform.position;
		int index = PlaneGrid.AtWhichIndex(vec);
		sb.SetAnimCompleteDelegate(null);
		PI.PoolManager.Despawn(sb.gameObject);
		// An impact at index 0 or on a cell that is not free leaves no stone.
		if(index==0) return;
		if(!PlaneGrid.freeSpace.Contains(index)){
			return;
		}
		GameObject objThorn = PoolManager.Spawn("FireBallRelict",vec + new Vector3(0f,-0.24f,0f));
		PackedSprite spriteThorn = objThorn.GetComponent<PackedSprite>();
		spriteThorn.Color = new Color(1f,1f,1f,1f);
		Vector3 thornVec = objThorn.transform.position;
		// z is set to 0.001 per unit of y above StaticFunctions.topY, so depth follows the stone's
		// height.
		thornVec.z =  (objThorn.transform.position.y - StaticFunctions.topY)*0.001f;
		objThorn.transform.position = thornVec;
		if(PlaneGrid.freeSpace.Contains(index)){
			PlaneGrid.freeSpace.Remove(index);
			PlaneGrid.roadblocks.Add(index);
			// Layer 22 is the mask that Update raycasts against, which makes the stone tappable.
			objThorn.layer = 22;
			FireBallStones.Add(objThorn,0);
			spriteThorn.PlayAnim("OnFree");

		}else{
			PI.PoolManager.Despawn(objThorn);
		}
	}
	void Update () {
		if(Global.isPaused)	return;
		if(!Input.GetMouseButtonDown(0)) return;

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
		if (Physics.Raycast (ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << 22)) {
			int num;
			GameObject obj = hit.collider.gameObject;
			if (FireBallStones.TryGetValue(obj,out num)){
				MySoundManager.instance.PlaySound(AllSound.GetAudioClip("clickStone"));
				FireBallStones[obj]++;
				// With tapNum at 1, the first tap clears the stone and gives its cell back to
				// freeSpace.
				if(FireBallStones[obj] >= tapNum){
					int index = PlaneGrid.AtWhichIndex(obj.transform.position);
					PlaneGrid.freeSpace.Add(index);
					PlaneGrid.roadblocks.Remove(index);
					FireBallStones.Remove(obj);
					GameObject destroyObj = PoolManager.Spawn("ActionEffect",Vector3.zero);
					destroyObj.transform.position = obj.transform.position + new Vector3(0,0.4f,-1f);
					destroyObj.GetComponent<ActionEffect>().Gear(1);
					PoolManager.Despawn(obj);
				}
			}
		}
	}
}
