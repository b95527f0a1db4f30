/*
 * Runs the level-0 tutorial as a chain of callbacks. The prelude fade's iTween completion calls
 * Text1, and from there each step hands control to the next by setting a message's tapAction or
 * one of the global hooks (Global.placeTowerAction, Global.combineTowerAction,
 * TowerSkillButton.canPressAction, Director.preButtonAppearAction2). Update polls Director's wave
 * state every frame and starts the combine tip, the free-placement message and the wave-3 boss
 * scene, each guarded by a flag that is set once. The boss scene spawns and drops eight monsters
 * and clears the towers. It then auto-places and combines towers before the Victory messages save
 * the guide state.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;






/// <summary>
/// Level0关卡指引
/// </summary>
public class GuideLevel0 : Guide
{

    /// <summary>
    /// spritePrelude1 and spritePrelude2 are the roots of two instances of the same Prelude prefab.
    /// ChangeColor1 fades them together and Text1 destroys them; only the second instance lives
    /// under the UI root.
    /// </summary>
    PackedSprite spritePrelude1; // 序章说明1
   
    PackedSprite spritePrelude2; // 序章说明2

    PackedSprite spritePreludeText; // 序章的文字

    // 紧急防御时自动放置的防御塔
    private int[] towerGridIndexs = new int[]{28, 27, 20, 23, 24, 25, 50, 43, 44, 36, 37, 30, 41, 40, 39, 42, 35, 34} ;
    /// <summary>
    /// Parallel to towerGridIndexs: entry i places tower id towerIDs[i] on cell towerGridIndexs[i],
    /// so both arrays must keep the same length (18). AutoCreateTower_Routine reads them in runs of
    /// three and combines the tower on the third cell of each run.
    /// </summary>
    private int[] towerIDs = new int[]{13, 13, 13, 33, 33, 33, 23, 23, 23, 13, 13, 13, 33, 33, 33, 23, 23, 23};

    


    /// <summary>
    /// These three flags are set once in Update and never cleared, so each tutorial step they guard
    /// fires at most once per instance.
    /// </summary>
    bool isCombineTowerTip = false; // 合体指示是否已经说明过

    bool isBossAppear = false; // 4号地精问词,boss军队出现

    bool isYourSelf = false; // 让玩家自己把建好的塔合理放置

    /// <summary>
    /// Update shows the combine tip once this reaches 4 during wave 2. Nothing in this class
    /// changes it, so it is raised from outside through the public field.
    /// </summary>
    public int diedMonsterNumber = 0; // 阵亡小怪

    /// <summary>
    /// Anchor for the advisor's message box, 1.6 above the bottom edge given by
    /// StaticFunctions.rightBottom. The _emo variant has the same height but sits 0.33 further
    /// right and is used for the messages shown with the "monster" board.
    /// </summary>
    private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y + 1.6f, 0);
    private Vector3 textMessagePosition_emo = new Vector3(0.47f, StaticFunctions.rightBottom.y + 1.6f, 0);

    // Boss 相关数据
    private GameObject[] objBosss = new GameObject[8];
    private GameObject bossParent1;
    private GameObject bossParent2;
    private GameObject bossParent3;
    /// <summary>
    /// Set in BossAppear when 1_NvYao is created and used by BossDisAppear_Routine for its cast
    /// animation, so BossAppear must have run first.
    /// </summary>
    private MonsterOne moNvYao;


    /// <summary>
    /// Grid cell of the third guided tower. Step4 sets it to 25, and CombineTower_Routine taps that
    /// cell and marks the tower there for combining.
    /// </summary>
    int preIndex;

    #region ----=======---- 序章(无限传送阵) ----=======----

   /// <summary>
   /// Locks the pause button, applies the tutorial's skill-button mask and gear 0, and builds the
   /// prelude, then launches the base Start without awaiting it. The Emo and Finger bundles
   /// download one after another. The prelude fade can finish before they do, so Text1_Routine
   /// polls for the Finger bundle instead of relying on this coroutine.
   /// </summary>
   protected override IEnumerator Start()
   {
       Global.isPauseButtonCanHit = false;
       TowerSkillButton.SetStatuss(new int[]{0, 1, 1, 1, 1, 1, 1, 1});
       Player.instance.SetGear(0);
       Prelude();
       base.StartCoroutine(base.Start());

       yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Emo"));

       yield return base.StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Finger"));
   }

    void Prelude()
    {
        // First copy: every child is hidden so only the root sprite shows.
        GameObject go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prelude", typeof(GameObject))) as GameObject;
        spritePrelude1 = go.GetComponent<PackedSprite>();
        foreach(Transform t in go.transform)
        {
            t.GetComponent<PackedSprite>().Hide(true);
        }

        // The second copy is moved onto the GUI layer under the UI root and keeps its child
        // visible as the prelude text.
        go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prelude", typeof(GameObject))) as GameObject;
        go.transform.parent = UIButtonManager.ubm.transform;
        StaticFunctions.ChangeLayersRecursively(go.transform, LayerMask.NameToLayer("GUI"));
        // If the prefab has several children, the last one visited becomes spritePreludeText.
        foreach(Transform t in go.transform)
        {
            spritePreludeText = t.GetComponent<PackedSprite>();
        }
        go.transform.localPosition = new Vector3(0, 0, -2);
        spritePrelude2 = go.GetComponent<PackedSprite>();
        

        // Both tweens start after the same 6 s delay. This one fades all prelude sprites from
        // alpha 1 to 0 over 2 s and then calls Text1. The 30 s tween scales the text, but Text1
        // stops every tween on this object, so it runs only about 2 s, reaching val ≈ 1 - 2/30 ≈
        // 0.93, a scale near 1.07.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 2.0f ,
                                                                            "delay", 6, 
                                                                            "easetype", "linear", 
                                                                            "onupdate", "ChangeColor1", 
                                                                            "oncomplete", "Text1"));

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 30f,
                                                                            "delay", 6, 
                                                                             "easetype", "linear",
                                                                             "onupdate", "ChangeColor2"));
    }

    void ChangeColor1(float val)
    {
        spritePrelude1.SetColor(new Color(1, 1, 1, val));
        spritePrelude2.SetColor(new Color(1, 1, 1, val));
       spritePreludeText.SetColor(new Color(1, 1, 1, val));
    }
    void ChangeColor2(float val)
    {
        // val runs from 1 to 0, so x and y scale grow from 1 to 2.
        spritePreludeText.transform.localScale = new Vector3(2 - val, 2 - val, 1);
    }

    #endregion

    protected override void Update()
    {
        base.Update();


        // 第3波 (4号出现)的时候再次暂停,等玩家完成一次操作并没死怪后下一波开始
        if (Director.isOneWaveOver && Global.monsterNumOnGrand == 0 && Director.isPreButtonStop)
        {
            // Wave 3 is the boss wave: instead of releasing the next wave, the goblin's victory
            // line starts the boss scene, once.
            if (Director.curWaveNum == 3) // 这时boss出现
            {
                if (!isBossAppear)
                {
                    isBossAppear = true;
                    GoblinSay_End();
                }
            }
            else if (!Director.instance.isShowPreButton) // 非boss波消失就出下波
            {
                // Clearing the stop flag releases the next wave once, and PreButtonAutoDisappear sets
                // it again if the new wave is 2; while the released wave's button counts down it stays set.
                Director.isPreButtonStop = false;
                StartCoroutine(PreButtonAutoDisappear());
            }
        }

        // 杀死4个怪,关于合体的说明
        if (Director.isOneWaveOver && diedMonsterNumber >= 4 && Director.curWaveNum == 2 && !isCombineTowerTip)
        {
            // Needs both wave 2 and at least four kills, so the combine tip comes only after part
            // of the wave has died.
            isCombineTowerTip = true;
            CombineTowerTip();
        }

        // 3波怪杀死后的说明
        if (Director.isOneWaveOver &&
             Global.monsterNumOnGrand == 0 &&
            Director.curWaveNum == 2 &&
            isYourSelf == false)
        {
            // Fires when wave 2 is over and the ground is empty, opening free placement through
            // YourSelf.
            isYourSelf = true;
            YourSelf();
        }
    }



    IEnumerator PreButtonAutoDisappear()
    {
        // The wave check below runs 0.1 s after the stop flag was cleared, so it sees curWaveNum
        // as it stands after that pause.
        yield return new WaitForSeconds(0.1f);
        Global.monsterNumOnGrand = Global.monsterNumOnGrand;

        if (Director.curWaveNum == 2)
        {
            Director.isPreButtonStop = true;
        }
    }

  
    /// <summary>
    /// 0级关卡结束,传送阵消失,开始说明.
    /// </summary>
    public void Text1()
    {
        // Destroying spritePrelude2's object also removes spritePreludeText, which is its child.
        Destroy(spritePrelude1.gameObject);
        Destroy(spritePrelude2.gameObject);


        // Stops the 30 s scaling tween still running on this object.
        iTween.Stop(gameObject);

        // Free cells are emptied here. They are refilled only in YourSelfDone and
        // AutoCreateTower_Routine, from PlaneGrid.freeListTest minus occupied cells.
        PlaneGrid.freeSpace.Clear();
        StartCoroutine(Text1_Routine());
    }

    /// <summary>
    /// 新手引导的整个过程 : 
    ///     出现紧急信息   =>
    ///     防御塔开发完成  =>
    ///     放防御塔 =>
    ///     放防御塔  =>
    ///     出现防御塔顶部的各个指示说明 =>
    ///     看左上角的开始按钮
    ///     出现新手BOSS
    ///     爱莫出现
    ///     出现警报,自动放塔
    ///     恭喜完成前期引导(注解说明)
    /// </summary>
    /// <returns></returns>
    IEnumerator Text1_Routine()
    {

        // Text1 can fire before Start's Finger download completes, so this waits in 0.1 s steps;
        // InitFinger and InitFrame come after it.
        while (! AssetBundleManager.IsLoaded("Guide/Finger"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        InitFinger();
        InitFrame();

        // Tapping this message calls Text2, which swaps only the text (isOnlyChangeText) in the
        // same masked box.
        MsgParameter mp = new MsgParameter();
        mp.delay = 1.2f;
        mp.isMask = true;
        mp.msg = "长官,敌人正在逼近中";
        mp.tapAction = Text2;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void Text2()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.2f;
        mp.isMask = true;
        mp.isOnlyChangeText = true;
        mp.msg = "防御塔已研发完毕,随时可以投入实战";
        mp.tapAction = GuideBuildTower;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void GuideBuildTower()
    {
         HideTextMessage();
        // Combining and selling stay blocked from here until YourSelf, so the three guided
        // placements cannot be sold or merged early.
        TouchManager.isLimitCombine = true;
        TouchManager.isLimitSell = true;
        StartCoroutine("BuildTowerTip");
    }

    /// <summary>
    /// 提示拖动建造防御塔
    /// </summary>
    /// <returns></returns>
    IEnumerator BuildTowerTip()
    {
        // 手指从11 => 17
        yield return new WaitForSeconds(0.2f);
        vecFingerStart = GetFingerStartPos(11);
        // The drag hint image sits 0.529 right of and 0.75 above the finger's start at cell 11.
        Vector3 vec = new Vector3(vecFingerStart.x + 0.529f, vecFingerStart.y + 0.75f, 0f);
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.1f;    
        mp.animName = "Guide/dragbuild";
        mp.tapAction = DestroySimpleImage;
        mp.isTimeScale = false;
        mp.position = vec;
        mp.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp));


        // This mask differs from the one set in Start only in its second entry.
        TowerSkillButton.SetStatuss(new int[]{0, 0, 1, 1, 1, 1, 1, 1});
        Player.instance.SetGear(0);
        StartCoroutine("FingerDrag", 17);
        // Placing the tower calls StepOver2. The chain runs StepOver2 → button press → Step3 (drag
        // to 24) → StepOver3 → button press → Step4 (drag to 25) → TopInfo, each handing over
        // through placeTowerAction or canPressAction.
        Global.placeTowerAction = StepOver2;
    }

    void StepOver2()
    {
        NoFinger();
        TowerSkillButton.canPressAction = Step3;
        Global.towerButtons[0].NextTower(); // 切换到第2种
    }


    void Step3()
    {
        vecFingerStart = GetFingerStartPos(11);
        StartCoroutine("FingerDrag", 24);
        Global.placeTowerAction = StepOver3;
    }

    void StepOver3()
    {
        NoFinger();
        TowerSkillButton.canPressAction = Step4;
        // Same hand-over as StepOver2: the next button press runs Step4 with the following tower
        // selected.
        Global.towerButtons[0].NextTower();
    }

    void Step4()
    {
        vecFingerStart = GetFingerStartPos(11);
        // preIndex must match the drag target, since CombineTower_Routine later taps this cell.
        preIndex = 25;

        StartCoroutine("FingerDrag", 25);
        Global.placeTowerAction = TopInfo;
    }

    void CombineTowerTip()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.2f;
        mp.msg = "该死的入侵者!尝尝我们的合体技术!";
        mp.tapAction = HideTextMessage;
        mp.isTimeScale = false;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));

        // Runs alongside the message: after 1 s the finger taps the third guided tower.
        StartCoroutine("CombineTower_Routine");
    }

    IEnumerator CombineTower_Routine()
    {
        yield return new WaitForSeconds(1.0f);
        FingerTap(preIndex, 0f);

        GameObject obj = null;
        // If a tower stands on preIndex it becomes the forced combine target; otherwise
        // objNewCombineTower keeps its value.
        if (Global.placedTower.TryGetValue(preIndex, out obj))
        {
            TouchManager.objNewCombineTower = obj;
        }

        preIndex = 25;
        // The next completed combine runs CombineTowerImage.
        Global.combineTowerAction = CombineTowerImage;
    }

    void CombineTowerImage()
    {

        // 合置完后让玩家自己放置
        HideTextMessage();
        NoFinger();
        TowerSkillButton.SetStatuss(new int[]{0, 1, 1, 1, 1, 1, 1, 1});


        StartCoroutine(CombineTowerImage_Routine());
    }

    IEnumerator CombineTowerImage_Routine()
    {
        yield return new WaitForSeconds(0.8f);
        // The unlock tip's close action is CloseCombineTowerImage, which restores the time scale
        // through StaticFunctions.BackTimeScale.
        TipManager.instance.CombineTowerUnlockWithAction("combine1to2", CloseCombineTowerImage);
    }

    void CloseCombineTowerImage()
    {
        StaticFunctions.BackTimeScale();
    }

    /// <summary>
    /// 让玩家自己把建好的塔合理放置
    /// </summary>
    void YourSelf()
    {

        // Clears the forced combine target and lifts the sell and combine limits set in
        // GuideBuildTower.
        TouchManager.objNewCombineTower = null;
        TouchManager.isLimitSell = false;
        TouchManager.isLimitCombine = false;

        MsgParameter mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.isMask = true;
        mp.msg = "长官,就像这样使用防御塔把敌人都消灭吧!";
        mp.tapAction = YourSelfDone;
        mp.isTimeScale = true;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void YourSelfDone()
    {

        HideTextMessage();
        TowerSkillButton.SetStatuss(new int[]{0, 0, 1, 1, 1, 1, 1, 1});
        Player.instance.SetGear(0);

        // Rebuilds the free cells from every cell of freeListTest that has no placed tower. For
        // example, with freeListTest {17, 24, 25, 30} and towers on 17, 24 and 25, only 30 becomes
        // free.
        PlaneGrid.freeSpace.Clear();
        foreach(int index in PlaneGrid.freeListTest)
        {
            if (! Global.placedTower.ContainsKey(index))
            {
                PlaneGrid.freeSpace.Add(index);
            }
        }
    }


    void TopInfo()
    {
        TowerSkillButton.SetStatuss(new int[]{0, 1, 1, 1, 1, 1, 1, 1});
        Player.instance.SetGear(0);

        NoFinger();
        Vector3 vec = Vector3.zero;

        float delay = 0.5f;

        // Four hint images appear together after 0.5 s. They sit under the first and second top
        // icons, above the monster end position and under the third top icon; the ones at top
        // icons get z = 1.
        vec = UIButtonManager.ubm.topIcons[0].position + new Vector3(0, -0.35f, 0);
        vec.z = 1;
        
        MsgParameter mp = new MsgParameter();
        mp.delay = delay;
        mp.animName = "Guide/gears";
        mp.isTimeScale = false;
        mp.position = vec;
        mp.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp));

        vec = UIButtonManager.ubm.topIcons[1].position + new Vector3(0.1f, -0.35f, 0);;
        vec.z = 1;
        
        MsgParameter mp2 = new MsgParameter();
        mp2.delay = delay;
        mp2.animName = "Guide/hp";
        mp2.isTimeScale = false;
        mp2.position = vec;
        mp2.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp2));


        vec = MyPath.monsterEndPosition[0];
        vec += new Vector3(0, 0.647f, 0);
        
        MsgParameter mp3 = new MsgParameter();
        mp3.delay = delay;
        mp3.animName = "Guide/notpass";
        mp3.isTimeScale = true;
        mp3.position = vec;
        mp3.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp3));

        vec = UIButtonManager.ubm.topIcons[2].position + new Vector3(0.118f, -0.35f, 0);;
        vec.z = 1;
        
        MsgParameter mp4 = new MsgParameter();
        mp4.delay = delay;
        mp4.animName = "Guide/waves";
        // Only this last image has a tap action, so tapping it moves on to StartButtonTip.
        mp4.tapAction = StartButtonTip;
        mp4.isTimeScale = true;
        mp4.position = vec;
        mp4.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp4));
    }

    void StartButtonTip()
    {
        StartCoroutine(StartButtonTip_Routine());
    }

    IEnumerator StartButtonTip_Routine()
    {
        // Removes the TopInfo images before the pre-wave button is created.
        DestroySimpleImage();

        Director.instance.CreatePreButtonAfterGuideHero(); 

        // PreButtonAction is handed to Director as preButtonAppearAction2 and removes the start
        // image and the finger arrow.
        Director.preButtonAppearAction2 = PreButtonAction;
        // The button may not exist yet, so this polls every 0.2 s until Director lists one.
        while (Director.instance.preButtons.Count == 0)
        {
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.5f);
        // Holds the waves; Update clears the flag once a wave is over, the ground is empty and the
        // button is gone.
        Director.isPreButtonStop = true;
        Vector3 vec = Director.instance.preButtons[0].transform.position;
        Vector3 vec1 = vec + new Vector3(0.48f, -0.6f, 0);
        vec1.z = 1;
        
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.1f;
        mp.animName = "Guide/start";
        // No tap action: the image stays until PreButtonAction calls DestroySimpleImage.
        mp.tapAction = null;
        mp.isTimeScale = false;
        mp.position = vec1;
        mp.isUICamera = true;

        StartCoroutine(ShowSimpleImage(mp));
        Vector3 posa = Director.instance.preButtons[0].transform.position + new Vector3(0.19f, -0.19f, -0.8f);
        StartCoroutine(FingerTap2(posa, 0.1f,  UIButtonManager.ubm.transform, "GUI"));
    }

    void PreButtonAction()
    {
        DestroySimpleImage();
        HideArrow();
        UnloadArrow();
    }


    /// <summary>
    /// 我方胜利后4号的最初说词.
    /// </summary>
    public void GoblinSay_End()
    {

        Debug.Log("GoblinSay_End");
        TowerSkillButton.SetStatuss(new int[]{0, 1, 1, 1, 1, 1, 1, 1});
        Player.instance.SetGear(0);

        MsgParameter mp = new MsgParameter();
        mp.delay = 1.5f;
        mp.isMask = true;
        mp.msg = "长官,敌人已尽数消灭!我们胜利了!";
        // Tapping goes to EMoSay1, the first line spoken with the "monster" board at the _emo
        // position.
        mp.tapAction = EMoSay1;
        mp.isTimeScale = true;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));

    }

    void EMoSay1()
    {
        HideTextMessage();
      

        MsgParameter mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.boardAnimName = "monster";
        mp.isMask = true;
        mp.msg = "胜利?太天真了!";
        mp.tapAction = BossAppear;
        mp.isTimeScale = true;
        mp.position = textMessagePosition_emo;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }


    void BossAppear()
    {
        HideTextMessage();
        PlaneGrid.freeSpace.Clear();

        // All eight monsters share z = -0.2.
        float zzz = -2 / 10f;

        // Eight entries fill objBosss, whose length is 8; another entry would index past the
        // array.
        Dictionary<string, Vector3> dic = new Dictionary<string, Vector3>
        {
            {"1_TuFu",        new Vector3(-2f,       11.4f,      zzz)},
            {"1_DaShaGuai",   new Vector3(-0.88f,    10.08f,     zzz)},
            {"1_DaXueGuai",   new Vector3(1.11f,     10.08f,     zzz)},
            {"1_JiaoHuang",   new Vector3(2.07f,     11.4f,      zzz)},
            {"1_LieHu",       new Vector3(-1.08f,    12.22f,     zzz)},
            {"1_KuLouWang",   new Vector3(1.27f,     12.22f,     zzz)},
            {"1_NvYao",       new Vector3(0.13f,     8.81f,      zzz)},
            {"1_HuoEMo",      new Vector3(0.07f,     11.26f,     zzz)},
        };

        int index = 0;
        MonsterOne mo;
        foreach(KeyValuePair<string, Vector3> kvp in dic)
        {
            // Each monster is created at the origin and then moved to its listed position.
            mo = Director.instance.CreateMonster(kvp.Key, Vector3.zero);

            // Only 1_NvYao is kept in moNvYao and given its two particle effects.
            if (kvp.Key == "1_NvYao")
            {
                moNvYao = mo;
                moNvYao.LoadMonsterParticle("NvYaoParticle");
                moNvYao.LoadMonsterParticle("DownEffectParticle");
            }

            mo._transform.position = kvp.Value;
            objBosss[index++] = mo.gameObject;
        }

        StartCoroutine(ShakeCamera());
    }
    /// <summary>
    /// BOSS到来前的特效
    /// </summary>
    /// <returns></returns>
    IEnumerator ShakeCamera()
    {
        // The blast effect bundle must be loaded before FireBalls instantiates it.
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero2_5_skill3_hit"));

        // FireBalls and DestroyTowers run concurrently. BossDown starts 2 s after they begin,
        // whether or not DestroyTowers has finished.
        StartCoroutine(FireBalls());
        StartCoroutine(DestroyTowers());
        yield return new WaitForSeconds(2.0f);

        BossDown();
    }

    IEnumerator FireBalls()
    {
        int gridCount = PlaneGrid.columnCount * PlaneGrid.rowCount;
        int i = 0;
        // Seven blasts 0.2 s apart take about 1.4 s, each with a sound and a camera shake.
        while(i < 7)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero2_5_skill2_hit"), 0.5f);
            GameObject go = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero2_5_skill3_hit") as GameObject;
            // The int overload of Random.Range excludes its upper bound, so cells 1 to gridCount -
            // 1 can be hit and cell 0 never is.
            go.transform.position = PlaneGrid.gridPos[Random.Range(1, gridCount)] + new Vector3(0, 0, -1);
            Global.instance.ShakeCamera(false);
            yield return new WaitForSeconds(0.2f);

            i ++;
        }

    }

    IEnumerator DestroyTowers()
    {
        UIButtonManager.ubm.HideSellButton();
        // Keys are copied first so towers can be destroyed while looping, and ContainsKey skips
        // any key already gone.
        int[] keys = new int[Global.placedTower.Count];
        Global.placedTower.Keys.CopyTo(keys, 0);
        foreach(int key in keys)
        {
            if (Global.placedTower.ContainsKey(key))
            {
                Global.instance.DestroyTower(key, Global.placedTower[key], false); 
            }

            // freeSpace is cleared again after each removal, one tower every 0.2 s.
            PlaneGrid.freeSpace.Clear();
            yield return new WaitForSeconds(0.2f);
        }
    }


    /// <summary>
    /// Boss群下落.
    /// </summary>
    void BossDown()
    {
        HideTextMessage();
        int length = objBosss.Length;
        for(int i = 0; i < length; i++)
        {
            // Each monster drops 10 units in 0.3 s, starting i × 0.2 s in. The last one gets an
            // extra 0.7 s and calls EMoSay2 instead of DownShakeCamera. With 8 monsters the delays
            // are 0, 0.2 … 1.2 and then 1.4 + 0.7 = 2.1 s, so the speech starts about 2.4 s in.
            // oncompletetarget sends both callbacks to this object, not the monster.
            string action = i == length - 1 ? "EMoSay2" : "DownShakeCamera";
            float delay = i == length - 1 ? i * 0.2f + 0.7f : i * 0.2f ;
            iTween.MoveTo(objBosss[i], iTween.Hash("y", objBosss[i].transform.position.y - 10,
                                                                            "time",  0.3f,
                                                                             "delay", delay,
                                                                            "easetype", "linear",
                                                                             "oncomplete", action,
                                                                             "oncompletetarget", gameObject));
        }
    }

    void DownShakeCamera()
    {
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("heroin"), 1.0f);
        Global.instance.ShakeCamera(false);
    }


    void EMoSay2()
    {
        // The last landing gets the same sound and shake as the others before the speech.
        DownShakeCamera();
        MsgParameter mp = new MsgParameter();
        mp.delay = 1.0f;
        mp.boardAnimName = "monster";
        mp.isMask = true;
        mp.msg = "愚蠢的地精,一堆破铜烂铁就想阻挠我的大军!?";
        mp.tapAction = EMoSay3;
        mp.isTimeScale = true;
        mp.position = textMessagePosition_emo;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void EMoSay3()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.2f;
        mp.isMask = true;
        mp.boardAnimName = "monster";
        mp.isOnlyChangeText = true;
        mp.msg = "我要烧尽这片大地上的一切!";
        mp.tapAction = EMoSay4;
        mp.isTimeScale = true;
        mp.position = textMessagePosition_emo;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void EMoSay4()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.2f;
        mp.isMask = true;
        mp.boardAnimName = "monster";
        mp.isOnlyChangeText = true;
        mp.msg = "世界将会臣服于我,而你们,就将化为灰烬!";
        mp.tapAction = BossDisAppear;
        mp.isTimeScale = true;
        mp.position = textMessagePosition_emo;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }


    void BossDisAppear()
    {
        HideTextMessage();
        StartCoroutine(BossDisAppear_Routine());
    }

    IEnumerator BossDisAppear_Routine()
    {
        yield return new WaitForSeconds(0.2f);

        moNvYao.monsterSprite.PlayAnim("NvYao_shifa");
        Player.instance.SetGear(-Data.gear);
        // The 1 s wait lets the NvYao_shifa animation play before NvYaoForGuide runs.
        yield return new WaitForSeconds(1.0f);
        moNvYao.NvYaoForGuide();

        // Every boss object, moNvYao's included, is destroyed after its guide action.
        foreach(GameObject go in objBosss)
        {
            Destroy(go);
        }


        // Releases the held wave. PreButtonAutoDisappear sets the flag again only if the wave
        // number is then 2.
        Director.isPreButtonStop = false;

        StartCoroutine(PreButtonAutoDisappear());


        // FreeTime waits 4 s before the emergency-defence warning.
        StartCoroutine(FreeTime());
    }


    IEnumerator FreeTime()
    {
        yield return new WaitForSeconds(4.0f);
        MsgParameter mp = new MsgParameter();
        mp.delay = 1.0f;
        mp.isMask = true;
        mp.msg = "不好,敌人实在太多了,启动紧急防御措施!";
        mp.tapAction = AutoCreateTower;
        mp.isTimeScale = true;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void AutoCreateTower()
    {
        TouchManager.isLimitSell = true;
        // Towers cannot attack until every automatic placement and combine is done, and selling is
        // blocked again.
        Global.isTowerCanAttack = false;
        HideTextMessage();
        StartCoroutine(AutoCreateTower_Routine());
    }


    IEnumerator AutoCreateTower_Routine()
    {
        // Eighteen placements at 0.1 s each take 1.8 s, and 0.8 s more pass before combining.
        int len = towerGridIndexs.Length;
        for(int i = 0; i < len; i++)
        {
            yield return new WaitForSeconds(0.1f);
            Global.instance.DisposeTowerDown(towerGridIndexs[i], towerIDs[i]);    
        }
        yield return new WaitForSeconds(0.8f);
        // i = 2, 5, 8, 11, 14, 17 picks the third cell of each run of three; branch = i % 2 + 1
        // gives 1, 2, 1, 2, 1, 2.
        for(int i = 2; i < len; i += 3)
        {
            yield return new WaitForSeconds(0.3f);
            
            GameObject obj = Global.placedTower[towerGridIndexs[i]];
            TowerManager2 tm2 = obj.GetComponent<TowerManager2>();
            tm2.branch = i % 2 + 1 ;
            tm2.NewCombine2_Routine();
        }

        // Afterwards attacks resume, the tutorial button mask and gear 0 apply, and free cells are
        // rebuilt as in YourSelfDone.
        Global.isTowerCanAttack = true;
        TowerSkillButton.SetStatuss(new int[]{0, 0, 1, 1, 1, 1, 1, 1});
        Player.instance.SetGear(0);
        PlaneGrid.freeSpace.Clear();
        foreach(int index in PlaneGrid.freeListTest)
        {
            if (! Global.placedTower.ContainsKey(index))
            {
                PlaneGrid.freeSpace.Add(index);
            }
        }
    }


    /// <summary>
    /// Starts the closing messages. Nothing in this class calls it, so it is entered from outside
    /// through the public method.
    /// </summary>
    public void Victory()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 2.0f;
        mp.isMask = true;
        mp.msg = "呼,好险!幸亏我们还留了一手.";
        mp.tapAction = Victory2;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    public void Victory2()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.isMask = true;
        mp.isOnlyChangeText = true;
        mp.msg = "返回基地准备下一步作战计划吧";
        mp.tapAction = Victory3;
        mp.position = textMessagePosition;
        mp.isUICamera = true;

        StartCoroutine(ShowTextMessageRoutine(mp));
    }

    void Victory3()
    {
        // Unloads the message box, lifts the touch limits and marks level 0's guide done through
        // GuideManager.isSetLevel0 and the saved "level0" state.
        HideTextMessage();
        UnloadTextMessage();

        TouchManager.isLimitCombine = false;
        TouchManager.isLimitSell = false;
        GuideManager.isSetLevel0 = true;
        
        GuideManager.self.SaveGuideState("level0");
    }


    void OnDisable()
    {
        // GuideManager.EndLevel0 runs whenever this component is disabled, whether or not Victory3
        // was reached.
        GuideManager.self.EndLevel0();
    }
}
