/*
 * Drives a shop screen with four plane kinds: card draws, gem purchases, gold purchases and a
 * lucky-draw shop. Update rotates two background transforms, then routes taps through TouchEvent,
 * which stores the transform hit on press and acts only when the same transform is hit on release.
 * UpdatePlane switches the visible plane and calls the matching Init method. Static fields such as
 * the bonus arrays, currentPlaneKind and self are shared with network callbacks in ActiveNet,
 * MechNet and ShopNet. A gem purchase goes through a native call whose success handler polls
 * ShopNet.EndPay until the gem count changes or the retry counter hits its limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

public class GetPlane : MainPlaneManager
{
    public enum PlaneKind
    {
        DRAW_PLANE,
        GEM_PLANE,
        GOLD_PLANE,
        SHOP_PLANE
    }

    /// <summary>
    /// GetFriendDrawNum divides friend points by this, so 450 points give 2 point draws.
    /// </summary>
    private const int DRAW_FRIEND_POINT = 200;
    /// <summary>
    /// SetDrawStatus shows this value as is for NORMAL status, halves it to 15 for HALF and shows 0
    /// for FREE.
    /// </summary>
    private const int LUCK_DRAW_NUM = 30;
    /// <summary>
    /// While Data.monthlyCard is above this value, the monthly card button opens an info box
    /// instead of buying.
    /// </summary>
    public const int CAN_BUY_DAY = 5;

    /// <summary>
    /// EndPayCallBack restarts the wait-and-check cycle until requestNum equals this value, then
    /// reports an error.
    /// </summary>
    private const int REQUEST_MAX_NUM = 3;
    /// <summary>
    /// Set in Start; the static entry points check it for null, so callbacks that arrive while the
    /// screen is not open do nothing.
    /// </summary>
    public static GetPlane self;
    public GameObject[] planeObj;
    public GameObject[] activityObj;	//主界面活动提示
    public GameObject[] activityGoldObj;	//主界面活动提示
    public GameObject drawPlaneObj;
    public GameObject mechPreViewPlaneObj;
    public GameObject gemDrawRedPointObj;
    public GameObject friendPointRedPointObj;
    public GameObject drawExplainObj;
    public GameObject getPrefabObj;
    public GameObject luckShopPlaneObj;
    public GameObject getPlaneObj;
    public GameObject maskObj;
    public GameObject luckDrawEnterObj;
    public DrawEffect drawEffect;
    public PackedSprite[] planeBtnPsArr;
    public PackedSprite gemDrawOnePs;
    public PackedSprite takeGemBarPs;
    public NumControlText pointDrawNt;
    public NumControlText gemDrawNt;
    public NumControlText energyDrawNt;
    public TextMesh[] gemActiveTmArr;
    public TextMesh[] goldActiveTmArr;
    public TextMesh nowPointNumTm;
    public TextMesh maxTaskFriendPointTm;
    public TextMesh gemDrawOneTakeTm;
    public TextMesh takeGemNumTm;
    public TextMesh monthTitleTm;
    public TextMesh monthContentTm;
    public TextMesh explainTm;
    public TextMesh objExplainTm;
    public TextMesh drawStatusTm;
    public TextMesh refreshTimeTm;
    public TextMesh luckDrawNumTm;
    public TextMesh getObjNameTm;
    public AudioClip exchangeClip;
    public AudioClip getObjClip;
    public AudioClip luckRotateClip;
    public static PlaneKind currentPlaneKind;
    public SlidePlane slidePlane;
    public Transform planeLocateTra;
    public Transform rotateBgTra;
    public Transform luckDrawRotateTra;
    public AnimationCurve luckDrawCurve;
    public ParticleSystem luckDrawPar;
    private PackedSprite[] shopPsArr;       //商店主部件
    private TextMesh[] shopTmArr;           //商店数量
    private PackedSprite getObjPs;
    /// <summary>
    /// Holds the transform each camera hit when Fire1 went down; a release counts as a click only
    /// on that same transform.
    /// </summary>
    private Dictionary<Camera, Transform> clickTargetDic = new Dictionary<Camera, Transform>();

    /// <summary>
    /// Five bonus amounts per purchase slot, written by SetGetActive from server data; a slot whose
    /// amount is 0 is hidden.
    /// </summary>
    private static int[] additionGemArr = new int[5];
    private static int[] additionGoldArr = new int[5];
    /// <summary>
    /// Shown in place of the server bonus for a gem slot whose ActiveNet.firstPayArr flag is 1.
    /// </summary>
    private static int[] gemArr = new int[] { 60, 300, 980, 3280, 6480 };
    /// <summary>
    /// Gem count captured before each wait, so EndPayCallBack can tell whether the purchase has
    /// been credited.
    /// </summary>
    private static int nowGem;
    private static int requestNum;
    private static Dictionary<string, int> rc;

    private void Test()
    {
        StartCoroutine(TestFunction());
    }

    private IEnumerator TestFunction()
    {
        yield return new WaitForSeconds(0.5f);
        ObjInfo[] objInfoArr = new ObjInfo[] { new ObjInfo(1001, 0) };
        ShowDrawEffect(objInfoArr);
    }

    /// <summary>
    /// UpdatePlane reopens whichever kind is stored in the static currentPlaneKind, so the screen
    /// returns to the last tab used.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        LoadMaterial();
        self = this;
        UpdatePlane(GetPlane.currentPlaneKind);
    }

    protected override void Update()
    {
        base.Update();
        rotateBgTra.transform.Rotate(0, 0, 30 * -Time.deltaTime);
        luckDrawRotateTra.transform.Rotate(0, 0, 30 * -Time.deltaTime);
        // Input is skipped while touch is globally locked, while the slide plane is being dragged,
        // or while a PlayerCardPlane is open; the backgrounds keep rotating regardless.
        if (!PlaneManager.isCanTouch || slidePlane.HasDragNow() || PlayerCardPlane.self != null)
        {
            return;
        }
        // Dragging the list is turned off while the draw result effect is visible.
        slidePlane.SetDragStatus(!drawEffect.gameObject.activeInHierarchy);
        // The preview camera is tested first against layer 12, and a hit there returns early, so
        // the same tap does not also reach the main and slide cameras.
        if (TouchEvent(TapEffect.self.cam, 12))  //卡片预览界面
        {
            return;
        }
        TouchEvent(Camera.mainCamera);
        TouchEvent(slidePlane.slideCam);
    }

    /// <summary>
    /// Returns whether the raycast hit something. A maskLayer of -1 uses the camera overload of
    /// TouchControl; any other value first sets rayCamera and then uses the layer overload.
    /// </summary>
    private bool TouchEvent(Camera _rayCamera, int maskLayer = -1)
    {
        bool result = false;
        if (maskLayer == -1)
        {
            result = TouchControl(_rayCamera);
        }
        else
        {
            rayCamera = _rayCamera;
            result = TouchControl(maskLayer);
        }
        if (result)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                if (!clickTargetDic.ContainsKey(_rayCamera))
                {
                    clickTargetDic.Add(_rayCamera, null);
                }
                // The press target is stored even when it is not a button; names are only compared
                // on release.
                clickTargetDic[_rayCamera] = PlaneManager.hit.transform;
            }
            if (Input.GetButtonUp("Fire1") && PlaneManager.hit.transform != null && clickTargetDic.ContainsKey(_rayCamera) && PlaneManager.hit.transform == clickTargetDic[_rayCamera])
            {
                switch (PlaneManager.hit.transform.name)
                {
                    case "btn_TriggerBg1":
                        PlayAudio(clickAudioClip);
                        UpdatePlane(PlaneKind.DRAW_PLANE);
                        break;
                    case "btn_TriggerBg2":
                        PlayAudio(clickAudioClip);
                        UpdatePlane(PlaneKind.GEM_PLANE);
                        break;
                    case "btn_TriggerBg3":
                        PlayAudio(clickAudioClip);
                        UpdatePlane(PlaneKind.GOLD_PLANE);
                        break;
                    case "btn_GemDrawOne":
                        PlayAudio(clickAudioClip);
                        MechNet.DrawObj(0);
                        break;
                    case "btn_GemDrawTen":
                        PlayAudio(clickAudioClip);
                        MechNet.DrawObj(1);
                        break;
                    case "btn_PointDrawOne":
                        PlayAudio(clickAudioClip);
                        MechNet.DrawObj(2);
                        break;
                    case "btn_PointDrawTen":
                        PlayAudio(clickAudioClip);
                        MechNet.DrawObj(3);
                        break;
                    case "btn_Ok":
                        PlayAudio(clickAudioClip);
                        drawEffect.ClearPlane();
                        break;
                    case "btn_PreviewBuy":
                        PlayAudio(clickAudioClip);
                        UpdateDrawPlane();
                        break;
                    case "btn_EnergyDrawTen":
                        PlayAudio(clickAudioClip);
                        MechNet.BuyEnergy();
                        break;
                    case "btn_MouthCard":
                        PlayAudio(clickAudioClip);
                        // With monthlyCard at 5 or less, the card is bought through gem purchase
                        // index 5, whatever tab is current.
                        if (Data.monthlyCard > CAN_BUY_DAY)
                        {
                            PlaneManager.boxPlane.OpenInfoPlane(ResultInfo.MONTH_CARD_EXPIRED.GetHashCode());
                        }
                        else
                        {
                            BuyEvent(5, PlaneKind.GEM_PLANE);
                        }
                        break;
                    case "btn_GoLuckShop":
                        PlayAudio(clickAudioClip);
                        ShopNet.UpdateLuckDrawList(0);
                        break;
                    case "btn_LuckBuy":
                        PlayAudio(clickAudioClip);
                        objExplainTm.gameObject.SetActive(false);
                        ShopNet.LuckDraw();
                        break;
                    case "btn_Refresh":
                        PlayAudio(clickAudioClip);
                        ShopNet.UpdateLuckDrawList(1);
                        break;
                }
                // Buy buttons carry their slot index in their name, read by GetNameIndex; the
                // purchase kind follows the current tab.
                if (PlaneManager.hit.transform.name.Contains("btn_Buy"))
                {
                    PlayAudio(clickAudioClip);
                    BuyEvent(PlaneManager.GetNameIndex(PlaneManager.hit.transform.name), GetPlane.currentPlaneKind);
                }
                else if (PlaneManager.hit.transform.name.Contains("btn_GetObjBox"))
                {
                    PlayAudio(clickAudioClip);
                    for (int i = 0; i < shopPsArr.Length; i++)
                    {
                        if (shopPsArr[i].transform == PlaneManager.hit.transform.parent)
                        {
                            if (PlaneManager.hit.transform == objExplainTm.transform.parent)
                            {
                                objExplainTm.transform.parent = transform;
                                objExplainTm.gameObject.SetActive(false);
                            }
                            else
                            {
                                objExplainTm.gameObject.SetActive(true);
                                objExplainTm.transform.parent = PlaneManager.hit.transform;
                                objExplainTm.transform.localPosition = new Vector3(0, -0.41f, -0.05f);
                                objExplainTm.text = GlobalTextInfo.GetGlobalText(ShopNet.shopObjArr[i].id);
                            }
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Static entry for code without the instance; nothing happens when the screen is not open.
    /// </summary>
    public static void UpdateCurrentPlane(PlaneKind updatePlaneKind)
    {
        if (self != null)
        {
            self.UpdatePlane(updatePlaneKind);
        }
    }

    public void UpdatePlane(PlaneKind updatePlaneKind)
    {
        currentPlaneKind = updatePlaneKind;
        int kindIndex = (int)updatePlaneKind;

        for (int i = 0; i < planeObj.Length; i++)
        {
            // The shop kind also turns on index 0, so with SHOP_PLANE (3) the draw tab's object
            // and button stay lit under the shop.
            bool isOn = kindIndex == i || updatePlaneKind == PlaneKind.SHOP_PLANE && i == 0;
            int planeBtnAnimIndex = isOn ? 1 : 0;
            // The active tab button moves forward to z -0.3 and the others sit at -0.01.
            float planeBtnZ = isOn ? -0.3f : -0.01f;
            planeObj[i].SetActive(isOn);
            planeBtnPsArr[i].PlayAnim(planeBtnAnimIndex);
            planeBtnPsArr[i].transform.localPosition = new Vector3(planeBtnPsArr[i].transform.localPosition.x, planeBtnPsArr[i].transform.localPosition.y, planeBtnZ);
        }

        // Turned on here for every kind; InitSlidePlane below hides it again for the shop. The
        // mech preview is always reset to hidden.
        slidePlane.gameObject.SetActive(true);
        mechPreViewPlaneObj.SetActive(false);
        luckShopPlaneObj.SetActive(updatePlaneKind == PlaneKind.SHOP_PLANE);
        Vector3 localPos = slidePlane.topLeftTra.localPosition;
        // Only the draw tab shows the explanation text, and its list top starts lower (y 2.44
        // instead of 2.56) to leave room for it.
        if (updatePlaneKind == PlaneKind.DRAW_PLANE)
        {
            explainTm.transform.parent.gameObject.SetActive(true);
            localPos.y = 2.44f;
            explainTm.text = GlobalTextInfo.GetGlobalText(20052);
        }
        else
        {
            explainTm.transform.parent.gameObject.SetActive(false);
            localPos.y = 2.56f;
        }
        slidePlane.topLeftTra.localPosition = localPos;

        InitSlidePlane(updatePlaneKind);
        switch (updatePlaneKind)
        {
            case PlaneKind.DRAW_PLANE:
                if (!drawPlaneObj.activeSelf)
                {
                    drawPlaneObj.SetActive(true);
                    mechPreViewPlaneObj.SetActive(false);
                }
                InitDrawPlane();
                break;
            case PlaneKind.GOLD_PLANE:
                InitGoldPlane();
                break;
            case PlaneKind.GEM_PLANE:
                InitGemPlane();
                break;
            case PlaneKind.SHOP_PLANE:
                InitShopPlane();
                break;
        }
    }

    /// <summary>
    /// Moves the drag point to planeLocateTra's height and sets the scroll range. The gold tab gets
    /// a maximum equal to its minimum, so it does not scroll; the other tabs can scroll 1.1 units.
    /// </summary>
    private void InitSlidePlane(PlaneKind updatePlaneKind)
    {
        if (updatePlaneKind == PlaneKind.SHOP_PLANE)
        {
            slidePlane.gameObject.SetActive(false);
        }
        else
        {
            slidePlane.gameObject.SetActive(true);
            Vector3 dragPointTraPos = slidePlane.dragPointTra.position;
            dragPointTraPos.y = planeLocateTra.position.y;
            slidePlane.dragPointTra.position = dragPointTraPos;
            float maxDis = updatePlaneKind == PlaneKind.GOLD_PLANE ? planeLocateTra.position.y : planeLocateTra.position.y + 1.1f;

            slidePlane.InitSlidePlane(planeLocateTra.position.y, maxDis);



            // When the review check for LUCK fails on the draw tab, the lucky shop entry is
            // hidden, planeObj[0] moves up to y -0.82, and the range is set again with no scroll.
            if (!Data.IsShowReview(ReviewPlane.LUCK) && updatePlaneKind == PlaneKind.DRAW_PLANE)
            {
                luckDrawEnterObj.SetActive(false);
                Vector3 localPos = planeObj[0].transform.localPosition;
                localPos.y = -0.82f;
                planeObj[0].transform.localPosition = localPos;
                maxDis = planeLocateTra.position.y;
                slidePlane.InitSlidePlane(planeLocateTra.position.y, maxDis);
            }
        }
    }

    /// <summary>
    /// Toggles between the slide list and the mech preview; only one of them is active after each
    /// call.
    /// </summary>
    private void UpdateDrawPlane()
    {
        if (slidePlane.gameObject.activeInHierarchy)
        {
            slidePlane.gameObject.SetActive(false);
            mechPreViewPlaneObj.SetActive(true);
        }
        else
        {
            slidePlane.gameObject.SetActive(true);
            mechPreViewPlaneObj.SetActive(false);
        }
    }

    /// <summary>
    /// The twelve boxes are built only on the first call. Every call hides the reward popup and
    /// explanation, refreshes sprites and counts from ShopNet.shopObjArr (which needs at least 12
    /// entries), updates the status text and restarts the countdown.
    /// </summary>
    public void InitShopPlane()
    {
        maskObj.SetActive(false);
        getPlaneObj.SetActive(false);
        objExplainTm.gameObject.SetActive(false);
        if (shopPsArr == null)
        {
            int index = 0;
            // Boxes are placed in a ring that runs clockwise in index order: 0–3 along the top,
            // 4–5 down the right side, 6–9 along the bottom from right to left, and 10–11 up the
            // left side. This lets LuckDrawEffect step the highlight around the ring with sum %
            // 12.
            shopPsArr = new PackedSprite[12];
            shopTmArr = new TextMesh[12];
            Vector3 firstPos = getPrefabObj.transform.localPosition;
            for (int i = 0; i < 4; i++)
            {
                InstantiateShopBox(index, firstPos + new Vector3(i * 1.03f, 0, 0));
                index++;
            }
            for (int i = 1; i < 3; i++)
            {
                InstantiateShopBox(index, firstPos + new Vector3(3.54f, -i * 1.04f, 0));
                index++;
            }
            for (int i = 3; i >= 0; i--)
            {
                // With index 6, i = 3 puts box 9 at the left end of the bottom row and i = 0 puts
                // box 6 at the right end.
                InstantiateShopBox(index + i, firstPos + new Vector3((3 - i) * 1.03f, -3.12f, 0));
            }
            // Skips past the four bottom boxes 6–9 to 10. In the left column, i = 2 gives box 11
            // at y -1.04 and i = 1 gives box 10 at y -2.08.
            index += 4;
            for (int i = 2; i >= 1; i--)
            {
                InstantiateShopBox(index + i - 1, firstPos + new Vector3(-0.45f, -(3 - i) * 1.04f, 0));
            }
            // The highlight starts on box 0 but stays hidden until a draw begins. The template is
            // hidden once all its copies exist.
            SetRotateTra(shopPsArr[0].transform);
            getPrefabObj.SetActive(false);
            luckDrawRotateTra.gameObject.SetActive(false);
        }
        for (int i = 0; i < shopPsArr.Length; i++)
        {
            shopPsArr[i].PlayAnim(ShopNet.shopObjArr[i].id.ToString());
            // The count label shows only for more than one item, for example "x3"; a single item
            // shows no label.
            shopTmArr[i].text = ShopNet.shopObjArr[i].num > 1 ? "x" + ShopNet.shopObjArr[i].num : string.Empty;
        }
        SetDrawStatus();
        // Stopping by name before starting keeps a single countdown running; StopCoroutine(string)
        // only finds coroutines started with the string overload.
        StopCoroutine("RefreshTime");
        StartCoroutine("RefreshTime");
    }

    /// <summary>
    /// Counts the shared ShopNet.refreshSecond down by one each second and stops at 0, but keeps
    /// redrawing the text until the coroutine is stopped.
    /// </summary>
    private IEnumerator RefreshTime()
    {
        refreshTimeTm.text = GlobalTextInfo.GetGlobalText(20054) + StaticFunctions.GetTimeClock(ShopNet.refreshSecond, true);
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (ShopNet.refreshSecond > 0)
            {
                ShopNet.refreshSecond--;
            }
            refreshTimeTm.text = GlobalTextInfo.GetGlobalText(20054) + StaticFunctions.GetTimeClock(ShopNet.refreshSecond, true);
        }
    }

    /// <summary>
    /// Each copy is parented beside the template, so the positions passed in are in the template
    /// parent's local space.
    /// </summary>
    private void InstantiateShopBox(int index, Vector3 pos)
    {
        GameObject itemObj = Instantiate(getPrefabObj) as GameObject;
        shopPsArr[index] = itemObj.GetComponent<PackedSprite>();
        shopTmArr[index] = itemObj.transform.FindChild("word_Num").GetComponent<TextMesh>();
        itemObj.transform.parent = getPrefabObj.transform.parent;
        itemObj.transform.localPosition = pos;
    }

    public static void StartLuckDraw()
    {
        if (self != null)
        {
            self.StartCoroutine(self.LuckDrawEffect());
        }
    }

    /// <summary>
    /// Steps the highlight from its current box to the won box plus six full laps. Each step waits
    /// for luckDrawCurve evaluated at the progress fraction. Touch stays locked until the player
    /// releases a tap after the reward appears.
    /// </summary>
    private IEnumerator LuckDrawEffect()
    {
        luckDrawRotateTra.gameObject.SetActive(true);
        int sum = GetCurrentDrawIndex();
        int startIndex = sum;
        // For example, with the highlight on box 2 and the prize at index 4 of 12, the target is 4
        // + 72 = 76: 74 steps that end on 76 % 12 = 4.
        int targetSumIndex = GetTargetSumIndex();
        PlaneManager.SetTouch("LuckDrawEffect", false);
        while (true)
        {
            float progress = StaticFunctions.GetScaleValue(sum, startIndex, targetSumIndex);
            float timeRate = luckDrawCurve.Evaluate(progress);
            SetRotateTra(shopPsArr[sum % shopPsArr.Length].transform);
            PlayAudio(luckRotateClip);
            // The check comes after the highlight moves, so the last box is shown before the loop
            // exits.
            if (sum == targetSumIndex)
            {
                break;
            }
            sum++;
            yield return new WaitForSeconds(timeRate);
        }
        yield return new WaitForSeconds(1);
        getPlaneObj.SetActive(true);
        maskObj.SetActive(true);
        // The reward box is cloned only once from the template. The template is turned on briefly
        // so the clone starts active, and the clone's tap target is hidden so it cannot open the
        // explanation.
        if (getObjPs == null)
        {
            getPrefabObj.SetActive(true);
            GameObject obj = Instantiate(getPrefabObj) as GameObject;
            getObjPs = obj.GetComponent<PackedSprite>();
            getObjPs.transform.parent = getPlaneObj.transform;
            getObjPs.transform.localPosition = new Vector3(0, 0.68f, -0.01f);
            obj.transform.localScale = Vector3.one;
            obj.transform.FindChild("btn_GetObjBox").gameObject.SetActive(false);
            getPrefabObj.SetActive(false);
        }
        TextMesh getObjNumTm = getObjPs.transform.FindChild("word_Num").GetComponent<TextMesh>();
        // The count shows only for two or more items, matching the rule for the shop boxes.
        if (ShopNet.getObj.num >= 2)
        {
            getObjNumTm.gameObject.SetActive(true);
            getObjNumTm.text = "x" + ShopNet.getObj.num;
        }
        else
        {
            getObjNumTm.gameObject.SetActive(false);
        }
        getObjPs.PlayAnim(ShopNet.getObj.id.ToString());
        getObjNameTm.text = GlobalTextInfo.GetGlobalText(ShopNet.getObj.id);
        getPlaneObj.animation.Play();
        PlayAudio(getObjClip);
        luckDrawPar.Play(true);
        // Touch is unlocked and the shop rebuilt only at the end of the frame in which Fire1 was
        // released.
        while (!Input.GetButtonUp("Fire1"))
        {
            yield return null;
        }
        yield return new WaitForEndOfFrame();
        InitShopPlane();
        PlaneManager.SetTouch("LuckDrawEffect", true);
    }

    /// <summary>
    /// Returns the index of the box that currently parents the highlight, or 0 if none does.
    /// </summary>
    private int GetCurrentDrawIndex()
    {
        luckDrawRotateTra.gameObject.SetActive(true);
        for (int i = 0; i < shopPsArr.Length; i++)
        {
            if (luckDrawRotateTra.parent == shopPsArr[i].transform)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds six laps of the shop length to the prize's index, so the spin always covers several
    /// full rounds before stopping.
    /// </summary>
    private int GetTargetSumIndex()
    {
        for (int i = 0; i < ShopNet.shopObjArr.Length; i++)
        {
            if (ShopNet.shopObjArr[i].id == ShopNet.getObj.id)
            {
                return i + ShopNet.shopObjArr.Length * 6;
            }
        }
        return 0;
    }

    /// <summary>
    /// Any status other than NORMAL uses its own enum value as the text id.
    /// </summary>
    private void SetDrawStatus()
    {
        int drawNum = LUCK_DRAW_NUM;
        string statusWord = string.Empty;
        if (ShopNet.shopStatus == ShopStatus.NORMAL)
        {
            statusWord = GlobalTextInfo.GetGlobalText(20053);
        }
        else
        {
            statusWord = GlobalTextInfo.GetGlobalText((int)ShopNet.shopStatus);
            switch (ShopNet.shopStatus)
            {
                case ShopStatus.HALF:
                    drawNum /= 2;
                    break;
                case ShopStatus.FREE:
                    drawNum = 0;
                    break;
            }
        }
        luckDrawNumTm.text = drawNum.ToString();
        drawStatusTm.text = statusWord;
    }

    /// <summary>
    /// Parents the highlight to the box and sets its local z to 0.01, which offsets it slightly
    /// from the box.
    /// </summary>
    private void SetRotateTra(Transform tra)
    {
        luckDrawRotateTra.parent = tra;
        luckDrawRotateTra.localPosition = new Vector3(0, 0, 0.01f);
    }

    /// <summary>
    /// When hasFirstGemDraw is set, the single gem draw uses animation 1 and shows 250, and the red
    /// point is hidden. The red point shows when hasFirstGemDraw is false.
    /// </summary>
    public void InitDrawPlane()
    {
        int aniIndex = 0;
        int frienedDrawNum = 0;
        //提示宝石免费抽奖
        if (ActiveNet.hasFirstGemDraw)
        {
            aniIndex = 1;
            frienedDrawNum = 250;
        }
        gemDrawRedPointObj.SetActive(!ActiveNet.hasFirstGemDraw);
        gemDrawOneTakeTm.text = frienedDrawNum.ToString();

        gemDrawOnePs.PlayAnim(aniIndex);
        nowPointNumTm.text = Data.friendPoint.ToString();
        int drawNum = GetFriendDrawNum();
        friendPointRedPointObj.SetActive(drawNum > 0);
        // The point draw count shown is clamped to 1–10, so 2500 points (12 draws) show 10 and
        // cost text 2000, and 0 points show 1 and cost text 200. The red point uses the unclamped
        // count, so it appears only when at least one draw is affordable.
        if (drawNum > 10)
        {
            drawNum = 10;
        }
        else if (drawNum <= 0)
        {
            drawNum = 1;
        }
        maxTaskFriendPointTm.text = (drawNum * DRAW_FRIEND_POINT).ToString();
        pointDrawNt.SetNum(drawNum);
        energyDrawNt.transform.localScale = gemDrawNt.transform.localScale = pointDrawNt.transform.localScale = 0.8f * Vector3.one;
        InitGemUsedBar();
    }

    /// <summary>
    /// Wraps Data.gemUsedNum into the 0–4999 range and writes it back, so 6250 becomes 1250. The
    /// bar is 2.6 times the fraction GetScaleValue returns for 0–5000 and is hidden when narrower
    /// than 0.1.
    /// </summary>
    private void InitGemUsedBar()
    {
        if (Data.gemUsedNum >= 5000)
        {
            Data.gemUsedNum %= 5000;
        }
        float per = StaticFunctions.GetScaleValue(Data.gemUsedNum, 0, 5000);
        float barWidth = Mathf.Lerp(0, 2.6f, per);
        takeGemBarPs.SetSize(barWidth, takeGemBarPs.height);
        takeGemBarPs.gameObject.SetActive(barWidth >= 0.1f);
        takeGemNumTm.text = Data.gemUsedNum + "/" + 5000;
    }

    public static int GetFriendDrawNum()
    {
        return Data.friendPoint / DRAW_FRIEND_POINT;
    }

    private void InitGemPlane()
    {
        SetActiveInfo(gemActiveTmArr, additionGemArr, 20034, true);
    }

    private void InitGoldPlane()
    {
        SetActiveInfo(goldActiveTmArr, additionGoldArr, 20035, false);
    }

    /// <summary>
    /// Loops over five slots, reading ActiveNet.firstPayArr[i] and activeTmArr[i], so both need at
    /// least five entries. The parent is turned on before its animation is set, then turned off
    /// again when the amount is 0.
    /// </summary>
    private void SetActiveInfo(TextMesh[] activeTmArr, int[] additionArr, int wordId, bool isGemPlane)
    {
        for (int i = 0; i < additionArr.Length; i++)
        {
            int additionNum = ActiveNet.firstPayArr[i] == 1 && isGemPlane ? gemArr[i] : additionArr[i];
            activeTmArr[i].text = GlobalTextInfo.GetGlobalText(wordId, additionNum);
            activeTmArr[i].transform.parent.gameObject.SetActive(true);
            if (isGemPlane)
            {
                int index = ActiveNet.firstPayArr[i] == 1 ? 0 : 1;
                activeTmArr[i].transform.parent.GetComponent<PackedSprite>().PlayAnim(index);
            }
            activeTmArr[i].transform.parent.gameObject.SetActive(additionNum > 0);
        }
        if (isGemPlane)
        {
            // The title is the same in both branches; only the content changes. A nonzero
            // monthlyCard value is passed into the content text.
            if (Data.monthlyCard == 0)
            {
                monthTitleTm.text = GlobalTextInfo.GetGlobalText(20039);
                monthContentTm.text = GlobalTextInfo.GetGlobalText(20040);
            }
            else
            {
                monthTitleTm.text = GlobalTextInfo.GetGlobalText(20039);
                monthContentTm.text = GlobalTextInfo.GetGlobalText(20041, (int)Data.monthlyCard);
            }
        }
    }

    /// <summary>
    /// Redraws the friend points and rebuilds the current plane whenever the base info is
    /// refreshed.
    /// </summary>
    protected override void SetBaseInfo()
    {
        base.SetBaseInfo();
        nowPointNumTm.text = Data.friendPoint.ToString();
        UpdatePlane(currentPlaneKind);
    }

    /// <summary>
    /// Textures are unloaded before the base close runs its finishing actions.
    /// </summary>
    protected override void CloseMainPlane(params Action[] overFunction)
    {
        UnLoadTexture();
        base.CloseMainPlane(overFunction);
    }

    /// <summary>
    /// Gem buys go to the native purchase call on iPhone and Android and open an info box in the
    /// OSX editor; other platforms do nothing. Gold buys send the slot index plus one as Buy_id, so
    /// slot 0 sends 1.
    /// </summary>
    private void BuyEvent(int buyIndex, PlaneKind curPlaneKind)
    {
        switch (curPlaneKind)
        {
            case PlaneKind.GEM_PLANE:
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.Android:
                        MomoMsgManager.MomoBuyProduct(buyIndex, BuyGemSuccess, BuyGemFail);
                        break;
                    case RuntimePlatform.OSXEditor:
                        PlaneManager.boxPlane.OpenInfoPlane(ResultInfo.CAN_NOT_PAY.GetHashCode());
                        break;
                }
                break;
            case PlaneKind.GOLD_PLANE:
                ActiveNet.BuyGold(buyIndex + 1);
                break;
        }
    }

    /// <summary>
    /// Static, so the wait runs as a coroutine on PlaneHandle.self rather than on this screen's
    /// instance.
    /// </summary>
    private static void BuyGemSuccess(string ret)
    {
        NetTransportPlane.SetShow(true);
        PlaneHandle.self.StartCoroutine(WaitGetGemInfo());
    }

    private static void BuyGemFail(string ret)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                NetworkRoutine.ShowError(GlobalTextInfo.GetGlobalText(20047) + GlobalTextInfo.GetGlobalText(20048));
                break;
            case RuntimePlatform.Android:
                NetworkRoutine.ShowError(GlobalTextInfo.GetGlobalText(20048));
                break;
        }
    }

    /// <summary>
    /// Locks touch, waits three seconds, then asks ShopNet to finish the payment. EndPayCallBack
    /// compares the result with the gem count captured here.
    /// </summary>
    private static IEnumerator WaitGetGemInfo()
    {
        nowGem = Data.gem;
        PlaneManager.SetTouch(self, false);
        yield return new WaitForSeconds(3);
        ShopNet.EndPay(EndPayCallBack);
    }

    /// <summary>
    /// An unchanged gem count restarts the wait and increments requestNum. When requestNum already
    /// equals REQUEST_MAX_NUM, the counter is reset and error 20021 is shown. A changed count just
    /// hides the transport plane; in both of these two outcomes touch is unlocked under the
    /// "ShopNet" key.
    /// </summary>
    private static void EndPayCallBack()
    {
        if (nowGem == Data.gem)
        {
            if (requestNum == REQUEST_MAX_NUM)
            {
                requestNum = 0;
                NetTransportPlane.SetShow(false);
                PlaneManager.SetTouch("ShopNet", true);
                NetworkRoutine.ShowError(20021);
            }
            else
            {
                BuyGemSuccess(string.Empty);
                requestNum++;
            }
        }
        else
        {
            NetTransportPlane.SetShow(false);
            PlaneManager.SetTouch("ShopNet", true);
        }
    }

    /// <summary>
    /// Does nothing when the screen is not open; otherwise it shows the effect object and starts
    /// the effect with the given objects.
    /// </summary>
    public static void ShowDrawEffect(params ObjInfo[] objInfoArr)
    {
        if (self == null)
        {
            return;
        }
        self.drawEffect.gameObject.SetActive(true);
        self.drawEffect.StartDrawEffect(objInfoArr);
    }

    /// <summary>
    /// A non-empty array is copied into the first five entries, so it needs at least five values.
    /// An empty array sets every slot to 0, which hides all slots on the next SetActiveInfo.
    /// </summary>
    public static void SetGetActive(bool isGem, int[] activeArr)
    {
        int[] tempArr = isGem ? additionGemArr : additionGoldArr;
        if (activeArr.Length > 0)
        {
            for (int i = 0; i < tempArr.Length; i++)
            {
                tempArr[i] = activeArr[i];
            }
        }
        else
        {
            for (int i = 0; i < tempArr.Length; i++)
            {
                tempArr[i] = 0;
            }
        }
    }

    /// <summary>
    /// Shows the tip and refreshes the base info even when this screen is closed; the exchange
    /// sound plays only when it is open.
    /// </summary>
    public static void BuySuccess()
    {
        RolePlane.self.OpenTipPLane(1);
        MainPlaneManager.UpdateBaseInfo();
        if (self != null)
        {
            self.PlayAudio(self.exchangeClip);
        }
    }
}
