/*
 * Drives the challenge screen: a scrolling list of level bars, a prop info panel and the start,
 * sweep and rank buttons. It also provides static helpers that turn best waves into levels and
 * level indexes into server level ids. Clicks on list items go through slidePlane.slideActionDic
 * to the handlers here, while Update handles the fixed buttons by the name of the hit object.
 * Choosing start or sweep stores ChallengeNet.BeginChallenge or ChallengeNet.SkipChallenge, which
 * StartChallenge later calls with nowSelectLevel. ChallengeNet calls LoadChallengeLevel after a
 * successful reply to hand static settings to the Level scene.
 */
using UnityEngine;
using System.Collections;
using MiniJSON2;
using System;
using System.Collections.Generic;

/// <summary>
/// Orders friend cards by ascending gameUserInfo.hireWaitTime.
/// </summary>
public class HireWaitTimeComPare : IComparer<FriendCardInfo>
{
    public int Compare(FriendCardInfo infoA, FriendCardInfo infoB)
    {
        return infoA.gameUserInfo.hireWaitTime.CompareTo(infoB.gameUserInfo.hireWaitTime);
    }
}

public class ChallengePlane : MainPlaneManager
{
    /// <summary>
    /// Used both as the number of waves per level (a divisor) and as the level cap.
    /// </summary>
    public const int MAX_LEVEL = 10;
    /// <summary>
    /// The sweep button is shown only when the selected level's best wave is at least this.
    /// </summary>
    const int SWEEP_WAVE = 20;
    /// <summary>
    /// Base text id; the prop text for bar i is WORD_EXPLAIN_ID + i.
    /// </summary>
    public const int WORD_EXPLAIN_ID = 310; //弹出文字说明
    public const int SWEEP_TAKE_PHY = 20;  //扫荡一次消耗的体力
    public static ChallengePlane self;

    public GameObject rankPlaneObj;   // 排行榜界面
    public GameObject challengePlaneObj;  //  挑战界面
    public GameObject levelDetailPlanePrefabObj;
    public GameObject rankBtnObj;
    public GameObject startChallengeBtnObj;
    public GameObject sweepBtnObj;
    public GameObject propPlaneObj;
    public PackedSprite propPs;
    public TextMesh propNameTm;
    public TextMesh propExplainTm;
    public NumControlText propLvNt;
    public SlidePlane slidePlane;
    public ChallengePropName propName;
    /// <summary>
    /// -1 means no bar is selected; otherwise it is the level index passed to the challenge
    /// requests.
    /// </summary>
    public static int nowSelectLevel = -1;

    GameObject[] slideObjArr;
    static Action<int> startChallengeAction;
    /// <summary>
    /// Unlike startChallengeAction, this is static, so StartChallenge can run without an instance.
    /// </summary>
    static Dictionary<string, int> valueTable;

    void Test()
    {
        string txt = "{\"Chl_wave\":[120,126850,100,0,99,0,90,0,45,0,10,0,5,0,30,0]}";
        ChallengeNet.ResolveChallengeInfo(new JSON { serialized = txt });
    }

    protected override void Start()
    {
        self = this;
        base.Start();
        nowSelectLevel = -1;
        ChallengeNet.employFriendInfo = null;
        // The challenge plane is active while InitSlidePlane runs; afterwards it and the prop
        // panel start hidden.
        challengePlaneObj.SetActive(true);
        InitSlidePlane();
        challengePlaneObj.SetActive(false);
        propPlaneObj.SetActive(false);
        Data.isChallengeMode = true;
    }

    protected override void Update()
    {
        // No clicks are handled while touch is blocked or the list is being dragged.
        if (!TouchControl() || slidePlane.HasDragNow()) return;

        // The fixed buttons are ignored while a LevelDetailPlane is open.
        if (Input.GetButtonUp("Fire1") && LevelDetailPlane.self == null)
        {
            switch (PlaneManager.hit.transform.name)
            {
                case "btn_Rank":
                    PlayAudio(clickAudioClip);
                    // Here CloseMainPlane only switches back to the rank plane.
                    CloseMainPlane();
                    break;

                case "btn_StartChallenge":
                    PlayAudio(clickAudioClip);
                    // Below 10 physical power, a purchase prompt opens instead of the hire step;
                    // sweep has no such check here.
                    if (PhysicalPowerNet.PhysicalPower < 10)
                    {
                        PlaneManager.boxPlane.OpenSelectPlane(10, PhysicalPowerNet.BuyPhysicalPower, null, Data.PhyBuyNum);
                    }
                    else
                    {
                        ShowHirePlane(false);
                    }
                    break;

                case "btn_Sweep":
                    PlayAudio(clickAudioClip);
                    ShowHirePlane(true);
                    break;
            }
        }
    }

