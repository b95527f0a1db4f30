/*
 * Extends the id 2 hero with two attack handlers. Init waits for the parent setup and then loads
 * four effect bundles in order. Attack picks skillID and enters the attack state. Animation events
 * for skill1 and skill2 both reach Skill1, which uses skillID to choose a near or far effect
 * offset. skill3 reaches Skill3, which adds an area hit around victimPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 켜릴ㄴ + 곳
/// </summary>
public class Hero2_2 : Hero2
{
	#region -- Inherited methods --
	protected override IEnumerator Init()
	{
		// 静황屢땍퍅
		yield return StartCoroutine(base.Init());
		
		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill1.2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill1.2_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill3_hit"));
	}

	protected override void Attack()
	{
		// 鞫刻존꼍숭
		skillID = GenerateAttackID(new float[]{0.0f, 0.45f, 0.9f, 1.0f});

		// 듐劤뙈넋
		firePoint = _transform.position;

		// skillID and firePoint stay updated even if this check fails and the state is left
		// unchanged.
		if(!ProbeAndConfirm(true))
			return;

		// 관혤객넋榴檄
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	// 댐怜뇹잿
	private void Skill1()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_2_skill1"), 1.0f);

		// 쫴묘賈痰踞封
		Vector3 offset;
		Vector3 offset0;
		// skillID 1 uses the wide offset of 0.48 in x; any other value uses 0.16. Example:
		// mirrored with skillID 1 places the effect at position + (-0.48, 0.05, -0.2), turned 180
		// degrees.
		if(skillID == 1)
		{
			offset = new Vector3(0.48f, 0.05f, -0.2f);
			offset0 = new Vector3(-0.48f, 0.05f, -0.2f);
		}
		else
		{
			offset = new Vector3(0.16f, 0.03f, -0.2f);
			offset0 = new Vector3(-0.16f, 0.03f, -0.2f);
		}

		if(isMirroring)
		{
			CreateEffect("Effects/FX_Hero2_2_skill1.2",
										 _transform.position + offset0,
										 new Vector3(0.0f, 180.0f, 0.0f),
										 0.5f);
		}
		else
		{
			CreateEffect("Effects/FX_Hero2_2_skill1.2",
										 _transform.position + offset,
										 Vector3.zero,
										 0.5f);
		}

		// 쫴궨뚤
		if(StaticFunctions.IsALive(victim))
		{
			// The hit effect appears before the damage is applied, and both happen only while
			// victim is alive.
			CreateEffect("Effects/FX_Hero2_2_skill1.2_hit",
					victim.mo._transform.position + new Vector3(0.0f, 0.20f, -0.1f),
					Vector3.zero,
					0.5f);

			// 뗍瞳駱谿
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}
	}


	// 댐션셋彊
	private void Skill3()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("Hero2_2_skill3"), 1.0f);

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_2_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.2f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 2.0f);
		else				CreateEffect("Effects/FX_Hero2_2_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.2f),
										 Vector3.zero,
										 2.0f);

		// 離땡뎁鉤菱
		CreateEffect("Effects/FX_Hero2_2_skill3_hit",
					victimPosition,
					Vector3.zero,
					2.0f);

		// 뗍瞳駱
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/FX_Hero2_2_skill1.2_hit";
		sp.count = 4;
		sp.interval = 0.2f;
		sp.offset = new Vector3(0.0f, 0.2f, -0.1f);

		// 렷寮駱
		DamageParameter dp = new DamageParameter();
		// After 0.2 s, radius 0.4 around victimPosition for skill1Value with a 3 s slow of 0.2.
		// The four sparks 0.2 s apart reuse the skill1.2 hit effect.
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

	public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch(state.GetCurrent(trackIndex).ToString())
		{
		// skill1 and skill2 share Skill1, which tells them apart by skillID. base.Event is not
		// called.
		case "skill1":
		case "skill2":
			Skill1();
			break;
		case "skill3":
			Skill3();
			break;
		}
	}
	#endregion
}
