/*
 * Extends the id 2 hero with two attacks. Init waits for the parent setup, then loads four effect
 * bundles one after another; two of them are shared hit effects that Skill1_Effect and
 * Skill3_Effect also need. Attack picks a skill and enters the attack state. The Spine animation
 * event then calls the matching effect method, which plays a sound, spawns effects and damages
 * victim or the area around victimPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 켜릴ㄴ + 多
/// </summary>
public class Hero2_1 : Hero2
{
	#region -- Inherited methods --
	protected override IEnumerator Init()
	{
		// 静황屢땍퍅
		yield return StartCoroutine(base.Init());
		
		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_1_skill1.2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_1_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill1.2_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_2_skill3_hit"));
	}

	protected override void Attack()
	{
		// 鞫刻존꼍숭
		skillID = GenerateAttackID(new float[]{0.0f, 0.9f, 1.0f});
		// The rate array has three bounds: 0, 0.9 and 1.0. A result of 2 is changed to 3, so that
		// attack plays as skill3 at the attackTimeScale stored under "skill3".
		if(skillID == 2)
		{
			attackTimeScale = (float)attackTimeScales["skill3"];
			skillID = 3;
		}

		// 듐劤뙈넋
		firePoint = _transform.position;

		// skillID and firePoint are already updated even when this returns false and no state
		// change happens.
		if(!ProbeAndConfirm(true))
			return;

		// 관혤객넋榴檄
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	// 댐怜뇹잿
	private void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_1_skill1"), 0.7f);

		// 쫴묘賈痰踞封
		Vector3 offset0 = new Vector3(-0.24f, 0.04f, -0.2f);
		Vector3 offset1 = new Vector3( 0.24f, 0.04f, -0.2f);
		// When mirrored, the effect is placed at +0.24 x and turned 180 degrees about y. Otherwise
		// it is placed at -0.24 x with no rotation.
		if(isMirroring)		CreateEffect("Effects/FX_Hero2_1_skill1.2",
										 _transform.position + offset1,
										 new Vector3(0.0f, 180.0f, 0.0f),
										 1.0f);
		else				CreateEffect("Effects/FX_Hero2_1_skill1.2",
										 _transform.position + offset0,
										 Vector3.zero,
										 1.0f);

		// 쫴궨뚤
		if(StaticFunctions.IsALive(victim))
		{
			// 뗍瞳駱谿
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);

			// The hit effect is placed 0.2 above the victim and 0.1 lower in z, and only while
			// victim is alive.
			CreateEffect("Effects/FX_Hero2_2_skill1.2_hit",
						victim.mo._transform.position + new Vector3(0.0f, 0.20f, -0.1f),
						Vector3.zero,
						0.5f);
		}
	}


	// 댐션셋彊
	private void Skill3_Effect()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_1_skill3"), 1.0f, 1.0f);

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_1_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.2f),
										 new Vector3(0.0f, 180.0f, 0.0f),
										 3.0f);
		else				CreateEffect("Effects/FX_Hero2_1_skill3",
										 _transform.position + new Vector3(0.0f, 0.0f, -0.2f),
										 Vector3.zero,
										 3.0f);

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
		// Area hit: after 0.2 s, radius 0.4 around victimPosition for skill1Value, with a 3 s slow
		// of 0.2 and four sparks 0.2 s apart. All of these values are handed to RangeDamage.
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
		// Dispatches on the name of the animation on this track. Other names do nothing, and
		// base.Event is not called here.
		switch(state.GetCurrent(trackIndex).ToString())
		{
		case "skill1":
			Skill1_Effect();
			break;
		case "skill3":
			Skill3_Effect();
			break;
		}
	}
	#endregion
}
