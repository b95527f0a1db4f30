/*
 * Runs one menu screen that switches between a skill view and a per-gunner equipment view, both
 * driven by touch-release hits read in Update. showPlane picks the view and detailPlane picks the
 * gunner sub-panel. Both are static, so Start reopens whatever view was last selected. Init
 * toggles the view objects and hands off either to the skill slide list with its slot bar, or to
 * ShowGunnerPlane, which rebuilds gunnerSlidePlane through InitGunnerSlidePlane and
 * GetShowEquipInfoArr. Network results come back through the static self reference in
 * ExchangeSuccess, SellSuccessEvent and UpdateGunnerPlane. Pending equipment edits are committed
 * by SaveGunnerChange before each detail switch and again on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StrengPlane : MainPlaneManager
{
    public const int MAX_BAR_NUM = 5;

    /// <summary>
    /// Set in Start; the static callbacks check it for null before touching the instance, so they
    /// do nothing when no screen exists.
    /// </summary>
    public static StrengPlane self;

    public PackedSprite infoPs;
    public PackedSprite suitPs;
    public PackedSprite gunnerPlaneBoxPs;
    public PackedSprite gunnerPs;
    public PackedSprite[] selectBoxPsArr;
    public PackedSprite[] equipIconPsArr;
    public PackedSprite[] gunnerSelectBoxPsArr;
    public PackedSprite[] triggerSelectPsArr;

    public GnomeBox[] gnomeBoxArr;

    public GameObject[] selectRemoveObjArr;
    public GameObject[] arrowObjArr;
    public GameObject[] equipStar1ObjArr;
    public GameObject[] equipStar2ObjArr;
    public GameObject[] equipStar3ObjArr;
    public GameObject skillPlaneObj;
    public GameObject gunnerPlaneObj;
    public GameObject gnomePlaneObj;
    public GameObject gunnerEquipPlaneObj;
    public GameObject bagObj;
    public GameObject strengTriggerObj;
    public GameObject partManObj;
    public GameObject sellBtnObj;

    public TextMesh sellGoldTm;
    public TextMesh[] gunnerPropertyTmArr;
    public TextMesh[] gunnerSuitPropertyTmArr;
    public TextMesh[] equipLvTmArr;
    public TextMesh[] fragNumTmArr;
    public TextMesh[] gunnerFragNumTmArr;
    public TextMesh[] towerLockTmArr;

    public SlidePlane slidePlane;
    public SlidePlane gunnerSlidePlane;

    public AudioClip sou_SkillEquip;
    public AudioClip strengSuccessClip;
    public AudioClip sellClip;

    /// <summary>
    /// Static, so the chosen sub-panel survives closing and reopening; CloseMainPlane resets it to
    /// GUNNER, and a gunner selection also resets it before Init.
    /// </summary>
    public static GunnerDetailPlane detailPlane;
    /// <summary>
    /// Static and passed to Init from Start, so the screen reopens on the last view chosen.
    /// </summary>
    public static ShowPlane showPlane;
    public static int nowBigLevel;
    public static int nowSmallLevel;

    /// <summary>
    /// Holds the boxes of whichever slide plane was built last: StrengBox objects in the skill
    /// view, GunnerBox objects in the gunner view. UpdatePropertyInfo, SkillEquipRemove and
    /// ExchangeSuccess fetch the component type that matches the current view.
    /// </summary>
    private GameObject[] slideBoxObjArr;
    /// <summary>
    /// Parallel to the gunner slide boxes; ShowGunnerSlideObj reads entry index for the box at that
    /// index.
    /// </summary>
    private GunnerEquipInfo[] slideEquipInfoArr;
    /// <summary>
    /// Set from the tapped slot's name index when the EQUIP sub-panel opens; equipIndex exposes it
    /// as the slot number used by SetEquip and the EQUIP filter.
    /// </summary>
    private GunnerEquipKind changeEquipKind;
    /// <summary>
    /// In STRENG, 0 lists the current gunner's equipped items and any other value lists unequipped
    /// non-skill bag items; GUNNER and EXCHSNGE reset it to 0.
    /// </summary>
    private int triggerSelectIndex;

    /// <summary>
    /// Static lists filled by InitSkillPropertyPos; every call appends four more arrays, and
    /// GetPropertyPos reads by position from the front.
    /// </summary>
    private static List<Vector3[]> sumPosList = new List<Vector3[]>();
    private static List<Vector3[]> addPosList = new List<Vector3[]>();

    /// <summary>
    /// Maps ShowPlane to a zero-based gunner index: TOWER1_PLANE (1) gives 0 and GUNNER_PLANE (4)
    /// gives 3. SKILL_PLANE would give -1, so it is read only in gunner paths.
    /// </summary>
    public static int gunnerIndex
    {
        get { return (int)showPlane - 1; }
    }

    public int equipIndex
    {
        get { return (int)changeEquipKind; }
    }

    /// <summary>
    /// Feeds a fixed serialized payload to StrengNet.ResolveStrengInfo; Start calls it only when
    /// the loaded scene is "Start".
    /// </summary>
    private void Test()
    {
        StrengNet.ResolveStrengInfo(new MiniJSON2.JSON() { serialized = "{\"Skill_equiped\":\"123\",\"Skill_level\":[13,8,3,2,6],\"Streng_time\":[0,0],\"Tower_level\":{\"401\":[9,2,3,2,5],\"402\":[1,1,1,1,1],\"403\":[1,1,1,1,1]}}" });
    }

    protected override void Start()
    {
        // When the scene is "Start", fixture gunner and streng data are loaded first, so the Init
        // below has data to read.
        if (Application.loadedLevelName == "Start")
        {
            GunnerNet.Test();
            Test();
        }

        // Assigned before anything else runs, so the static callbacks can reach this instance from
        // the moment the screen starts.
        self = this;
        base.Start();

        // x carries the big level and y the small level; both are truncated to int for the static
        // fields.
        Vector2 levelInfo = StaticFunctions.GetNowLevelInfo();
        nowBigLevel = (int)levelInfo.x;
        nowSmallLevel = (int)levelInfo.y;

        Init(showPlane);
    }

    protected override void Update()
    {
        base.Update();

        // While touch is disabled, base.Update still runs but no click is handled.
        if (!PlaneManager.isCanTouch)
        {
            return;
        }

        // A click counts only on release of Fire1 over a hit object while neither slide plane is
        // dragging, so a drag that ends over a button is not taken as a tap.
        if (Input.GetButtonUp("Fire1") && PlaneManager.hit.transform != null && !slidePlane.HasDragNow() && !gunnerSlidePlane.HasDragNow())
        {
            string hitName = PlaneManager.hit.transform.name;
            switch (hitName)
            {
                case "btn_Bag":
                    ShowGunnerPlane(GunnerDetailPlane.BAG, true);
                    break;
                case "btn_GunnerBar":
                    ShowGunnerPlane(GunnerDetailPlane.GUNNER, true);
                    break;
                case "btn_StrengBar":
                    ShowGunnerPlane(GunnerDetailPlane.STRENG, true);
                    break;
                case "btn_ExchangBar":
                    ShowGunnerPlane(GunnerDetailPlane.EXCHSNGE, true);
                    break;
                case "btn_Sell":
                    // Items queued for sale go through FourStarTips, which may ask for
                    // confirmation with word id 30 before selling; an empty queue just returns to
                    // the GUNNER panel.
                    if (GunnerNet.sellEquipList.Count > 0)
                    {
                        FourStarTips(GunnerNet.sellEquipList.ToArray(), SellEquipInfo, 30);
                    }
                    else
                    {
                        ShowGunnerPlane(GunnerDetailPlane.GUNNER, true);
                    }
                    break;
                default:
                    if (hitName.Contains("btn_SelectBox"))
                    {
                        // The index comes from the hit name. In the skill view, tapping a slot
                        // unequips that skill. Otherwise it selects a gunner: index 0 maps to
                        // ShowPlane 1 (TOWER1_PLANE), and detailPlane is reset so the gunner opens
                        // on its info panel.
                        int index = PlaneManager.GetNameIndex(hitName);
                        if (showPlane == ShowPlane.SKILL_PLANE)
                        {
                            SkillEquipRemove(index);
                        }
                        else
                        {
                            PlayAudio(clickAudioClip);
                            detailPlane = GunnerDetailPlane.GUNNER;
                            Init((ShowPlane)(index + 1));
                        }
                    }
                    else if (hitName.Contains("btn_Gnome"))
                    {
                        PlayAudio(clickAudioClip);
                        int index = PlaneManager.GetNameIndex(hitName);
                        // Each gnome box is told its own array index.
                        gnomeBoxArr[index].ClickBox(index);
                    }
                    else if (hitName.Contains("btn_EquipObj"))
                    {
                        // ShowGunnerPlane's EQUIP case rereads PlaneManager.hit to learn which
                        // slot was tapped, so this path depends on the hit still being current.
                        ShowGunnerPlane(GunnerDetailPlane.EQUIP, true);
                    }
                    else if (hitName.Contains("btn_TriggerSelect"))
                    {
                        // Stores the chosen filter, updates the highlight, then rebuilds the
                        // current sub-panel so the list reflects the new filter.
                        triggerSelectIndex = PlaneManager.GetNameIndex(hitName);
                        UpdateTriggerSelectPs();
                        ShowGunnerPlane(detailPlane, true);
                    }
                    break;
            }
        }
    }

    protected override void SetBaseInfo()
    {
        base.SetBaseInfo();
        // Adds fragment counts to the base info refresh.
        SetEquipFragInfo(fragNumTmArr);
    }

    /// <summary>
    /// The skill view gets property positions, a fixed five-box slide list and gnome boxes. A
    /// gunner view loads textures and redraws its panel without sound. InitBox runs last in both
    /// cases to set the slot bar for the new view.
    /// </summary>
    private void Init(ShowPlane _showPlane)
    {
        showPlane = _showPlane;
        bool isSkillPlane = showPlane == ShowPlane.SKILL_PLANE;

        skillPlaneObj.SetActive(isSkillPlane);
        gunnerPlaneObj.SetActive(!isSkillPlane);
        // Shown for the skill view here; in gunner views ShowGunnerPlane then sets it again,
        // showing it only for STRENG.
        gnomePlaneObj.SetActive(isSkillPlane);

        if (isSkillPlane)
        {
            InitSkillPropertyPos();
            InitSlidePlane();
            InitGnome();
        }
        else
        {
            LoadTexture();
            ShowGunnerPlane(detailPlane, false);
        }

        InitBox(showPlane);
    }

    private void InitBox(ShowPlane showPlane)
    {
        int towerIndex = (int)showPlane - 1;
        bool isSkillPlane = showPlane == ShowPlane.SKILL_PLANE;

        arrowObjArr[0].SetActive(isSkillPlane);
        arrowObjArr[1].SetActive(!isSkillPlane);

        for (int i = 0; i < selectBoxPsArr.Length; i++)
        {
            int animIndex = 0;
            if (showPlane == ShowPlane.SKILL_PLANE)
            {
                // In the skill view, each slot's animation index is the equipped skill id, so 0
                // shows an empty slot, and the remove button appears only on filled slots.
                animIndex = int.Parse(Data.skillEquipInfo[i].ToString());
                selectRemoveObjArr[i].SetActive(Data.skillEquipInfo[i] != 0);
            }
            else
            {
                selectRemoveObjArr[i].SetActive(false);
                // In gunner views slot i plays animation 6 + 2i, or 7 + 2i if it is the current
                // gunner. For TOWER2_PLANE, towerIndex is 1, so slots 0, 1 and 2 play 6, 9 and 10.
                animIndex = towerIndex == i ? 1 : 0;
                animIndex += i * 2 + 6;
            }
            selectBoxPsArr[i].PlayAnim(animIndex);
        }

        int infoAnim = showPlane == ShowPlane.SKILL_PLANE ? 0 : 1;
        infoPs.PlayAnim(infoAnim);
    }

    /// <summary>
    /// Refreshes every visible box in place; the component looked up must match the view that built
    /// slideBoxObjArr.
    /// </summary>
    public void UpdatePropertyInfo()
    {
        for (int i = 0; i < slideBoxObjArr.Length; i++)
        {
            if (showPlane == ShowPlane.SKILL_PLANE)
            {
                slideBoxObjArr[i].GetComponent<StrengBox>().SetStrengBox(i, showPlane);
            }
            else
            {
                slideBoxObjArr[i].GetComponent<GunnerBox>().UpdateGunnerBox(detailPlane);
            }
        }
    }

    /// <summary>
    /// Builds four identical entries, each with five sum offsets and five add offsets for the skill
    /// property labels.
    /// </summary>
    private static void InitSkillPropertyPos()
    {
        for (int i = 0; i < 4; i++)
        {
            Vector3[] sumPosArr = new Vector3[5];
            Vector3[] addPosArr = new Vector3[5];

            sumPosArr[0] = new Vector3(0.5f, -0.02f, -0.01f);
            sumPosArr[1] = new Vector3(-1.2f, -0.23f, -0.01f);
            sumPosArr[2] = new Vector3(-0.08f, -0.02f, -0.01f);
            sumPosArr[3] = new Vector3(-1.18f, -0.23f, -0.01f);
            sumPosArr[4] = new Vector3(0.28f, -0.02f, -0.01f);

            addPosArr[0] = new Vector3(-1.13f, -0.23f, -0.01f);
            addPosArr[1] = new Vector3(-0.62f, -0.23f, -0.01f);
            addPosArr[2] = new Vector3(0.5f, -0.02f, -0.01f);
            addPosArr[3] = new Vector3(-0.61f, -0.23f, -0.01f);
            addPosArr[4] = new Vector3(0.8f, -0.02f, -0.01f);

            sumPosList.Add(sumPosArr);
            addPosList.Add(addPosArr);
        }
    }

    /// <summary>
    /// index1 picks one of the entries and index2 one of its five offsets; the flag selects the sum
    /// or add table.
    /// </summary>
    public static Vector3 GetPropertyPos(int index1, int index2, bool isGetSumPropertyPos)
    {
        List<Vector3[]> posList = isGetSumPropertyPos ? sumPosList : addPosList;
        return posList[index1][index2];
    }

    public void InitGnome()
    {
        for (int i = 0; i < gnomeBoxArr.Length; i++)
        {
            gnomeBoxArr[i].SetGnomeInfo(i);
        }
    }

    private void InitSlidePlane()
    {
        // The skill list always has five boxes, all shown at once with optimization off. The two
        // tap handlers are keyed by the tapped child's name, and showSlideObj fills each box by
        // its index.
        slidePlane.isOptimization = false;
        slidePlane.instantiateNum = 5;
        slidePlane.maxShowNum = 5;
        slidePlane.yRate = -1f;
        slidePlane.slideActionDic = new Dictionary<string, Action<GameObject>>();
        slidePlane.slideActionDic.Add("btn_Streng", SkillStrengClickEvent);
        slidePlane.slideActionDic.Add("btn_IconBox", SkillEquipClickEvent);
        slidePlane.showSlideObj = ShowNewSlideObj;
        slideBoxObjArr = slidePlane.InitSlidePlane();
    }

    private void ShowNewSlideObj(GameObject obj, int index)
    {
        StrengBox strengBox = obj.GetComponent<StrengBox>();
        strengBox.SetStrengBox(index, showPlane);
    }

    private void SkillStrengClickEvent(GameObject clickObj)
    {
        // The tapped button is a child of the box, so the StrengBox is read from the parent.
        StrengBox strengBox = clickObj.transform.parent.GetComponent<StrengBox>();
        PlayAudio(clickAudioClip);
        StrengNet.StrengSkill(strengBox.GetIndex());
    }

    private void SkillEquipClickEvent(GameObject clickObj)
    {
        StrengBox strengBox = clickObj.transform.parent.GetComponent<StrengBox>();
        // The add icon is hidden only when the skill was actually placed in a slot.
        if (SkillEquipAdd(strengBox.GetIndex()))
        {
            strengBox.SetSkillAddTex(false);
        }
    }

    public void PlaySuccessClip()
    {
        PlayAudio(strengSuccessClip);
    }

    /// <summary>
    /// Skill ids are box index + 1, so 0 can mean an empty slot. Slots are scanned in order: a slot
    /// already holding the skill stops the scan with false, and the first empty slot receives it.
    /// With slots [3,1,0,0,0], tapping box 4 stores 5 in slot 2 and plays animation 5. When every
    /// slot is filled by other skills, it returns false with no sound.
    /// </summary>
    private bool SkillEquipAdd(int index)
    {
        int skillId = index + 1;
        for (int i = 0; i < Data.skillEquipInfo.Length; i++)
        {
            if (Data.skillEquipInfo[i] == skillId)
            {
                PlayAudio(clickAudioClip);
                return false;
            }
            if (Data.skillEquipInfo[i] == 0)
            {
                PlayAudio(sou_SkillEquip);
                Data.skillEquipInfo[i] = skillId;
                selectRemoveObjArr[i].SetActive(true);
                selectBoxPsArr[i].PlayAnim(Data.skillEquipInfo[i]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Empty slots are ignored. The removed skill's box (id - 1) gets its add icon back, then later
    /// slots shift left one place and the last slot is cleared. Removing slot 0 from [3,1,5,0,0]
    /// gives [1,5,0,0,0] (moveCount 4, so slot 4 is zeroed). Keeping filled slots packed at the
    /// front is what lets SkillEquipAdd stop at the first empty slot.
    /// </summary>
    private void SkillEquipRemove(int index)
    {
        if (Data.skillEquipInfo[index] == 0)
        {
            return;
        }

        PlayAudio(sou_SkillEquip);

        int skillIndex = Data.skillEquipInfo[index] - 1;
        slideBoxObjArr[skillIndex].GetComponent<StrengBox>().SetSkillAddTex(true);

        int moveCount = 0;
        for (int i = index; i < selectBoxPsArr.Length - 1; i++)
        {
            Data.skillEquipInfo[i] = Data.skillEquipInfo[i + 1];
            moveCount++;
        }
        Data.skillEquipInfo[index + moveCount] = 0;

        for (int i = 0; i < selectBoxPsArr.Length; i++)
        {
            bool hasSkill = Data.skillEquipInfo[i] != 0;
            selectRemoveObjArr[i].SetActive(hasSkill);
            selectBoxPsArr[i].PlayAnim(Data.skillEquipInfo[i]);
        }
    }

    /// <summary>
    /// Static hook that redraws the current gunner sub-panel silently, and only while a screen
    /// instance exists.
    /// </summary>
    public static void UpdateGunnerPlane()
    {
        if (self != null)
        {
            self.ShowGunnerPlane(detailPlane, false);
        }
    }

    /// <summary>
    /// Commits any pending equipment change for the current gunner before switching. This is also
    /// how SetEquip from the EQUIP panel gets saved when it returns to GUNNER. The enum value then
    /// drives the select-bar highlight and which sub-panels are visible.
    /// </summary>
    private void ShowGunnerPlane(GunnerDetailPlane _detailPlane, bool isPlayAudio = true)
    {
        SaveGunnerChange();
        detailPlane = _detailPlane;
        SetSelectBar((int)detailPlane, gunnerSelectBoxPsArr);

        if (isPlayAudio)
        {
            PlayAudio(clickAudioClip);
        }

        gnomePlaneObj.SetActive(detailPlane == GunnerDetailPlane.STRENG);
        gunnerEquipPlaneObj.SetActive(detailPlane == GunnerDetailPlane.GUNNER);

        // The panel frame defaults to length 4.69 at rate 1; GUNNER shrinks it to 4.17 at rate 0
        // and closes the item list. The size is applied at the end for every case.
        float length = 4.69f;
        float rate = 1f;
        PlaneLocateManager locateManager = gunnerPlaneBoxPs.GetComponent<PlaneLocateManager>();

        switch (detailPlane)
        {
            case GunnerDetailPlane.GUNNER:
                triggerSelectIndex = 0;
                gunnerSlidePlane.CloseSlidePlane(false);
                length = 4.17f;
                rate = 0f;
                ShowGunnerInfo();
                break;
            case GunnerDetailPlane.BAG:
                InitGunnerSlidePlane(GunnerEquipKind.ATK, GunnerEquipKind.ATK_SPEED, GunnerEquipKind.ATK_RANGE);
                break;
            case GunnerDetailPlane.EQUIP:
                // The slot kind is the tapped object's name index, so EQUIP is valid only right
                // after a tap on an equipment slot.
                int kindIndex = PlaneManager.GetNameIndex(PlaneManager.hit.transform.name);
                changeEquipKind = (GunnerEquipKind)kindIndex;
                InitGunnerSlidePlane(changeEquipKind);
                break;
            case GunnerDetailPlane.STRENG:
                InitGunnerSlidePlane();
                break;
            case GunnerDetailPlane.EXCHSNGE:
                triggerSelectIndex = 0;
                InitGunnerSlidePlane();
                break;
        }

        gunnerPlaneBoxPs.SetSize(gunnerPlaneBoxPs.width, PlaneLocateManager.GetLocatePlaneLength(locateManager, length, rate));
    }

    private void ShowGunnerInfo()
    {
        // showPlane - 1, the same value as gunnerIndex.
        int gunnerId = (int)showPlane - 1;
        gunnerPs.PlayAnim(gunnerId);

        float[] sumPropertyArr = GunnerNet.gunnerInfoArr[gunnerId].GetSumPropertyArr();
        for (int i = 0; i < gunnerPropertyTmArr.Length; i++)
        {
            // Each stat is shown as a plus-prefixed percentage, for example 12.5 becomes "+12.5%".
            gunnerPropertyTmArr[i].text = "+" + sumPropertyArr[i].ToString() + "%";
        }

        GunnerEquipInfo[] equipInfoArr = GunnerNet.gunnerInfoArr[gunnerId].equipInfoArr;
        SetEquipFragInfo(gunnerFragNumTmArr);

        for (int i = 0; i < equipLvTmArr.Length; i++)
        {
            string iconName = string.Empty;
            string lvText = string.Empty;
            GameObject[] starObjArr = null;

            // Only slots 0 to 2 have star rows; any later slot leaves starObjArr null and shows no
            // stars.
            switch (i)
            {
                case 0:
                    starObjArr = equipStar1ObjArr;
                    break;
                case 1:
                    starObjArr = equipStar2ObjArr;
                    break;
                case 2:
                    starObjArr = equipStar3ObjArr;
                    break;
            }

            // An empty slot shows icon "-1", zero stars and two joined global texts (500 + i, then
            // 520). A filled slot shows "LV" with its level, plus "/max" for the first three, e.g.
            // "LV4/10".
            if (equipInfoArr[i] == null)
            {
                iconName = "-1";
                if (starObjArr != null)
                {
                    MachinePlane.SetStar(starObjArr, true, 0);
                }
                lvText = GlobalTextInfo.GetGlobalText(500 + i, new object[0]) + GlobalTextInfo.GetGlobalText(520, new object[0]);
            }
            else
            {
                string lv = "LV" + equipInfoArr[i].lv;
                lvText = i < 3 ? lv + "/" + equipInfoArr[i].maxLv : lv;
                iconName = equipInfoArr[i].id.ToString();
                if (starObjArr != null)
                {
                    MachinePlane.SetStar(starObjArr, true, equipInfoArr[i].equipProperty.star);
                }
            }

            equipIconPsArr[i].PlayAnim(iconName);
            equipLvTmArr[i].text = lvText;
        }

        for (int i = 0; i < towerLockTmArr.Length; i++)
        {
            // Each gunner has two tower-lock entries in towerOpenArr at gunnerIndex * 2 + i, so
            // gunner 2's second lock reads entry 5. Its x and y fill global text 20024.
            bool isLock = StrengBox.IsTowerLock(showPlane, i);
            towerLockTmArr[i].transform.parent.gameObject.SetActive(isLock);
            if (isLock)
            {
                int openIndex = gunnerIndex * 2 + i;
                towerLockTmArr[i].text = GlobalTextInfo.GetGlobalText(20024, new object[] { StrengInfo.self.towerOpenArr[openIndex].x, StrengInfo.self.towerOpenArr[openIndex].y });
            }
        }

        // When the suit is active, the suit bonus of each of the first three equipped items is
        // shown as "+n%"; otherwise those labels are hidden, and suitPs plays 1 or 0 to match.
        bool isActiveSuit = GunnerNet.gunnerInfoArr[gunnerId].IsActiveSuit();
        int suitAnim = isActiveSuit ? 1 : 0;
        for (int i = 0; i < 3; i++)
        {
            gunnerSuitPropertyTmArr[i].transform.parent.gameObject.SetActive(isActiveSuit);
            if (isActiveSuit)
            {
                float suitProperty = GunnerNet.gunnerInfoArr[gunnerId].equipInfoArr[i].equipProperty.suitProperty;
                gunnerSuitPropertyTmArr[i].text = "+" + suitProperty + "%";
            }
        }
        suitPs.PlayAnim(suitAnim);
    }

    /// <summary>
    /// Each sub-panel sets its own layout. The defaults are top-left y 1.51, locate length -2.28
    /// and four visible rows; EQUIP and EXCHSNGE show five rows, and STRENG moves the top edge down
    /// to 1.21.
    /// </summary>
    private void InitGunnerSlidePlane(params GunnerEquipKind[] equipKindArr)
    {
        gunnerSlidePlane.gameObject.SetActive(true);

        PlaneLocateManager locateManager = gunnerSlidePlane.bottomRightTra.GetComponent<PlaneLocateManager>();
        Vector3 bottomRightPos = locateManager.transform.localPosition;
        Vector3 topLeftPos = gunnerSlidePlane.topLeftTra.localPosition;
        topLeftPos.y = 1.51f;
        float locateLength = -2.28f;
        int maxShowNum = 4;

        if (gunnerSlidePlane.slideActionDic == null)
        {
            gunnerSlidePlane.slideActionDic = new Dictionary<string, Action<GameObject>>();
        }
        // Cleared on each rebuild so handlers from the previous sub-panel do not remain; re-adding
        // the same key without clearing would throw.
        gunnerSlidePlane.slideActionDic.Clear();

        strengTriggerObj.SetActive(detailPlane == GunnerDetailPlane.STRENG);
        partManObj.SetActive(detailPlane == GunnerDetailPlane.EXCHSNGE);
        sellGoldTm.transform.parent.gameObject.SetActive(detailPlane == GunnerDetailPlane.BAG);
        sellBtnObj.gameObject.SetActive(detailPlane == GunnerDetailPlane.BAG);

        switch (detailPlane)
        {
            case GunnerDetailPlane.BAG:
                gunnerSlidePlane.slideActionDic.Add("btn_GunnerBox", GunnerEquipClickEvent);
                // Opening the bag starts a fresh sale selection, with the total reset to "0".
                GunnerNet.sellEquipList.Clear();
                sellGoldTm.text = "0";
                break;
            case GunnerDetailPlane.EQUIP:
                locateLength = -3f;
                maxShowNum = 5;
                gunnerSlidePlane.slideActionDic.Add("btn_GunnerBox", GunnerEquipClickEvent);
                break;
            case GunnerDetailPlane.STRENG:
                topLeftPos.y = 1.21f;
                gunnerSlidePlane.slideActionDic.Add("btn_SlideBtn", GunnerStrengClickEvent);
                UpdateTriggerSelectPs();
                InitGnome();
                break;
            case GunnerDetailPlane.EXCHSNGE:
                locateLength = -2.7f;
                maxShowNum = 5;
                gunnerSlidePlane.slideActionDic.Add("btn_SlideBtn", GunnerStrengClickEvent);
                SetEquipFragInfo(fragNumTmArr);
                break;
        }

        // Built before instantiateNum is set, because the number of boxes equals the number of
        // items to show.
        slideEquipInfoArr = GetShowEquipInfoArr(detailPlane, equipKindArr);

        bottomRightPos.y = PlaneLocateManager.GetLocatePos(locateManager, locateLength, 1f);
        gunnerSlidePlane.bottomRightTra.localPosition = bottomRightPos;
        gunnerSlidePlane.topLeftTra.localPosition = topLeftPos;
        gunnerSlidePlane.instantiateNum = slideEquipInfoArr.Length;
        gunnerSlidePlane.maxShowNum = maxShowNum;
        gunnerSlidePlane.yRate = -1f;
        gunnerSlidePlane.showSlideObj = ShowGunnerSlideObj;
        slideBoxObjArr = gunnerSlidePlane.InitSlidePlane();
    }

    /// <summary>
    /// Skips the dictionary's first fragment entry and writes each later count one label lower, so
    /// the second entry goes to label 0 and the third to label 1.
    /// </summary>
    private void SetEquipFragInfo(TextMesh[] textMechArr)
    {
        int index = 0;
        foreach (KeyValuePair<int, EquipFrag> pair in GunnerNet.equipFragDic)
        {
            if (index != 0)
            {
                textMechArr[index - 1].text = pair.Value.num.ToString();
            }
            index++;
        }
    }

    private void ShowGunnerSlideObj(GameObject obj, int index)
    {
        GunnerBox gunnerBox = obj.GetComponent<GunnerBox>();
        gunnerBox.SetGunnerBox(slideEquipInfoArr[index], detailPlane);
    }

    /// <summary>
    /// Boxes with canTrigger false ignore taps. In BAG, a tap toggles the item in the sale list and
    /// the total is recomputed from the whole list, so two items worth 100 and 250 show "350". In
    /// EQUIP, a box that is not triggered is put in the chosen slot, then the panel returns to
    /// GUNNER, which saves it.
    /// </summary>
    private void GunnerEquipClickEvent(GameObject clickObj)
    {
        GunnerBox gunnerBox = clickObj.GetComponent<GunnerBox>();
        if (!gunnerBox.canTrigger)
        {
            return;
        }

        switch (detailPlane)
        {
            case GunnerDetailPlane.BAG:
                if (gunnerBox.isTrigger)
                {
                    if (GunnerNet.sellEquipList.Contains(gunnerBox.equipInfo))
                    {
                        GunnerNet.sellEquipList.Remove(gunnerBox.equipInfo);
                        gunnerBox.SetTrigger(false);
                    }
                }
                else if (!GunnerNet.sellEquipList.Contains(gunnerBox.equipInfo))
                {
                    GunnerNet.sellEquipList.Add(gunnerBox.equipInfo);
                    gunnerBox.SetTrigger(true);
                }

                int sellGold = 0;
                foreach (GunnerEquipInfo equipInfo in GunnerNet.sellEquipList)
                {
                    sellGold += equipInfo.sellGold;
                }
                sellGoldTm.text = sellGold.ToString();
                break;
            case GunnerDetailPlane.EQUIP:
                if (!gunnerBox.isTrigger)
                {
                    GunnerNet.gunnerInfoArr[gunnerIndex].SetEquip(gunnerBox.equipInfo, equipIndex);
                }
                ShowGunnerPlane(GunnerDetailPlane.GUNNER, true);
                break;
        }
    }

    private void GunnerStrengClickEvent(GameObject clickObj)
    {
        GunnerBox gunnerBox = clickObj.transform.parent.GetComponent<GunnerBox>();

        switch (detailPlane)
        {
            case GunnerDetailPlane.STRENG:
                // Below max level the item is upgraded, with gunner id gunnerIndex + 1 when the
                // list shows the gunner's own gear and 0 for bag items; at max level tip 105 is
                // shown instead.
                if (gunnerBox.equipInfo.lv < gunnerBox.equipInfo.maxLv)
                {
                    int gunnerId = 0;
                    if (triggerSelectIndex == 0)
                    {
                        gunnerId = gunnerIndex + 1;
                    }
                    StrengNet.StrengGunner(gunnerId, gunnerBox.equipInfo);
                }
                else
                {
                    RolePlane.self.OpenTipPlane(105, false, null);
                }
                break;
            case GunnerDetailPlane.EXCHSNGE:
                GunnerNet.ExchangeEquip(gunnerBox.equipInfo);
                break;
        }
    }

    /// <summary>
    /// After an exchange, plays the sell sound, refreshes base info and updates the count label on
    /// every gunner box.
    /// </summary>
    public static void ExchangeSuccess()
    {
        if (self != null)
        {
            self.PlayAudio(self.sellClip);
            MainPlaneManager.UpdateBaseInfo();
            foreach (GameObject obj in self.slideBoxObjArr)
            {
                obj.GetComponent<GunnerBox>().SetEquipNumTm();
            }
        }
    }

    /// <summary>
    /// Closing the skill view sends the skill slots. Closing a gunner view resets detailPlane to
    /// GUNNER for the next open, unloads textures and commits pending equipment, all before the
    /// base close runs.
    /// </summary>
    protected override void CloseMainPlane(params Action[] overFunction)
    {
        if (showPlane == ShowPlane.SKILL_PLANE)
        {
            StrengNet.SetSkillInfo();
        }
        else
        {
            detailPlane = GunnerDetailPlane.GUNNER;
            UnLoadTexture();
            SaveGunnerChange();
        }

        base.CloseMainPlane(overFunction);
    }

    /// <summary>
    /// If any non-null item has four or more stars, a confirmation with wordId opens and the action
    /// runs only through it. Otherwise the action runs at once when it is not null.
    /// </summary>
    private void FourStarTips(GunnerEquipInfo[] equipInfoArr, Action SelectTrueEvent, int wordId)
    {
        foreach (GunnerEquipInfo equipInfo in equipInfoArr)
        {
            if (equipInfo != null && equipInfo.equipProperty.star >= 4)
            {
                PlaneManager.boxPlane.OpenSelectPlane(wordId, SelectTrueEvent, null, new object[0]);
                return;
            }
        }

        if (SelectTrueEvent != null)
        {
            SelectTrueEvent();
        }
    }

    private void SellEquipInfo()
    {
        GunnerNet.SellEquip();
    }

    /// <summary>
    /// After a sale, plays the sell sound and returns silently to the GUNNER panel, which rebuilds
    /// without the sold items.
    /// </summary>
    public static void SellSuccessEvent()
    {
        if (self != null)
        {
            self.PlayAudio(self.sellClip);
            self.ShowGunnerPlane(GunnerDetailPlane.GUNNER, false);
        }
    }

    /// <summary>
    /// Builds the item list for the current sub-panel. Several branches remove items in place with
    /// a while loop that advances the index only when nothing was removed, so no element is
    /// skipped.
    /// </summary>
    private GunnerEquipInfo[] GetShowEquipInfoArr(GunnerDetailPlane detailPlane, params GunnerEquipKind[] equipKindArr)
    {
        GunnerEquipInfo[] filterArr = null;
        List<GunnerEquipInfo> equipList;

        switch (detailPlane)
        {
            case GunnerDetailPlane.STRENG:
                equipList = new List<GunnerEquipInfo>();
                if (triggerSelectIndex == 0)
                {
                    foreach (GunnerEquipInfo equipInfo in GunnerNet.gunnerInfoArr[gunnerIndex].equipInfoArr)
                    {
                        if (equipInfo != null)
                        {
                            equipList.Add(equipInfo);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < GunnerNet.equipInfoList.Count; i++)
                    {
                        // Bag mode lists items no gunner wears that are not skill items, sorted.
                        if (!GunnerNet.IsEquip(GunnerNet.equipInfoList[i]) && !GunnerNet.equipInfoList[i].equipProperty.isSkill)
                        {
                            equipList.Add(GunnerNet.equipInfoList[i]);
                        }
                    }
                    equipList.Sort();
                }
                break;
            case GunnerDetailPlane.EXCHSNGE:
                equipList = new List<GunnerEquipInfo>(StrengNet.exchangeEquipInfoArr);
                int exchangeIndex = 0;
                while (exchangeIndex < equipList.Count)
                {
                    // Keeps only exchange items that CanEquipSuit accepts for this gunner.
                    if (!GunnerInfo.CanEquipSuit(equipList[exchangeIndex], (GunnerKind)gunnerIndex, false))
                    {
                        equipList.Remove(equipList[exchangeIndex]);
                    }
                    else
                    {
                        exchangeIndex++;
                    }
                }
                break;
            case GunnerDetailPlane.EQUIP:
                filterArr = GunnerNet.FilterGunnerEquip(equipKindArr);
                equipList = new List<GunnerEquipInfo>(filterArr);
                equipList.Sort();
                int equipListIndex = 0;
                while (equipListIndex < equipList.Count)
                {
                    // Because && binds tighter than ||, an item is dropped when it is worn but is
                    // not the one already in this slot, or when it does not suit this gunner and
                    // slot kind. The item currently in the slot therefore stays listed.
                    if (GunnerNet.IsEquip(equipList[equipListIndex]) && equipList[equipListIndex] != GunnerNet.gunnerInfoArr[gunnerIndex].equipInfoArr[equipIndex] || !GunnerInfo.CanEquipSuit(equipList[equipListIndex], (GunnerKind)gunnerIndex, changeEquipKind))
                    {
                        equipList.Remove(equipList[equipListIndex]);
                    }
                    else
                    {
                        equipListIndex++;
                    }
                }
                break;
            default:
                equipList = new List<GunnerEquipInfo>(GunnerNet.FilterGunnerEquip(equipKindArr));
                equipList.Sort();
                int count = equipList.Count;
                int checkIndex = 0;
                // Moves equipped items to the end in their sorted order: [A(worn), B, C(worn), D]
                // becomes [B, D, A, C]. The loop runs the original count times and checkIndex
                // advances only past unworn items, so moved items are not checked twice.
                for (int i = 0; i < count; i++)
                {
                    if (GunnerNet.IsEquip(equipList[checkIndex]))
                    {
                        equipList.Add(equipList[checkIndex]);
                        equipList.RemoveAt(checkIndex);
                    }
                    else
                    {
                        checkIndex++;
                    }
                }
                break;
        }

        return equipList.ToArray();
    }

    private void UpdateTriggerSelectPs()
    {
        for (int i = 0; i < triggerSelectPsArr.Length; i++)
        {
            // Highlights only the selected filter button (animation 1) and resets the others to 0.
            triggerSelectPsArr[i].PlayAnim(triggerSelectIndex == i ? 1 : 0);
        }
    }

    private void SaveGunnerChange()
    {
        // The server call is made only when the gunner's equipment actually changed.
        if (GunnerNet.gunnerInfoArr[gunnerIndex].IsChangeEquip())
        {
            GunnerNet.ChangeEquip(gunnerIndex);
        }
    }

    /// <summary>
    /// The integer values serve as the select-bar index in SetSelectBar.
    /// </summary>
    public enum GunnerDetailPlane
    {
        GUNNER = 0,
        STRENG = 1,
        EXCHSNGE = 2,
        EQUIP = 3,
        BAG = 4,
    }

    /// <summary>
    /// Values 1 to 4 minus one give the gunner index, which is also the slot InitBox highlights.
    /// </summary>
    public enum ShowPlane
    {
        SKILL_PLANE = 0,
        TOWER1_PLANE = 1,
        TOWER2_PLANE = 2,
        TOWER3_PLANE = 3,
        GUNNER_PLANE = 4,
    }
}
