/*
 * A single message box, built on PlaneManager, that shows either an info prompt with one OK button
 * or a select prompt with OK and cancel, using text from the shared table, plus a few fixed panels
 * for first payment, adding a friend, employ results and a full bag. Callers open it through the
 * open methods, which store their callbacks in static fields. Update then reads the base class's
 * static raycast hit on a Fire1 release and matches the button by name. It closes the box before
 * running the stored callback. HasErrorPlane turns server result codes into these prompts through
 * the static boxPlane accessor.
 */
using UnityEngine;
using System;

public class BoxPlane : PlaneManager
{
    /// <summary>
    /// Message ids given to the box are shifted by this offset into the shared text table, so id 17
    /// reads entry 117.
    /// </summary>
    const int WORD_INDEX_OFFSET = 100;

    /// <summary>
    /// selectPlaneObj and infoPlaneObj are switched opposite to each other by OpenPlane(int, ...).
    /// The add-friend, employ-info, bag-full and first-pay panels open through
    /// OpenPlane(GameObject) and are hidden by CloseBoxPlane.
    /// </summary>
    public GameObject selectPlaneObj;
    public GameObject infoPlaneObj;
    public GameObject addFriendPlaneObj;
    public GameObject friendPhotoObj;
    public GameObject employInfoPlaneObj;
    public GameObject bagFullPlaneObj;
    public GameObject firstPayPlaneObj;

    /// <summary>
    /// OpenBagFullPlane changes only the local x of these two buttons and whether the strengthen
    /// button is active.
    /// </summary>
    public Transform gotoSellBtnTra;
    public Transform gotoStrengTra;

    public TextMesh friendNameTm;
    public TextMesh selectWordTm;
    public TextMesh infoWordTm;
    public NumControlText friendPointNt;
    public NumControlText otherPeopleEmployNt;
    public NumControlText momoFriendEmployNt;
    public NumControlText gameFriendEmployNt;
    public NumControlText getFriendPointNt;
    public NumControlText nowFriendPointNt;
    public TextMesh employSumTm;
    public TextMesh bagFullTm;

    public Animation showBoxAnim;
    public Material firstPayPlaneMat;

    /// <summary>
    /// These callbacks are static and shared by every instance. Each open call overwrites the ones
    /// it takes, so opening a new box replaces the callbacks of one still showing.
    /// </summary>
    static Action SelectTrueAction;
    static Action SelectFalseAction;
    static Action InfoOkAction;

    /// <summary>
    /// Set to OpenBagFullPlane's argument each time that panel opens, and it stays until the next
    /// bag-full box.
    /// </summary>
    static bool _isSellMachine = false;
    public static bool isSellMachine
    {
        get
        {
            return _isSellMachine;
        }
    }

