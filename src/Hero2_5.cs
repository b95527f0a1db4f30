/*
 * Extends the id 2 hero with three attack handlers, each tied to its own animation name through
 * Event after base.Event. Attack picks skillID and enters the attack state. Skill1 hits victim
 * through a short coroutine. Skill2 drops a delayed area hit on the position the victim had when
 * the skill began. Skill3 fires five random strikes near victimPosition, and each strike also
 * schedules a delayed pooled projectile through RedHot.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 켜릴ㄴ + 坷
/// </summary>
public class Hero2_5 : Hero2
{
	#region -- Inherited methods --
	protected override IEnumerator Init()
	{
		// 静황屢땍퍅
		yield return StartCoroutine(base.Init());

		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill1_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill2_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill3"));
	}

	protected override void Attack()
	{
		// 鞫刻존꼍숭
		float[] rate = new float[]{0.0f, 0.8f, 0.9f, 1.0f};
		// Four bounds: 0, 0.8, 0.9 and 1.0.
		skillID = GenerateAttackID(rate);

		// 듐劤뙈넋
		firePoint = _transform.position;

		if(!ProbeAndConfirm(true))
			return;

		// 관혤객넋榴檄
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	// 켜릴ㄴ + 坷 : 댐怜뇹잿
	private void Skill1()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill1"), 0.3f, 1.0f);

		// 쫴묘賈痰踞封
		if(isMirroring)		CreateEffect("Effects/FX_Hero2_5_skill1",
											 _transform.position + new Vector3(0.0f, 0.0f, -1.0f),
											 new Vector3(0.0f, 180.0f, 0.0f),
											 1.0f);
		else				CreateEffect("Effects/FX_Hero2_5_skill1",
										 _transform.position,
										 Vector3.zero,
										 1.0f);

		// 쫴궨뚤
		StartCoroutine("Skill1_Routine");
	}

    /// <summary>
    /// Makes three passes. The 0.2 s wait sits inside the alive check, so once victim is not alive
    /// the remaining passes run in the same frame with no effect. Damage lands only on the second
    /// pass (i == 1), 0.2 s after the first hit effect.
    /// </summary>
    IEnumerator Skill1_Routine()
	{
		for(int i=0; i<3; ++i)
		{
			// 쫴궨뚤
			if(StaticFunctions.IsALive(victim))
			{
				CreateEffect("Effects/FX_Hero2_5_skill1_hit",
						victim.mo._transform.position + new Vector3(0.0f, -0.20f, -0.5f),
						Vector3.zero,
						1.0f);

				// 뗍瞳駱谿
				if(i == 1)
					victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);

				yield return new WaitForSeconds(0.2f);
			}
		}
		yield return null;
	}


	// 켜릴ㄴ + 坷 : 댐션셋彊
	private void Skill2()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill2"), 1.0f);

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_5_skill2",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.1f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 2.0f);
		else				CreateEffect("Effects/FX_Hero2_5_skill2",
										 _transform.position,
										 Vector3.zero,
										 2.0f);

		StartCoroutine(Skill2_Routine());
	}

	IEnumerator Skill2_Routine()
	{
		// victimPosition is copied here, so the strike lands where the victim was when the skill
		// began, even if victimPosition changes later.
		Vector3 pos = victimPosition;

		yield return new WaitForSeconds(0.7f);

		CreateEffect("Effects/FX_Hero2_5_skill2_hit",
					pos + new Vector3(0.0f, 0.1f, 0.0f),
					Vector3.zero,
					4.0f);

		// Damage and its sound come 1.2 s in (0.7 + 0.5), 0.5 s after the hit effect appears.
		yield return new WaitForSeconds(0.5f);

		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill2_hit"), 0.3f);

		DamageParameter dp = new DamageParameter();
		dp.isRangeDamage = true;
		dp.center = pos;
		dp.range = 0.5f;
		dp.damageValue = skill1Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isSpeedDown = true;
		dp.speedDownWaitTime = 0.0f;
		dp.speedDownTime = 3.0f;
		dp.speedDownPer = 0.2f;
		StartCoroutine(RangeDamage(dp));
	}

	/// <summary>
	/// Waits delay seconds and then spawns a pooled "Projectile" with a fixed 30 damage. Its RedHot
	/// coroutine is started on this hero, so it ends if this hero is deactivated or destroyed.
	/// </summary>
	IEnumerator RedHot(Vector3 pos, float delay)
	{
		yield return new WaitForSeconds(delay);

		GameObject projectile = PI.PoolManager.Spawn("Projectile", pos);
		projectile.name = "Projectile";

		Projectile projectileScript = projectile.GetComponent<Projectile>();

		RedHotParameter rhp = new RedHotParameter();
		rhp.range = 0.4f;
		rhp.damageValue = 30;
		rhp.damageType = DamageType.pureDamage;
		rhp.dieStyle = DieStyle.dogmeat;
		rhp.interval = 1.0f;
		rhp.stayTime = 5.0f;

		StartCoroutine(projectileScript.RedHot(rhp));
	}


	// 켜릴ㄴ + 坷 : 歷고
	private void Skill3()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill3"), 1.0f);

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_5_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.1f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 3.0f);
		else				CreateEffect("Effects/FX_Hero2_5_skill3",
										 _transform.position,
										 Vector3.zero,
										 3.0f);

		// Started by name, so the method name must stay Skill3_Routine.
		StartCoroutine("Skill3_Routine");
	}

	IEnumerator Skill3_Routine()
	{
		yield return new WaitForSeconds(0.5f);

		// Makes five strikes at 0.5, 0.7, 0.9, 1.1 and 1.3 s. Each one schedules a RedHot 0.8 s
		// later, so those spawn from 1.3 to 2.1 s.
		for(int i=0; i<5; i++)
		{
			Vector2 rand = Random.insideUnitCircle * 0.4f;
			// Picks a random point within 0.4 of the current victimPosition and raises it 0.15 in
			// y. The effect sits another 0.2 higher. Example: rand (0.1, 0.2) gives centre
			// victimPosition + (0.1, 0.35, 0).
			Vector3 center = victimPosition + new Vector3(rand.x, rand.y, 0.0f) + new Vector3(0.0f, 0.15f, 0.0f);

			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill2_hit"), 0.7f);
			CreateEffect("Effects/FX_Hero2_5_skill2_hit", center + new Vector3(0.0f, 0.2f, 0.0f), Vector3.zero, 1.5f);
			StartCoroutine(RedHot(center, 0.8f));

			DamageParameter dp = new DamageParameter();
			dp.isRangeDamage = true;
			dp.center = center;
			dp.range = 0.3f;
			dp.damageValue = skill2Value;
			dp.damageType = DamageType.pureDamage;
			dp.dieStyle = DieStyle.blood;
			// No delay is set, so this area hit of radius 0.3 for skill2Value is started at once,
			// without a slow.
			StartCoroutine(RangeDamage(dp));


			yield return new WaitForSeconds(0.2f);
		}
	}

	// fx꾸鱗땍贍쥐；
	public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// base.Event runs first, then one handler for each animation name.
		base.Event(state, trackIndex, e);
		switch(state.GetCurrent(trackIndex).ToString())
		{
		case "skill1":
			Skill1();
			break;

		case "skill2":
			Skill2();
			break;

		case "skill3":
			Skill3();
			break;
		}
	}
	#endregion
}
