/*
 * Gives a Hero1 variant two single-target skills. Attack picks a skill id and then either walks to
 * the target or switches straight into the attack state. Animation events named skill1 and skill2
 * play an effect, spawn a hit spark on the victim and apply pure damage. Skill 1 uses power and
 * skill 2 uses skill1Value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero1_1 : Hero1
{
    private static Dictionary<string, int> pe;
    protected override IEnumerator Init()
    {
        // The base Init is not awaited, so hitPointPer is set at once and the effect downloads
        // overlap the base setup.
        base.StartCoroutine(base.Init());
        hitPointPer = 0.64f;
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/Hit"));
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_1_skill1"));
        yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero1_1_skill2"));
    }

    protected override void Attack()
    {
        skillID = GenerateAttackID(new float[] { 0, 0.9f, 1 });
        firePoint = _transform.position;
        //查找\确认目标 
        if (ProbeAndConfirm(true))
        {
            // Skill 3 goes straight into the attack state. This class's Event only handles skill1
            // and skill2, so any skill 3 effect is left to the base handling.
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
		// Mirroring turns the effect 180 degrees about Y. The effect sits 0.4 in front of the hero
		// in z.
		Vector3 rotation = isMirroring ? new Vector3(0, 180, 0) : Vector3.zero;
		CreateEffect("Effects/FX_Hero1_1_skill1", _transform.position + new Vector3(0, 0, -0.4f), rotation, 1f);
        SparkParameter sp = new SparkParameter();
        sp.effectName = "Effects/Hit";
        sp.count = 1;
        // The spark is started before the alive check, so it plays even if the victim has already
        // died.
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
		CreateEffect("Effects/FX_Hero1_1_skill2", _transform.position + new Vector3(0, 0, -0.4f), rotation, 1.5f);
        SparkParameter sp = new SparkParameter();
        sp.effectName = "Effects/Hit";
        sp.count = 1;
        StartCoroutine(Spark(sp, victim));
        if (StaticFunctions.IsALive(victim))
        {
            // The second skill's damage comes from skill1Value, not from power.
            victim.mo.ApplyDamage(skill1Value, DamageType.pureDamage, DieStyle.blood);
        }
    }

    //动画事件
    public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        base.Event(state, trackIndex, e);
        string eventName = state.GetCurrent(trackIndex).ToString();
        switch (eventName)
        {
            case "skill1":
                Skill1();
                break;
            case "skill2":
                Skill2();
                break;
            default:
                break;
        }
    }
}
