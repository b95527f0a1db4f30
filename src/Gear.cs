/*
 * Animates a gear dropped by a dead monster. InitGear() registers it in the shared
 * dieMonsterGearList and collects it after a configured delay, unless GetGear() collects it
 * sooner. Collection flies the gear along a curved path to the UI gear icon, spawns fading pooled
 * trail copies on the same path, then awards gears and returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PI;

public class Gear : MonoBehaviour
{
	const float MOVE_TIME = 0.8f;
	const int GEAR_NUM = 3;

	public Animation displayAnim;
	public GameObject gearObj;
	public PackedSprite gearPs;

	public void InitGear()
	{
		displayAnim.Play();
		Global.instance.dieMonsterGearList.Add(gameObject);
		StartCoroutine(GearFunction());
	}

	public void InitGear(Vector3[] pathArr, int index)
	{
		// Trail copy index 0, 1, 2 gets alpha 1, 2/3, 1/3.
		gearPs.SetColor(new Color(1f, 1f, 1f, (3 - index) / 3f));
		StartCoroutine(StaticFunctions.MoveWithCubicBezier(gearObj, pathArr, MOVE_TIME, DestroySelf));
	}

	IEnumerator GearFunction()
	{
		yield return new WaitForSeconds(ConfigInfo.monsterGearDuration);
		GetGear();
	}

	public void GetGear()
	{
		// The entry is removed as collection starts, so a second call does nothing.
		if (Global.instance.dieMonsterGearList.Contains(gameObject))
		{
			StartCoroutine(GetGearFunction());
		}
	}

	IEnumerator GetGearFunction()
	{
		Global.instance.dieMonsterGearList.Remove(gameObject);

		Vector3 startPos = gearObj.transform.position;
		Vector3 endPos = UIButtonManager.ubm.trGearSprite.position;
		endPos.y -= 0.1f;
		endPos.z = -1f;

		Vector3[] randomPathArr = StaticFunctions.GetRandomPath(startPos, endPos, 4, 1f);
		Vector3 centerPoint = (endPos - transform.position) / 2;
		int dir = (Random.Range(0, 2) == 0 ? 1 : -1);
		// Both middle control points move 3 units to one random side, so the path bows.
		randomPathArr[1] = centerPoint + new Vector3(dir * 3f, 0f, 0f);
		randomPathArr[2] = centerPoint + new Vector3(dir * 3f, 0f, 0f);
		StartCoroutine(StaticFunctions.MoveWithCubicBezier(gearObj, randomPathArr, MOVE_TIME, null));

		// One copy per frame, each despawning itself when its path ends.
		for (int i = 0; i < GEAR_NUM; i++)
		{
			yield return null;
			GameObject obj = PoolManager.Spawn("Gear", startPos);
			obj.GetComponent<Gear>().InitGear(randomPathArr, i);
		}
		yield return new WaitForSeconds(0.77000004f);

		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("sou_GetGear"), 0.2f);
		Player.instance.SetGear(ConfigInfo.monsterGearNumber);

		DestroySelf();
	}

	void DestroySelf()
	{
		// Restores scale and colour so a reused pooled gear starts unfaded.
		transform.localScale = Vector3.one;
		gearPs.SetColor(Color.white);
		PoolManager.Despawn(gameObject);
	}
}