    void InitSlidePlane()
    {
        nowSelectLevel = -1;
        slidePlane.isOptimization = false;
        // One slide item per ChallengeInfo level entry, three visible at once; the returned items
        // are indexed by level index in slideObjArr.
        slidePlane.instantiateNum = ChallengeInfo.info.levelInfo.Length;
        slidePlane.maxShowNum = 3;
        slidePlane.yRate = -1.05f;

        slidePlane.slideActionDic = new Dictionary<string, Action<GameObject>>();
        slidePlane.slideActionDic.Add("btn_ChallengeBar", ChallengeClickEvent);
        slidePlane.slideActionDic.Add("btn_Prop", PropClickEvent);
        slidePlane.slideActionDic.Add("btn_ClosePropPlane", ClosePropPlaneEvent);

        slidePlane.showSlideObj = ShowNewSlideObj;
        slideObjArr = slidePlane.InitSlidePlane();
    }

    void ClosePropPlaneEvent(GameObject clickObj)
    {
        propPlaneObj.SetActive(false);
        // Re-enables the drag that PropClickEvent turned off.
        slidePlane.SetDragStatus(true);
    }

    public static void UpdateChallengeBar()
    {
        // A no-op when the screen is not open or the list is not built yet.
        if (self != null && self.slideObjArr != null)
        {
            foreach (GameObject slideObj in self.slideObjArr)
            {
                slideObj.GetComponent<ChallengeBox>().UpdateBarInfo();
            }
        }
    }

    //挑战界面点击事件
    void ChallengeClickEvent(GameObject clickObj)
    {
        ChallengeBox challengeBox = clickObj.GetComponent<ChallengeBox>();
        // Collapses the sweep panel of the bar that was selected before, when a different bar is
        // clicked.
        if (nowSelectLevel != -1 && challengeBox.GetIndex() != nowSelectLevel)
        {
            slideObjArr[nowSelectLevel].GetComponent<ChallengeBox>().SetSweepPlane(false);
        }
        if (challengeBox.IsLock())
        {
            startChallengeBtnObj.SetActive(false);
            sweepBtnObj.SetActive(false);
        }
        else
        {
            PlayAudio(clickAudioClip);
            challengeBox.ClickChallengeBar();
        }
        // Read after ClickChallengeBar has run, so the rank button reflects the selection that
        // call leaves.
        rankBtnObj.SetActive(nowSelectLevel == -1);
    }

    //显示滑动对象
    void ShowNewSlideObj(GameObject obj, int index)
    {
        ChallengeBox newChallengeBox = obj.GetComponent<ChallengeBox>();
        newChallengeBox.SetChallengeBoxInfo(index);
    }

    //道具界面点击事件
    void PropClickEvent(GameObject clickObj)
    {
        PlayAudio(clickAudioClip);
        slidePlane.SetDragStatus(false);
        ChallengeBox challengeBox = clickObj.transform.parent.GetComponent<ChallengeBox>();
        int boxIndex = challengeBox.GetIndex();
        // Best normal wave 45 gives 45/10 + 1 = 5, shown as 50; wave 120 gives 13, capped to 10
        // and shown as 100.
        int maxLevel = (ChallengeNet.highWave[boxIndex] / MAX_LEVEL) + 1;
        if(maxLevel > MAX_LEVEL) maxLevel = MAX_LEVEL;
        maxLevel *= MAX_LEVEL;
        int lv = challengeBox.GetLv();
        // The displayed level is capped at 9 so it stays a usable index into
        // ChallengeInfo.info.prop.
        if (lv >= MAX_LEVEL) lv = MAX_LEVEL - 1;
        propName = (ChallengePropName)(boxIndex);
        propExplainTm.text = GlobalTextInfo.GetGlobalText(320, maxLevel) + GlobalTextInfo.GetGlobalText(WORD_EXPLAIN_ID + boxIndex, ChallengeInfo.info.prop[lv].propertyValue);
        propNameTm.text = GlobalTextInfo.GetGlobalText(330 + boxIndex);
        propPlaneObj.SetActive(true);
        propPs.PlayAnim(boxIndex);
        // The shown level is one-based: table level 9 shows as 10, and the clamp keeps it at 10 or
        // below.
        lv = Mathf.Clamp(lv += 1, 0, MAX_LEVEL);
        propLvNt.SetNum(lv);
    }