    /// <summary>
    /// Points the base class's raycasts at the TapEffect camera instead of the main camera.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // The message box survives scene loads, so its static callbacks can fire in any scene.
        DontDestroyOnLoad(this);
        rayCamera = TapEffect.self.cam;
    }

    /// <summary>
    /// base.Update fills the static hit and handles btn_Cancel too, playing the click sound there,
    /// while this override closes the box for the same press.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // hit can be empty here once base.Update returns early, so it is checked again.
        if (!isCanTouch || hit.transform == null)
        {
            return;
        }

        if (Input.GetButtonUp("Fire1"))
        {
            // Buttons are matched only by object name, so any collider with one of these names
            // that the ray hits triggers the box's handling.
            switch (hit.transform.name)
            {
                case "btn_SelectOk":
                    // The box closes before the callback runs, so the callback may open a new box.
                    CloseBoxPlane();
                    if(SelectTrueAction != null)
                    {
                        // Confirming drops the cancel callback so a later cancel press cannot run
                        // it; it is dropped first so a box the callback opens keeps its own.
                        SelectFalseAction = null;
                        SelectTrueAction();
                    }

                    break;

                case "btn_Cancel":
                    // The box closes and drops the callback before it runs, so the callback may
                    // open a new box.
                    CloseBoxPlane();
                    if (SelectFalseAction != null)
                    {
                        Action falseAction = SelectFalseAction;
                        SelectFalseAction = null;
                        falseAction();
                    }
                    break;

                case "btn_InfoOk":
                    CloseBoxPlane();
                    if (InfoOkAction != null)
                    {
                        Action okAction = InfoOkAction;
                        InfoOkAction = null;
                        okAction();
                    }
                    break;
            }

        }
    }

    /// <summary>
    /// With no callback, OK only closes the box. The string array is handed on as the placeholder
    /// values.
    /// </summary>
    public void OpenInfoPlane(int wordId, Action _InfoOkAction = null, params string[] textValue)
    {
        InfoOkAction = _InfoOkAction;
        OpenPlane(wordId, true, textValue);
    }

    /// <summary>
    /// Both callbacks are replaced. A null cancel callback means cancel only closes the box.
    /// </summary>
    public void OpenSelectPlane(int wordId, Action _SelectTrueAction, Action _SelectFalseAction = null, params object[] textValue)
    {
        SelectTrueAction = _SelectTrueAction;
        SelectFalseAction = _SelectFalseAction;
        OpenPlane(wordId,false, textValue);
    }

    public void OpenPlane(int wordId, bool isInfoPlane, params object[] textValue)
    {
        // Activating the box runs the base OnEnable, which switches off NGUI camera input until
        // CloseBoxPlane deactivates the box.
        gameObject.SetActive(true);
        RolePlane.self.LoadTexture();
        // Places the box one unit along world z from the camera position. For example, a camera at
        // z -10 puts the box at z -9.
        transform.position = GetShowPos(false);

        infoPlaneObj.SetActive(isInfoPlane);
        selectPlaneObj.SetActive(!isInfoPlane);

        TextMesh showText = isInfoPlane ? infoWordTm : selectWordTm;
        // textValue fills in the placeholders in the chosen text.
        showText.text = GlobalTextInfo.GetGlobalText(wordId + WORD_INDEX_OFFSET, textValue);

        // The opening animation does not play during battle.
        if (Data.whichStep != SCENE.battle)
        {
            showBoxAnim.Play();
        }
    }

    /// <summary>
    /// LoadMaterial fills each of this box's materials with the texture named after that material.
    /// The texture load inside OpenPlane is RolePlane's.
    /// </summary>
    public void OpenFirstPayPlane()
    {
        LoadMaterial();
        OpenPlane(firstPayPlaneObj);
    }

    /// <summary>
    /// Reads the friend from SelectLevel.employInfo. When that user has no icon texture, the photo
    /// keeps whatever texture it showed before.
    /// </summary>
    public void OpenAddFriendPlane()
    {
        OpenPlane(addFriendPlaneObj);
        friendNameTm.text = SelectLevel.employInfo.momoUserInfo.emojiName;
        if (SelectLevel.employInfo.momoUserInfo.iconTex != null)
        {
            friendPhotoObj.renderer.material.mainTexture = SelectLevel.employInfo.momoUserInfo.iconTex;
        }
        friendPointNt.SetNum(Data.friendPoint); 
    }

    public void OpenEmployInfoPlane()
    {
        OpenPlane(employInfoPlaneObj);
        otherPeopleEmployNt.SetNum(Data.employInfo.otherPeopleSum);
        gameFriendEmployNt.SetNum(Data.employInfo.gameFriendSum);
        momoFriendEmployNt.SetNum(Data.employInfo.momoFriendSum);
        getFriendPointNt.SetNum(Data.employInfo.GetFriendPoint);
        nowFriendPointNt.SetNum(Data.friendPoint);
        // Entry 127 is read directly, without WORD_INDEX_OFFSET, and the employ sum fills its
        // placeholder.
        employSumTm.text = GlobalTextInfo.GetGlobalText(127, Data.employInfo.sum);
    }

    /// <summary>
    /// For a mech bag, the strengthen button appears only once that feature is unlocked. For a
    /// gunner bag, sellWord stays empty, so text 20050 gets an empty placeholder and only the
    /// centred sell button shows.
    /// </summary>
    public void OpenBagFullPlane(bool isMachinePlane)
    {
        OpenPlane(bagFullPlaneObj);

        Vector3 gotoSellPosition = gotoSellBtnTra.localPosition;
        Vector3 gotoStrengPosition = gotoStrengTra.localPosition;
        string overWord = string.Empty;
        string sellWord = string.Empty;

        _isSellMachine = isMachinePlane;
        if (isMachinePlane)
        {
            if (RolePlane.IsUnlockMachineStrengAndrEvolve(false))
            {
                // Two buttons are set side by side; with only one, the sell button is centred.
                gotoSellPosition.x = -1.42f;
                gotoStrengPosition.x = 1.42f;
                gotoStrengTra.gameObject.SetActive(true);
            }
            else
            {
                gotoSellPosition.x = 0f;
                gotoStrengTra.gameObject.SetActive(false);
            }

            sellWord = GlobalTextInfo.GetGlobalText(20051);
        }
        else
        {
            gotoSellPosition.x = 0f;
            gotoStrengTra.gameObject.SetActive(false);
        }

        overWord = GlobalTextInfo.GetGlobalText(20050, sellWord);
        bagFullTm.text = overWord;

        gotoSellBtnTra.localPosition = gotoSellPosition;
        gotoStrengTra.localPosition = gotoStrengPosition;
    }

    /// <summary>
    /// Positions and activates the given panel rather than the box itself, and plays its animation
    /// only if it has one.
    /// </summary>
    void OpenPlane(GameObject planeObj)
    {
        planeObj.transform.position = GetShowPos(false);
        planeObj.SetActive(true);
        RolePlane.self.LoadTexture();
        if (planeObj.animation != null)
        {
            planeObj.animation.Play();
        }
    }

    /// <summary>
    /// Tips sit 0.1 lower in z than boxes. With the camera at z -10, a box goes to -9 and a tip to
    /// -9.1.
    /// </summary>
    public Vector3 GetShowPos(bool isTips)
    {
        Vector3 showPosition = TapEffect.self.cam.transform.position + Vector3.forward;
        if (isTips)
        {
            showPosition.z += -0.1f;
        }
        return showPosition;
    }

    /// <summary>
    /// Deactivating the box runs the base OnDisable, which turns NGUI input back on. UnLoadTexture
    /// frees this box's own materials, such as those LoadMaterial filled.
    /// </summary>
    public void CloseBoxPlane()
    {
        addFriendPlaneObj.SetActive(false);
        employInfoPlaneObj.SetActive(false);
        bagFullPlaneObj.SetActive(false);
        firstPayPlaneObj.SetActive(false);
        gameObject.SetActive(false);
        UnLoadTexture();
    }

    /// <summary>
    /// Static. It reaches the box through RolePlane.self, so RolePlane must exist. Results not
    /// listed keep true and show nothing, and BAD_PARAM only logs.
    /// </summary>
    public static bool HasErrorPlane(ResultInfo resultInfo)
    {
        // True means the result was treated as an error; SUCCEED and MECH_NOT_EXIST give false.
        bool isTrue = true;
        switch (resultInfo)
        {
            case ResultInfo.SUCCEED:
            case ResultInfo.MECH_NOT_EXIST:
                isTrue = false;
                break;
            case ResultInfo.BUYNUM_NOT_ENOUGH:
                boxPlane.OpenInfoPlane(17);
                break;
            case ResultInfo.POINT_NOT_ENOUTH:
                boxPlane.OpenInfoPlane(4);
                break;
            case ResultInfo.GOLD_NOT_ENOUGH:
                // Confirming opens the gold panel through RolePlane.ChangeGoldPlane. Cancel only
                // closes.
                boxPlane.OpenSelectPlane(0, RolePlane.ChangeGoldPlane);
                break;
            case ResultInfo.GEM_NOT_ENOUGH:
                // In battle, OK runs ContinueDefeat. Elsewhere the player is offered the gem
                // panel.
                if (Data.whichStep == SCENE.battle)
                {
                    boxPlane.OpenInfoPlane(12, UIButtonManager.ubm.ContinueDefeat);
                }
                else
                {
                    boxPlane.OpenSelectPlane(28, RolePlane.ChangeGemPlane);
                }
                break;
            case ResultInfo.EQUIPFRAG_NOT_ENOUGH:
                // The message id depends on the exchange star: at star 2 it is 31, at star 3 it is
                // 32.
                boxPlane.OpenInfoPlane(31 + GunnerNet.exchangeStar - 2);
                break;
            case ResultInfo.FRIEND_EXIST:
                
                // The card panel's animation callback is passed only while that panel is open.
                if (PlayerCardPlane.self != null)
                {
                    // The friend-related results use RolePlane's tip panel instead of this box.
                    RolePlane.self.OpenTipPLane(9, PlayerCardPlane.self.AnimationEventAction);
                }
                else{
                     RolePlane.self.OpenTipPLane(9);
                }
                break;
            case ResultInfo.USER_NOT_EXIST:
                if (PlayerCardPlane.self != null)
                {
                    RolePlane.self.OpenTipPLane(15,PlayerCardPlane.self.AnimationEventAction);
                }
                else
                {
                    RolePlane.self.OpenTipPLane(15);
                }
                break;
            case ResultInfo.FRIEND_NOT_EXIST:
                if (PlayerCardPlane.self != null)
                {
                    RolePlane.self.OpenTipPLane(10, PlayerCardPlane.self.AnimationEventAction);
                }
                else
                {
                    RolePlane.self.OpenTipPLane(10);
                }
                break;
            case ResultInfo.FRIEND_FULL:
                if (PlayerCardPlane.self != null)
                {
                    RolePlane.self.OpenTipPLane(8, PlayerCardPlane.self.AnimationEventAction);
                }
                else
                {
                    RolePlane.self.OpenTipPLane(8);
                }
                break;
            case ResultInfo.BAD_PARAM:
                Debug.Log("服务器错误");
                break;
            case ResultInfo.PHYSICALPOWER_NOT_ENOUGH:
                // These results show a prompt but still return false, so the caller carries on its
                // own flow.
                isTrue = false;
                // Data.PhyBuyNum fills the placeholder of entry 110. Confirming runs the purchase,
                // and cancel has no callback.
                boxPlane.OpenSelectPlane(10, PhysicalPowerNet.BuyPhysicalPower, null, Data.PhyBuyNum);
                break;
            case ResultInfo.LEVELNUM_NOT_ENOUGH:
                isTrue = false;
                boxPlane.OpenInfoPlane(9);
                break;
            case ResultInfo.EMPLOY_IN_WATITIME:
                boxPlane.OpenInfoPlane(23);
                break;
            case ResultInfo.ENERGY_FULL:
                RolePlane.self.OpenTipPLane(3);
                break;
            case ResultInfo.STRENG_QUEUE_COLDING:
                 boxPlane.OpenInfoPlane(19);
                break;
            case ResultInfo.LEVEL_NOT_ENOUGH:
                boxPlane.OpenInfoPlane(20);
                break;
            case ResultInfo.MECH_BAG_FULL:
                isTrue = false;
                boxPlane.OpenBagFullPlane(true);
                break;
            case ResultInfo.GUNNER_BAGL_FULL:
                isTrue = false;
                boxPlane.OpenBagFullPlane(false);
                break;
            case ResultInfo.NO_RANK_REWARD:
                // Expects ReceiveAwards.self to be set, since its callback is passed without a
                // null check.
                RolePlane.self.OpenTipPLane(11, ReceiveAwards.self.AnimationEventAction);
                break;
            case ResultInfo.CODE_INVALID:
                RolePlane.self.OpenTipPLane(12);
                break;
            case ResultInfo.GIFT_RECEIVED:
                RolePlane.self.OpenTipPLane(13, ReceiveAwards.self.AnimationEventAction);
                break;
        }
        // Callers should stop their own flow when this is true, because a prompt has already been
        // shown or the result was logged.
        return isTrue;
    }
}
