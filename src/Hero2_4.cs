/*
 * Extends the id 2 hero with three attack handlers and their preloaded effects. Attack picks
 * skillID and enters the attack state, and Event dispatches on the animation name after
 * base.Event. Skill1_Effect chooses its effect and offset from skillID and damages a live victim.
 * Skill3_Effect starts one area hit. Skill4_Effect starts a routine of four random strikes near
 * victimPosition, each also spawning a pooled projectile through RedHot.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 켜릴ㄴ + 넋
/// </summary>
public class Hero2_4 : Hero2
{
	#region -- Inherited methods --
	/// <summary>
	/// Only forwards to base.Start, so the id 2 values set there are kept unchanged.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}
	protected override IEnumerator Init()
	{
		// 静황屢땍퍅
		yield return StartCoroutine(base.Init());
		
		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_4_skill1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_4_skill2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill1_hit"));

		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_4_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill1_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill1.2_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill3_hit"));
	}

	protected override void Attack()
	{
		// 鞫刻존꼍숭
		float[] rate = new float[]{0.0f, 0.4f, 0.8f, 0.9f, 1.0f};
		// skillID from the five bounds selects both the effect name and the offset in
		// Skill1_Effect.
		skillID = GenerateAttackID(rate);

		// 듐劤뙈넋
		firePoint = _transform.position;

		if(!ProbeAndConfirm(true))
			return;

		// 관혤객넋榴檄
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	// 켜릴ㄴ + 넋 : 댐怜뇹잿
	private void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_1_skill1"), 1.0f);

		Vector3 offset;
		if(isMirroring)
		{
			// skillID picks the effect (FX_Hero2_4_skill1 or FX_Hero2_4_skill2) and the offset. A
			// value of 1 keeps y at 0, and any other value lifts it 0.1. z is -1.0 whichever way
			// the hero faces.
			offset = skillID == 1 ? new Vector3(0.0f, 0.0f, -1.0f) : new Vector3(0.0f, 0.1f, -1.0f);
			CreateEffect("Effects/FX_Hero2_4_skill"+skillID.ToString(),
						 _transform.position + offset,
						 new Vector3(0.0f, 180.0f, 0.0f),
						 1.0f);
		}
		else
		{
			offset = skillID == 1 ? new Vector3(0.0f, 0.0f, -1.0f) : new Vector3(0.0f, 0.1f, -1.0f);
			CreateEffect("Effects/FX_Hero2_4_skill"+skillID.ToString(),
						 _transform.position + offset,
						 Vector3.zero,
										 1.0f);
		}

		// Damage and the hit effect happen only while victim is alive.
		if(StaticFunctions.IsALive(victim))
		{
			CreateEffect("Effects/FX_Hero2_2_skill1.2_hit",
					victim.mo._transform.position + new Vector3(0.0f, 0.20f, -0.1f),
					Vector3.zero,
					0.5f);
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}
	}

	// 켜릴ㄴ + 넋 : 댐션셋彊
	private void Skill3_Effect()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_1_skill3"), 1.0f, 1.0f);

		// When mirrored, the effect shifts -0.1 in x and -1.0 in z and turns 180 degrees.
		// Otherwise it shifts +0.1 in x with no z change. Either way it lasts 5 s.
		if(isMirroring)		CreateEffect("Effects/FX_Hero2_2_skill3",
										 _transform.position + new Vector3(-0.1f, 0.0f, -1.0f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 5.0f);
		else				CreateEffect("Effects/FX_Hero2_2_skill3",
										 _transform.position + new Vector3(0.1f, 0.0f, 0.0f),
										 Vector3.zero,
										 5.0f);

		// 뗍瞳駱
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/FX_Hero2_2_skill1.2_hit";
		sp.count = 4;
		sp.interval = 0.2f;
		sp.offset = new Vector3(0.0f, 0.2f, -0.1f);

		// 렷寮駱
		DamageParameter dp = new DamageParameter();
		// After 0.2 s, radius 0.4 around victimPosition for skill1Value, with a 3 s slow of 0.2
		// and four sparks.
		dp.delay = 0.2f;
		dp.isRangeDamage = true;
		dp.center = victimPosition;
		dp.range = 0.4f;
		dp.damageValue = skill1Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isSpeedDown = true;
		dp.speedDownWaitTime = 0.0f;
		dp.speedDownTime = 3.0f;
		dp.speedDownPer = 0.2f;
		dp.sp = sp;
		StartCoroutine(RangeDamage(dp));
	}

	// 켜릴ㄴ + 넋 : 댐연튬
	void Skill4_Effect()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_4_skill4"), 1.0f, 1.0f);

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_4_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -1.0f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 3.0f);
		else				CreateEffect("Effects/FX_Hero2_4_skill3",
										 _transform.position,
										 Vector3.zero,
										 3.0f);

		// Started by name, so the method name must stay Skill4_Routine.
		StartCoroutine("Skill4_Routine");
	}

	/// <summary>
	/// Makes four strikes at 1.2, 1.35, 1.5 and 1.65 s after Skill4_Effect. victimPosition is read
	/// on every pass, so strikes follow it if it changes. Example: rand (0.3, -0.2) puts the effect
	/// at victimPosition + (0.3, -0.2, -1.0), and the RedHot and damage centre at victimPosition +
	/// (0.3, -0.2, 0).
	/// </summary>
	IEnumerator Skill4_Routine()
	{
		yield return new WaitForSeconds(1.2f);

		for(int i=0; i<4; i++)
		{
			// Picks a random point within radius 0.5.
			Vector2 rand = Random.insideUnitCircle * 0.5f;

			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill2_hit"), 0.5f);
			CreateEffect("Effects/FX_Hero2_5_skill3_hit", victimPosition + new Vector3(rand.x, rand.y, -1.0f), Vector3.zero, 1.0f);
			RedHot(victimPosition + new Vector3(rand.x, rand.y, 0.0f));

			DamageParameter dp = new DamageParameter();
			dp.isRangeDamage = true;
			dp.center = victimPosition + new Vector3(rand.x, rand.y, 0.0f);
			// Each strike deals skill2Value in radius 0.3 with no slow.
			dp.range = 0.3f;
			dp.damageValue = skill2Value;
			dp.damageType = DamageType.pureDamage;
			dp.dieStyle = DieStyle.blood;
			StartCoroutine(RangeDamage(dp));

			yield return new WaitForSeconds(0.15f);
		}
	}

	// 맨膠잚
	void RedHot(Vector3 pos)
	{
		// Takes a "Projectile" object from PoolManager.Spawn at pos and sets its name to
		// "Projectile".
		GameObject projectile = PI.PoolManager.Spawn("Projectile", pos);
		projectile.name = "Projectile";

		Projectile projectileScript = projectile.GetComponent<Projectile>();

		RedHotParameter rhp = new RedHotParameter();
		rhp.range = 0.4f;
		// Uses a fixed 20 damage rather than a skill value, and passes interval 1.0 and stayTime
		// 5.0.
		rhp.damageValue = 20;
		rhp.damageType = DamageType.pureDamage;
		rhp.dieStyle = DieStyle.dogmeat;
		rhp.interval = 1.0f;
		rhp.stayTime = 5.0f;

		// The projectile's RedHot coroutine is started on this hero, so it stops if this hero's
		// object is deactivated or destroyed, whatever happens to the projectile.
		StartCoroutine(projectileScript.RedHot(rhp));
	}

	public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// base.Event runs first. skill1 and skill2 share Skill1_Effect, which reads skillID.
		base.Event(state, trackIndex, e);
		switch(state.GetCurrent(trackIndex).ToString())
		{
		case "skill1":
		case "skill2":
			Skill1_Effect();
			break;

		case "skill3":
			Skill3_Effect();
			break;

		case "skill4":
			Skill4_Effect();
			break;
		}
	}
	#endregion
}
