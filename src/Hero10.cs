/*
 * Drives a melee hero whose first attack request triggers an area skill instead of a strike. That
 * skill freezes hero movement, then raises the attack of nearby placed towers every 0.2 seconds.
 * Later attack requests pick a skill id and either walk to the target or strike in place. Spine
 * animation events named skill1, skill3 and skill4 trigger the effects and damage. Several effect
 * bundles are downloaded in Init before the run smoke is created.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero10 : Hero
{
	/// <summary>
	/// Decides the path through Attack. The first call sets it and starts skill 3. This class never
	/// clears it, so every later call takes the normal attack path.
	/// </summary>
	private bool isChecking = false;

	private LayerMask towerLayer;

	/// <summary>
	/// Towers buffed by the previous CheckBuffTower pass, kept so that towers which have left the
	/// range can have their bonus cancelled.
	/// </summary>
	private List<TowerManager2> buffedTower = new List<TowerManager2>();
	private static Dictionary<string, int> pd;
	
	protected override void Start()
	{
		base.Start();
		isFootStep = true;
		strWalkSound = "hero4_walk";
		skillCoolTime = 1f;
		// Bit mask for the "Placed" layer, so the overlap check in CheckBuffTower only finds
		// colliders on that layer.
		towerLayer = 1 << LayerMask.NameToLayer("Placed");
	}

	protected override IEnumerator Init()
	{
		StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Run_smoke"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero10_4_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero10_5_skill4"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero10_5_skill4_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero10_4_skill4_sword"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero10_4_skill3_guanghuan"));
		CreateRunSmoke();
		ShowRunSmoke();
		nextPositionPer = 0.2f;
		walkTimeScale = 0.8f;
    }

	//Update
	protected override void Update()
	{
		base.Update();
		SetRunSmokeLocalScale(isMirroring);
		ShowRunSmoke();
	}
	
	//Attack
	protected override void Attack()
	{
		if (!isChecking)
		{
			isChecking = true;
			StartCoroutine("ReadyPlaySkill3");
		}
		else
		{
			// Ids 2 and 3 are dropped here, so skill 3 can only start through ReadyPlaySkill3.
			skillID = GenerateAttackID(new float[] { 0, 0.9f, 0.9f, 0.9f, 1 });
			if (skillID == 2 || skillID == 3)
			{
				return;
			}

			// Skill 4 uses a fixed reach of 0.6, and any other id uses the hero's normal
			// checkRange.
			attackRange = skillID == 4 ? 0.6f : checkRange;

			firePoint = _transform.position;
			//查找\确认目标 
			if (ProbeAndConfirm(true))
			{
				// Skill 4 starts attacking from where the hero stands, while the other skills
				// first move the hero next to the target.
				if (skillID == 4)
				{
					stateMachine.ChangeState(AttackMonsterState.Instance);
				}
				else
				{
					MoveBeforeAttack();
				}
			}
		}
	}
	
	protected void Skill1()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero10_5_skill1"));
		if (StaticFunctions.IsALive(victim))
		{
			CreateEffect("Effects/Hit", victim.mo._transform.position, Vector3.zero, 0.5f);
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}
	}

	private IEnumerator ReadyPlaySkill3()
	{
		// Polls once per frame until isReady is true. It then clears the static Hero.isCanMove
		// flag and waits one second before switching to skill 3.
		while (!isReady)
		{
			yield return null;
		}
		Hero.isCanMove = false;
		yield return new WaitForSeconds(1f);
		skillID = 3;
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}
	
	protected void Skill3()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero10_5_skill3"));
		CreateEffect("Effects/FX_Hero10_4_skill3", _transform.position, Vector3.zero, 3f);
		// Timing after the skill 3 event: movement comes back at 1.3 seconds, and both the range
		// ring and the tower checks begin at 1.5 seconds.
		StartCoroutine("ToggleMove");
		StartCoroutine("ShowRange");

		StartCoroutine("CheckBuffTower_Routine");
	}

	IEnumerator ShowRange()
	{
		yield return new WaitForSeconds(1.5f);
		GameObject go = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero10_4_skill3_guanghuan") as GameObject;
		go.transform.parent = _transform;
		go.transform.localPosition = new Vector3(0, 0, 0.2f);
	}

	IEnumerator ToggleMove()
	{
		yield return new WaitForSeconds(1.3f);
		Hero.isCanMove = true;
	}

	IEnumerator CheckBuffTower_Routine()
	{
		yield return new WaitForSeconds(1.5f);
		// Runs a check every 0.2 seconds for as long as the coroutine lives, because nothing in
		// this class stops it.
		while (true)
		{
			CheckBuffTower();
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void CheckBuffTower()
	{
		List<TowerManager2> buffTowers = new List<TowerManager2>();
		// Finds tower colliders within 0.75 of a point 0.28 above the hero.
		Collider[] playerCols = Physics.OverlapSphere(_transform.position + (new Vector3(0, 0.28f, 0)), 0.75f, towerLayer);
		for (int i = 0; i < playerCols.Length; i++)
		{
			GameObject tower = playerCols[i].gameObject;
			TowerManager2 tm2 = tower.GetComponent<TowerManager2>();
			buffTowers.Add(tm2);
			// AddAttack gets skill1Value as a fraction, so a skill1Value of 20 passes 0.2. It is
			// called again on every pass for each tower still in range.
			tm2.AddAttack(skill1Value * 0.01f);
			// Removing towers that are still in range leaves buffedTower with only those that were
			// buffed last pass and are now out of range.
			if (buffedTower.Contains(tm2))
			{
				buffedTower.Remove(tm2);
			}
		}

		//处理不在buff范围里的塔
		foreach (var tower in buffedTower)
		{
			tower.CancelAddAttack();
		}

		//清除
		buffedTower.Clear();
		// The list is rebuilt from this pass's towers, ready for the next comparison.
		buffedTower.AddRange(buffTowers);
	}
    
	private IEnumerator Skill4()
	{
		//释放特效
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero10_5_skill4_1"));
		GameObject obj = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero10_4_skill4_sword") as GameObject;
		obj.transform.parent = _transform;
		
		// When mirrored, the sword is turned 180 degrees about Y and pushed 0.1 back in z.
		// Otherwise it sits on the hero's origin.
		if (isMirroring)
		{
			obj.transform.localPosition = new Vector3(0, 0, -0.1f);
			obj.transform.eulerAngles = new Vector3(0, 180, 0);
		}
		else
		{
			obj.transform.localPosition = new Vector3(0, 0, 0);
		}

		// The sword effect is removed after 1.5 seconds whatever happens next.
		UnityEngine.Object.Destroy(obj, 1.5f);

		//等待一段时间
		yield return new WaitForSeconds(0.5f);

		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero10_5_skill4_hit"));
		// The impact lands 0.5 seconds after the sword appears, and victimPosition is read after
		// this wait.
		Global.instance.ShakeCamera(false);

		//怪物头上播放一瞬特效
		CreateEffect("Effects/FX_Hero10_5_skill4", new Vector3(victimPosition.x, victimPosition.y, 0.2f), Vector3.zero, 4);

		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/FX_Hero10_5_skill4_hit";
		sp.count = 4;
		sp.interval = 0.3f;
		sp.offset = new Vector3(0, 0.2f, 0);
		sp.randomRange = 0.1f;
		sp.aliveTime = 1f;

		// Deals skill2Value pure damage to everything within 0.4 of the victim's position and
		// stuns them for one second, with four hit sparks spaced 0.3 seconds apart.
		DamageParameter dp = new DamageParameter();
		dp.delay = 0f;
		dp.isRangeDamage = true;
		dp.center = victimPosition;
		dp.range = 0.4f;
		dp.damageValue = skill2Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isDizziness = true;
		dp.dizzinessTime = 1f;
		dp.sp = sp;

		StartCoroutine(RangeDamage(dp));
	}

	//动画事件
	public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event(state, trackIndex, e);
		// The dispatch keys on the current track entry's string form, which must equal the skill
		// names below.
		string eventName = state.GetCurrent(trackIndex).ToString();
		switch (eventName)
		{
			case "skill1":
				Skill1();
				break;
			case "skill3":
				Skill3();
				break;
			case "skill4":
				// Skill4 waits between its steps, so it has to run as a coroutine rather than a
				// plain call.
				StartCoroutine("Skill4");
				break;
			default:
				break;
		}
	}
}

/// <summary>
/// Unlike Hero10, this waits for the whole base Init, including every download, before it finishes.
/// </summary>
public class Hero10_4 : Hero10
{
    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());
    }
}

/// <summary>
/// Same as Hero10_4: it waits for the full base Init.
/// </summary>
public class Hero10_5 : Hero10
{
    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());
    }
}
