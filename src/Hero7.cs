/*
 * Hero7 chooses one of three attacks, turns toward its target, plays the matching "skill"
 * animation and carries out that skill when the animation raises a Spine event. Attack rolls
 * skillID, restores the range values saved in Start and applies per-skill overrides. It then calls
 * MoveBeforeAttack for skill 2, or switches to AttackMonsterState for the others. Event maps the
 * playing animation's name to Skill1, Skill2 or Skill3. Skill3 throws a projectile along a curve
 * from SetABC, moved by iTween through OnUpdate and ended by Ground, which deals area damage with
 * a slow.
 */
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 火法师
/// </summary>
public class Hero7 : Hero
{
    protected string strSkill1;
    protected string strSkill1_hit;

    protected string strSkill2;
    protected string strSkill2_hit;

    protected string strSkill3;     //火球
    protected string strSkill3_hit;

    protected Spine.Bone boneMouth;

    /// <summary>
    /// These hold the fireball's previous point, so OnUpdate can turn the fireball along its
    /// direction of travel.
    /// </summary>
    private float preY;
    private float preX;
    private Vector3 startPt;    //起始位置
    private Vector3 endPt;      //终点位置
    /// <summary>
    /// SetABC fills this before each throw, and OnUpdate reads it to turn a tweened x into a y.
    /// </summary>
    private float[] abc;            //抛送曲线

    /// <summary>
    /// This is non-null only while a fireball is in flight. Skill3 refuses to throw another until
    /// Ground destroys the fireball and clears this field.
    /// </summary>
    private Transform trFireBall;

    /// <summary>
    /// These keep the values from Start and are restored at the top of every Attack, so the wider
    /// range set for skill 2 lasts only for that attack.
    /// </summary>
    private float baseAttackRange;
    private float baseMaxAttackDistanceSquared;

    protected override void Start()
    {
        base.Start();

        id = 7;

        isFootStep = true;
        strWalkSound = "hero7_walk";

        maxAttackDistanceSquared = 0.5f;

        baseAttackRange = attackRange;
        baseMaxAttackDistanceSquared = maxAttackDistanceSquared;
    }

    protected override void Attack()
    {
        // The array goes to GenerateAttackID; the branches below handle skillID 1, 2 and 3.
        skillID = GenerateAttackID(new float[] { 0f, 0.8f, 0.9f, 1f });
        bool verticalAttack = true;

        firePoint = _transform.position;        //技能释放点
        attackOffset = 0.6f;    //释放半径
        attackRange = baseAttackRange;
        maxAttackDistanceSquared = baseMaxAttackDistanceSquared;
        if (skillID == 1)
        {
            nextPositionPer = 0f;
        }
        else if (skillID == 2)
        {
            nextPositionPer = 0.4f;

            attackRange = 0.8f;
            maxAttackDistanceSquared = 1.6f;

            animationDurations["skill2"] = (float)animationDurations["skill2"] * 0.95f;
        }
        else if (skillID == 3)      //火球
        {
            verticalAttack = false;
            attackOffset = 0.4f;        //释放半径
            nextPositionPer = 0f;
        }

        // A false result abandons the attack, with the range values already reset for the next
        // try.
        if (!ProbeAndConfirm(verticalAttack))
        {
            return;
        }

        if (skillID == 2)
        {
            MoveBeforeAttack();
        }
        else
        {
            stateMachine.ChangeState(AttackMonsterState.Instance);
        }
    }

    public override void EnterAttackMonsterState()
    {
        bool isMirror = victimPosition.x > _transform.position.x;
        if (skillID == 3)           //火球
        {
            float tempX;
            if (isMirroring)
            {
                tempX = -0.1f;
            }
            else
            {
                tempX = 0.1f;
            }
            // For the projectile, the side is judged from the target's GetNextPosition(0.2f). It
            // is compared with the mouth bone's x shifted by -0.1 while mirroring and by 0.1
            // otherwise.
            isMirror = victim.mo.GetNextPosition(0.2f).x > _transform.position.x + boneMouth.worldX + tempX;
        }

        SetLocalScale(isMirror);

        // The name is built from skillID, so 3 gives "skill3". It must match a case in Event for
        // the skill to take effect.
        skeletonAnimation.state.SetAnimation(0, "skill" + skillID.ToString(), false).TimeScale = attackTimeScale;
    }

    /// <summary>
    /// 小技
    /// </summary>
    protected void Skill1()
    {
        //技能音效
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero7_2_skill1"), 0.6f);

        //释放
        if (isMirroring == true)
        {
            CreateEffect(strSkill1, _transform.position + new Vector3(0.08f, 0.1f, -0.3f), new Vector3(0, 180, 0), 1f);
        }
        else
        {
            CreateEffect(strSkill1, _transform.position + new Vector3(-0.08f, 0.1f, -0.2f), Vector3.zero, 1f);
        }

        //攻击怪
        if (StaticFunctions.IsALive(victim))
        {
            //特效
            CreateEffect(strSkill1_hit, victim.mo._transform.position + new Vector3(0f, -0.2f, -0.5f), Vector3.zero, 1f);

            //扣血
            victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
        }
    }

