/*
 * Hero1_5 does the same work as Hero1_4 with its own skill1 and skill3 effects. Skill2 reuses the
 * FX_Hero1_4_skill2 effect, so Init downloads that bundle too. Attack draws the ID and refuses ID
 * 2 during fury. The fury fields are saved in Skill2 and restored by FuryCooling after skill2Value
 * seconds, with isFury shared between them. Event maps the current track name to one of the three
 * skills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PI;

public class Hero1_5 : Hero1
{
	/// <summary>
	/// Shared by every instance; it maps animation names to IDs 1 to 3.
	/// </summary>
	static Dictionary<string,int> attackList = new Dictionary<string,int>(){{"attack", 1 },{"attack2", 2}, {"skill3", 3}};
	
	protected override IEnumerator Init()
	{
		// base.Init runs alongside the downloads, which are awaited one by one.
		StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Hit"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_5_skill1"));
		// Skill2 creates this bundle's effect, so it is loaded here.
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_4_skill2"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_5_skill3"));
		nextPositionPer = 0f;
	}
	
	protected override void Attack()
	{
		//处理攻击事件
		skillID = GenerateAttackID(new float[]{0.0f, 0.8f, 0.9f, 1.0f});
		// ID 2 is drawn again while isFury is set.
		while(skillID == 2 && isFury)
		{
			skillID = GenerateAttackID(new float[]{0.0f, 0.8f, 0.9f, 1.0f});
		}
		firePoint = _transform.position;
		if(!ProbeAndConfirm(true))return;
		// ID 1 walks up first, and the other IDs attack at once.
		if(skillID == 1)
		{
			MoveBeforeAttack();
		}
		else
		{
			stateMachine.ChangeState(AttackMonsterState.Instance);
		}
	}
	
	void Skill1()
	{
		//毂瑟-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"), 1f);
		Vector3 rotate = isMirroring ? new Vector3(0,180,0)	: Vector3.zero;
		CreateEffect("Effects/FX_Hero1_5_skill1", _transform.position+new Vector3(0,0,-0.4f),rotate,1.0f);
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/Hit";
		sp.count = 1;
		StartCoroutine(Spark(sp, victim));
		// Damage of power lands only if the victim is still alive.
		if(StaticFunctions.IsALive(victim))
		{
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}
	}
	void Skill2()
	{
		//暗影狂化-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill2"), 1f);
		CreateEffect("Effects/FX_Hero1_4_skill2", _transform.position+new Vector3(0,0,-0.4f), Vector3.zero, 2.0f);
		// The originals are saved before doubling, so calling again during fury would make
		// FuryCooling restore boosted values.
		isFury = true;
		orgSpeed = speed;
		speed *= 2;
		orgfireDuration = fireDuration;
		fireDuration *= 0.3f;
		orgPower = power;
		power *= 2;
		orgskill1Value = skill1Value;
		skill1Value *= 2;
		
		//添加落地动画的buff
		if(spriteBuf == null)
		{
			GameObject go = PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0,0.6f,-0.01f));
			go.transform.parent = _transform;
			spriteBuf = go.GetComponent<PackedSprite>();
		}
		spriteBuf.Hide(false);
		spriteBuf.PlayAnim("Buf");
		
		StartCoroutine(FuryCooling());
	}
	IEnumerator FuryCooling()
	{
		// The wait lasts skill2Value seconds, for example 5 gives a five-second fury.
		yield return new WaitForSeconds((float)skill2Value);
		speed = orgSpeed;
		fireDuration = orgfireDuration;
		power = orgPower;
		skill1Value = orgskill1Value;
		spriteBuf.Hide(true);
		isFury = false;
	}
	void  Skill3()
	{
		//女武神-施法
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill3"), 1f);
		Vector3 rotate = isMirroring ? new Vector3(0,180,0)	: Vector3.zero;
		CreateEffect("Effects/FX_Hero1_5_skill3", _transform.position+new Vector3(0,0,-0.4f),rotate,1.0f);
		SparkParameter sp = new SparkParameter();
		sp.effectName = "Effects/Hit";
		sp.count = 2;
		sp.interval = 0.2f;
		sp.offset = new Vector3(0, 0.2f, -0.1f);
		DamageParameter dp = new DamageParameter();
		dp.isRangeDamage = true;
		// For example a mirrored hero at (0, 0, 0) puts the damage centre at (0.2, 0.1, 0), with
		// radius 0.4.
		Vector3 offset = isMirroring ?  new Vector3(0.2f, 0.1f, 0) : new Vector3(-0.2f, 0.1f, 0);
		dp.center = _transform.position + offset;
		dp.range = 0.4f;
		dp.damageValue = skill1Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.sp = sp;
		
		StartCoroutine(RangeDamage(dp));
		// The second pass is started with a 0.5 delay; the first has already run to its first
		// yield.
		dp.delay = 0.5f;
		StartCoroutine(RangeDamage(dp));
		
	}
	
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event (state, trackIndex, e);
		// Unmatched names are left to base.Event.
		switch(state.GetCurrent (trackIndex).ToString ())
		{
		case "skill1":
			Skill1 ();
			break;
		case "skill2":
			Skill2 ();
			break;
		case "skill3":
			Skill3 ();
			break;
		}
	}

}
