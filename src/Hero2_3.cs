/*
 * Extends the id 2 hero with three attack handlers and six preloaded effect bundles. Attack picks
 * skillID and enters the attack state, and Event dispatches on the current animation name after
 * base.Event. Skill1 builds its effect name from skillID and hits victim through a short
 * coroutine. Skill3 and Skill4 each start a delayed area hit through RangeDamage. Skill3 also runs
 * a separate sound coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 켜릴ㄴ + 坪
/// </summary>
public class Hero2_3 : Hero2
{
	#region -- Inherited methods --
	protected override IEnumerator Init()
	{
		// 静황屢땍퍅
		yield return StartCoroutine(base.Init());
		
		// load asset bundle
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_3_skill1_1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_3_skill1_2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_3_skill1_hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_3_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_3_skill4"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill1_hit"));
	}

	protected override void Attack()
	{
		// 鞫刻존꼍숭
		float[] rate = new float[]{0.0f, 0.4f, 0.8f, 0.9f, 1.0f};
		// The resulting skillID is later appended to the skill1 effect name in Skill1.
		skillID = GenerateAttackID(rate);

		// 듐劤뙈넋
		firePoint = _transform.position;

		if(!ProbeAndConfirm(true))
			return;

		// 관혤객넋榴檄
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	// 댐怜뇹잿
	private void Skill1()
	{
		// The effect name is built from skillID: 1 gives FX_Hero2_3_skill1_1 and 2 gives
		// FX_Hero2_3_skill1_2, the two variants Init loads. The mirrored copy is also moved -1.0
		// in z.
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_3_skill1"), 0.7f);

		// 쫴묘賈痰踞封
		if(isMirroring)		CreateEffect("Effects/FX_Hero2_3_skill1_"+skillID.ToString(),
											 _transform.position + new Vector3(0.0f, 0.0f, -1.0f),
											 new Vector3(0.0f, 180.0f, 0.0f),
											 1.0f);
		else				CreateEffect("Effects/FX_Hero2_3_skill1_"+skillID.ToString(),
										 _transform.position,
										 Vector3.zero,
										 1.0f);

		// 쫴궨뚤
		StartCoroutine("Skill1_Routine");
	}

	/// <summary>
	/// Started by name, so renaming this method breaks the StartCoroutine("Skill1_Routine") call
	/// without a compile error. It makes two passes 0.1 s apart and checks victim on each. A hit
	/// effect plays on each pass, and damage lands only on the second (i == 1), about 0.1 s after
	/// the first.
	/// </summary>
	IEnumerator Skill1_Routine()
	{
		for(int i=0; i<2; ++i)
		{
			// 쫴궨뚤
			if(StaticFunctions.IsALive(victim))
			{
				CreateEffect("Effects/FX_Hero2_3_skill1_hit",
						victim.mo._transform.position + new Vector3(0.0f, -0.20f, -0.5f),
						Vector3.zero,
						0.5f);

				// 뗍瞳駱谿
				if(i == 1)
					victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}


	/// <summary>
	/// Plays five sounds at about 0.2, 0.3, 0.4, 0.5 and 0.6 s after Skill3 starts. This runs
	/// alongside the effect and damage.
	/// </summary>
	IEnumerator Skill3Sound_Routine()
	{
		yield return new WaitForSeconds(0.2f);
		for(int i=0; i<5; ++i)
		{
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_3_skill1"), 0.7f);
			yield return new WaitForSeconds(0.1f);
		}
	}

	// 댐션棍삔
	private void Skill3()
	{
		StartCoroutine(Skill3Sound_Routine());

		if(isMirroring)		CreateEffect("Effects/FX_Hero2_3_skill3",
											 _transform.position + new Vector3(0.0f, 0.0f, -1.0f),
											 new Vector3(0.0f, 180.0f, 0.0f),
											 3.0f);
		else				CreateEffect("Effects/FX_Hero2_3_skill3",
										 _transform.position,
										 Vector3.zero,
										 3.0f);

		// 뗍瞳駱
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/FX_Hero2_5_skill1_hit";
		sp.count = 4;
		sp.interval = 0.2f;
		sp.offset = new Vector3(0.0f, -0.1f, -0.1f);

		// 렷寮駱
		DamageParameter dp = new DamageParameter();
		// No delay is set here, unlike Skill4's 1.2 s. The hit is centred on victimPosition with
		// radius 0.4 for skill2Value.
		dp.isRangeDamage = true;
		dp.center = victimPosition;
		dp.range = 0.4f;
		dp.damageValue = skill2Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isSpeedDown = true;
		dp.speedDownWaitTime = 0.0f;
		dp.speedDownTime = 3.0f;
		dp.speedDownPer = 0.2f;
		dp.sp = sp;
		StartCoroutine(RangeDamage(dp));
	}
	

	
	// 대넋뇹잿
	private void Skill4()
	{
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_3_skill4"), 1.0f);

		// 쫴묘賈痰踞封
		if(isMirroring)		CreateEffect("Effects/FX_Hero2_3_skill4",
											 _transform.position + new Vector3(0.0f, 0.0f, -1.0f),
											 new Vector3(0.0f, 180.0f, 0.0f),
											 3.0f);
		else				CreateEffect("Effects/FX_Hero2_3_skill4",
										 _transform.position,
										 Vector3.zero,
										 3.0f);

		// 뗍瞳駱
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/FX_Hero2_5_skill1_hit";
		sp.count = 4;
		sp.interval = 0.2f;
		sp.offset = new Vector3(0.0f, -0.1f, -0.1f);

		// 렷寮駱
		DamageParameter dp = new DamageParameter();
		// This hit is centred on the hero's own position rather than the victim. It uses a wider
		// 0.6 radius and lands after 1.2 s.
		dp.delay = 1.2f;
		dp.isRangeDamage = true;
		dp.center = _transform.position;
		dp.range = 0.6f;
		dp.damageValue = skill2Value;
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
		// base.Event runs first, then the handler for the current animation name. skill1 and
		// skill2 share Skill1.
		base.Event(state, trackIndex, e);
		switch(state.GetCurrent(trackIndex).ToString())
		{
		case "skill1":
		case "skill2":
			Skill1();
			break;
		case "skill3":
			Skill3();
			break;
		case "skill4":
			Skill4();
			break;
		}
	}
	#endregion
}
