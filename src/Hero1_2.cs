/*
 * Gives a Hero1 variant three attacks. Attack picks among skill ids and either walks to the target
 * or, for skill 3, switches straight into the attack state. Animation events named skill1, skill2
 * and skill3 play effects and apply pure damage. The first two hit the single victim with power
 * and skill1Value. The third deals skill2Value to everyone in a small circle beside the hero, with
 * two hit sparks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero1_2 : Hero1
{
    private static Dictionary<string, int> pf;
    protected override IEnumerator Init()
    {
        // The base Init is started without waiting, so the four effect downloads run alongside it.
        base.StartCoroutine(base.Init());
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Hit"));
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_2_skill1"));
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_2_skill2"));
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_2_skill3"));
    }

    //人物攻击
    protected override void Attack()
    {
        skillID = GenerateAttackID(new float[] { 0, 0.45f, 0.9f, 1 });
        firePoint = _transform.position;
        //查找\确认目标 
        if (ProbeAndConfirm(true))
        {
            // Only skill 3 attacks without closing in first. Skills 1 and 2 call MoveBeforeAttack.
            if (skillID == 3)
            {
                stateMachine.ChangeState(AttackMonsterState.Instance);
            }
            else
            {
                MoveBeforeAttack();
            }
        }
    }

    private void Skill1()
    {
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"), 1);
		// A mirrored hero turns the effect 180 degrees about Y. The effect is placed 0.4 in front
		// in z so it draws over the hero.
		Vector3 rotation = isMirroring ? new Vector3(0, 180, 0) : Vector3.zero;
		CreateEffect("Effects/FX_Hero1_2_skill1", _transform.position + new Vector3(0, 0, -0.4f), rotation, 1f);
        SparkParameter sp = new SparkParameter();
        sp.effectName = "Effects/Hit";
        sp.count = 1;
        // The hit spark is started before the alive check, so it appears even when no damage
        // follows.
        StartCoroutine(Spark(sp, victim));
        if (StaticFunctions.IsALive(victim))
        {
            victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
        }
    }
    private void Skill2()
    {
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"), 1);
		Vector3 rotation = isMirroring ? new Vector3(0, 180, 0) : Vector3.zero;
		CreateEffect("Effects/FX_Hero1_2_skill2", _transform.position + new Vector3(0, 0, -0.4f), rotation, 1.5f);
        SparkParameter sp = new SparkParameter();
        sp.effectName = "Effects/Hit";
        sp.count = 1;
        StartCoroutine(Spark(sp, victim));
        if (StaticFunctions.IsALive(victim))
        {
            // Skill 2 damage is skill1Value, not power.
            victim.mo.ApplyDamage(skill1Value, DamageType.pureDamage, DieStyle.blood);
        }
    }

    /// <summary>
    /// Skill 3 hits an area rather than the victim, so it works even if the current victim has
    /// died.
    /// </summary>
    private void Skill3()
    {
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero1_5_skill1"), 1);
		Vector3 rotation = isMirroring ? new Vector3(0, 180, 0) : Vector3.zero;
		CreateEffect("Effects/FX_Hero1_2_skill3", _transform.position + new Vector3(0, 0, -0.4f), rotation, 1f);
        SparkParameter sp = new SparkParameter();
        sp.effectName = "Effects/Hit";
        // Two hit sparks, 0.2 seconds apart, each raised 0.2 and brought 0.1 forward from its
        // spot.
        sp.count = 2;
        sp.interval = 0.2f;
        sp.offset = new Vector3(0, 0.2f, -0.1f);
        DamageParameter dp = new DamageParameter();
        dp.isRangeDamage = true;
        // Offsets the damage centre 0.2 to the side and 0.1 up, with the side set by mirroring. A
        // non-mirrored hero at (1, 0, 0) gets a centre of (0.8, 0.1, 0), and when mirrored the
        // centre is (1.2, 0.1, 0).
        Vector3 only = isMirroring ? new Vector3(0.2f, 0.1f, 0) : new Vector3(-0.2f, 0.1f, 0);
        dp.center = _transform.position + only;
        dp.range = 0.4f;
        dp.damageValue = skill2Value;
        dp.damageType = DamageType.pureDamage;
        dp.dieStyle = DieStyle.blood;
        dp.sp = sp;
        // RangeDamage applies skill2Value within 0.4 of that centre and plays the sparks.
        StartCoroutine(RangeDamage(dp));
    }

    //动画事件
    public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        base.Event(state, trackIndex, e);
        // The skill is chosen from the current track entry's string, which must equal one of the
        // names below.
        string eventName = state.GetCurrent(trackIndex).ToString();
        switch (eventName)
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
            default:
                break;
        }
    }
}
