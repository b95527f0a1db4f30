/*
 * Shows one player's profile card and lets the viewer act on the friendship from it. Start
 * registers the card's camera with UIManager, plays the opening animation and fills the card
 * either from the local player's own data (SetSelfInfo) or from the FriendCardInfo in info
 * (SetPlayerInfo). Both paths share the Momo profile, game statistics, relation icon and button
 * helpers. Update turns a released tap on a named object into an add-friend, add-Momo-friend,
 * delete-friend or close action, and the success callbacks update the buttons or open a tip whose
 * callback closes the card. Closing removes the camera added in Start and clears RolePlane's
 * card-shown flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PlayerCardPlane : PlaneManager
{
    public PackedSprite playerSexPs;
    public PackedSprite playerExpPs;
    public PackedSprite playerExpBarHeadPs;
    public TextMesh playerNameTm;
    public TextMesh playerDisTm;
    public TextMesh playerLvTm;
    public TextMesh campaginProgressTm;
    public TextMesh starsSumTm;
    public TextMesh challengeScoreTm;
    public TextMesh playerIdTm;
    public TextMesh hellLevelProgressTm;
    public TextMesh combatValueTm;
    public PackedSprite texFrameInPs;
    public PackedSprite texFrameOutPs;
    public PackedSprite friendTypePs;
    public UIButton btnAddMomoFriend;
    public UIButton btnDeleteFriend;
    public UIButton btnAddFriend;
    public GameObject btnApplication;
    public FriendCardInfo info;
    public GameObject headPhotoObj;
    public MechEquipMentInfo mechEquipment;
    public MechEquipMentInfo[] mechObjs;
    public Texture2D guestIconTex;
    public Animation showBoxAnim;
    public Camera camPlayerCardPlane;
    /// <summary>
    /// Set to the running instance in Start; AnimationEventAction checks it before closing.
    /// </summary>
    public static PlayerCardPlane self;

    protected override void Start()
    {
        base.Start();
        self = this;
        // The close paths later remove UI camera slot 1, which expects this camera to be the
        // second one registered.
        UIManager.instance.AddCamera(camPlayerCardPlane, ~0, Mathf.Infinity, 1);
        showBoxAnim.Play();
        
        // The own card is built from Data with guest fallbacks; any other relation is built only
        // from info.
        if (info.friendType == FriendType.Self)
            SetSelfInfo();
        else
            SetPlayerInfo();
    }

    protected override void Update()
    {
        base.Update();
        if (Input.GetButtonUp("Fire1"))
        {
            // TouchControl fills the inherited hit field, and the action is picked by the hit
            // object's name, so a renamed button object no longer matches its case.
            if (TouchControl(camPlayerCardPlane))
            {
                switch (hit.transform.name)
                {
                    case "btn_AddFriend":
                        PlayAudio(clickAudioClip);
                        // The success callbacks below change the card; the last argument of each
                        // request is passed as null.
                        FriendNet.RequestAddFriend(info.momoUserInfo.id, RequestAddFriendSuccess, null);
                        break;
                    case "btn_AddMoMoFriend":
                        PlayAudio(clickAudioClip);
                        MomoMsgManager.MomoAddFriend(info.momoUserInfo.id, AddMomoFriendSuccess, null);
                        break;
                    case "btn_DeleteFriend":
                        PlayAudio(clickAudioClip);
                        FriendNet.DeleteFriend(info.momoUserInfo.id, DeleteFriendSuccess, null);
                        break;
                    case "btn_Close":
                        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"), 1);
                        CloseMainPlane();
                        break;
                }
            }
        }
    }

    protected override void CloseMainPlane(params Action[] overFunction)
    {
        // Tells RolePlane the card is no longer shown before the camera is removed and the base
        // close runs.
        RolePlane.self.isShowFriendCardPlane = false;

        if (UIManager.instance != null)
            if (UIManager.instance.uiCameras.Length >= 2) UIManager.instance.RemoveCamera(1);

        base.CloseMainPlane(overFunction);
    }

    /// <summary>
    /// Passed to RolePlane.OpenTipPLane as the callback after a successful friend request. It
    /// repeats the camera and flag cleanup, then closes the card only while self is set.
    /// </summary>
    public void AnimationEventAction()
    {
        if (UIManager.instance != null)
            if (UIManager.instance.uiCameras.Length >= 2) UIManager.instance.RemoveCamera(1);

        RolePlane.self.isShowFriendCardPlane = false;

        if (self != null)
            CloseMainPlane();
    }

    private void RequestAddFriendSuccess()
    {
        // The add button is swapped for the application marker and info.isApplication is set, so a
        // card rebuilt from the same info shows the marker through ShowButtonByFriendType.
        btnApplication.SetActive(true);
        btnAddFriend.gameObject.SetActive(false);
        info.isApplication = true;
        RolePlane.self.OpenTipPLane(2, AnimationEventAction);
    }

    private void AddMomoFriendSuccess(string ret)
    {
        DebugText.Log("MomoReturn = " + ret);
        // Disabling the BoxCollider as well as the control stops raycasts from hitting the button
        // again, matching the isApplication branch for game friends in ShowButtonByFriendType.
        btnAddMomoFriend.controlIsEnabled = false;
        btnAddMomoFriend.gameObject.GetComponent<BoxCollider>().enabled = false;
        RolePlane.self.OpenTipPLane(2, AnimationEventAction);
        info.isApplication = true;
    }

    private void DeleteFriendSuccess()
    {
        // Only the hire list on LevelDetailPlane is refreshed, and only when that plane exists;
        // the card itself is left as it is.
        if (LevelDetailPlane.self != null)
            LevelDetailPlane.self.RefreshHireScrollPlane();
    }

    //玩家详细信息
    private void SetPlayerInfo()
    {
        // Without info nothing is filled and the card keeps its scene defaults.
        if (info == null)
            return;

        SetMomoInfo(info.momoUserInfo);
        SetGameInfo(info.gameUserInfo);
        SetPlayerFriendType();
        ShowButtonByFriendType(info.friendType, info.isApplication);
    }

    //玩家关系
    private void SetPlayerFriendType()
    {
        FriendType friendType = info.friendType;

        // Relations without an icon of their own borrow one. MomoGameFriend shows the MomoFriend
        // icon, OldGameFriend the NearBy icon, and Other is treated like Self, which hides the
        // icon. All other values play the frame whose index is the enum's int value.
        switch (info.friendType)
        {
            case FriendType.MomoGameFriend:
                friendType = FriendType.MomoFriend;
                break;
            case FriendType.Other:
                friendType = FriendType.Self;
                break;
            case FriendType.OldGameFriend:
                friendType = FriendType.NearBy;
                break;
        }

        if (friendType == FriendType.Self)
        {
            friendTypePs.gameObject.SetActive(false);
            // Moves the name 0.2 left into the space the hidden icon leaves.
            playerNameTm.transform.localPosition -= new Vector3(0.2f, 0, 0);
        }
        else
            friendTypePs.PlayAnim((int)friendType);
    }

    //玩家个人详细信息
    private void SetSelfInfo()
    {
        // Momo users take sex, name, distance and photo from the Momo profile. Guests get no sex
        // icon, the name from Data, a distance of 0km and guestIconTex.
        if (Data.isMomoUser)
            SetMomoInfo(info.momoUserInfo);
        else
        {
            playerSexPs.gameObject.SetActive(false);
            playerNameTm.transform.localPosition -= new Vector3(0.2f, 0, 0);
            SetPlayerName(Data.playerNameStr);
            playerDisTm.text = "0km";
            FriendNet.SetPhotoTexture(headPhotoObj.renderer.material, guestIconTex);
        }

        SetPlayerFriendType();
        // This path turns the ID line on and fills it from Data.PlayerUid.
        playerIdTm.transform.gameObject.SetActive(true);
        playerIdTm.text = "ID:" + Data.PlayerUid.ToString();
        ShowButtonByFriendType(info.friendType, info.isApplication);
        SetGameInfo(info.gameUserInfo);
    }

    //设置Momo玩家信息
    private void SetMomoInfo(MomoUserInfo info)
    {
        if (info != null)
        {
            if (info.isWoman)
                playerSexPs.PlayAnim("woman");
            else
                playerSexPs.PlayAnim("man");

            SetPlayerName(info.emojiName);
            playerDisTm.text = info.distance;
            FriendNet.SetPhotoTexture(headPhotoObj.renderer.material, info.iconTex);
        }
    }

    //设置Game玩家信息
    private void SetGameInfo(GameUserInfo info)
    {
        if (info != null)
        {
            // Both the level and the experience within that level are derived by Data from the
            // total userExp.
            int playerLevel = Data.GetPlayerLevel(info.userExp);
            int playerCurExp = Data.GetPlayerCurExp(info.userExp);
            playerLvTm.text = playerLevel.ToString();
            SetPlayerExpBar(playerCurExp, playerLevel);
            SetLevelProgress(campaginProgressTm, info.userMaxBattleLevel);
            SetLevelProgress(hellLevelProgressTm, info.userMaxHellLevel);
            SetCombatValue(info.fightPower);
            SetStarSumNt(info.userStars);
            challengeScoreTm.text = info.sumChallengeScore.ToString();
            SetPlayerEquipments(info.mechInfo, info.equipInfoArr);
        }
    }

    private void SetPlayerName(string name)
    {
        EmojiText.SetEmojiStr(name, playerNameTm, false);
    }

    //根据好友关系判断显示哪个按钮
    private void ShowButtonByFriendType(FriendType type, bool isApplication)
    {
        // Only the buttons named in a case are switched; the others keep their scene state. A
        // pending application (isApplication) replaces the add button with btnApplication for
        // strangers, or locks the Momo add button for game friends.
        switch (type)
        {
            case FriendType.GameFriend:
                btnAddFriend.gameObject.SetActive(false);
                btnAddMomoFriend.gameObject.SetActive(true);
                btnDeleteFriend.gameObject.SetActive(true);

                if (isApplication)
                {
                    btnAddMomoFriend.controlIsEnabled = false;
                    btnAddMomoFriend.gameObject.GetComponent<BoxCollider>().enabled = false;
                }

                break;
            case FriendType.MomoFriend:
                btnAddFriend.gameObject.SetActive(false);
                ChangePlaneFrameScale();
                break;
            case FriendType.MomoGameFriend:
                btnAddFriend.gameObject.SetActive(false);
                btnDeleteFriend.gameObject.SetActive(true);

                // Places the delete button at a fixed local position for this relation.
                btnDeleteFriend.transform.localPosition = new Vector3(0, -2.1153f, -0.03f);

                break;
            case FriendType.NearBy: //附近的人
            case FriendType.Other: //陌生人-陌生玩家
            case FriendType.OldGameFriend: // 曾经是友人
                if (isApplication)
                {
                    btnApplication.SetActive(true);
                    btnAddFriend.gameObject.SetActive(false);
                }
                else
                {
                    btnAddFriend.gameObject.SetActive(true);
                }
                break;
            case FriendType.Self://自己
                btnAddFriend.gameObject.SetActive(false);
                ChangePlaneFrameScale();
                // The own card also raises the card camera by 0.36.
                camPlayerCardPlane.transform.localPosition += new Vector3(0, 0.36f, 0);
                break;
        }
    }

    private void ChangePlaneFrameScale()
    {
        // Used for MomoFriend and Self cards. Both frames move up 0.33 and get fixed heights, with
        // the outer frame 0.06 taller than the inner one.
        texFrameInPs.transform.localPosition += new Vector3(0, 0.33f, 0);
        texFrameOutPs.transform.localPosition += new Vector3(0, 0.33f, 0);
        texFrameInPs.height = 4.57f;
        texFrameOutPs.height = 4.63f;
    }

    private void SetLevelProgress(TextMesh tm, int level)
    {
        // Zero is shown as 0 directly, skipping the -10 offset below.
        if (level == 0)
        {
            tm.text = 0.ToString();
            return;
        }

        // Example: level 1205 gives 12 + 205 - 10 = 207.
        int normalLv = level / 100;
        int hellLv = level % 1000;
        int playerProgress = normalLv + hellLv - 10;

        tm.text = playerProgress.ToString();
    }

    private void SetCombatValue(int value)
    {
        combatValueTm.text = value.ToString();
    }

    private void SetStarSumNt(int stars)
    {
        starsSumTm.text = stars.ToString();
    }

    private void SetPlayerExpBar(int nowExp, int playerLevel)
    {
        float scaleValue = 0;

        // Level 80 shows a full bar without reading Data.exps. Other levels scale current
        // experience against Data.exps[playerLevel - 1], so playerLevel must be at least 1.
        if (playerLevel == 80)
        {
            scaleValue = 1;
        }
        else
        {
            scaleValue = StaticFunctions.GetScaleValue(nowExp, 0, Data.exps[playerLevel - 1]);
        }

        // Example: a scaleValue of 0.5 puts the bar head at x = -0.1 and makes the bar 1 unit
        // wide.
        playerExpBarHeadPs.transform.localPosition = new Vector3(Mathf.Lerp(-1.08f, 0.88f, scaleValue), 0, -0.03f);

        float expBarNowWidth = Mathf.Lerp(0, 2, scaleValue);
        // Widths under 0.08 are hidden by an x scale of 0. For example, a scaleValue of 0.03 gives
        // a width of 0.06 and no visible bar.
        int isShow = (expBarNowWidth < 0.08f) ? 0 : 1;

        playerExpPs.transform.localScale = new Vector3(isShow, 1, 1);
        playerExpPs.SetSize(expBarNowWidth, playerExpPs.height);
    }

    private void SetPlayerEquipments(ObjInfo mechInfo, ObjInfo[] equipInfo)
    {
        // With no mech, all three slots show their empty state and mechEquipment is not
        // initialised. The method expects mechObjs to hold at least three entries.
        if (mechInfo == null)
        {
            for (int i = 0; i < 3; i++)
            {
                mechObjs[i].InitNoData();
            }
            return;
        }
        else
            mechEquipment.Init(mechInfo, true);


        // Null entries are dropped so equipment fills slots from the left. For example, [a, null,
        // b] fills slots 0 and 1 and empties slot 2.
        List<ObjInfo> normalEquip = new List<ObjInfo>();

        if (equipInfo != null)
        {
            for (int i = 0, max = equipInfo.Length; i < max; i++)
            {
                if (equipInfo[i] != null)
                {
                    normalEquip.Add(equipInfo[i]);
                }
            }
            int normalEquipNum = normalEquip.Count;

            for (int i = 0; i < normalEquipNum; i++)
            {
                mechObjs[i].Init(normalEquip[i], false);
            }

            for (int i = normalEquipNum; i < 3; i++)
            {
                mechObjs[i].InitNoData();
            }

            // When there are exactly two items, both filled slots move 0.5 to the right.
            if (normalEquipNum == 2)
            {
                for (int i = 0; i < 2; i++)
                {
                    mechObjs[i].gameObject.transform.localPosition += new Vector3(0.5f, 0, 0);
                }
            }

            normalEquip.Clear();
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                mechObjs[i].InitNoData();
            }
        }
    }
}
