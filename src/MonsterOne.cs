/*
 * Runs one pooled monster that walks a named path. The pool callbacks reset its state on every
 * reuse. SetName takes a level and an asset name from the record's name and loads the texture
 * bundle, and the load callback chain (SetName2, then SetAttr) scales the stats, sizes the
 * collider and starts the coroutine that the record's skill ID selects. Update moves the monster
 * along the path each frame, switches the facing animation when the path segment changes, and
 * handles pauses, crossing the end line and finishing the path. Status effects and skills run as
 * coroutines that share flags such as isNova, isDizziness, isBecomeSheep and isShiFa, and skill
 * loops check these flags before acting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterOne : Monster
{
    /// <summary>
    /// Update does nothing until this is set. SetName2 or AppearComplete sets it once loading or
    /// the appear animation has finished. OnSpawn clears it on every reuse.
    /// </summary>
    private bool updateBegin;
    /// <summary>
    /// Set by CompleteMove so that Update stops moving a monster that has reached the end of its
    /// path and is being despawned.
    /// </summary>
    private bool updateEnd;
    /// <summary>
    /// Latch for the pause caused by a zero Time.timeScale. Update uses it so that PauseAnim and
    /// UnpauseAnim run once per pause, not once every frame.
    /// </summary>
    private bool isPause;
    /// <summary>
    /// Local copy of Global.isMonsterPause. Update compares the two and pauses or resumes the
    /// animations only on the frame the global value changes.
    /// </summary>
    private bool isMonsterPause;
    /// <summary>
    /// Added to the sprite's object in Awake. IsRendering reads it so that the parasitic skill
    /// searches for a host only while the monster is visible.
    /// </summary>
    protected RenderHelper _monsterSpriteRenderHelper;
    /// <summary>
    /// Sprite local position captured in Awake. OnDespawn and InitMonsterPos put it back, because
    /// offsets and the parasitic jump tweens move the sprite during play.
    /// </summary>
    private Vector3 orgMonsterSpriteLocalPosition;
    /// <summary>
    /// Set once TuoXiaoAddSpeed has switched to the "2" animations. From then on ChangeDir applies
    /// the -0.35 x offset again whenever the facing is not down.
    /// </summary>
    private bool isTuoXiao2;


    #region 死亡小怪
    /// <summary>
    /// Group used by XiaoShaGuai when a skill 32 monster finishes its path. The current HP of every
    /// member is summed into the single monster created in their place.
    /// </summary>
    public MonsterOne[] moXiaoShaGuai;
    /// <summary>
    /// Path name and path fraction passed to CreateMonster for the monster that XiaoShaGuai
    /// creates.
    /// </summary>
    public string daShaGuaiPathName;
    public float daShaGuaiPathPer;
    #endregion

    //--------------------------------------------------------
    // For NovaSkill
    float backFromNovaTimer;

    // For BecomeSheepSkill
    float backFromSheepTimer;

    // For SunderSkill
    float backFromSunderTimer;

    /// <summary>
    /// Cached by GetFrameRate from the "_down" and "_right" animations. UpdateFrameRate halves or
    /// doubles these base rates, so the slowed or sped-up rate is never compounded.
    /// </summary>
    private float downFrameRate;

    private float rightFrameRate;

    /// <summary>
    /// Last speed seen by Update. UpdateFrameRate runs only on frames where the speed has changed.
    /// </summary>
    private float preSpeed;

    /// <summary>
    /// Last facing seen by Update. A change of direction also refreshes the frame rate, because
    /// down and right use different base rates.
    /// </summary>
    private Dir preRunDir;

    /// <summary>
    /// Reset to 0 when CommonSkill or LongGui starts, and increased after each
    /// ShiRen_DaShiRenHua_Summon cast. Each cast therefore summons summonStepNumber more monsters
    /// than the previous one: with base 2 and step 1 the casts summon 2, 3, 4.
    /// </summary>
    private int summonCount;

    /// <summary>
    /// Arc coefficients returned by StaticFunctions.Parse in Parabola. ChangeX passes them to
    /// StaticFunctions.GetY for every x the tween produces.
    /// </summary>
    private float[] abc;

    /// <summary>
    /// Static, so every caller of GetAttackDownValue shares it. NvYaoFunction sets it from the
    /// skill's "percent"; with 0.2, an attack value of 150 becomes 120.
    /// </summary>
    private static float attackDownPercent;

    /// <summary>
    /// Turns the raw record speed read in SetAttr into path units per second. A raw speed of 100
    /// becomes 0.7 before the die-stone multiplier is applied.
    /// </summary>
    private float speedXishu = 0.007f;

    /// <summary>
    /// Segment index returned by MyPath.MyPutOnPath. Update and Teleport compare it with preSeg to
    /// decide when to call ChangeDir.
    /// </summary>
    private int seg;

    /// <summary>
    /// Starts at -1, and SetAttr sets it back to -1, so the first segment placement always differs
    /// and triggers ChangeDir.
    /// </summary>
    private int preSeg = -1;

    /// <summary>
    /// The monster whose NvYao skill is currently active. IsNvYaoExist sets this back to null once
    /// that monster is found dead.
    /// </summary>
    private static Monster monsterNvYao = null;

    /// <summary>
    /// Forwards to Global.instance, so all monsters share one dictionary of particle managers keyed
    /// by asset name. LoadAssetBundle creates each entry at most once.
    /// </summary>
    private Dictionary<string, ParticleManager> monsterParticleList
    {
        get { return Global.instance.monsterParticleList; }
        set { Global.instance.monsterParticleList = value; }
    }

    // Use this for initialization
    void OnEnable()
    {
        // Pool objects are re-enabled rather than recreated, so the sprite position and every
        // status flag below have to be cleared here, before anything else reads them.
        InitMonsterPos();

        isPause = false;
        isMonsterPause = false;
        isSlowing = false;
        isShiFa = false;
        isDie = false;
        isNova = false;
        isDizziness = false;
        isSpeedUp = false;
        isSpeedDown = false;
        isReachEnd = false;
        isJustShow = false;

        hasAperture = false;

        isBecomeSheep = false;
        isSunder = false;
        hasHalfLifeAddSpeed = false;
        isKuLouWangAddBlooding = false;
        isLongGuiAddBlooding = false;

        curSpeedType = ChangeSpeedType.normal;

        // Counted as on the ground on every enable. OnDisable subtracts it again except for skill
        // 28, which already subtracted it in SetSkill, so the count stays balanced.
        Global.monsterNumOnGrand++;

        // A fresh Speed object for each enable, so speed changes from an earlier life are not
        // carried over.
        speedClass = new Speed();

        monsterSprite.Clear();

        //生成次数
        if (!StaticFunctions.isReplaying)
        {
            // The post-increment is compared before the counter is reset, so spawnCount cycles
            // through 0 to 100. It is not advanced while a replay runs.
            if (spawnCount++ == 100)
                spawnCount = 0;
        }
    }

    public override void OnDisable()
    {
        // The base class cleanup runs before the ground count changes.
        base.OnDisable();

        if (monsterSkillID != 28)
            Global.monsterNumOnGrand--;
    }

    private void Awake()
    {
        // The pool callbacks are registered once for the object's lifetime. OnSpawn and OnDespawn
        // then run on every reuse without registering again.
        GetComponent<PoolObject>().Spawned = OnSpawn; //对象池回调
        GetComponent<PoolObject>().Despawned = OnDespawn; //对象池回调
        // Captured before any offset or tween can move the sprite. Every later restore goes back
        // to this value.
        orgMonsterSpriteLocalPosition = monsterSprite.transform.localPosition;

        // Added once per object in Awake, so a reused pool object never gains a second
        // RenderHelper.
        _monsterSpriteRenderHelper = (RenderHelper)monsterSprite.gameObject.AddComponent("RenderHelper");

    }

    void OnSpawn(object sender, System.EventArgs e)
    {
        // Clears the per-life values: Update stays idle until loading ends, the life bar is full,
        // no skill is attached, and the root, animation and life bar have no scale, rotation or
        // position left from the previous life.
        updateBegin = false;
        updateEnd = false;
        lifeBar.Value = 1f;
        resumeNum = 0;
        intNoDamageCount = 0;
        bShield = true;

        monsterSkillID = 0;
        monsterSkill = null;

        curAnim.transform.localPosition = Vector3.zero;

        _transform.localScale = new Vector3(1f, 1f, 1f);
        _transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        lifeBar.transform.localScale = new Vector3(1f, 1f, 1f);

    }

    void OnDespawn(object sender, System.EventArgs e)
    {
        // Removes any BoxCollider left on the root object and puts the sprite's scale and position
        // back. It also empties parasiticMonsters, so a reused host does not start with riders
        // from its previous life.
        lifeBar.OnDespawn();
        BoxCollider ownCollider = GetComponent<BoxCollider>();
        if (ownCollider != null)
        {
            Destroy(ownCollider);
        }
        DespawnExtra();
        monsterSprite.transform.localScale = Vector3.one;
        monsterSprite.transform.localPosition = orgMonsterSpriteLocalPosition;
        monsterSprite.Clear();
        parasiticMonsters.Clear();
    }

    /// <summary>
    /// The record's name has the form "level_asset". For "3_Bat", level becomes 3 and both the
    /// object name and assetName become "Bat". If the name has no underscore, IndexOf returns -1
    /// and Substring throws.
    /// </summary>
    public void SetName(MD _md)
    {
        md = _md;
        string strMDName = md.name;
        int strLength = strMDName.Length;
        int index = strMDName.IndexOf('_');
        level = int.Parse(strMDName.Substring(0, index));
        string monsterName = strMDName.Substring(index + 1, strLength - (index + 1));
        this.name = monsterName;
        this.assetName = monsterName;
        //加载资源
        LoadMonster(assetName);
    }


    public void SetName2()
    {
        // SetAttr has to run first, because it is what sets monsterSkillID, which the check below
        // reads.
        SetAttr();

        if(monsterSkillID != 30)
            updateBegin = true;
    }

    void LoadMonster(string monsterName)
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);

        StartCoroutine(LoadAssetBundle("Monster", monsterName, SetName2));
    }

    public void LoadMonsterParticle(string particleName, System.Action CallBack = null)
    {
        // Loads a particle prefab from a bundle into the shared particle dictionary and then runs
        // the optional callback. SetSkill uses the callback to start RuanNi after its effect has
        // loaded.
        StartCoroutine(LoadAssetBundle("Particle", particleName, CallBack));
    }

    IEnumerator LoadAssetBundle(string typeStr, string assetName, System.Action CallBack = null)
    {
        // The scale is set to zero at the start of every load. Only the Monster branch below sets
        // it back to one.
        _transform.localScale = Vector3.zero;

        // Builds a file URL of the form <dataPath>/../ios/<type>/<name>.unity3d. A bundle already
        // held by AssetBundleManager is reused; otherwise the coroutine waits for the download and
        // then fetches the bundle again.
        string url = "file://" + Application.dataPath + "/../ios/" + typeStr + "/" + assetName + ".unity3d";
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
        if (bundle == null)
        {
            yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
            bundle = AssetBundleManager.GetAssetBundle(url);
        }

        switch (typeStr)
        {
            case "Monster":
                // Records the asset name once in the global list, then shows the monster and
                // applies the bundle's texture of the same name.
                if (!Global.instance.monsterResourceURLs.Contains(assetName))
                {
                    Global.instance.monsterResourceURLs.Add(assetName);
                }
                //显示图片
                _transform.localScale = Vector3.one;
                Texture2D tex = (Texture2D)bundle.Load(assetName, typeof(Texture2D));
                StaticFunctions.SetMainTexture(_transform, tex);
                break;
            case "Particle":
                // Instantiates the particle only the first time a name is seen, so monsters that
                // load the same effect share one ParticleManager.
                if (!monsterParticleList.ContainsKey(assetName))
                {
                    GameObject particleObj = (GameObject)(Instantiate(bundle.Load(assetName, typeof(GameObject))));
                    monsterParticleList.Add(assetName, particleObj.GetComponent<ParticleManager>());
                }
                break;
        }

        // The callback runs after either branch has finished, which is how SetName2 runs only once
        // the texture is in place.
        if (CallBack != null)
        {
            CallBack();
        }
    }

    void SetLayer(int _layer)
    {
        this.gameObject.layer = _layer;
        // Iterating a Transform visits only its direct children, so deeper descendants keep their
        // own layer.
        foreach (Transform t in _transform)
        {
            t.gameObject.layer = _layer;
        }
    }


    public void SetAttr()
    {
        // Display-only copies go on the non-attack layer; every other monster becomes attackable.
        if (isJustShow)
        {
            SetLayer(LayerMask.NameToLayer("Monster_NoAttack"));
        }
        else
            SetLayer(LayerMask.NameToLayer("Monster_Attack"));

        id = md.id;
        // In challenge mode the HP grows by compound interest over Director.AddBloodTime: health
        // 100 with rate 0.1 and time 2 gives 121. Otherwise it grows linearly with the small
        // level: health 100, level 3, rate 0.05 gives 115. Both results are cut to int.
        if (StaticFunctions.JudgeChallenge())
        {
            int time = Director.AddBloodTime();
            curHP = allHP = (int)((float)md.health * Mathf.Pow(( 1.0f + ConfigInfo.challengeAddBloodPer), (float)time));
        }
        else
        {
            curHP = allHP = (int)((float)md.health * (1.0f + SelectLevel.li.smallLevel * ConfigInfo.monsterBloodAddPer));
        }

        isSky = md.isSky;

        // Speed is raw speed × 0.007 × the die-stone factor. A raw speed of 100 with a 20% stone
        // gives 0.56.
        speedClass.InitSpeed(md.speed * speedXishu * GetDieStoneSpeed());

        damage = md.damage;

        // Each stone lowers a defense by its fraction: a frost-stone value of 20 leaves 80% of the
        // record's defense.
        defense = md.defense * (1.0f - GetFrostStoneAttr());

        magicDefense = md.magicDefense * (1.0f - GetSoulStoneAttr());

        monsterGear = md.monsterGear;

        monsterGem = md.monsterGem;

        division = md.division;

        canDivision = md.canDivision;

        hasAperture = isJustShow ? false : md.hasAperture;

        tipAsBoss = md.tipAsBoss;

        objPoison = null;

        aescNova = null;

        spriteShield = null;

		// Resetting the segment pair makes the first Update call ChangeDir, which picks the facing
		// animation.
		seg = 0; 
		preSeg = -1;
		GetFrameRate();

        // In hell mode with a non-zero appear buff, the monster heals over time. It passes allHP ×
        // appearAddBloodBuff to AddBloodSustained with int.MaxValue as the duration.
        if (SelectLevel.li.hellInfo != null && SelectLevel.li.hellInfo.appearAddBloodBuff != 0)
        {
            AddBloodSustained((int)((float)allHP * SelectLevel.li.hellInfo.appearAddBloodBuff), int.MaxValue);
        }


		// Skill 30 monsters leave here, before the sprite scaling, SetSkill, aperture and tip
		// steps. AppearFromGround and its completion callback set them up instead.
		if (md.skillID == 30) 
		{
			AppearFromGround ();
			return;
		}

        //set firegaint monster scale 09/03
        if (id >= 246 && id <= 250)
        {
            monsterSprite.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        }

        // SetAttr2 measures the sprite's size and centre, so the down animation is played first to
        // give it a frame to measure.
        monsterSprite.PlayAnim(this.gameObject.name + "_down");

        SetAttr2 ();

        SetSkill();

        if (hasAperture)
        {
            AddAperture();
        }

        orgAnimString = this.name;

        // The new-monster tip is requested only for real monsters whose tipAsBoss is not -1.
        if (md.tipAsBoss != -1 && !isJustShow)
        {
            Global.instance.CheckNewMonsterTip(this.gameObject.name);
        }

        //show in more monster
        if (isJustShow)
        {
            // Display copies freeze on their first frame with no life bar, and Update returns
            // straight away for them.
            monsterSprite.PauseAnim();
            HideLifeBar(true);
        }
    }
    

    void SetSkill()
    {
        // monsterSkillID is set only when the lookup finds a skill; if it does not, the ID stays 0
        // from OnSpawn and no skill runs. The empty cases start nothing here, though some of them,
        // such as 32, are checked by ID elsewhere in this class. Any ID not listed runs
        // CommonSkill.
        if (md.skillID != 0 && !isJustShow)
        {
            
            if ((monsterSkill = Global.GetMonsterSkillByID(md.skillID)) != null)
            {
                monsterSkillID = md.skillID;

                switch (monsterSkillID)
                {
                    case 5:
                        StartCoroutine("TuoXiaoAddSpeed");
                        break;
                    case 8:
                        StartCoroutine("XueQiuSkill");
                        break;
                    case 13:
                        // Skill 13 stores this monster and its range and heal values in static
                        // fields shared by every Monster.
                        Monster.monsterXiXueGui = this;
                        Monster.xiXueGuiRange = monsterSkill.ToFloat("range");
                        Monster.xiXueGuiAddBlood = monsterSkill.ToInt("addBlood");
                        break;
                    case 19:
                        StartCoroutine("LongGui");
                        break;
                    case 20:
                        // Skill 20 starts with the skill's number of ignored hits and bShield set.
                        intNoDamageCount = monsterSkill.ToInt("noDamageCount");
                        bShield = true;
                        break;
                    case 7:
                    case 12:
                    case 18:
                    case 22:
                    case 30:
                    case 31:
                    case 32:
                        break;
                    case 24:
                        StartCoroutine("ShiRen_GuTou_Summon");
                        break;
                    case 26:
                        StartCoroutine("ShiRen_LvRen");
                        break;
                    case 28:
                        // Skill 28 is taken off both the attack layer and the ground count.
                        // OnDisable skips the matching decrement for this ID.
                        SetLayer(LayerMask.NameToLayer("Monster_NoAttack"));
                        Global.monsterNumOnGrand--;
                        StartCoroutine("BombSheep_Routine");
                        break;
                    case 29:
                        StartCoroutine("HuoEMo");
                        break;
                    case 34:
                        StartCoroutine(AssetBundleManager.DownloadAssetBundle("Particle/DownEffectParticle"));
                        break;
                    case 35:
                        StartCoroutine("TanKe");
                        break;
                    case 36:
                        LoadMonsterParticle("NvYaoParticle");
                        LoadMonsterParticle("DownEffectParticle");
                        // NvYao waits until HalfBloodEvent fires; nothing happens here except
                        // loading its two particles.
                        HalfBloodEvent += NvYao;
                        break;
                    case 37:
                        // RuanNi starts only after its effect has loaded, because RuanNiFunction
                        // clones the effect from the shared dictionary.
                        LoadMonsterParticle("RuanNiEffect", RuanNi);
                        Global.instance.RuanNiPoisonManager(monsterSkill.ToFloat("poisonTime"));
                        break;
                    case 38:
                        ParasiticSkill();
                        break;
                    case 39:
                        StartCoroutine("DuYe");
                        break;
                    default:
                        StartCoroutine("CommonSkill");
                        break;
                }
            }
        }
    }


	void AppearFromGround()
	{
		// Stops the monster, makes it unattackable and plays the "_appear" animation.
		speedClass.Stop ();
		SetLayer (LayerMask.NameToLayer ("Monster_NoAttack"));
		monsterSprite.PlayAnim (gameObject.name + "_appear");

        Vector3 monsterPos = _transform.position;
        // Depth comes from the bottom-centre height: y 1.0 with topY 3.0 gives z = -0.002, so
        // monsters lower on the screen get a smaller z.
        monsterPos.z = (trBottomCenter.position.y - StaticFunctions.topY) * 0.001f;
        _transform.position = monsterPos;

        SetAttr2();
        // The life bar is hidden by zero scale. AppearComplete, registered as the
        // animation-complete delegate, shows it again, makes the monster attackable and lets it
        // start walking.
        lifeBar.transform.localScale = Vector3.zero;
        (monsterSprite as SpriteBase).SetAnimCompleteDelegate(AppearComplete);

		orgAnimString = this.name;
	}

    float GetDieStoneSpeed()
    {
        // Returns a speed multiplier. With no die stone it is 1. Store level 2 reads prop8[1]; a
        // value of 20 gives 0.8.
        float value = 1f;
        int storeLevel = ChallengePlane.GetStoreLevel(ChallengePropName.DIE_STONE);
        if (storeLevel > 0)
        {
            float destgroyValue = ChallengeInfo.info.prop8[storeLevel - 1].propertyValue;
            value = 1f - (destgroyValue / (100f));
        }
        return value;
    }

    float GetFrostStoneAttr()
    {
        // Returns the fraction taken off physical defense: store level n reads prop3[n-1] and
        // divides it by 100, and level 0 gives 0.
        float value = 0f;
        int storeLevel = ChallengePlane.GetStoreLevel(ChallengePropName.FROST_STONE);
        if (storeLevel > 0)
        {
            value = ChallengeInfo.info.prop3[storeLevel - 1].propertyValue;
            value /= 100f;
        }
        return value;
    }

    float GetSoulStoneAttr()
    {
        // Same as GetFrostStoneAttr but reads prop4 for magic defense.
        float value = 0f;
        int storeLevel = ChallengePlane.GetStoreLevel(ChallengePropName.SOUL_STONE);
        if (storeLevel > 0)
        {
            value = ChallengeInfo.info.prop4[storeLevel - 1].propertyValue;
            value /= 100f;
        }
        return value;
    }

    #region 炸弹羊
    IEnumerator BombSheep_Routine()
    {
        // Checks every 0.1 s for an attackable collider within 0.03 of the monster. On the first
        // hit it shows a bomb effect, damages only the monster that owns cols[0], shakes the
        // camera and despawns itself, which ends the loop.
        while (true)
        {
            Collider[] cols = Physics.OverlapSphere(_transform.position, 0.03f, (int)Global.attackMonsterLayer);
            if (cols.Length > 0)
            {
                GameObject objBomb = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0f, 0.3f, -0.1f));
                objBomb.GetComponent<ActionEffect>().CannonBomb(1);

                MonsterOne script = cols[0].transform.parent.gameObject.GetComponent<MonsterOne>();
                script.ApplyDamage(SkillSumProperty.SuicideSheep, DamageType.pureDamage, DieStyle.dogmeat);

                Global.instance.ShakeCamera(false);

				PI.PoolManager.Despawn(this.gameObject);

                yield break;

            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion
    #region 拖线
    IEnumerator TuoXiaoAddSpeed()
    {
        // Every second, while not nova, dizzy or a sheep, the base speed becomes the current speed
        // plus addSpeedEverySecond, so it keeps growing for the monster's whole life.
        float addSpeedEverySecond = monsterSkill.ToFloat("addSpeedEverySecond");
        int whenChangeAnim = monsterSkill.ToInt("whenChangeAnim");

        int hasAddSpeed = 0;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            speedClass.InitSpeed(speed + addSpeedEverySecond);
            hasAddSpeed++;
            // The check is for equality, so the switch to the "2" form happens only on exactly the
            // whenChangeAnim-th increase. Renaming the object makes every later animation lookup
            // use the "2" names.
            if (whenChangeAnim == hasAddSpeed)
            {
                string newAnim = monsterSprite.GetCurAnim().name.Replace(this.gameObject.name, this.gameObject.name + "2");
                monsterSprite.PlayAnim(newAnim);

                if (runDir != Dir.down)
                {
                    Vector3 offset = monsterSprite.offset;
                    monsterSprite.SetOffset(new Vector3(-0.35f, offset.y, offset.z));
                }

                this.gameObject.name += "2";
                isTuoXiao2 = true;
            }
        }
    }
    #endregion
    #region 史莱姆_掠人
    IEnumerator ShiRen_LvRen()
    {
        // Every interval it scans the range for other attackable monsters. The first one whose id
        // is not in the skill's "ban" list is healed. This monster then stops, marks itself dead,
        // plays its die animation and despawns, so it heals at most one monster per life.
        float range = monsterSkill.ToFloat("range");
        float interval = monsterSkill.ToFloat("interval1");
        int addBlood = monsterSkill.ToInt("addBlood");
        int[] tmp = monsterSkill.ToArray<int>("ban");
        List<int> ban = new List<int>(tmp);

        while (true)
        {
            Collider[] cols = Physics.OverlapSphere(_transform.position, range, (int)Global.attackMonsterLayer);
            foreach (Collider c in cols)
            {
                // Skips this monster's own collider, which the sphere query also returns.
                if (c.transform.parent.gameObject == gameObject)
                {
                    continue;
                }
                MonsterOne script = c.transform.parent.gameObject.GetComponent<MonsterOne>();
                if (ban.Contains((int)script.id))
                {
                    continue;
                }
                script.AddBlood(addBlood);
                GameObject objAddBlood = PI.PoolManager.Spawn("ActionEffect", Vector3.zero);
                objAddBlood.transform.localPosition = script.transform.position + new Vector3(0f, 0.2f, -0.01f);
                objAddBlood.transform.parent = script.transform;
                objAddBlood.GetComponent<ActionEffect>().AddBlood();
                speedClass.Stop();
                isDie = true;
                monsterSprite.PlayAnim(this.gameObject.name + "_die");
                float dua = monsterSprite.GetCurAnim().GetLength();
                yield return new WaitForSeconds(dua);
                PI.PoolManager.Despawn(this.gameObject);

                yield break;
            }
            yield return new WaitForSeconds(interval);
        }
    }
    #endregion

    void AppearComplete(SpriteBase sb)
	{
		( sb as SpriteBase).SetAnimCompleteDelegate(null);

        SetLayer(LayerMask.NameToLayer("Monster_Attack"));

		// After the appear animation it makes the monster attackable, resumes movement, switches
		// to the down animation and lets Update start moving it. The collider and life bar are
		// then re-measured from the down animation.
		speedClass.Resume (0f);
		monsterSprite.PlayAnim (this.gameObject.name + "_down");
		updateBegin = true;

		float width = monsterSprite.width;

		float height = monsterSprite.height;
		//renderBounds
		BoxCollider collider = curAnim.GetComponent<BoxCollider>();
		collider.center = new Vector3 (0f ,height * 0.5f ,0f);
		collider.size = new Vector3(width, height, 0f);

		lifeBar.transform.localScale = new Vector3 (1f, 1f, 1f) ;

        lifeBar.transform.localPosition = new Vector3(0f, height + 0.05f, 0f);
	}



	void SetAttr2()
	{
		// Sets the collider from the current animation so it runs from the root up to the sprite's
		// height. The sprite is shifted by 0.5 × height minus the centre's y: height 0.8 with
		// centre y 0.1 gives an offset of 0.3. The life bar sits 0.1 above the top, and the
		// bottom-centre marker follows the centre's x.
		float offset = 0.1f;

        //collider
        float width = monsterSprite.width;
        float height = monsterSprite.height;
        Vector3 cpInSprite = monsterSprite.GetCenterPoint();

        BoxCollider collider = curAnim.GetComponent<BoxCollider>();
        collider.center = new Vector3(0f, height * 0.5f, 0f);
        collider.size = new Vector3(width, height, 0f);

        //offset 
        monsterSprite.SetOffset(new Vector3(0f, 0.5f * height - cpInSprite.y, 0f));

        //put position of lifeBar
        lifeBar.transform.localPosition = new Vector3(0f, height + offset, 0f);

        //bottomCenter move
        trBottomCenter.localPosition = new Vector3(cpInSprite.x, 0f);
    }



    void ReachEnd()
    {
        // Runs once per life, because Update checks isReachEnd first. The monster becomes
        // unattackable, and if damage is positive, it passes its damage to
        // Player.instance.SetLife. The damage is doubled in hell double-damage mode, and that mode
        // may also destroy a random tower.
        isReachEnd = true;

        SetLayer(LayerMask.NameToLayer("Monster_NoAttack"));

        if (damage > 0)
        {
            if (SelectLevel.li.hellInfo != null && SelectLevel.li.hellInfo.isDoubleDamage)
            {
                Player.instance.SetLife(damage * 2);
            }
            else
            {
                Player.instance.SetLife(damage);
            }
            if (SelectLevel.li.hellInfo != null && SelectLevel.li.hellInfo.isDestroyRandomTower)
                Global.instance.DestroyRandomTower();
        }
    }

    void CompleteMove()
    {
        // Marks the monster dead and stops Update. Skill 32 hands over to XiaoShaGuai, which
        // despawns later. Otherwise every attached parasite completes first, recursively through
        // their own parasites, before DieProcess and the despawn.
        isDie = true;
        updateEnd = true;

        if (monsterSkillID == 32)
            StartCoroutine("XiaoShaGuai");
        else
        {
            foreach (var monster  in parasiticMonsters)
            {
                monster.CompleteMove();
            }

            DieProcess(false);

            PI.PoolManager.Despawn(this.gameObject);
        }
    }

    #region 小沙怪
    IEnumerator XiaoShaGuai()
    {
        // Every member's current HP is added to the total, this monster's included. The other
        // active members are marked dead, unlinked and despawned. After the reversed die
        // animation, a "level_toMonster" monster is created here on the stored path with the
        // summed HP: members with 40, 30 and 30 and a new allHP of 200 give 100 HP and a half-full
        // bar.
        if (moXiaoShaGuai == null)
        {
            Debug.Log("XiaoShaGuai is null");
            yield break;
        }

        int newDaShaGuaiHP = 0;
        isDie = true;

        foreach (MonsterOne mo in moXiaoShaGuai)
        {
            newDaShaGuaiHP += mo.curHP;
            if (mo != null && mo.gameObject.activeInHierarchy && mo != this)
            {
                mo.moXiaoShaGuai = null;
                mo.isDie = true;
                PI.PoolManager.Despawn(mo.gameObject);
            }
        }

        HideLifeBar(true);

        monsterSprite.PlayAnimInReverse("DaShaGuai_die");
        monsterSprite.SetOffset(new Vector3(0f, 0.47f, 0f));
        float dua = monsterSprite.GetCurAnim().GetLength();
        yield return new WaitForSeconds(dua);
        string strName = level.ToString() + "_" + monsterSkill.ToString("toMonster");
        MonsterOne moScript = Director.instance.CreateMonster(strName, _transform.position, daShaGuaiPathName, daShaGuaiPathPer);
        moScript.curHP = newDaShaGuaiHP;
        moScript.lifeBar.Value = (float)moScript.curHP / (float)moScript.allHP;
        moScript.isCombineDaShaGuai = true;

        PI.PoolManager.Despawn(this.gameObject);
    }
    #endregion

    #region NovaSkill

    public void NovaStop(float dua)
    {
        // The end time is updated before any of the early returns, so a call made while a nova is
        // already running still extends it. Skill 24, dead or casting monsters, and the two
        // healing states never start a new nova.
        backFromNovaTimer = Time.time + dua;
        if (monsterSkillID == 24)
            return;
        if (isNova || isDie || isShiFa)
            return;

        if (isKuLouWangAddBlooding || isLongGuiAddBlooding)
            return;

        StartCoroutine("NovaStopRoute");
    }

    IEnumerator NovaStopRoute()
    {
        // Freezes the monster and its animation, and places a nova effect just in front of it (z -
        // 0.0001) as its child. The effect's spawnCount is stored with the reference and later
        // checked by StaticFunctions.IsALive before the effect is detached and despawned.
        isNova = true;
        speedClass.Stop();



        monsterSprite.PauseAnim();
        Vector3 pos = _transform.position;
        pos.z -= 0.0001f;
        GameObject objNova = PI.PoolManager.Spawn("ActionEffect", pos);
        objNova.name = "AENova";
        objNova.transform.parent = _transform;

        aescNova = new ActionEffectSpawnCount();
        aescNova.ae = objNova.GetComponent<ActionEffect>();
        aescNova.spawnCount = aescNova.ae.spawnCount;
        ChangeNovaSize();

        while (Time.time < backFromNovaTimer)
        {
            yield return null;
        }

        if (StaticFunctions.IsALive(aescNova))
        {
            aescNova.ae.transform.parent = null;
			PI.PoolManager.Despawn(aescNova.ae.gameObject);
            aescNova = null;
        }

        // The animation is not unpaused if the monster is still dizzy, because Dizziness_Routine
        // unpauses it when it ends.
        if (!isDizziness)
        {
            monsterSprite.UnpauseAnim();
        }

        speedClass.Resume();

        isNova = false;

    }
    #endregion

    #region 变身羊
    public void BecomeSheep(float dua)
    {
        // Skill 24 and the healing states are immune. The speed is halved for dua, repeated calls
        // only push the end time back, and the routine is started only when no sheep form is
        // running.
        if (monsterSkillID == 24 || isKuLouWangAddBlooding || isLongGuiAddBlooding)
            return;

        speedClass.ChangeSpeed(0.5f, dua, false);

        backFromSheepTimer = Time.time + dua;

        if (!isBecomeSheep)
            StartCoroutine("BecomeSheepRoutine");
    }

    IEnumerator BecomeSheepRoutine()
    {
        // Halves both defenses and later doubles them back: 30 becomes 15, then 30 again. A sunder
        // does the same, so the two restore correctly whichever ends first.
        defense *= 0.5f;
        magicDefense *= 0.5f;

        isBecomeSheep = true;
        // The real name is saved and the object is renamed "Sheep" so that animation lookups find
        // the sheep sprites.
        nameBeforeSheep = this.gameObject.name;
        this.name = "Sheep";
        Vector3 offset = monsterSprite.offset;
        Vector3 cpSprite1 = monsterSprite.GetCenterPoint();
        Vector3 brSprite1 = monsterSprite.BottomRight;
        if (runDir == Dir.down)
        {
            monsterSprite.PlayAnim(name + "_down");
        }
        else
        {
            monsterSprite.PlayAnim(name + "_right");
        }
        Vector3 cpSprite2 = monsterSprite.GetCenterPoint();
        Vector3 brSprite2 = monsterSprite.BottomRight;
        // Keeps the visible position steady across the animation swap: the x offset cancels the
        // change in centre, and the y offset adds the change in the bottom edge.
        monsterSprite.SetOffset(new Vector3(cpSprite1.x - cpSprite2.x, offset.y + (brSprite1.y - brSprite2.y), 0f));

        // Sheep sprites are drawn at scale 1. The original scale is put back when the form ends.
        Vector3 orgSize = monsterSprite.transform.localScale;
        monsterSprite.transform.localScale = new Vector3(1f, 1f, 1f);

		// A stopped monster stays frozen after the animation change, because PlayAnim would
		// otherwise start it playing.
		if( speedClass.curSpeed == 0 )
			monsterSprite.PauseAnim () ;

        ChangeLifeBarPosition();
        if (isNova)
        {
            ChangeNovaSize();
        }

        while (Time.time < backFromSheepTimer)
        {
            yield return null;
        }

        // Restores the scale, the defenses and the saved name, then realigns the normal animation
        // in the same way as on entry.
        monsterSprite.transform.localScale = orgSize;

        defense *= 2f;
        magicDefense *= 2f;

        //change to sprite
        this.name = nameBeforeSheep;
        offset = monsterSprite.offset;
        cpSprite1 = monsterSprite.GetCenterPoint();
        brSprite1 = monsterSprite.BottomRight;
        if (runDir == Dir.down)
        {
            monsterSprite.PlayAnim(name + "_down");
        }
        else
        {
            monsterSprite.PlayAnim(name + "_right");
        }
        cpSprite2 = monsterSprite.GetCenterPoint();
        brSprite2 = monsterSprite.BottomRight;
        monsterSprite.SetOffset(new Vector3(cpSprite1.x - cpSprite2.x, offset.y + (brSprite1.y - brSprite2.y), 0f));
		if( speedClass.curSpeed == 0 )
			monsterSprite.PauseAnim () ;	
        ChangeLifeBarPosition();
        if (isNova)
        {
            ChangeNovaSize();
        }

        isBecomeSheep = false;
    }

    void ChangeLifeBarPosition()
    {
        // Uses the animation's y scale, so a life bar on a monster grown by XueQiuSkill stays 0.05
        // above the enlarged sprite.
        lifeBar.transform.localPosition = new Vector3(0f, monsterSprite.height * curAnim.transform.localScale.y + 0.05f, 0f);
    }

    void ChangeNovaSize()
    {
        // Puts the nova effect back at the monster's x and y and sizes it to the current animation
        // scale. It is called whenever the sprite changes shape during a nova.
        if (StaticFunctions.IsALive(aescNova))
        {
            Vector3 pos = aescNova.ae.transform.localPosition;
            pos.x = pos.y = 0f;
            aescNova.ae.transform.localPosition = pos;
            aescNova.ae.NovaEffect(monsterSprite.width * curAnim.transform.localScale.x, monsterSprite.height * curAnim.transform.localScale.y);
        }
    }
    #endregion

    #region 幻灭
    public void Sunder(float duration)
    {
        // The end time is always updated, so repeated hits lengthen a sunder already running
        // without starting a second routine.
        backFromSunderTimer = Time.time + duration;
        if (isSunder)
        {
            return;
        }
        isSunder = true;

        StartCoroutine("Sunder_Routine");
    }

    IEnumerator Sunder_Routine()
    {
        // Halves both defenses for the duration, then divides by the same factor: 40 becomes 20,
        // then 40.
        defense *= (1f - 0.50f);
        magicDefense *= (1f - 0.50f);

        while (Time.time < backFromSunderTimer)
        {
            yield return null;
        }

        defense /= (1f - 0.50f);
        magicDefense /= (1f - 0.50f);

        isSunder = false;
    }

    #endregion


    void GetFrameRate()
    {
        // Both animations must exist under the current object name, because the lookups run before
        // SetSkill can rename the object.
        downFrameRate = monsterSprite.GetAnim(this.gameObject.name + "_down").framerate;
        rightFrameRate = monsterSprite.GetAnim(this.gameObject.name + "_right").framerate;
    }

    void UpdateFrameRate()
    {
        // Slower than the base speed halves the frame rate and tints the sprite, with the slow
        // icon except in sheep form. Faster doubles the rate: with a base of 12 the rates become 6
        // and 24. Equal restores the base rate. A speed of 0 matches no branch and leaves
        // everything as it was.
        float defaultFrameRate = (runDir == Dir.down ? downFrameRate : rightFrameRate);              
        if (speed != 0f && speed < speedClass.orgSpeed)
        {
            monsterSprite.SetFramerate(defaultFrameRate * 0.5f);
            monsterSprite.SetColor(ConfigInfo.speedDownColor);
            CancelSpeedUpEffect();
            if (!isBecomeSheep)
            {
                SlowDownEffect();
            }
        }
        if (speed > speedClass.orgSpeed)
        {
            monsterSprite.SetFramerate(defaultFrameRate * 2f);
            monsterSprite.SetColor(new Color(1f, 1f, 1f, 1f));
            CancelSlowDownEffect();
            SpeedUpEffect();
        }
        if (speed != 0f && speed == speedClass.orgSpeed)
        {
            monsterSprite.SetFramerate(defaultFrameRate);
            monsterSprite.SetColor(new Color(1f, 1f, 1f, 1f));
            CancelSlowDownEffect();
            CancelSpeedUpEffect();
        }
    }

    #region Update
    // Update is called once per frame
    void Update()
    {
        // Display copies never move or react to pauses.
        if (isJustShow)
            return;

        // The speed table advances every frame, even before movement has started or while paused.
        speedClass.SpeedTableUpdate();
        if (preSpeed != speed)
        {
            preSpeed = speed;
            UpdateFrameRate();
        }
        if (preRunDir != runDir)
        {
            preRunDir = runDir;
            UpdateFrameRate();
        }
        // curSpeed is updated before any of the early returns below.
        curSpeed = speed;

        //xuyao freezu monster move
        if (Global.isEnd)
        {
            // Once the game has ended, the animations, including the poison sprite, are paused
            // every frame and nothing else runs.
            monsterSprite.PauseAnim();
            if (objPoison != null)
            {
                objPoison.GetComponent<PackedSprite>().PauseAnim();
            }
            return;
        }

        if (updateEnd)
            return;

        if (!updateBegin)
            return;

        if (this.gameObject.layer == 11)
            return;

        //jump into plane edit, set isMonsterPause = true, jump back , set is monsterpause = false
        if (Global.isMonsterPause && !isMonsterPause)
        {
            // The global monster pause is handled only on the frames where it changes, and each
            // change ends that frame's update.
            isMonsterPause = true;

            monsterSprite.PauseAnim();
            if (objPoison != null)
            {
                objPoison.GetComponent<PackedSprite>().PauseAnim();
            }
            return;
        }

        if (!Global.isMonsterPause && isMonsterPause)
        {
            isMonsterPause = false;

            // Nova and dizziness own their own frozen animation, so resuming from a pause must not
            // unpause them.
            if (!isNova && !isDizziness)
            {
                monsterSprite.UnpauseAnim();
            }
            if (objPoison != null)
            {
                objPoison.GetComponent<PackedSprite>().UnpauseAnim();
            }
            return;
        }

        if (isMonsterPause)
        {
            return;
        }

        //while press down ESC
        if (Time.timeScale == 0 && !isPause)
        {
            // A zero timeScale counts as a pause. Recovery needs timeScale to equal
            // StaticFunctions.lastTimeScale again; any other value leaves the monster paused.
            isPause = true;
            monsterSprite.PauseAnim();
            if (objPoison != null)
            {
                objPoison.GetComponent<PackedSprite>().PauseAnim();
            }
            return;
        }

        //while release down ESC
        if (Time.timeScale == StaticFunctions.lastTimeScale && isPause)
        {
            isPause = false;
            if (!isNova && !isDizziness)
            {
                monsterSprite.UnpauseAnim();
            }
            if (objPoison != null)
            {
                objPoison.GetComponent<PackedSprite>().UnpauseAnim();
            }
            return;
        }

        // Stopped, dead or nova-frozen monsters do not advance.
        if (speed == 0f || isDie || isNova)
            return;
        // Distance builds up in path units and curPerc is its fraction: speed 0.7 over a 0.02 s
        // frame adds 0.014, which on a path of length 7 adds 0.002.
        distance += speed * Time.deltaTime;
        curPerc = distance / pathLength;

        // Crossing 0.3 below the first end position triggers ReachEnd once, except for skills 26
        // and 28.
        if (!isReachEnd && monsterSkillID != 26 && monsterSkillID != 28)
        {
            if (_transform.position.y < MyPath.monsterEndPosition[0].y - 0.3f)
            {
                ReachEnd();
            }
        }

        // Finishing the path completes the move before the position is updated, so the monster is
        // never placed past the end.
        if (curPerc >= 1f)
        {
            CompleteMove();
            return;
        }

        // Placing the object returns the segment index, and ChangeDir runs only when the segment
        // changes.
        seg = MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);
		if (preSeg != seg) {
			ChangeDir(seg);
			preSeg = seg ;
		}

        //20150409 monster y pos to z , fix Dynamic Scene
        if (curAnim.activeSelf && Time.frameCount % 30 == 0)  
        {
            // Every 30 frames the depth is recomputed from the bottom-centre height, the same rule
            // AppearFromGround uses.
            Vector3 posTemp = _transform.position;
            posTemp.z = (trBottomCenter.position.y - StaticFunctions.topY) * 0.001f;
            _transform.position = posTemp;
        }

        // While any RuanNi poison exists, every monster except the one named "RuanNi" checks its
        // tile each frame.
        if(Global.instance.ruanNiPoisonList != null && Global.instance.ruanNiPoisonList.Count >0 && transform.name != "RuanNi")
        {
            SkillAddSpeedWithRuanNi();
        }
    }
    #endregion

    void ChangeDir(int segIndex)
    {
        // Skills 26 and 28 mirror the angle: 90 becomes 270, which faces down.
        float angle = MyPath.Angle(pathname, segIndex);
        if (monsterSkillID == 26 || monsterSkillID == 28)
        {
            angle = 360f - angle;
        }

        // Angles in (240, 300] face down, angles in (135, 240] face left by mirroring the right
        // animation, and [0, 45] or [315, 360] face right. Angles in (45, 135] and (300, 315)
        // match no range and keep the current facing.
        if (angle > 240f && angle <= 300f)
        {
            FaceTo(Dir.down, 1f, "_down");
        }
        else if (angle > 135f && angle <= 240f)
        {
            FaceTo(Dir.left, -1f, "_right");
        }
        else if ((angle >= 0f && angle <= 45f) || (angle >= 315f && angle <= 360f))
        {
            FaceTo(Dir.right, 1f, "_right");
        }

        // The "2" animations need an x offset of -0.35 except when facing down, so the offset is
        // set again after every turn.
        if (isTuoXiao2)
        {
            Vector3 offset = monsterSprite.offset;
            float offsetX = runDir == Dir.down ? 0f : -0.35f;
            monsterSprite.SetOffset(new Vector3(offsetX, offset.y, offset.z));
        }
    }

    void FaceTo(Dir dir, float scaleX, string animSuffix)
    {
        // A negative x scale mirrors the monster for left. The life bar gets the same scale.
        transform.localScale = new Vector3(scaleX, 1f, 1f);
        lifeBar.transform.localScale = new Vector3(scaleX, 1f, 1f);

        // A turn made during a cast keeps the "_shifa" variant, and the chosen name is kept in
        // orgAnimString.
        string animName = name + animSuffix + (isShiFa ? "_shifa" : "");
        monsterSprite.PlayAnim(animName);
        orgAnimString = animName;

        runDir = dir;
    }

    public void Parabola(Vector3 endPt)
    {
        // Starts an arc 0.8 high from the current position to endPt. The last argument tells
        // StaticFunctions.Parse whether the target is higher. iTween then moves x linearly over
        // 0.5 s, calling ChangeX on each step and ChangeToStatic at the end.
        Vector3 startPt = _transform.position;
        float height = 0.8f;
        abc = StaticFunctions.Parse(startPt, endPt, height, endPt.y - startPt.y > 0f);

        iTween.ValueTo(gameObject, iTween.Hash("from", startPt.x, "to", endPt.x, "time", 0.5f, "easetype", "linear", "onupdate", "ChangeX", "oncomplete", "ChangeToStatic"));
    }

    void ChangeX(float val)
    {
        // y comes from the arc coefficients; z stays the same.
        _transform.position = new Vector3(val, StaticFunctions.GetY(val, abc), _transform.position.z);
    }

    void ChangeToStatic()
    {
        Vector3 pos = _transform.position;
        // When the arc ends, the depth is set from the landing height and the "_static" animation
        // is played.
        pos.z = (trBottomCenter.position.y - StaticFunctions.topY) * 0.001f;
        _transform.position = pos;

        monsterSprite.PlayAnim(gameObject.name + "_static");
    }

    public Vector3 GetNextPosition(float dua)
    {
        // Predicts the path point dua seconds ahead at the current speed: speed 0.7 for 1 s on a
        // path of length 7 adds 0.1 to curPerc. The parasitic jump aims at this point.
        float per = speed * dua / pathLength;
        Vector3 pos = MyPath.PointOnPath(pathname, curPerc + per);
        return pos;
    }

    public void SetPath(string _pathname, float per)
    {
        // Resolves the named path and continues in the array overload. Summons and skill 24 depend
        // on pathname being set here.
        pathname = _pathname;
        Vector3[] _path = MyPath.GetPath(pathname);
        SetPath(_path, per);
    }

    public void SetPath(Vector3[] _path, float per)
    {
        // Sets the length, fraction and distance together so that Update carries on from per: per
        // 0.25 on a path of length 8 gives a distance of 2. Skill 24 arcs onto the path point
        // instead of snapping to it.
        path = _path;
        pathLength = MyPath.MyPathLength(path);
        this.curPerc = per;
        this.distance = pathLength * per;
        if (md.skillID == 24)
        {
            Vector2 p2 = MyPath.PointOnPath(pathname, curPerc);
            Parabola(new Vector3(p2.x, p2.y, _transform.position.z));
        }
        else
        {
            MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);
        }
    }

    #region 常规
    IEnumerator CommonSkill()
    {
        // The first cast waits interval1 and later casts wait interval2. The loop stops past 80%
        // of the path, on death, or when count exceeds maxCount: with maxCount 2 it casts twice
        // and the third wake breaks. A maxCount of -1 means no limit. Nova, dizziness and sheep
        // form delay the cast.
        int count = 0;
        summonCount = 0;
        float interval1 = monsterSkill.ToFloat("interval1");
        float interval2 = monsterSkill.ToFloat("interval2");
        float animDuration = monsterSkill.ToFloat("animDuration");
        float when = monsterSkill.ToFloat("when");
        int maxCount = monsterSkill.ToInt("maxCount");
        int skillType = monsterSkill.ToInt("skillType");

        while (true)
        {
            if (count == 0)
            {
                yield return new WaitForSeconds(interval1);
            }
            else
            {
                yield return new WaitForSeconds(interval2);
            }
            if (curPerc > 0.8f)
            {
                break;
            }
            if (isDie)
            {
                break;
            }
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            count++;
            if (maxCount != -1)
            {
                if (count > maxCount)
                {
                    break;
                }
            }

            // Stops the monster and plays the cast animation for its facing, with the same centre
            // and bottom alignment used for the sheep swap.
            isShiFa = true;
            speedClass.Stop();


            Vector3 offset = monsterSprite.offset;
            Vector3 cpSprite1 = monsterSprite.GetCenterPoint();
            Vector3 brSprite1 = monsterSprite.BottomRight;
            if (runDir == Dir.down)
            {
                monsterSprite.PlayAnim(name + "_down_shifa");
            }
            else
            {
                monsterSprite.PlayAnim(name + "_right_shifa");
            }
            Vector3 cpSprite2 = monsterSprite.GetCenterPoint();
            Vector3 brSprite2 = monsterSprite.BottomRight;
            monsterSprite.SetOffset(new Vector3(cpSprite1.x - cpSprite2.x, offset.y + (brSprite1.y - brSprite2.y), 0f));

            // A zero animDuration is replaced by the animation's length on the first cast and then
            // kept for later casts. The effect fires at when × duration: 0.5 of 1.2 s fires at 0.6
            // s. Teleport uses the whole duration instead.
            animDuration = animDuration != 0f ? animDuration : monsterSprite.GetCurAnim().GetLength();
            firstWaitTime = when * animDuration;
            switch ((SkillType)skillType)
            {
                case SkillType.ShengQiShi:
                    StartCoroutine("ShengQiShi", firstWaitTime);
                    break;
                case SkillType.DaShiRenHua:
                    StartCoroutine("ShiRen_DaShiRenHua_Summon");
                    break;
                case SkillType.Summon:
                    // The skill's raw "value1" string becomes Summon's count and name list.
                    StartCoroutine("Summon", monsterSkill["value1"]);
                    break;
                case SkillType.Teleport:
                    firstWaitTime = animDuration;
                    StartCoroutine("Teleport", firstWaitTime);
                    break;
                case SkillType.Aspirine:
                    StartCoroutine("Aspirine", firstWaitTime);
                    break;
                case SkillType.AddShield:
                    StartCoroutine("AddShield", firstWaitTime);
                    break;
                case SkillType.ThrowBone:
                    StartCoroutine("ThrowBone");
                    break;
                case SkillType.AddSpeed:
                    StartCoroutine("AddSpeedSkill", firstWaitTime);
                    break;

            }
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("skill"));
            // After the animation, it waits out any freeze, then restores the walk animation, the
            // saved offset and the casting state. Teleport restores itself. Skill 17 does not have
            // its speed resumed here.
            yield return new WaitForSeconds(animDuration);
            if (isDie)
            {
                break;
            }
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            if (skillType != (int)SkillType.Teleport)
            {
                if (runDir == Dir.down)
                {
                    monsterSprite.PlayAnim(name + "_down");
                }
                else
                {
                    monsterSprite.PlayAnim(name + "_right");
                }

                monsterSprite.SetOffset(offset);

                //for busamei fix
                if (monsterSkillID != 17)
                {
                    speedClass.Resume();
                }

                isShiFa = false;
                this.gameObject.layer = 8;
            }
        }
    }
    #endregion

    #region 麻醉草
    IEnumerator Aspirine(float duration)
    {
        // After the delay it heals attackable monsters in range, skipping those with no parent,
        // inactive, dead or on layer 9. At most forMonsterCount are healed (-1 means no limit),
        // and the caster is not excluded. A non-zero "duration" heals over time; zero heals at
        // once and shows the effect.
        yield return new WaitForSeconds(duration);
        Collider[] cols = Physics.OverlapSphere(_transform.position, monsterSkill.ToFloat("range"), (int)Global.attackMonsterLayer);
        int i = 0;
        int count = monsterSkill.ToInt("forMonsterCount");
        MonsterOne script = null;
        int addBlood = monsterSkill.ToInt("addBlood");
        int sustainedTime = monsterSkill.ToInt("duration");
        bool isSuntained = (sustainedTime == 0 ? false : true);
        foreach (Collider col in cols)
        {
            if (col.transform.parent == null)
            {
                continue;
            }
            GameObject obj = col.transform.parent.gameObject;
            if (!obj.activeSelf)
            {
                continue;
            }
            if (obj.layer == 9)
            {
                continue;
            }
            script = obj.GetComponent<MonsterOne>();
            if (script.isDie)
            {
                continue;
            }
            if (count != -1)
            {
                if (i >= count)
                {
                    continue;
                }
            }
            if (isSuntained)
            {
                script.AddBloodSustained(addBlood, sustainedTime);
            }
            else
            {
                script.AddBlood(addBlood);
                script.AddBloodEffect();
            }
            i++;
        }
    }
    #endregion

    #region 加减速

    IEnumerator AddSpeedSkill(float waitTime)
    {
        // After the delay, every valid attackable monster in range has its speed scaled by
        // speedChangePer for the skill's duration, starting immediately. The filters are the same
        // as in Aspirine.
        yield return new WaitForSeconds(waitTime);
        Collider[] cols = Physics.OverlapSphere(_transform.position, monsterSkill.ToFloat("range"), (int)Global.attackMonsterLayer);
        MonsterOne script = null;
        float per = monsterSkill.ToFloat("speedChangePer");
        float duration = monsterSkill.ToFloat("duration");
        foreach (Collider col in cols)
        {
            if (col.transform.parent == null)
            {
                continue;
            }
            GameObject obj = col.transform.parent.gameObject;
            if (!obj.activeSelf)
            {
                continue;
            }
            if (obj.layer == 9)
            {
                continue;
            }
            script = obj.GetComponent<MonsterOne>();
            if (script.isDie)
            {
                continue;
            }
            script.ChangeSpeed_Ex(0, per, duration);
        }
    }

    #endregion

    #region 加护盾
    IEnumerator AddShield(float duration)
    {
        // A count of 1 stacks the ignored-hit count on the caster and adds the shield sprite only
        // if none exists. A count above 1 shields up to count nearby monsters that have no shield
        // yet. A count of 0 or -1 matches neither branch.
        yield return new WaitForSeconds(duration);
        int count = monsterSkill.ToInt("forMonsterCount");
        int noDamageCount = monsterSkill.ToInt("noDamageCount");

        if (count == 1)
        {
            intNoDamageCount += noDamageCount;
            if (spriteShield == null)
            {
                AddShieldSprite();
            }
        }
        else if (count > 1)
        {
            Collider[] cols = Physics.OverlapSphere(_transform.position, monsterSkill.ToFloat("range"), (int)Global.attackMonsterLayer);

            int i = 0;
            MonsterOne script = null;
            foreach (Collider col in cols)
            {
                if (col.transform.parent == null)
                {
                    continue;
                }
                GameObject obj = col.transform.parent.gameObject;
                if (!obj.activeSelf)
                {
                    continue;
                }
                if (obj.layer == 9)
                {
                    continue;
                }
                script = obj.GetComponent<MonsterOne>();
                if (script.isDie)
                {
                    continue;
                }
                if (count != -1)
                {
                    if (i >= count)
                    {
                        continue;
                    }
                }
                if (script.spriteShield != null)
                {
                    continue;
                }
                script.intNoDamageCount += noDamageCount;
                script.AddShieldSprite();
                i++;
            }
        }
    }

    public void AddShieldSprite()
    {
		// The shield effect is placed at 40% of the sprite's height, just in front, as a child.
		// spriteShield is recorded so that AddShield skips monsters already shielded.
		GameObject obj = PI.PoolManager.Spawn("ActionEffect", Vector3.zero);
        obj.name = "AENoDamage";
        obj.transform.localPosition = _transform.position + new Vector3(0f, monsterSprite.height * 0.4f, -0.01f);
        obj.transform.parent = _transform;
        ActionEffect ae = obj.GetComponent<ActionEffect>();
        ae.AddShield(monsterSprite);
        spriteShield = ae.sprite;
    }

    #endregion

    #region 传送
    IEnumerator Teleport(float duration)
    {
        // Each wait adds 0.1 s. The monster plays its vanish animation, hides at zero scale for
        // the skill's duration, then jumps forward by distance ÷ pathLength: a distance of 1.4 on
        // a path of 7 adds 0.2.
        yield return new WaitForSeconds(duration + 0.1f);

        monsterSprite.PlayAnim(gameObject.name + "_shifa_xiaoshi");
        float dua = monsterSprite.GetCurAnim().GetLength();

        yield return new WaitForSeconds(dua + 0.1f);

        _transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(monsterSkill.ToFloat("duration"));

        float per = monsterSkill.ToFloat("distance") / pathLength;
        curPerc += per;
        distance = pathLength * curPerc;
        _transform.localScale = new Vector3(1f, 1f, 1f);

        seg = MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);

        monsterSprite.PlayAnim(gameObject.name + "_shifa_chuxian");
        dua = monsterSprite.GetCurAnim().GetLength();

        yield return new WaitForSeconds(dua + 0.1f);

        // After the reappear animation it updates the facing, restores the walk animation, speed
        // and layer, and clears isShiFa. CommonSkill leaves these for teleports.
        if (preSeg != seg)
        {
            ChangeDir(seg);
            preSeg = seg;
        }

        if (runDir == Dir.down)
        {
            monsterSprite.PlayAnim(name + "_down");
        }
        else
        {
            monsterSprite.PlayAnim(name + "_right");
        }

        speedClass.Resume();

        isShiFa = false;
        this.gameObject.layer = 8;
    }
    #endregion

    #region 召唤
    IEnumerator Summon(string _value)
    {
        // The value holds count:name pairs: "2:Bat:1:Orc" summons two "level_Bat" and then one
        // "level_Orc", interval3 apart. A trailing unpaired token is dropped by the Length / 2
        // bound. The loop stops as soon as the caster dies or is deactivated.
        yield return new WaitForSeconds(firstWaitTime);
        if (isDie || !_transform.gameObject.activeInHierarchy)
        {
            yield break;
        }
        string[] keyValues = _value.Split(':');
        SummonFlag(_transform.position + new Vector3(0f, 0.2f, 0f));
        for (int i = 0; i < keyValues.Length / 2; i++)
        {
            for (int j = 0; j < int.Parse(keyValues[i * 2]); j++)
            {
                if (isDie || !_transform.gameObject.activeInHierarchy)
                {
                    yield break;
                }
                string strName = level.ToString() + "_" + keyValues[i * 2 + 1];
                // With fromStart the summons begin at the start of the path. Otherwise a random
                // path is built from here using the second character of pathname as the path
                // number, and the caster's own path and fraction are used if none can be built.
                if (monsterSkill.ToBoolean("fromStart"))
                {
                    Director.instance.CreateMonster(strName, pathname);
                }
                else
                {
                    Vector3 posHereToSummon = _transform.position;
                    int intPathNum;
                    int.TryParse(pathname.Substring(1, 1), out intPathNum);
                    string newPathName = PlaneGrid.planeGrid.CreateRandomPath(posHereToSummon, intPathNum);
                    if (string.IsNullOrEmpty(newPathName))
                    {
                        Director.instance.CreateMonster(strName, posHereToSummon, pathname, curPerc);
                    }
                    else
                    {
                        Director.instance.CreateMonster(strName, posHereToSummon, newPathName);
                    }
                }

                yield return new WaitForSeconds(monsterSkill.ToFloat("interval3"));
            }
        }
    }
    #endregion

    #region 投射
    IEnumerator ThrowBone()
    {
        yield return new WaitForSeconds(firstWaitTime);
        if (isDie || !_transform.gameObject.activeInHierarchy)
        {
            yield break;
        }
        // Summons one monster ahead of the caster by aheadPer. It starts 0.5 above and 0.4 behind
        // the caster's facing, using the sign of the x scale.
        float per = curPerc + monsterSkill.ToFloat("aheadPer");
        string strName = level.ToString() + "_" + monsterSkill.ToString("summonMonster");
        Vector3 startPos = _transform.position + new Vector3(-0.4f * _transform.localScale.x, 0.5f, -0.2f);
        Director.instance.CreateMonster(strName, startPos, pathname, per);
    }
    #endregion

    #region 史莱姆_孤头
    IEnumerator ShiRen_GuTou_Summon()
    {
        // After 1.5 s it summons summonNumber monsters per round, 0.1 s apart, for summonTime
        // rounds with summonRate between rounds: 3 rounds of 2 gives 6. It then kills itself with
        // 100000 pure damage. A pathname of one character uses path number 1.
        yield return new WaitForSeconds(1.5f);
        int cnt = monsterSkill.ToInt("summonNumber");
        int time = monsterSkill.ToInt("summonTime");
        float rate = monsterSkill.ToFloat("summonRate");
        if (isDie || !_transform.gameObject.activeInHierarchy)
        {
            yield break;
        }
        SummonFlag(_transform.position + new Vector3(0f, 0.2f, 0f));
        for (int i = 0; i < time; i++)
        {
            for (int j = 0; j < cnt; j++)
            {
                if (isDie || !_transform.gameObject.activeInHierarchy)
                {
                    yield break;
                }
                string strName = level.ToString() + "_" + monsterSkill.ToString("summonMonster");
                int intPathNum;
                if (pathname.Length > 1)
                {
                    int.TryParse(pathname.Substring(1, 1), out intPathNum);
                }
                else
                {
                    intPathNum = 1;
                }
                string newPathName = PlaneGrid.planeGrid.CreateRandomPath(_transform.position, intPathNum);
                if (string.IsNullOrEmpty(newPathName))
                {
                    Director.instance.CreateMonster(strName, _transform.position, pathname, curPerc);
                }
                else
                {
                    Director.instance.CreateMonster(strName, _transform.position, newPathName);
                }

                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(rate);
        }
        ApplyDamage(100000, DamageType.pureDamage, DieStyle.blood);
    }
    #endregion

    #region 史莱姆_大史莱姆化
    IEnumerator ShiRen_DaShiRenHua_Summon()
    {
        yield return new WaitForSeconds(firstWaitTime);
        int curNumber = 0;
        int baseNum = monsterSkill.ToInt("summonBaseNumber");
        int stepNum = monsterSkill.ToInt("summonStepNumber");
        SummonFlag(_transform.position + new Vector3(0f, 0.2f, 0f));
        // Summons base + step × summonCount monsters, 0.5 s apart, then raises summonCount for the
        // next cast.
        curNumber = baseNum + stepNum * summonCount;
        for (int i = 0; i < curNumber; i++)
        {
            if (isDie || !_transform.gameObject.activeInHierarchy)
            {
                yield break;
            }
            int intPathNum;
            int.TryParse(pathname.Substring(1, 1), out intPathNum);
            string newPathName = PlaneGrid.planeGrid.CreateRandomPath(_transform.position, intPathNum);
            string strName = level.ToString() + "_" + monsterSkill.ToString("summonMonster");
            if (string.IsNullOrEmpty(newPathName))
            {
                Director.instance.CreateMonster(strName, _transform.position, pathname, curPerc);
            }
            else
            {
                Director.instance.CreateMonster(strName, _transform.position, newPathName);
            }

            yield return new WaitForSeconds(0.5f);
        }
        summonCount++;
    }
    #endregion

    #region 神气石
    IEnumerator ShengQiShi(float dua)
    {
        // After the delay it adds the invincibility effect and takes the monster off the attack
        // layer for the duration. After 0.2 s it resumes with its speed scaled by speedChangePer,
        // and afterwards it passes the same percent to Resume and becomes attackable again.
        yield return new WaitForSeconds(dua);

        float duration = monsterSkill.ToFloat("duration");
        float speedChangePer = monsterSkill.ToFloat("speedChangePer");

        GameObject obj = PI.PoolManager.Spawn("ActionEffect", _transform.position);
        	obj.name = "AEInvincible";
        obj.transform.parent = _transform;
        obj.transform.localPosition = new Vector3(-0.05f, 0.55f, -0.001f);
        obj.GetComponent<ActionEffect>().Invincible(duration);
        SetLayer(LayerMask.NameToLayer("Monster_NoAttack"));

        yield return new WaitForSeconds(0.2f);

        speedClass.Resume();
        speedClass.ChangeSpeed(speedChangePer, float.MaxValue, false);

        yield return new WaitForSeconds(duration);

        speedClass.Resume(speedChangePer);

        SetLayer(LayerMask.NameToLayer("Monster_Attack"));
    }
    #endregion

    #region 龙龟
    IEnumerator LongGui()
    {
        // Uses the same timing and stop rules as CommonSkill. isLongGuiAddBlooding is set while it
        // heals, and NovaStop and BecomeSheep ignore the monster during that time.
        int count = 0;
        summonCount = 0;
        float interval1 = monsterSkill.ToFloat("interval1");
        float interval2 = monsterSkill.ToFloat("interval2");
        float duration = monsterSkill.ToFloat("duration");
        int maxCount = monsterSkill.ToInt("maxCount");
        while (true)
        {
            if (count == 0)
            {
                yield return new WaitForSeconds(interval1);
            }
            else
            {
                yield return new WaitForSeconds(interval2);
            }
            if (curPerc > 0.8f)
            {
                break;
            }
            if (isDie)
            {
                break;
            }
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            count++;
            if (maxCount != -1)
            {
                if (count > maxCount)
                {
                    break;
                }
            }

            speedClass.Stop();
            isLongGuiAddBlooding = true;
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("skill"));

            GameObject obj = PI.PoolManager.Spawn("ActionEffect",_transform.position + new Vector3(0f, 0f, -0.001f));
            obj.name = "AELongGui";
            obj.GetComponent<ActionEffect>().LongGui();
            yield return new WaitForSeconds(0.4f);

            // The cast animation is drawn 0.3 lower, and the saved offset is put back afterwards.
            Vector3 offset = monsterSprite.offset;
            monsterSprite.PlayAnim(name + "_down_shifa");
            monsterSprite.SetOffset(offset + new Vector3(0f, -0.3f, 0f));

            AddBlood(monsterSkill.ToInt("addBlood"));

            // The defenses are raised for the duration and then set back to the saved values: 20
            // with addDefense 0.5 becomes 30, then 20. The duration is split into four quarters,
            // each with a heal effect.
            float orgDefense = defense;
            float orgMagicDefense = magicDefense;
            defense *= (1f + monsterSkill.ToFloat("addDefense"));
            magicDefense *= (1f + monsterSkill.ToFloat("addMagicDefense"));

            float waitTime = duration * 0.25f;
            for (int i = 0; i < 4; i++)
            {
                AddBloodEffect();
                yield return new WaitForSeconds(waitTime);
            }

            defense = orgDefense;
            magicDefense = orgMagicDefense;

            if (isDie)
            {
                break;
            }
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            if (runDir == Dir.down)
            {
                monsterSprite.PlayAnim(name + "_down");
            }
            else
            {
                monsterSprite.PlayAnim(name + "_right");
            }

            monsterSprite.SetOffset(offset);

            speedClass.Resume();
            
            isLongGuiAddBlooding = false;
            this.gameObject.layer = 8;
        }
    }
    #endregion

    #region 改变速度
    public void ChangeSpeed_Ex(float waitTime, float percent, float changeDuration)
    {
        // Unattackable monsters ignore speed changes. The coroutine starts only when the object is
        // active, because Unity cannot start one otherwise.
        if (gameObject.layer == LayerMask.NameToLayer("Monster_NoAttack"))
        {
            return;
        }
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(ChangeSpeed(waitTime, percent, changeDuration));
        }
    }

    IEnumerator ChangeSpeed(float waitTime, float percent, float changeDuration)
    {
        yield return new WaitForSeconds(waitTime);
        speedClass.ChangeSpeed(percent, changeDuration, false);
    }

    #endregion

    #region 眩晕
    public void Dizziness(float duration)
    {
        // The end time is always updated, but a routine starts only on a moving, active monster. A
        // second hit while it is dizzy (speed 0) therefore just extends the current one.
        backFromDizzinessTimer = Time.time + duration;
        if (this.gameObject.activeInHierarchy && speed != 0f)
        {
            StartCoroutine("Dizziness_Routine", duration);
        }
    }

    IEnumerator Dizziness_Routine(float duration)
    {
        // Freezes the monster, pauses its animation and shows the slow icon until the timer
        // passes. It unpauses only if no nova is holding the animation.
        isDizziness = true;
        speedClass.Stop();

        monsterSprite.PauseAnim();
        SlowDownEffect();

        while (Time.time < backFromDizzinessTimer)
        {
            yield return null;
        }

        CancelSlowDownEffect();
        if (!isNova)
        {
            monsterSprite.UnpauseAnim();
        }

        speedClass.Resume();
        isDizziness = false;
    }
    #endregion

    /// <summary>
    /// End time for dizziness, read each frame by Dizziness_Routine.
    /// </summary>
    float backFromDizzinessTimer;

    #region 减速减速特效
    void SlowDownEffect(bool isHeroSlow = false)
    {
        // Shows the pooled slow icon above the sprite at most once. The hero slow effect is an
        // instantiated prefab added only when isHeroSlow is set.
        if (isDie)
        {
            return;
        }
        if (objSlowDown == null)
        {
            objSlowDown = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0f, monsterSprite.height, -0.001f));
            objSlowDown.name = "AESlowDown";

            objSlowDown.transform.parent = _transform;
            PackedSprite ps = objSlowDown.GetComponent<PackedSprite>();
            ps.PlayAnim("slowDown");
        }

        if (objSlowDown2 == null && isHeroSlow)
        {
            objSlowDown2 = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_skill2_hit") as GameObject;
            objSlowDown2.transform.position = _transform.position + new Vector3(0f, 0.2f, -0.2f);
            objSlowDown2.name = "PSSlowDown";
            objSlowDown2.transform.parent = _transform;
        }
    }

    void CancelSlowDownEffect()
    {
		// Each effect is detached before release: the pooled icon goes back to the pool and the
		// instantiated hero effect is destroyed.
		if (objSlowDown != null && objSlowDown.activeInHierarchy )
        {
            objSlowDown.transform.parent = null;
		
			PI.PoolManager.Despawn(objSlowDown);
            objSlowDown = null;
        }

		if (objSlowDown2 != null  )
		{
			objSlowDown2.transform.parent = null;

			Destroy ( objSlowDown2 );
			objSlowDown2 = null;
		}
    }

    void SpeedUpEffect(bool isHeroSlow = false)
    {
        // The speed-up effect is instantiated at the bottom centre at most once and destroyed by
        // CancelSpeedUpEffect.
        if (isDie)
        {
            return;
        }
        if (objSpeedUp == null)
        {
            objSpeedUp = BaseAsset.Instantiate_mainAsset("Effects/FX_AddSpeed") as GameObject;
            objSpeedUp.transform.position = trBottomCenter.position;
            objSpeedUp.name = "PSAddSpeed";
            objSpeedUp.transform.parent = _transform;
        }
    }

    void CancelSpeedUpEffect()
    {
        if (objSpeedUp != null)
        {
            objSpeedUp.transform.parent = null;
            Destroy(objSpeedUp);
            objSpeedUp = null;
        }
    }
    #endregion

    IEnumerator XueQiuSkill()
    {
        // Starts a heal over time with int.MaxValue as the duration. Every four frames, unless
        // frozen or in sheep form, the animation grows in step with progress: maxScale 1 at 50% of
        // the path gives a scale of 1.5.
        float maxScale = monsterSkill.ToFloat("maxScale");
        int addAmount = monsterSkill.ToInt("addAmount");

        AddBloodSustained(addAmount, int.MaxValue);

        while (true)
        {
            //origin
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            while (isNova || isDizziness || isBecomeSheep)
            {
                yield return null;
            }
            float scale = 1f + maxScale * curPerc;
            curAnim.transform.localScale = new Vector3(scale, scale, 0f);
            ChangeLifeBarPosition();
        }
    }

    #region 召唤僧_子僧死亡
    public void ZHChildDie()
    {
        // Starts the ZhaoHuan coroutine by name with 1 when the child count reaches exactly zero.
        zhChildCount--;
        if (zhChildCount == 0)
        {
            StartCoroutine("ZhaoHuan", 1);
        }
    }
    #endregion

    #region 火咩
    IEnumerator HuoEMo()
    {
        // Every 0.5 s, except in sheep form, it finds the grid cell. Moving vertically fires the
        // towers at index ± 1; moving horizontally fires those at ± columnCount (with 10 columns,
        // cell 35 checks 25 and 45). firedIndexs lets each tower fire at most once per run of the
        // routine.
        GameObject objTower = null;
        List<int> firedIndexs = new List<int>();
        float duration = monsterSkill.ToFloat("duration");
        int tapCount = monsterSkill.ToInt("tapCount");
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            while (isBecomeSheep)
            {
                yield return null;
            }
            int curIndex = PlaneGrid.AtWhichIndex(_transform.position);
            switch (runDir)
            {
                case Dir.up:
                case Dir.down:
                    if (!firedIndexs.Contains(curIndex - 1))
                    {
                        if (Global.placedTower.TryGetValue(curIndex - 1, out objTower))
                        {
                            objTower.GetComponent<ArrowTower>().HuoEMo_Fire(tapCount, duration);
                            firedIndexs.Add(curIndex - 1);
                        }
                    }

                    if (!firedIndexs.Contains(curIndex + 1))
                    {
                        if (Global.placedTower.TryGetValue(curIndex + 1, out objTower))
                        {
                            objTower.GetComponent<ArrowTower>().HuoEMo_Fire(tapCount, duration);
                            firedIndexs.Add(curIndex + 1);
                        }
                    }
                    break;
                case Dir.left:
                case Dir.right:
                    if (!firedIndexs.Contains(curIndex - PlaneGrid.columnCount))
                    {
                        if (Global.placedTower.TryGetValue(curIndex - PlaneGrid.columnCount, out objTower))
                        {
                            objTower.GetComponent<ArrowTower>().HuoEMo_Fire(tapCount, duration);
                            firedIndexs.Add(curIndex - PlaneGrid.columnCount);
                        }
                    }

                    if (!firedIndexs.Contains(curIndex + PlaneGrid.columnCount))
                    {
                        if (Global.placedTower.TryGetValue(curIndex + PlaneGrid.columnCount, out objTower))
                        {
                            objTower.GetComponent<ArrowTower>().HuoEMo_Fire(tapCount, duration);
                            firedIndexs.Add(curIndex + PlaneGrid.columnCount);
                        }
                    }
                    break;
            }
        }
    }
    #endregion

    IEnumerator TanKe()
    {
        // A nova or dizziness skips a cycle without counting it. Past 80% of the path, on death,
        // or after maxCount casts (-1 means no limit) the loop ends.
        int count = 0;
        float interval1 = monsterSkill.ToFloat("interval1");
        float interval2 = monsterSkill.ToFloat("interval2");
        float changeTime = monsterSkill.ToFloat("changeTime");
        float skillTime = monsterSkill.ToFloat("skillTime");
        float range = monsterSkill.ToFloat("range");
        float additionSpeed = monsterSkill.ToFloat("additionSpeed");
        int addAmount = monsterSkill.ToInt("addAmount");
        int maxCount = monsterSkill.ToInt("maxCount");

        while (true)
        {
            yield return new WaitForSeconds(count == 0 ? interval1 : interval2);

            if (curPerc > 0.8f || isDie)
            {
                break;
            }
            if (isNova || isDizziness)
            {
                continue;
            }

            count++;
            if (maxCount != -1 && count > maxCount)
            {
                break;
            }

            // It turns into "TanKe2", with its sound 0.2 s in, then gains speed. For skillTime it
            // kills every attackable monster in range with a different name and heals addAmount
            // per kill, showing a heal effect at most every 2 s.
            yield return StartCoroutine(ChangeStatus(changeTime, "TanKe2", "sou_TanKe", 0.2f));
            speedClass.ChangeSpeed(additionSpeed, float.MaxValue, false);

            float startTime = Time.time;
            float lastBloodEffectTime = 0f;
            while (true)
            {
                // Sheep form ends the routine. nameBeforeSheep is changed to "TanKe", so the sheep
                // ends in the base form.
                if (isBecomeSheep)
                {
                    nameBeforeSheep = "TanKe";
                    speedClass.Resume(additionSpeed);
                    yield break;
                }
                if (Time.time - startTime >= skillTime)
                {
                    break;
                }

                if (Time.time - lastBloodEffectTime >= 2f)
                {
                    int sign = runDir == Dir.left ? -1 : 1;
                    GameObject effectObj = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(sign * 0.1f, 0.36f, -1f));
                    effectObj.transform.parent = _transform;
                    effectObj.GetComponent<ActionEffect>().AddBlood();
                    lastBloodEffectTime = Time.time;
                }

                Collider[] cols = Physics.OverlapSphere(_transform.position, range, (int)Global.attackMonsterLayer);
                foreach (Collider col in cols)
                {
                    MonsterOne script = col.transform.parent.gameObject.GetComponent<MonsterOne>();
                    if (script.name != name)
                    {
                        script.ApplyDamage(1000000, DamageType.pureDamage, DieStyle.blood);
                        AddBlood(addAmount);
                    }
                }
                yield return null;
            }

            // The base name and walk animation are restored and the speed change is passed back to
            // Resume.
            gameObject.name = "TanKe";
            UpdateMoveAnim();
            speedClass.Resume(additionSpeed);
        }
    }

    public static bool IsNvYaoExist()
    {
        // Returns true only while the stored monster is alive, and drops the reference otherwise.
        bool exist = monsterNvYao != null && !monsterNvYao.isDie;
        if (!exist)
        {
            monsterNvYao = null;
        }
        return exist;
    }

    public static int GetAttackDownValue(float lastAttackValue)
    {
        // Truncates to int, so 99 with 0.5 gives 49.
        return (int)(lastAttackValue * (1f - attackDownPercent));
    }

    void NvYao()
    {
        // Handler for HalfBloodEvent, subscribed in SetSkill for skill 36.
        StartCoroutine(NvYaoFunction());
    }

    IEnumerator NvYaoFunction()
    {
        // Plays the particle and turns into "NvYao2" over changeTime, with the sound right away.
        // It then publishes the attack cut and itself in the static fields, tells the towers, sets
        // curHP to half of allHP, and replays the particle every effectRate for the rest of its
        // life.
        float effectRate = monsterSkill.ToFloat("effectRate");
        float changeTime = monsterSkill.ToFloat("changeTime");

        monsterParticleList["NvYaoParticle"].Play(transform.position + new Vector3(0f, 0.6f, -1f), true);
        yield return StartCoroutine(ChangeStatus(changeTime, "NvYao2", "sou_NvYao", 0f));

        attackDownPercent = monsterSkill.ToFloat("percent");
        monsterNvYao = this;
        Global.instance.NvYaoDownAttackWithTower(monsterParticleList);
        curHP = allHP / 2;

        while (true)
        {
            yield return new WaitForSeconds(effectRate);
            NvYaoForGuide();
        }
    }

    public void NvYaoForGuide()
    {
        // Public, so other code can replay the NvYao particle and sound.
        monsterParticleList["NvYaoParticle"].Play(transform.position + new Vector3(0f, 0.6f, -1f), true);
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("sou_NvYao"));
    }

    void SkillAddSpeedWithRuanNi()
    {
        // Standing on a poisoned tile scales the speed by 1.5. Any other tile passes 1.5 to
        // Resume. This runs every frame from Update.
        index = PlaneGrid.AtWhichIndex(_transform.position);
        if (Global.instance.ruanNiPoisonList.ContainsKey(index))
        {
            speedClass.ChangeSpeed(1.5f, float.MaxValue, false);
        }
        else
        {
            speedClass.Resume(1.5f);
        }
    }

    void RuanNi()
    {
        // Called once the "RuanNiEffect" particle has loaded.
        StartCoroutine(RuanNiFunction());
    }

    IEnumerator RuanNiFunction()
    {
        // Clones the shared effect and makes it follow the monster. Each frame until 80% of the
        // path or death, it poisons the current tile, except while frozen.
        GameObject effectObj = Instantiate(monsterParticleList["RuanNiEffect"].gameObject) as GameObject;
        effectObj.GetComponent<ParticleManager>().Follow(_transform.gameObject);

        while (!(curPerc > 0.8f || isDie))
        {
            if (!isNova && !isDizziness)
            {
                index = PlaneGrid.AtWhichIndex(_transform.position);
                Global.instance.AddRuanNiPoison(index);
            }
            effectObj.transform.position = _transform.position + new Vector3(0f, 0.2f, 1.5f);
            yield return null;
        }
    }

    IEnumerator ChangeStatus(float changeTime)
    {
        // Overload with no rename and no sound.
        yield return StartCoroutine(ChangeStatus(changeTime, string.Empty));
    }

    IEnumerator ChangeStatus(float changeTime, string changeName)
    {
        // Overload that renames but plays no sound.
        yield return StartCoroutine(ChangeStatus(changeTime, changeName, string.Empty, 0f));
    }

    IEnumerator ChangeStatus(float changeTime, string changeName, string soundName, float delayTime)
    {
        // Plays the cast animation and stops the monster for changeTime, playing the sound once
        // after delayTime. It then resumes, renames if a name was given and plays the walk
        // animation under the new name: "TanKe2" with facing down plays "TanKe2_down".
        monsterSprite.PlayAnim(name + "_shifa");
        isShiFa = true;

        float startTime = Time.time;
        bool hasSound = soundName != string.Empty;
        speedClass.Stop();

        while (Time.time - startTime < changeTime)
        {
            if (hasSound && Time.time - startTime >= delayTime)
            {
                MySoundManager.instance.PlaySound(AllSound.GetAudioClip(soundName));
                hasSound = false;
            }
            yield return null;
        }

        isShiFa = false;
        speedClass.Resume(0f);
        if (changeName != string.Empty)
        {
            gameObject.name = changeName;
        }
        UpdateMoveAnim();
    }

    void UpdateMoveAnim()
    {
        // Left facing uses "_right", because FaceTo mirrors the sprite.
        monsterSprite.PlayAnim(name + (runDir == Dir.down ? "_down" : "_right"));
    }

    public void ParasiticSkill()
    {
        // Checks for a host every 0.5 s, starting at once, until NormalToParasitic finds one and
        // cancels the repeat.
        InvokeRepeating("NormalToParasitic", 0.0f, 0.5f);
    }

    //普通怪物到寄生怪物
    private void NormalToParasitic()
    {
        //如果在屏幕上
        if (IsRendering() == false)
        {
            // Off-screen monsters skip the host search.
            return;
        }

        // When a neighbour is found, this monster joins its parasite list and is marked as
        // casting. It aims at where the host will be after jumpTime, one step in front (z -0.01).
        // The sprite rises and falls for half of jumpTime each while the root moves linearly, and
        // the host is passed to the completion handler.
        float monsterRange = monsterSkill.ToFloat("range");
        MonsterOne script = MonsterManager.Instance.getMonsterNeighbor(this, monsterRange);
        if (script != null)
        {
            script.parasiticMonsters.Add(this);
            isShiFa = true;

            //skill parameter
            float jumpHeight = monsterSkill.ToFloat("jumpHeight");
            float jumpTime = monsterSkill.ToFloat("jumpTime");

            //position parameter
            Vector2 hostPos = script.GetNextPosition(jumpTime);
            _transform.position = new Vector3(_transform.position.x, _transform.position.y, -0.01f);
            Vector3 endPos = new Vector3(hostPos.x, hostPos.y, _transform.position.z);

            //up down
            iTween.MoveBy(monsterSprite.gameObject, iTween.Hash("y", jumpHeight, "time", jumpTime / 2.0f, "easeType", iTween.EaseType.easeOutQuad));
            iTween.MoveBy(monsterSprite.gameObject, iTween.Hash("y", -jumpHeight, "time", jumpTime / 2.0f, "delay", jumpTime / 2.0f, "easeType", iTween.EaseType.easeInCubic));
            //forward
            iTween.MoveTo(this.gameObject, iTween.Hash("position", endPos, "time", jumpTime, "easeType", iTween.EaseType.linear, "onComplete", "onCompleteNormalToParasitic", "oncompleteparams", script));

            CancelInvoke("NormalToParasitic");
        }
    }
    private void onCompleteNormalToParasitic(MonsterOne host)
    {
        //add buff,hide,recover active of monster

        host.addBuff("hostBuff");
        // Adds the "hostBuff" effect to the host and deactivates the rider. OnDisable subtracts it
        // from the ground count. The rider stays in the host's list, so the host's CompleteMove
        // also completes it.
        this.gameObject.SetActive(false);
    }



    public void ParasiticToNormal(Vector3[] path, float curPerc)
    {

        //put on mypath

        SetPath(path, curPerc);
        // SetPath runs before the object is reactivated. Reactivating runs OnEnable, which clears
        // the status flags, creates a new Speed and counts the monster on the ground again. The
        // host search then starts again.
        this.gameObject.SetActive(true);

        UpdateMoveAnim();

        ParasiticSkill();

    }
    public bool addBuff(string buffName)
    {
        bool result = false;
        // Attaches the named effect 0.167 above the life bar and records its ActionEffect. Returns
        // false and logs a warning when EffectManager gives no object.
        GameObject buff = EffectManager.Instance.createFX(buffName, lifeBar.transform, new Vector3(0, 0.167f, 0));
        if (buff != null)
        {
            actionEffects.Add(buff.GetComponent<ActionEffect>());
            result = true;
        }
        else
        {
            Debug.LogWarning(name + "buff == null");
            result = false;
        }
        return result;
    }


    public bool IsRendering()
    {
        return _monsterSpriteRenderHelper.IsRendering;
    }

    public void InitMonsterPos()
    {
        monsterSprite.transform.localPosition = orgMonsterSpriteLocalPosition;
    }


    /// <summary>
    /// Plays back a recorded cast from json: the facing, the cast animation with the usual
    /// alignment and the sound. The effect coroutines receive the recorded firstWaitTime. Summon
    /// and DaShiRenHua only show the summon flag; no monsters are created here.
    /// </summary>
    public IEnumerator CommonSkill_Replay(MiniJSON2.JSON json)
    {
        speedClass.Stop();

        Dir tmpDir = (Dir)json.ToInt("runDir");
        string firstAnim = tmpDir == Dir.down ? "_down_shifa" : "_right_shifa";
        string secondAnim = tmpDir == Dir.down ? "_down" : "_right";

        Vector3 offset = monsterSprite.offset;
        Vector3 cpSprite1 = monsterSprite.GetCenterPoint();
        Vector3 brSprite1 = monsterSprite.BottomRight;
        monsterSprite.PlayAnim(name + firstAnim);
        Vector3 cpSprite2 = monsterSprite.GetCenterPoint();
        Vector3 brSprite2 = monsterSprite.BottomRight;
        monsterSprite.SetOffset(new Vector3(cpSprite1.x - cpSprite2.x, offset.y + (brSprite1.y - brSprite2.y), 0f));

        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("skill"));

        switch ((SkillType)json.ToInt("skillType"))
        {
            case SkillType.Summon:
            case SkillType.DaShiRenHua:
                StartCoroutine(Summon_Replay_Flag(json.ToFloat("firstWaitTime")));
                break;
            case SkillType.AddShield:
                StartCoroutine("AddShield", json.ToFloat("firstWaitTime"));
                break;
            case SkillType.Teleport:
                StartCoroutine("Teleport", json.ToFloat("firstWaitTime"));
                break;
            case SkillType.Aspirine:
                StartCoroutine("Aspirine", json.ToFloat("firstWaitTime"));
                break;
            case SkillType.ShengQiShi:
                StartCoroutine("ShengQiShi", json.ToFloat("firstWaitTime"));
                break;
            default:
                break;
        }
        // After the recorded duration, the state is left as it is if the monster is dead,
        // nova-frozen or dizzy. A teleport is restored by Teleport itself.
        yield return new WaitForSeconds(json.ToFloat("duration"));

        if (isDie || isNova || isDizziness)
        {
            yield break;
        }
        if (json.ToInt("skillType") != (int)SkillType.Teleport)
        {
            monsterSprite.PlayAnim(name + secondAnim);
            monsterSprite.SetOffset(offset);
            speedClass.Resume();
        }
    }
    IEnumerator Summon_Replay_Flag(float duration)
    {
        // Shows the summon flag 0.2 above the monster after the recorded delay.
        yield return new WaitForSeconds(duration);
        SummonFlag(_transform.position + new Vector3(0f, 0.2f, 0f));
    }


}
