/*
 * Monster is the per-enemy component for a creature that walks a named path. It holds hit points,
 * defenses and speed, turns each incoming hit into HP loss by damage type, and keeps the life bar
 * in step. When HP reaches zero, monsterSkillID and the monsterSkill JSON choose what happens: a
 * transform, a one-time revive with healing, a split into four, or the default path of DieProcess
 * followed by the Dying coroutine. The flags isDie, isShiFa and isBecomeSheep are shared by all
 * these coroutines: the first two block damage, and the last pauses skill routines. Effects come
 * from PoolManager and are returned to it, mostly in DespawnExtra.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON2;
using PI;

/// <summary>
/// Awake caches transform into _transform, which nearly every method below reads, so the cache must
/// be set before any of them runs.
/// </summary>
public class Monster : BaseAsset {
	public ushort     id;
	/// <summary>
	/// allHP is the maximum and curHP the current value. AddBlood caps curHP at allHP, a lethal hit
	/// sets it to 0, and the life bar shows curHP / allHP.
	/// </summary>
	public int        allHP;
	public int        curHP;
	/// <summary>
	/// The speed property reads the live speed from speedClass, and the skill routines call Stop,
	/// Resume, InitSpeed and ChangeSpeed on it.
	/// </summary>
	public Speed	  speedClass;
	public float      curSpeed;
	/// <summary>
	/// Both defenses are fractions taken off damage as (1 - defense). For example, defense 0.25
	/// turns a physical hit of 100 into 75.
	/// </summary>
	public float      defense;
	public float      magicDefense;
	public bool       isSky = false;
	public int        damage;
    public ushort     monsterGear;
    public byte       monsterGem;
    public MyLifeBar  lifeBar;
	public GameObject curAnim;
	public PackedSprite monsterSprite;
	public byte       posIndex;
	public GameObject zhParentObj;
	public int        zhChildCount;
	public int        level;
    public int        index;
	public string     division;
	public bool       canDivision;
	public bool       isReachEnd;
	public bool       isSlowing;
	public bool       isShiFa;
	/// <summary>
	/// isDie and isShiFa make the private ApplyDamage return at once, so either one gives full
	/// immunity while it is set.
	/// </summary>
	public bool       isDie;
	public bool       isNova;
	public bool       isDizziness;
    public bool       isJustShow = false;

    /// <summary>
    /// This is the delay before Divsion starts spawning. Dying sets it to 0 before it runs Divsion.
    /// </summary>
    public float firstWaitTime;

    public int hashKey;
    public int spawnCount;

    public string assetName;
    /// <summary>
    /// While the monster is a sheep, Dying plays the death animation under nameBeforeSheep instead
    /// of the current object name.
    /// </summary>
    public string nameBeforeSheep;
    public bool isBecomeSheep;
    public bool isSunder;
    public bool hasHalfLifeAddSpeed;
    /// <summary>
    /// isKuLouWangAddBlooded marks that the skill 12 revive has been used, so the next lethal hit
    /// is a normal death. isKuLouWangAddBlooding is true during the healing phase, and a lethal hit
    /// in that phase only despawns the object.
    /// </summary>
    public bool isKuLouWangAddBlooding;
    public bool isKuLouWangAddBlooded;
    public bool isLongGuiAddBlooding;
    /// <summary>
    /// Each unit of this count swallows one whole hit in the public ApplyDamage, before any
    /// mitigation.
    /// </summary>
    public int intNoDamageCount;
    /// <summary>
    /// With skill 20, the first hit clears this flag and switches the art to DunShiBin2. That hit
    /// still deals its damage afterwards.
    /// </summary>
    public bool bShield;

    /// <summary>
    /// pathname and curPerc are the path name and the progress along it. They are handed to any
    /// monster spawned from this one, so it carries on from the same place.
    /// </summary>
    public string pathname;
    public float curPerc;

    protected Vector3[] path;
    protected const float maxPosY = 3.0f;
    protected const float maxPosX = 2.5f;
    public float pathLength;

    protected float distance = 0;

    public int probability;

	public int tipAsBoss;

    public Dir runDir;
    public Transform _transform;
	public Transform  trBottomCenter;

    public GameObject objPoison;
    public GameObject objSlowDown;
    public GameObject objSlowDown2;
    public GameObject objSpeedUp;
    public ActionEffectSpawnCount aescNova;
	public PackedSprite spriteShield;
    public PackedSprite spriteAperture;

    /// <summary>
    /// Both lists must be non-null, because DieProcess and DespawnExtra read Count on them without
    /// a null check.
    /// </summary>
    public List<ActionEffect> actionEffects;
    public List<MonsterOne> parasiticMonsters;

	public bool hasAperture = false;

    public delegate void HalfBloodHandler();
    /// <summary>
    /// This is a one-shot handler. HalfLifeSkillEvent invokes it, clears it, and lets it replace
    /// both the skill switch and a lethal death.
    /// </summary>
    public event HalfBloodHandler HalfBloodEvent;

    public float speed
    {
        get
        {
            return speedClass.curSpeed;
        }
    }

    void Awake()
    {
        _transform = transform;
    }

    /// <summary>
    /// The heal is capped at allHP. For example, allHP 100, curHP 90 and count 30 give curHP 100
    /// and a bar value of 1.0. Unlike the private ApplyDamage, this reads lifeBar without a null
    /// check.
    /// </summary>
    public void AddBlood(int count)
    {
        curHP += count;
        if (curHP > allHP)
            curHP = allHP;

        lifeBar.Value = (float)curHP / (float)allHP;
    }

	public string orgAnimString;
	public byte resumeNum;
	public int monsterSkillID;
	public JSON monsterSkill;
    /// <summary>
    /// These statics point at a single shared XiXueGui monster. Any monster that dies within
    /// xiXueGuiRange of it heals it by xiXueGuiAddBlood.
    /// </summary>
    public static Monster monsterXiXueGui = null;
    public static float xiXueGuiRange;
    public static int xiXueGuiAddBlood;
    public MD md;
	public ChangeSpeedType curSpeedType;
	public bool isSpeedUp;
	public bool isSpeedDown;
	public bool isCombineDaShaGuai;

    /// <summary>
    /// The body is the same as AddBlood.
    /// </summary>
    public void AddBlood_Replay(int count)
    {
        curHP += count;
        if (curHP > allHP)
            curHP = allHP;

        lifeBar.Value = (float)curHP / (float)allHP;
    }

    /// <summary>
    /// Heals bloodCnt once a second for the given number of ticks. For example, (5, 3) heals 15
    /// over about three seconds. DieProcess stops this routine through StopAllCoroutines.
    /// </summary>
    public void AddBloodSustained(int bloodCnt, int seconds)
    {
        StartCoroutine(AddBloodSustained_Routine(bloodCnt, seconds));
    }

    IEnumerator AddBloodSustained_Routine(int bloodCnt, int seconds)
    {
        for (int i = 0; i < seconds; i++)
        {
            // Time spent as a sheep is waited out in whole seconds and uses up no ticks.
            while (isBecomeSheep)
                yield return new WaitForSeconds(1.0f);

            AddBlood(bloodCnt);
            AddBloodEffect();

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Takes damage that has already been mitigated and decides between the half-life, death and
    /// skill outcomes.
    /// </summary>
    private void ApplyDamage(int lastDamage, DieStyle style)
    {
        if (isDie || isShiFa)
            return;
        
        // Objects on layer 9 take no damage here.
        if (gameObject.layer == 9)
            return;
		
        curHP -= lastDamage;
        if (curHP <= 0)
        {
            if (GuideManager.self.gl0 != null)
                GuideManager.self.gl0.diedMonsterNumber++;

            curHP = 0;

            // The lethal hit first asks HalfLifeSkillEvent. If a handler or a transform skill
            // takes over, the death is skipped and curHP stays 0.
            if (monsterSkillID != 0 && HalfLifeSkillEvent())
                return;

            // Skill 12 replaces the first death with the KuLouWang revive. A lethal hit during its
            // healing phase despawns the object with no DieProcess, so no gear is paid out.
            if (monsterSkillID == 12 && !isKuLouWangAddBlooded)
            {
                isKuLouWangAddBlooded = true;
                StartCoroutine("KuLouWang");
                return;
            }
            else if (isKuLouWangAddBlooding)
            {
                PoolManager.Despawn(gameObject);
                return;
            }

            // Skill 31 splits into four through DaShaGuai unless isCombineDaShaGuai is set. isDie
            // is raised first so that later hits are ignored.
            if (monsterSkillID == 31 && !isCombineDaShaGuai)
            {
                isDie = true;
                HideLifeBar(true);
                StartCoroutine("DaShaGuai");
                return;
            }

            // DieProcess calls StopAllCoroutines, so Dying has to be started after it, as it is
            // below. Otherwise Dying would be stopped at once.
            DieProcess(true);

            if (StaticFunctions.JudgeChallenge() && !StaticFunctions.isReplaying)
                AddChallengeScroe(md.point);

            // Healing the XiXueGui monster is skipped while it is a sheep or dead.
            if (monsterXiXueGui != null && !monsterXiXueGui.isBecomeSheep && !monsterXiXueGui.isDie)
                XiXueGui();

            StartCoroutine("Dying", style);
        }
        else if (lifeBar != null)
        {
            // The bar is updated on every surviving hit. For example, allHP 200 and curHP 90 give
            // 0.45, which is at or below half and runs the checks below.
            lifeBar.Value = (float)curHP / (float)allHP;

            if (lifeBar.Value <= 0.5f)
            {
                // This runs on every hit at or below half HP. The one-shot event is cleared after
                // its first call, and skill 22 clears its own ID.
                if (monsterSkillID != 0)
                    HalfLifeSkillEvent();

                // The hell-mode speed bonus is applied once, with a float.MaxValue duration.
                if (!hasHalfLifeAddSpeed &&
                    SelectLevel.li.hellInfo != null &&
                    SelectLevel.li.hellInfo.halfLifeAddSpeed != 0)
                {
                    hasHalfLifeAddSpeed = true;
                    speedClass.ChangeSpeed(SelectLevel.li.hellInfo.halfLifeAddSpeed, float.MaxValue, false);
                }
            }
        }
    }
    /// <summary>
    /// Returns true when a handler or skill coroutine has taken over. The lethal branch then
    /// returns without dying.
    /// </summary>
    bool HalfLifeSkillEvent()
    {
        if (HalfBloodEvent != null)
        {
            HalfBloodEvent();
            HalfBloodEvent = null;
            return true;
        }

        switch (monsterSkillID)
        {
            case 7:
                StartCoroutine("TieRenToLuoNan");
                return true;

            case 18:
                StartCoroutine("JinRenToTieRen");
                return true;

            case 22:
                monsterSkillID = 0;
                StartCoroutine("ShiRen_DeLuYi");
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns whether the monster is now dead. The no-damage counter is checked first and returns
    /// false even for a dead monster. Then the shield sprite is removed on every hit, and a monster
    /// already at 0 HP returns true.
    /// </summary>
    public bool ApplyDamage(int damage, DamageType damageType, DieStyle style)
    {
        if (intNoDamageCount > 0)
        {
            intNoDamageCount--;
            return false;
        }


        RemoveShield();
        if(monsterSkillID == 20 && bShield)
        {
            bShield = false;
            ShiRen_DunShiBin_NoDamage();
        }

        if (curHP <= 0)
            return true;

        int LastDamage = 0;

        // Mitigation example: 120 magic damage with magicDefense 0.3 gives Round(84) = 84. A
        // damage type not listed leaves LastDamage at 0.
        switch(damageType)
        {
            case DamageType.pureDamage:
            case DamageType.pureDamage_Poison:
                LastDamage = damage;
                break;
            case DamageType.physicalDamage:
                LastDamage = (int)Mathf.Round(damage * (1.0f - defense));
                break;
            case DamageType.magicDamage:
            case DamageType.magicDamage_Fire:
                LastDamage = (int)Mathf.Round(damage * (1.0f - magicDefense));
                break;
        }

        // A hit that rounds to 0 changes nothing and shows no number. For example, damage 1 with
        // defense 0.6 gives Round(0.4) = 0.
        if(LastDamage == 0)
			return isDie;

        ApplyDamage(LastDamage, style);

        // Damage numbers are shown only for values below 1000.
        if(StaticFunctions.isShowDamageNum && LastDamage < 1000)
		{
            Global.instance.ShowDamage(LastDamage.ToString(), _transform.position);
		}
    
		return isDie;
    }

    /// <summary>
    /// Follows the same steps, in the same order, as the public ApplyDamage.
    /// </summary>
    public bool ApplyDamage_Replay(int damage, DamageType damageType, DieStyle style)
    {
        if (intNoDamageCount > 0)
        {
            intNoDamageCount--;
            return false;
        }


        RemoveShield();
        if (monsterSkillID == 20 && bShield)
        {
            bShield = false;
            ShiRen_DunShiBin_NoDamage();
        }

        if (curHP <= 0)
            return true;

        int LastDamage = 0;

        switch (damageType)
        {
            case DamageType.pureDamage:
            case DamageType.pureDamage_Poison:
                LastDamage = damage;
                break;
            case DamageType.physicalDamage:
                LastDamage = (int)Mathf.Round(damage * (1.0f - defense));
                break;
            case DamageType.magicDamage:
            case DamageType.magicDamage_Fire:
                LastDamage = (int)Mathf.Round(damage * (1.0f - magicDefense));
                break;
        }

        if (LastDamage == 0)
            return isDie;

        ApplyDamage(LastDamage, style);

        if (StaticFunctions.isShowDamageNum && LastDamage < 1000)
        {
            Global.instance.ShowDamage(LastDamage.ToString(), _transform.position);
        }

        return isDie;
    }

    /// <summary>
    /// Stops the shield's tween and returns it to the pool unparented, so the pool object does not
    /// stay attached to this monster.
    /// </summary>
    void RemoveShield()
    {
        if (spriteShield != null)
        {
            iTween.Stop(spriteShield.gameObject);
            spriteShield.transform.parent = null;
            PoolManager.Despawn(spriteShield.gameObject);
            spriteShield = null;
        }
    }

    /// <summary>
    /// Renames the object and swaps the art by substring. For example, a current animation named
    /// DunShiBin_down becomes DunShiBin2_down.
    /// </summary>
    void ShiRen_DunShiBin_NoDamage()
    {
        ThrowShield();
        name = "DunShiBin2";
        gameObject.name = "DunShiBin2";
        string s = monsterSprite.GetCurAnim().name;
        s = s.Replace("DunShiBin", "DunShiBin2");
        monsterSprite.PlayAnim(s);
    }

    void ThrowShield()
    {
        GameObject ae = PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0, 0.2f, -0.1f));
        ae.name = "AEShield1";
        ActionEffect aeScript = ae.GetComponent<ActionEffect>();
        aeScript.Shield1();
    }

    /// <summary>
    /// While isShiFa is set, the monster is immune. After the flag effect and a 0.4 s wait, it
    /// becomes LaoHu with scaled stats. For example, speedX 0.5 on orgSpeed 2 gives speed 3, and
    /// defenseX multiplies defense by 1 + defenseX.
    /// </summary>
    IEnumerator ShiRen_DeLuYi()
    {
        while (isBecomeSheep)
            yield return null;

        isShiFa = true;

        speedClass.Stop();
            
        GameObject go = PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0, 0.2f, -0.1f));
        go.name = "AEFlag";
        ActionEffect scriptAE = go.GetComponent<ActionEffect>();
        scriptAE.Flag();

        yield return new WaitForSeconds(0.4f);

        while (isBecomeSheep)
            yield return null;

        name = "LaoHu";
        gameObject.name = "LaoHu";

        speedClass.InitSpeed(speedClass.orgSpeed * (1.0f + monsterSkill.ToFloat("speedX")));

        defense *= 1.0f + monsterSkill.ToFloat("defenseX");
        magicDefense *= 1.0f + monsterSkill.ToFloat("magicDefenseX");

        string tmp = monsterSprite.GetCurAnim().name;
        tmp = tmp.Replace("ZhangShiBin", "LaoHu");
        monsterSprite.PlayAnim(tmp);


        isShiFa = false;
    }

    /// <summary>
    /// Raises isDie and isShiFa for immunity and plays the death animation for its length plus 0.1
    /// s. It then spawns level_toMonster at the same path and progress and despawns itself. For
    /// example, level 2 with toMonster Abc creates 2_Abc.
    /// </summary>
    IEnumerator JinRenToTieRen()
    {
        while (isBecomeSheep)
            yield return null;

        isDie = true;
        isShiFa = true;

        speedClass.Stop();

        monsterSprite.PlayAnim(gameObject.name + "_die");
        float dua = monsterSprite.GetCurAnim().GetLength();
        yield return new WaitForSeconds(dua + 0.1f);

        string strName = level.ToString() + "_" + monsterSkill.ToString("toMonster");
        Director.instance.CreateMonster(strName, pathname, curPerc);

        PoolManager.Despawn(gameObject);
    }

    /// <summary>
    /// Follows the same sequence as JinRenToTieRen and spawns the monster named by toMonster.
    /// </summary>
    IEnumerator TieRenToLuoNan()
    {
        while (isBecomeSheep)
            yield return null;
        
        isDie = true;
        isShiFa = true;

        speedClass.Stop();

        monsterSprite.PlayAnim(gameObject.name + "_die");
        float dua = monsterSprite.GetCurAnim().GetLength();
        yield return new WaitForSeconds(dua + 0.1f);

        string strName = level.ToString() + "_" + monsterSkill.ToString("toMonster");
        Director.instance.CreateMonster(strName, pathname, curPerc);

        PoolManager.Despawn(gameObject);
    }
	
	/// <summary>
	/// _value alternates count and name. For example, 2:Abc:1:Def at level 3 spawns two 3_Abc and
	/// then one 3_Def, 0.1 s apart. A trailing odd element is ignored because the loop runs Length
	/// / 2 times.
	/// </summary>
	IEnumerator Divsion(string _value)
	{
        yield return new WaitForSeconds(firstWaitTime);

        if (!gameObject.activeInHierarchy)
            yield break;

        SummonFlag(_transform.position + new Vector3(0, 0.2f, -0.1f));

		string[] keyValues = _value.Split(':');
		for (int i = 0; i < keyValues.Length / 2; i++)
		{
			int cnt = int.Parse(keyValues[i * 2]);
			for (int j = 0; j < cnt; j++)
			{
                if (!gameObject.activeInHierarchy)
                    yield break;

				string strName = level.ToString() + "_" + keyValues[i * 2 + 1];

                int tmpPathNum;
                // The second character of pathname is read as a path number, and 0 is used if it
                // does not parse. A random path from the current position is tried. If none is
                // returned, the child joins this monster's own path at curPerc.
                int.TryParse(pathname.Substring(1, 1), out tmpPathNum);
                string pathname2 = PlaneGrid.planeGrid.CreateRandomPath(_transform.position, tmpPathNum);

                if (string.IsNullOrEmpty(pathname2))
                {
                    Director.instance.CreateMonster(strName, _transform.position, pathname, curPerc);
                }
                else
                {
                    Director.instance.CreateMonster(strName, _transform.position, pathname2);
                }

				yield return new WaitForSeconds(0.1f);
			}
		}
		yield break;
	}


    private void XiXueGui()
    {
        // Looks for colliders on the Monster_Attack layer inside the range. A match requires the
        // collider's parent to be the XiXueGui object itself, and it heals at most once per death.
        Collider[] cs = Physics.OverlapSphere(_transform.position, xiXueGuiRange, 1 << LayerMask.NameToLayer("Monster_Attack"));
        foreach (Collider c in cs)
        {
            if (monsterXiXueGui.gameObject == c.transform.parent.gameObject)
            {
                GameObject go = PoolManager.Spawn("ActionEffect", Vector3.zero);
                go.transform.position = _transform.position;
                go.GetComponent<ActionEffect>().Blood(monsterXiXueGui.transform.position + new Vector3(0,0, -0.1f));
                monsterXiXueGui.AddBlood(xiXueGuiAddBlood);
                monsterXiXueGui.AddBloodEffect();
                break;
            }
        }
    }

    /// <summary>
    /// Waits until the monster is not a sheep, not under nova and not dizzy. The heals are
    /// fractions of the base health from the MD table. For example, health 1000 with initBlood 0.3
    /// heals 300 after the death animation.
    /// </summary>
    IEnumerator KuLouWang()
    {
        while (isBecomeSheep || isNova || isDizziness)
            yield return null;

        MD mainMD = Global.GetMonsterInfoByID(id, false);
        int totalCount = monsterSkill.ToInt("count");
        int addBloodEveryTime = (int)(monsterSkill.ToFloat("addBloodEveryTime") * mainMD.health);
	int initBlood = (int)(monsterSkill.ToFloat("initBlood") * mainMD.health);
        float interval = monsterSkill.ToFloat("interval");
        int count = 0;

        // isDie keeps the monster immune while the death animation plays. It is cleared once
        // healing starts, and from then on a lethal hit despawns the object.
        isDie = true;

        // The sprite offset is saved here and put back when the revive ends.
        Vector3 offset = monsterSprite.offset;
		monsterSprite.PlayAnim(gameObject.name + "_die");
        Vector3 v = monsterSprite.GetCenterPoint();
        monsterSprite.SetOffset(new Vector3(-v.x, v.y, 0));

		float duration = monsterSprite.GetCurAnim().GetLength();

        yield return new WaitForSeconds(duration);
	    AddBlood(initBlood);
		AddBloodEffect();

        isKuLouWangAddBlooding = true;
        isDie = false;

        speedClass.Stop();

        float effectTime = 0;

		while (true)
        {
            yield return new WaitForSeconds(interval);

            AddBlood(addBloodEveryTime);
			effectTime += interval;
			// The heal effect is shown only after more than 1 s of intervals have added up. For
			// example, with interval 0.4 it shows on every third tick, since 1.2 > 1.
			if(effectTime > 1.0f)
			{
	            AddBloodEffect();
				effectTime = 0;
			}

            count++;
            if (count >= totalCount)
            {
				// The death animation plays in reverse, with isDie held so the monster is immune.
				// The monster then faces its run direction and resumes moving.
				monsterSprite.PlayAnimInReverse(gameObject.name + "_die");
                isDie = true;
                yield return new WaitForSeconds(duration);
                isDie = false;

                if (runDir == Dir.down)
                {
                    monsterSprite.PlayAnim(name + "_down");
                }
                else
                {
                    monsterSprite.PlayAnim(name + "_right");
                }

                monsterSprite.SetOffset(offset);


                speedClass.Resume(0.0f);


				isKuLouWangAddBlooding = false;
				yield break;
            }
        }
    }

    /// <summary>
    /// Only one heal effect exists at a time. ActionEffect.AddBlood calls AddBloodEffectEnd when it
    /// finishes, which allows the next effect.
    /// </summary>
    GameObject objAddBloodEffect;
	public void AddBloodEffect()
	{
		if(objAddBloodEffect != null)
            return;

		objAddBloodEffect = PoolManager.Spawn("ActionEffect", Vector3.zero);
		objAddBloodEffect.transform.parent = _transform;
		objAddBloodEffect.transform.localPosition = new Vector3(0.0f, monsterSprite.height * 0.5f, -0.1f);
		objAddBloodEffect.GetComponent<ActionEffect>().AddBlood(AddBloodEffectEnd);
	}
	void AddBloodEffectEnd()
	{
		objAddBloodEffect = null;
	}

    /// <summary>
    /// After the death animation, builds four two-point paths, one from each offset around the
    /// current position back to the position itself. It registers them as B_XiaoShaGuai_1 to _4,
    /// spawns one toMonster on each, and links all four to each other and to this monster's path
    /// and progress. This path does not go through DieProcess.
    /// </summary>
    IEnumerator DaShaGuai()
    {
        monsterSprite.PlayAnim(gameObject.name + "_die");
        float dua = monsterSprite.GetCurAnim().GetLength();
        yield return new WaitForSeconds(dua);

        string pName = string.Empty;

        Vector3[] offsets = new Vector3[4];
		offsets[0] = new Vector3(0,  0.51f, 0);
        offsets[1] = new Vector3(0, -0.52f, 0);
        offsets[2] = new Vector3(-0.53f, 0, 0);
        offsets[3] = new Vector3( 0.54f, 0, 0);

        Vector3[] tmpPath = new Vector3[2];
        tmpPath[1] = _transform.position;

        MonsterOne[] moXiaoShaGuai = new MonsterOne[4];

        string strName = level.ToString() + "_" + monsterSkill.ToString("toMonster");
        for (int i = 0; i < 4; i++)
        {
            pName = "B_XiaoShaGuai_" + (i + 1).ToString();
            tmpPath[0] = _transform.position + offsets[i];
            MyPath.AddPath(pName, tmpPath);

            MonsterOne moScript = Director.instance.CreateMonster(strName, tmpPath[0], pName);
            moXiaoShaGuai[i] = moScript;
        }

        foreach (MonsterOne mo in moXiaoShaGuai)
        {
            mo.daShaGuaiPathName = pathname;
            mo.daShaGuaiPathPer = curPerc;
            mo.moXiaoShaGuai = moXiaoShaGuai;
        }

        PoolManager.Despawn(gameObject);
    }

    /// <summary>
    /// Runs after DieProcess. It hides the bar, stops movement and moves the object and its direct
    /// children to layer 11, which puts them out of reach of the layer 9 check and of
    /// layer-filtered lookups.
    /// </summary>
    IEnumerator Dying(DieStyle style)
	{
        HideLifeBar(true);

        speedClass.Stop();

        gameObject.layer = 11; 
        foreach (Transform tr in _transform)
        {
            tr.gameObject.layer = 11;
        }

        // With skill 33, waits as long as DieDestroyTower says, which is 0 when no tower is in
        // range.
        if (monsterSkillID == 33)
            yield return new WaitForSeconds(DieDestroyTower(monsterSkill));


		// dieActionType 1 plays a death animation. Any other value either splits the monster or
		// spawns a death effect.
		if(md.dieActionType == 1)
		{
            string dieAnimName = isBecomeSheep ? nameBeforeSheep : gameObject.name;
            monsterSprite.PlayAnim(dieAnimName + "_die");
			if (monsterSkillID == 19)
            {
                monsterSprite.SetOffset(new Vector3(0, 0.2f, 0));
            }
            else if (monsterSkillID == 34)
            {
                // With skill 34, SlowDownTowerSkill runs when the death animation completes.
                monsterSprite.SetAnimCompleteDelegate(SlowDownTowerSkill);
            }
            else
            {
                Vector3 v = monsterSprite.GetCenterPoint();
                monsterSprite.SetOffset(new Vector3(-v.x, v.y, 0));
            }

            // Split case: after the animation, children spawn at once, then the sprite fades over
            // 0.6 s through ChangeColor and the object is despawned.
            if (canDivision)
            {
                yield return new WaitForSeconds(monsterSprite.GetCurAnim().GetLength());
                firstWaitTime = 0;
                yield return StartCoroutine("Divsion", division);
                iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.6f, "easetype", "linear", "onupdate", "ChangeColor"));
                yield return new WaitForSeconds(0.6f);
                iTween.Stop(this.gameObject);
                PoolManager.Despawn(gameObject);
            }
            else
            {
                // Non-split case: waits the animation length plus 2 s, then flickers the alpha for
                // 0.5 s before despawning.
                yield return new WaitForSeconds(monsterSprite.GetCurAnim().GetLength() + 2.0f);
                float _time = 0.1f;
                iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", _time, "easetype", "linear", "onupdate", "ChangeColor", "LoopType", "pingPong"));
                yield return new WaitForSeconds(0.5f);
                iTween.Stop(this.gameObject);
                PoolManager.Despawn(gameObject);
            }
        }
		else
		{
            bool bDivsion = false;
            // Without a death animation, the monster splits only if it had covered less than 80%
            // of its path.
            if (canDivision && curPerc < 0.8f)
            {
                bDivsion = true;
            }

			if(bDivsion)
			{
                // The sprite stays hidden while the children spawn, and the object is despawned
                // 0.5 s later.
                monsterSprite.Hide(true);
                firstWaitTime = 0;
                yield return StartCoroutine("Divsion", division);
                yield return new WaitForSeconds(0.5f);
                PoolManager.Despawn(gameObject);
            }
			else
			{
                GameObject obj = PoolManager.Spawn("ActionEffect", new Vector3(_transform.position.x, _transform.position.y + 0.3f, 0));
                obj.name = "AEDie";
                ActionEffect aeScript = obj.GetComponent<ActionEffect>();
                aeScript.MonsterDie(style);

                PoolManager.Despawn(gameObject);
			}
		}
	}

    /// <summary>
    /// 隐藏/显示血条
    /// </summary>
    /// <param name="b">If set to <c>true</c> 隐藏</param> 
    public void HideLifeBar(bool b)
    {
        // Hides or shows the bar and each of its direct children. Every child is expected to carry
        // a PackedSprite.
        foreach (Transform transChild in lifeBar.transform)
        {
            transChild.gameObject.GetComponent<PackedSprite>().Hide(b);
        }

        lifeBar.gameObject.GetComponent<PackedSprite>().Hide(b);
    }

    /// <summary>
    /// This is the onupdate target of the iTween fades. It sets only the alpha of the sprite.
    /// </summary>
    void ChangeColor(float var)
	{
		monsterSprite.SetColor(new Color(1.0f, 1.0f, 1.0f, var));
	}
	
	/// <summary>
	/// Each call moves the end time to now plus seconds. Only the first call starts the routine,
	/// because objPoison is set before the routine's first yield, so later calls extend the time
	/// but keep the first damage value.
	/// </summary>
	public void Poison(int seconds, int poisonValue)
    {
        if (!gameObject.activeInHierarchy)
            return;

        backFromPoisonTimer = Time.time + seconds;
        if (objPoison != null)
            return;

        StartCoroutine("PoisonRoutine", poisonValue);
    }

    float backFromPoisonTimer;
    /// <summary>
    /// Deals damage once a second while Time.time &lt;= the end time. For example, Poison(3, 10) at
    /// t = 5 gives three or four ticks, depending on frame timing. Each tick goes through the
    /// public ApplyDamage as pure damage, so defenses are skipped but the no-damage count is used
    /// up.
    /// </summary>
    IEnumerator PoisonRoutine(int damageVal)
    {
        while (Time.time <= backFromPoisonTimer)
        {
            if (isDie)
                yield break;

            if (objPoison == null)
            {
                objPoison = PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(-0.02f, 0.3f, -0.1f));
                objPoison.name = "AEPoison";
                objPoison.transform.parent = _transform;

                PackedSprite ps = objPoison.GetComponent<PackedSprite>();
                ps.PlayAnim("poison");
            }

            ApplyDamage(damageVal, DamageType.pureDamage_Poison, DieStyle.magic);
            yield return new WaitForSeconds(1.0f);
        }

        if (objPoison != null && objPoison.activeInHierarchy)
        {
            objPoison.transform.parent = null;
            PoolManager.Despawn(objPoison);
            objPoison = null;
        }
    }
    /// <summary>
    /// Sets defense after dua1 and restores orgValue after another dua2. Overlapping calls each
    /// restore their own orgValue.
    /// </summary>
    public IEnumerator ChangeDefense(float dua1, float newValue, float dua2, float orgValue)
    {
        yield return new WaitForSeconds(dua1);
        defense = newValue;
        yield return new WaitForSeconds(dua2);
        defense = orgValue;
    }
    public IEnumerator ChangeMagicDefense(float dua1, float newValue, float dua2, float orgValue)
    {
        yield return new WaitForSeconds(dua1);
        magicDefense = newValue;
        yield return new WaitForSeconds(dua2);
        magicDefense = orgValue;
    }

    /// <summary>
    /// 增加光圈
    /// </summary>
    public void AddAperture()
    {
        if (spriteAperture == null)
        {
            GameObject go = PoolManager.Spawn("ActionEffect", Vector3.zero);
            go.name = "AEMonsterSelected";

            go.transform.rotation = Quaternion.Euler(45, 0, 0);

            spriteAperture = go.GetComponent<PackedSprite>();
            go.transform.parent = _transform;
        }
        else
        {
            if (hasAperture)
                spriteAperture.PlayAnim("ms3");

            return;
        }

        if (hasAperture)
            spriteAperture.PlayAnim("ms2");
        else
            spriteAperture.PlayAnim("ms1");

        float _scale = monsterSprite.width / spriteAperture.width * 0.9f;
        spriteAperture.transform.localScale = new Vector3(_scale, _scale, 1);

        spriteAperture.transform.parent = _transform;
        spriteAperture.transform.localPosition = new Vector3(0, spriteAperture.height * _scale * 0.15f, 1);

        if (hasAperture)
        {
            iTween.RotateTo(spriteAperture.gameObject, 
                iTween.Hash("z", 360 * 3, "time", 10.0f, "easetype", "linear", "looptype", "loop"));
        }
        else
        {
            float fTo = _scale * 1.3f;
            iTween.ScaleTo(spriteAperture.gameObject, 
                iTween.Hash("x", fTo, "y", fTo, "time", 1.0f, "easetype", "linear", "looptype", "pingPong"));
        }
    }

    /// <summary>
    /// 去除光圈
    /// </summary>
    public void RemoveAperture()
    {
        if (spriteAperture != null)
        {
            if (hasAperture)
            {
                spriteAperture.PlayAnim("ms2");
            }
            else
            {
                iTween.Stop(spriteAperture.gameObject);
                spriteAperture.transform.parent = null;
                PoolManager.Despawn(spriteAperture.gameObject);
                spriteAperture = null;
            }
            
        }
    }

    /// <summary>
    /// Marks the monster dead and stops its tweens, including those on children. It removes the
    /// BoxCollider and stops every coroutine, such as poison and healing. It then pays out if
    /// asked, releases parasitic monsters and returns attached effects.
    /// </summary>
    public void DieProcess(bool isGetResource)
    {
        isDie = true;
        iTween.Stop(gameObject, true);

        BoxCollider bc;
        if ((bc = GetComponent<BoxCollider>()) != null)
        {
            Destroy(bc);
        }

        StopAllCoroutines();

        if (isGetResource)
            GetResourceFromDieMonster();

        // Parasitic monsters are released only if this monster had not reached the end of its
        // path.
        if (parasiticMonsters.Count > 0 && curPerc < 1.0f)
        {
            foreach (MonsterOne m in parasiticMonsters)
            {
				m.ParasiticToNormal(path, curPerc);
            }
        }

        DespawnExtra();
    }

    void AddChallengeScroe(int point)
    {
        ChallengeNet.monsterPoint += point;
        UIButtonManager.ubm.SetMonsterPoint();
    }

    void GetResourceFromDieMonster()
    {
        // Whether a gear drops is random. For example, a probability of 0.2 drops one about once
        // in five deaths. monsterGear is added to the player on every call.
        float  rate = Random.value;

        if (rate <= ConfigInfo.monsterGearProbability)
        {
            Global.instance.CreateGear(_transform.position + new Vector3(0, 0.2f, 0));
        }

        Player.instance.SetGear(monsterGear);

		if (tipAsBoss == 1)
		{
			Data.Get_Boss_Reward();
		}
    }
	
	public void SummonFlag(Vector3 pos)
	{
        GameObject go = PoolManager.Spawn("ActionEffect", pos);
        go.name = "AEFlag";

        ActionEffect scriptAE = go.GetComponent<ActionEffect>();
        scriptAE.Flag();
	}


	
	/// <summary>
	/// Unparents each attached effect before returning it, so it is not carried off when the
	/// monster is despawned. objSlowDown2 and objSpeedUp are destroyed rather than pooled, and the
	/// lists and fields end up empty or null.
	/// </summary>
	public void DespawnExtra()
	{
		if(objPoison != null)
        {
            objPoison.transform.parent = null;
			PoolManager.Despawn(objPoison);
        }
        objPoison = null;

        if (StaticFunctions.IsALive(aescNova))
        {
            aescNova.ae.transform.parent = null;
            PoolManager.Despawn(aescNova.ae.gameObject);
            aescNova = null;
        }

        if (objSlowDown != null)
        {
            objSlowDown.transform.parent = null;
			PoolManager.Despawn(objSlowDown);
        }
        objSlowDown = null;

        if (objSlowDown2 != null)
        {
            objSlowDown2.transform.parent = null;
            Destroy(objSlowDown2);
        }
        objSlowDown2 = null;

        if (objSpeedUp != null)
        {
            objSpeedUp.transform.parent = null;
            Destroy(objSpeedUp);
        }
        objSpeedUp = null;

        if (spriteAperture != null)
        {
            spriteAperture.transform.parent = null;
            PoolManager.Despawn(spriteAperture.gameObject);
        }
        spriteAperture = null;

        if (spriteShield != null)
        {
            spriteShield.transform.parent = null;
            PoolManager.Despawn(spriteShield.gameObject);
        }
        spriteShield = null;

        if (actionEffects.Count > 0)
        {
            foreach (ActionEffect ae in actionEffects)
            {
                ae.DestroySelf2();
            }
        }
        actionEffects.Clear();
    }

  
    /// <summary>
    /// Finds the nearest placed tower inside the radius by shrinking the radius to each closer
    /// match. For example, with radius 2 and towers at 1.5 and 0.8, the tower at 0.8 wins, and
    /// duration 0.5 gives a wait of 0.4 s. Returns 0 when no tower is found.
    /// </summary>
    private float DieDestroyTower(JSON json)
    {
        Debug.Log("DestroyTower : " + json);
        
        int index = -1;

        float time = 0; 
        float radius = json.ToFloat("radius");

        foreach (int tmpIndex in Global.placedTower.Keys)
        {
            if (Vector3.Distance(PlaneGrid.gridPos[tmpIndex], transform.position) < radius)
            {
                index = tmpIndex;
                radius = Vector3.Distance(PlaneGrid.gridPos[tmpIndex], transform.position);
            }
        }

        if (index != -1)
        {
            time = radius * json.ToFloat("duration");

            StartCoroutine(PlayEffect("BlackHole", _transform.position, time));
            Global.placedTower[index].GetComponent<TowerManager2>().DieDestoryTower(this.gameObject, time);
        }

        return time;
    }

    /// <summary>
    /// Slows and poisons every placed tower whose grid cell is within the radius of this monster's
    /// cell. It writes the shared index field.
    /// </summary>
    private void  SlowDownTower(JSON json)
    {
        float duration = json.ToFloat("duration");
        float percent = json.ToFloat("percent");
        float radius = json.ToFloat("radius");

        index = PlaneGrid.AtWhichIndex(transform.position);

        foreach (int tmpIndex in Global.placedTower.Keys)
        {
            float distance = Vector3.Distance(PlaneGrid.gridPos[tmpIndex], PlaneGrid.gridPos[index]);
            if (distance < radius)
            {
                Global.placedTower[tmpIndex].GetComponent<TowerManager2>().SetSpeed(percent);
                Global.placedTower[tmpIndex].GetComponent<TowerManager2>().Poison(duration);
            }
        }
    }

    /// <summary>
    /// Clears its own delegate so it runs once. It acts only when the finished animation is
    /// Zombie_Fat_die, then slows and poisons the towers within the radius for the given duration.
    /// </summary>
    private void SlowDownTowerSkill(SpriteBase sb)
    {
        sb.SetAnimCompleteDelegate(null);
        PackedSprite ps = (PackedSprite)sb;
        
        if(ps.GetCurAnim().name != "Zombie_Fat_die")
        {
            Debug.LogError("GetCurAnim().name != Zombie_Fat_die");
            return;
        }

        float duration = monsterSkill.ToFloat("duration");
        float percent = monsterSkill.ToFloat("percent");
        float radius = monsterSkill.ToFloat("radius");

        index = PlaneGrid.AtWhichIndex(transform.position);

        foreach (int tmpIndex in Global.placedTower.Keys)
        {
            float distance = Vector3.Distance(PlaneGrid.gridPos[tmpIndex], PlaneGrid.gridPos[index]);
            if (distance < radius)
            {
                Global.placedTower[tmpIndex].GetComponent<TowerManager2>().SetSpeedAndResume(percent, duration);
                Global.placedTower[tmpIndex].GetComponent<TowerManager2>().poisonParticleEffect(duration);
            }
        }
    }


    /// <summary>
    /// Shows the named animation at the given position for the given time, then hides it and
    /// returns it to the pool. Each call overwrites spriteBlackHole.
    /// </summary>
    IEnumerator PlayEffect(string animName, Vector3 position, float time)
    {
        GameObject obj = PoolManager.Spawn("ActionEffect", position);
        spriteBlackHole = obj.GetComponent<PackedSprite>();

        spriteBlackHole.Hide(false);
        spriteBlackHole.PlayAnim(animName);

        yield return new WaitForSeconds(time);

        spriteBlackHole.Hide(true);
        PoolManager.Despawn(obj);
    }
    PackedSprite spriteBlackHole;
}