    /// <summary>
    /// 大技
    /// </summary>
    protected IEnumerator Skill2()
    {
        //技能音效
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero7_2_skill2"), 1f);

        //释放画面
        if (isMirroring == true)
        {
            CreateEffect(strSkill2, _transform.position + new Vector3(-0.08f, 0.05f, -0.9f), new Vector3(0, 180f, 0), 2f);
        }
        else
        {
            CreateEffect(strSkill2, _transform.position + new Vector3(0.08f, 0.05f, 0.1f), Vector3.zero, 2f);
        }

        //等待前面效果释放完毕
        yield return new WaitForSeconds(0.6f);

        //特效
        SparkParameter sp = new SparkParameter();
        sp.effectName = strSkill2_hit;
        sp.count = 1;
        sp.aliveTime = 2f;
        sp.isChild = true;


        //火圈
        DamageParameter dp = new DamageParameter();
        dp.isRangeDamage = true;

        //火效果偏移0.1f
        Vector3 offset = isMirroring ? new Vector3(0.1f, 0, 0) : new Vector3(-0.1f, 0, 0);

        //火圈中心点
        dp.center = _transform.position + new Vector3(boneMouth.worldX, boneMouth.worldY, 0) + offset;

        //半径
        dp.range = 0.5f;

        //扇形
        dp.isSectorRange = true;
        // The damage area is a sector of radius 0.5 facing left while mirroring and right
        // otherwise. Its centre is the mouth bone moved 0.1 the opposite way.
        dp.dir = isMirroring ? Dir.Left : Dir.Right;

        //伤害值
        dp.damageValue = skill1Value;

        //伤害
        dp.damageType = DamageType.pureDamage;

        //死亡样式
        dp.dieStyle = DieStyle.blood;
        dp.sp = sp;
        // There are five ticks 0.2 s apart. After the 0.6 s wait they start at 0.6, 0.8, 1.0, 1.2
        // and 1.4 s, all around the centre computed once above, each dealing skill1Value.
        for (int i = 0; i < 5; i++)
        {
            if (i > 0)
            {
                // dp is one object handed to every RangeDamage call, so the spark effect is set
                // only for the first call and this clears sp on that same object.
                dp.sp = null;
            }
            StartCoroutine(RangeDamage(dp));
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// 火焰波
    /// </summary>
    protected void Skill3()
    {
        if (trFireBall != null)
        {
            return;
        }

        //火球
        GameObject obj = BaseAsset.Instantiate_mainAsset(strSkill3) as GameObject;

        //火球的轨迹范围
        startPt = _transform.position + new Vector3(boneMouth.worldX, boneMouth.worldY, 0) +
            (isMirroring ? new Vector3(0.16f, 0.3f, 0) : new Vector3(-0.1f, 0.3f, 0));       //起始点

        // A live target is aimed at where GetNextPosition(0.7f) places it; otherwise the stored
        // victimPosition is used.
        endPt = StaticFunctions.IsALive(victim) ? victim.mo.GetNextPosition(0.7f) : victimPosition; //终点

        SetABC(1f);

        //持有火球
        trFireBall = obj.transform;

        // iTween runs x linearly from startPt.x to endPt.x over 0.6 s. It calls OnUpdate by name
        // each step and Ground at the end, so both method names must stay as they are.
        iTween.ValueTo(gameObject, iTween.Hash("from", startPt.x, "to", endPt.x, "time", 0.6f, "easetype", "linear", "onupdate", "OnUpdate", "oncomplete", "Ground"));
    }

    /// <summary>
    /// 爆炸
    /// </summary>
    private void Ground()
    {
        //技能音效
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero7_2_skill3_explosion"), 1f);

        //销毁
        Destroy(trFireBall.gameObject);
        trFireBall = null;
        //爆炸特效
        GameObject obj = BaseAsset.Instantiate_mainAsset(strSkill3_hit) as GameObject;
        obj.transform.position = new Vector3(endPt.x, endPt.y, 0);
        Destroy(obj, 2f);
        //区域伤害
        DamageParameter dp = new DamageParameter();
        dp.isRangeDamage = true;
        dp.center = endPt;  //爆炸点
        dp.range = 0.3f;
        dp.damageValue = skill2Value;
        dp.damageType = DamageType.pureDamage;
        dp.dieStyle = DieStyle.blood;
        // Targets within radius 0.3 take skill2Value and are slowed with no wait, for 3 s, with
        // speedDownPer 0.6.
        dp.isSpeedDown = true;
        dp.speedDownWaitTime = 0;
        dp.speedDownTime = 3;
        dp.speedDownPer = 0.6f;
        StartCoroutine(RangeDamage(dp));
    }

    /// <summary>
    /// y=ax*x+bx+c
    /// </summary>
    /// <param name="waveHeight">波峰高度</param>
    void SetABC(float waveHeight)
    {
        abc = new float[3];
        float deltaY = endPt.y - startPt.y;
        // Only the sign of the height difference reaches Parse: a target above the start uses
        // true, and a level or lower one uses false.
        if (deltaY > 0)
        {
            //攻击目标在上面
            abc = StaticFunctions.Parse(startPt, endPt, waveHeight, true);
        }
        else
        {
            //目标在下面
            abc = StaticFunctions.Parse(startPt, endPt, waveHeight, false);
        }
    }

    private void OnUpdate(float newValue)
    {
        float x = newValue;
        float y = StaticFunctions.GetY(x, abc);
        trFireBall.position = new Vector3(x, y, -0.2f);

        // The heading comes from the step since the last update. Equal moves right and up give 45
        // degrees, so the z rotation becomes 225 degrees.
        float angle = Mathf.Atan2(y - preY, x - preX);
        trFireBall.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + 180);
        preX = x;
        preY = y;
    }

    public override void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        base.Event(state, trackIndex, e);
        // The switch keys on the current track entry's string form, compared with the names
        // "skill1" to "skill3" set in EnterAttackMonsterState.
        switch (state.GetCurrent(trackIndex).ToString())
        {
            case "skill1":
                Skill1();
                break;
            case "skill2":
                StartCoroutine(Skill2());
                break;
            case "skill3":
                Skill3();
                break;
        }
    }
}
