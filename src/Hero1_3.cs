/*
 * Hero1_3 loads its effect bundles, picks an attack ID when attacking, and runs one of three
 * skills when a Spine animation event arrives. Attack draws the ID and either moves first or
 * switches straight to AttackMonsterState. Event reads the name of the current track entry and
 * runs Skill1, Skill2_Routine or Skill3. Skill1 and Skill2_Routine hit the single victim, while
 * Skill3 spawns pooled ActionEffect objects and deals area damage that also slows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PI;

public class Hero1_3 : Hero1
{
	/// <summary>
	/// Maps animation names to IDs 1 to 3; being static, one table is shared by every Hero1_3.
	/// </summary>
	static Dictionary<string,int> attackList = new Dictionary<string,int>(){{ "skill1",1},{"skill2",2},{ "attack", 3 }};
	
	protected override IEnumerator Init()
	{
		// base.Init is started but not awaited, so it runs alongside the downloads below, which
		// each wait for the one before.
		StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_3_skill1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_3_skill2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_3_skill3"));
	}
	
	protected override void Attack()
	{
		//处理攻击事件
		skillID = GenerateAttackID(new float[]{0.0f, 0.45f, 0.9f, 1.0f});
		firePoint = _transform.position;
		// firePoint is set before the probe; a false result drops the attack with no state change.
		if(!ProbeAndConfirm(true))return;
		// ID 3 enters AttackMonsterState at once; every other ID calls MoveBeforeAttack first.
		if(skillID == 3)
		{
			stateMachine.ChangeState(AttackMonsterState.Instance);
		}
		else
		{
			MoveBeforeAttack();
		}
	}
	
	void Skill1()
	{
		//无间地狱-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"), 1f);
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/Hit";
		sp.count = 1;
		StartCoroutine(Spark(sp, victim));
		// The spark is started either way, but damage of power is applied only while the victim is
		// alive.
		if(StaticFunctions.IsALive(victim))
		{
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}
	}
	/// <summary>
	/// Two hits of skill1Value each, 0.3 seconds apart, each with its own sound, spark and alive
	/// check.
	/// </summary>
	IEnumerator Skill2_Routine()
	{
		//诅咒之枪-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"));
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/Hit";
		sp.count = 1;
		StartCoroutine(Spark(sp, victim));
		if(StaticFunctions.IsALive(victim))
		{
			victim.mo.ApplyDamage(skill1Value, DamageType.pureDamage, DieStyle.blood);
		}
		// The victim is checked again after the wait because it can die from the first hit or from
		// anything else in between.
		yield return new WaitForSeconds(0.3f);
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_3_skill2"));
		sp = new SparkParameter();
		sp.effectName = "Effects/Hit";
		sp.count = 1;
		StartCoroutine(Spark(sp, victim));
		if(StaticFunctions.IsALive(victim))
		{
			victim.mo.ApplyDamage(skill1Value, DamageType.pureDamage, DieStyle.blood);
		}
	}
	void Skill3()
	{
		//绝对领域-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_3_skill3"), 1f);
		CreateEffect("Effects/FX_Hero1_3_skill3", _transform.position, Vector3.zero, 1.2f);
		GameObject go;
		ActionEffect ae;
		// Skill centre, for example a hero at (1, 1, 0) gives (1.02, 0.96, 0).
		Vector3 attackPos = _transform.position + new Vector3(0.02f, -0.04f, 0);
		// Six points around the centre, for example the first lies 0.7 to its left and 0.04 above.
		Vector3[] effectPos = {new Vector3(-0.7f, 0.04f, 0)+attackPos,
			new Vector3(0.7f, 0.04f, 0)+attackPos,
			new Vector3(-0.4f, 0.4f, 0)+attackPos,
			new Vector3(0.4f, 0.4f, 0)+attackPos,
			new Vector3(-0.4f, -0.24f, 0)+attackPos,
			new Vector3(0.4f, -0.24f, 0)+attackPos	};
		
		// Each point gets two pooled effects, HeroSkill1 placed 0.15 higher and 0.1 nearer in z,
		// and HeroSkill3 placed 0.02 lower.
		for(int i = 0; i < effectPos.Length; i++)
		{
			go = PoolManager.Spawn("ActionEffect", effectPos[i] + new Vector3(0, 0.15f, -0.1f));
			go.name = "AEHeroSkill1";
			ae = go.GetComponent<ActionEffect>();
			ae.HeroSkill1();
			go = PoolManager.Spawn("ActionEffect", effectPos[i] + new Vector3(0, -0.02f, 0));
			go.name = "AEHeroSkill3";
			ae = go.GetComponent<ActionEffect>();
			ae.HeroSkill3();
		}
		
		// A single HeroSkill2 effect sits on the centre itself.
		go = PoolManager.Spawn("ActionEffect", attackPos);
		go.name = "AEHeroSkill2";
		ae = go.GetComponent<ActionEffect>();
		ae.HeroSkill2();
		// Area damage of skill2Value within 0.4 of the centre.
		DamageParameter dp = new DamageParameter();
		dp.isRangeDamage = true;
		dp.center = attackPos;
		dp.range = 0.4f;
		dp.damageValue = skill2Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		
		// The slow starts with no wait, lasts 3 seconds and uses a factor of 0.4.
		dp.isSpeedDown = true;
		dp.speedDownWaitTime = 0f;
		dp.speedDownTime = 3f;
		dp.speedDownPer = 0.4f;
		
		StartCoroutine(RangeDamage(dp));
	}
	
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event (state, trackIndex, e);
		// The current track entry's string picks the skill; names other than skill1 to skill3 do
		// nothing here after base.Event has run.
		switch(state.GetCurrent (trackIndex).ToString ())
		{
		case "skill1":
			Skill1 ();
			break;
		case "skill2":
			StartCoroutine(Skill2_Routine ());
			break;
		case "skill3":
			Skill3 ();
			break;
		}
	}

}