    public void ClickMapInfo(int index)
    {
        bool isHaveSelectBar = nowSelectLevel != -1;
        if (isHaveSelectBar)
        {
            // Uses the array for the current mode. With a best wave of 20 or more, sweep appears
            // and the start button moves to x = -1; otherwise start sits at x = 0.
            bool isCanSwip = ChallengeNet.highWaveArr[index] >= SWEEP_WAVE;
            sweepBtnObj.SetActive(isCanSwip);
            Vector3 pos = startChallengeBtnObj.transform.localPosition;
            pos.x = isCanSwip ? -1 : 0;
            startChallengeBtnObj.transform.localPosition = pos;
            startChallengeBtnObj.SetActive(true);
        }
        else
        {
            startChallengeBtnObj.SetActive(false);
            sweepBtnObj.SetActive(false);
        }
    }

    void ShowHirePlane(bool isSweep)
    {
        if (isSweep)
        {
            // Only the action is chosen here; it runs later through StartChallenge.
            startChallengeAction = ChallengeNet.SkipChallenge;
        }
        else
        {
            startChallengeAction = ChallengeNet.BeginChallenge;
        }

        if (ChallengeNet.challengeKind == ChallengeKind.NORMAL)
        {
            // Normal mode shows the detail plane for the unsigned id of the selected level, for
            // example 2011 for index 1; hell mode enters directly.
            SelectLevel.li = SelectLevel.GetLevelInfoByID((nowSelectLevel + 1) * 1000 + 11, false);
            PlaneHandle.InstantiatePlane(levelDetailPlanePrefabObj, false, null);
        }
        else
        {
            LevelButton.EnterLevel();
        }
        RankPlane.self.CloseThisPlane();
    }

    /// <summary>
    /// ShowHirePlane must run first, because startChallengeAction is null until it does.
    /// </summary>
    public static void StartChallenge()
    {
        startChallengeAction(nowSelectLevel);
    }

    static int GetIndex(int index)
    {
        return GetIndex(index, 0);
    }

    static int GetIndex(int index, int highWaveOffset)
    {
        int index2 = GetHighWaveLevel(ChallengeNet.highWave[index] + highWaveOffset);
        int challengeMaxLv = 9;
        if (index2 > challengeMaxLv) index2 = challengeMaxLv;
        return index2;
    }

    /// <summary>
    /// Best normal wave divided by 10, capped at 10: wave 45 gives 4 and wave 120 gives 10.
    /// </summary>
    public static int GetStoreLevel(ChallengePropName stoneName)
    {
        int index = (int)stoneName;
        int lv = ChallengeNet.highWave[index] / MAX_LEVEL; 
        if (lv >= MAX_LEVEL) lv = MAX_LEVEL;
        return lv;
    }

    /// <summary>
    /// One below wave/10, clamped to 0–10: 45 gives 3, 5 gives 0 and 200 gives 10.
    /// </summary>
    public static int GetHighWaveLevel(int highWave)
    {
        int lv = highWave / MAX_LEVEL;
        lv--;
        if (lv < 0) lv = 0;
        if (lv > MAX_LEVEL) lv = MAX_LEVEL;
        return lv;
    }

    protected override void SetCollectNumParent()
    {
        challengePlaneObj.transform.parent = transform;
    }

    protected override void CloseMainPlane(params Action[] overFunction)
    {
        rankPlaneObj.SetActive(true);
        challengePlaneObj.SetActive(false);
    }

    public static int GetLevelId(int levelIndex, bool isSign)
    {
        int levelSign = 1;
        if (isSign)
        {
            levelSign = ChallengeNet.challengeKind == ChallengeKind.NORMAL ? 1 : -1;
        }
        // Level index 0 gives 1011; with isSign set in hell mode, it gives -1011.
        return ((levelIndex + 1) * 1000 + 11) * levelSign;
    }

    public static void LoadChallengeLevel(bool isSkip, int point, int startWave, int gear)
    {
        // A cull mask of 0 hides everything on the camera while the next scene loads.
        Camera.mainCamera.cullingMask = 0;
        // These static fields carry the run settings into the Level scene.
        ChallengeNet.addGear = gear;
        ChallengeNet.isSkip = isSkip;
        ChallengeNet.monsterPoint = point; 
        Director.curWaveNum = startWave;
        // The unsigned id plus LevelPlane.isHellMode pick the level info, so the challengeKind
        // setter must already have set that flag.
        int levelId = GetLevelId(nowSelectLevel, false);
        SelectLevel.li = SelectLevel.GetLevelInfoByID(levelId, LevelPlane.isHellMode);
        // self is null when this is called with no challenge screen open, and then the panel
        // cleanup is skipped.
        if (self != null)
        {
            self.CollectNumobj();
            RankPlane.self.CollectNumobj();
            RankPlane.self.UnLoadTexture();
            RankPlane.self.ClearPeopleData();
        }
        Loading.LoadLevelAsync("Level");
    }
}
