/*
 * Drives a ranking panel with four tabs (local, world, game friends and momo friends), each
 * holding its own list of player cards and the player's own rank. Start caches both maps, builds
 * the player's own card at the bottom and opens the game-friend tab. Friend tabs are built locally
 * from FriendNet.friendInfoDic plus the player, sorted and numbered. Local and world tabs fetch a
 * rank string from MomoMsgManager, then a second request, FriendNet.GetPlayerInfo, fills in game
 * data before the list is shown. Results are cached per tab until CloseMainPlane frees the icon
 * textures and destroys the panel objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankPlane : MainPlaneManager
{
    public enum ShowRank { LOCAL, WORLD, GAME_FRIEND, MOMO_FRIEND }
    private const int SHOW_RANK_TYPE_NUM = 4;

    public static RankPlane self;
    public GameObject challengePlaneObj;
    public GameObject parentPlaneObj;
    public GameObject challengeRankRewardObj;
    public GameObject receiveAwardsObj;
    public PackedSprite[] triggerBgPsArr;
    public SlidePlane slidePlane;
    RankBox myRankBox;

    /// <summary>
    /// Number of entries asked for on each local or world rank request.
    /// </summary>
    public static int showRankListNum = 100;
    /// <summary>
    /// Per-tab player list; a null value means the tab has not been loaded yet and is the cue to
    /// build or fetch it.
    /// </summary>
    Dictionary<ShowRank, FriendCardInfo[]> peopleInfoDic;
    /// <summary>
    /// Per-tab rank of the player, shown on myRankBox; it stays 0 until a friend list is built or a
    /// rank response is parsed.
    /// </summary>
    Dictionary<ShowRank, int> rankDic;
    /// <summary>
    /// Starts at LOCAL, the enum default, so the first ShowRankInfo call in InitRankPlane
    /// (GAME_FRIEND) is not skipped as a repeat.
    /// </summary>
    private ShowRank showRank;

    /// <summary>
    /// Remembers which row asked to send stamina, so SendPhySuccess can update that row once the
    /// reply arrives.
    /// </summary>
    RankBox sendPhyRankBox; //赠送体力用

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        self = this;
        base.Start();
        InitData();

        InitRankPlane();
    }

    void InitData()
    {
        // Detaches this panel and the challenge panel from their parents, so CloseMainPlane
        // destroys challengePlaneObj and parentPlaneObj explicitly.
        transform.parent = null;
        challengePlaneObj.transform.parent = null;
        rankDic = new Dictionary<ShowRank, int>();
        peopleInfoDic = new Dictionary<ShowRank, FriendCardInfo[]>();
        // Adds one entry per enum value (MOMO_FRIEND + 1 = 4), so every tab key exists and the
        // indexers used later never throw.
        for (int i = 0; i < (int)ShowRank.MOMO_FRIEND + 1; i++)
        {
            ShowRank _showRank = (ShowRank)i;
            rankDic.Add(_showRank, 0);
            peopleInfoDic.Add(_showRank, null);
        }
    }

    void InitRankPlane()
    {
        InitWorldRankReward(Data.WorldRank);
        InitMyRankBox();
        ShowRankInfo(ShowRank.GAME_FRIEND);
    }

    /// <summary>
    /// 初始化世界排名奖励
    /// </summary>
    void InitWorldRankReward(int worldRank)
    {
        // A rank of 0 or below, or one past the last rewarded rank, means no reward object is
        // created.
        if (worldRank > 0 && worldRank <= ChallengeRankReward.GetMaxRank()) //在排行榜上
        {
            GameObject newChRRobj = Instantiate(receiveAwardsObj, new Vector3(0, 0, -6), Quaternion.identity) as GameObject;
            newChRRobj.transform.parent = transform;
        }
    }

    void InitMyRankBox()
    {
        // Reuses the slide row prefab for the player's own card, which is pinned to the bottom
        // edge instead of scrolling with the list.
        GameObject newRankCardObj = Instantiate(slidePlane.slidePrefabObj) as GameObject;
        newRankCardObj.transform.parent = transform;
        float yPos = PlaneLocateManager.GetLocatePos(PlaneLocateManager.LocateDir.BOTTOM,
            -1.84f, 1f);
        newRankCardObj.transform.localPosition = new Vector3(0, yPos, -0.1f);
        myRankBox = newRankCardObj.GetComponent<RankBox>();
        myRankBox.SetPhyPs(false);
        myRankBox.SetMyBg();
        // Runs before ShowRankInfo in InitRankPlane, so showRank is still LOCAL at this point.
        myRankBox.SetRankBox(GetMyCardInfo(), showRank);
    }

    /// <summary>
    /// Builds a fresh card for the player on every call from the current static Data, MechNet,
    /// ChallengeNet and FriendNet values.
    /// </summary>
    FriendCardInfo GetMyCardInfo()
    {
        FriendCardInfo myFriendCardInfo = new FriendCardInfo(Data.myMomoInfo, FriendType.Self);
        int maxBattleLevel = FriendNet.GetPlayerMaxBattleLevel();
        int maxHellLevelPlayer = FriendNet.GetPlayerMaxHellLevel();
        GameUserInfo myGameInfo = new GameUserInfo
            (MechNet.currentMechInfo, MechNet.equipInfoArr, ChallengeNet.sumScore,
             maxBattleLevel, maxHellLevelPlayer, Data.starAll, Data.playerTotalExp, Data.fightPower);
        myFriendCardInfo.gameUserInfo = myGameInfo;
        return myFriendCardInfo;
    }

    void ShowRankInfo(ShowRank _showRank)
    {
        // Tapping the tab that is already open does nothing, which also avoids a second rank
        // request for the same tab.
        if (showRank == _showRank)
        {
            return;
        }
        showRank = _showRank;

        SetSelectBar((int)showRank, triggerBgPsArr);

        switch (showRank)
        {
            case RankPlane.ShowRank.LOCAL:
            case RankPlane.ShowRank.WORLD:
                SetOtherRankInfo(showRank);
                break;
            case RankPlane.ShowRank.GAME_FRIEND:
            case RankPlane.ShowRank.MOMO_FRIEND:
                SetFriendRankInfo(showRank);
                break;
        }
    }

    void SetOtherRankInfo(ShowRank showRank)
    {
        if (peopleInfoDic[showRank] == null)
        {
            // Blocks touches until GetRankScuuess or GetPlayersInfoCallBack turns them back on, so
            // the tab cannot change while the reply is pending; the reply is stored under whatever
            // showRank is then.
            PlaneManager.SetTouch(self, false);
            MomoMsgManager.RankType rankType =
                showRank == ShowRank.WORLD ? MomoMsgManager.RankType.WORLD_RANK : MomoMsgManager.RankType.LOCAL_RANK;
            MomoMsgManager.MomoGetRank(rankType, showRankListNum, GetRankScuuess, null);
        }
        else
        {
            ShowNewPage(showRank);
        }
    }

    void SetFriendRankInfo(ShowRank showRank)
    {
        if (peopleInfoDic[showRank] == null)
        {
            // Only the tab type is needed here; GetFriendListWithType also keeps MomoGameFriend
            // entries, so those friends appear in both friend tabs.
            FriendType filterFrinedType = showRank == ShowRank.GAME_FRIEND ? FriendType.GameFriend : FriendType.MomoFriend;

            FriendCardInfo[] friendInfoArr = new FriendCardInfo[FriendNet.friendInfoDic.Count];
            FriendNet.friendInfoDic.Values.CopyTo(friendInfoArr, 0);

            List<FriendCardInfo> filterFriendList = GetFriendListWithType(friendInfoArr, filterFrinedType);

            FriendCardInfo myFriendCardInfo = GetMyCardInfo();
            filterFriendList.Add(myFriendCardInfo);

            // Ordering comes from FriendCardInfo's default comparison; ranks are then assigned
            // 1-based in that order, e.g. three friends plus the player give ranks 1 to 4.
            filterFriendList.Sort();
            for (int i = 0; i < filterFriendList.Count; i++)
            {
                filterFriendList[i].rank = i + 1;
                // Finds the player's card by reference, since it was just created by
                // GetMyCardInfo, and stores its rank for the medal.
                if (filterFriendList[i] == myFriendCardInfo)
                {
                    rankDic[showRank] = filterFriendList[i].rank;
                }
            }

            // Cached, so later visits to this tab reuse the same order and ranks even if the
            // friend data has changed since.
            peopleInfoDic[showRank] = filterFriendList.ToArray();
        }

        ShowNewPage(showRank);
    }

    List<FriendCardInfo> GetFriendListWithType(FriendCardInfo[] friendInfoArr, FriendType filterFrinedType)
    {
        List<FriendCardInfo> gameFirendInfoList = new List<FriendCardInfo>();
        foreach (FriendCardInfo friendInfoFriend in friendInfoArr)
        {
            // Friends missing either their momo info or their game info are left out of both
            // friend tabs.
            if (friendInfoFriend.momoUserInfo != null && friendInfoFriend.gameUserInfo != null)
            {
                if (friendInfoFriend.friendType == filterFrinedType ||
                    friendInfoFriend.friendType == FriendType.MomoGameFriend)
                {
                    gameFirendInfoList.Add(friendInfoFriend);
                }
            }
        }
        return gameFirendInfoList;
    }

    void InitSlidePlane()
    {
        // Row count follows the current tab's list, and the click handlers and row callback are
        // rebuilt on each page change.
        slidePlane.instantiateNum = peopleInfoDic[showRank].Length;
        slidePlane.maxShowNum = 5;
        slidePlane.yRate = -1.05f;
        slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>>();
        slidePlane.slideActionDic.Add("btn_Photo", ShowPlayCardAction);
        slidePlane.slideActionDic.Add("btn_SendPhy", SendPhyWithFriend);
        slidePlane.showSlideObj = ShowNewScrollObj;
        slidePlane.InitSlidePlane();
    }

    void ShowPlayCardAction(GameObject clickObj)
    {
        // Row buttons are children of the RankBox, so the card data is read from the clicked
        // object's parent.
        RankBox rankBox = clickObj.transform.parent.GetComponent<RankBox>();
        RolePlane.self.ShowFriendCardPlane(rankBox.peopleInfo);
    }

    void SendPhyWithFriend(GameObject clickObj)//赠送体力
    {
        PlaneManager.SetTouch(RankPlane.self, false);
        sendPhyRankBox = clickObj.transform.parent.GetComponent<RankBox>();
        // Touch stays off until SendPhySuccess turns it back on.
        MessageNet.cs_SendPhysicalPowerMessage(sendPhyRankBox.peopleInfo.momoUserInfo.id, SendPhySuccess, null);
    }

    void SendPhySuccess()
    {
        sendPhyRankBox.UpdateSendPhy();  //赠送体力
        RolePlane.self.OpenTipPLane(2);
        PlaneManager.SetTouch(self, true);
    }

    void ShowNewScrollObj(GameObject newObj, int index)
    {
        RankBox rankBox = newObj.GetComponent<RankBox>();
        // index is the row's position in the current tab's array, which is why the array must be
        // set before InitSlidePlane runs.
        rankBox.SetRankBox(peopleInfoDic[showRank][index], showRank);
    }

    protected override void Update()
    {
        base.Update();
        
        // Taps that end a list drag, or any PlaneManager drag, are not handled as button presses.
        if (TouchControl() && !slidePlane.HasDragNow())
        {
            if (Input.GetButtonUp("Fire1") && !PlaneManager.hasDrag)
            {
                switch (PlaneManager.hit.transform.name)
                {
                    case "btn_ChallengeClose":
                        PlayAudio(clickAudioClip);
                        CloseMainPlane();
                        break;
                    case "btn_NormalChallenge": //返回挑战界面
                        ChallengeNet.challengeKind = ChallengeKind.NORMAL;
                        StartCoroutine(ShowChallengePlane());
                        break;
                    case "btn_HellChallenge":  //返回五星级挑战界面
                        ChallengeNet.challengeKind = ChallengeKind.HELL;
                        StartCoroutine(ShowChallengePlane());
                        break;
                    case "btn_RankReward":  //排名奖励按钮
                        PlayAudio(clickAudioClip);
                        challengeRankRewardObj.SetActive(true);
                        break;
                    case "btn_Photo": //自己的玩家排名卡片
                        PlayAudio(clickAudioClip); //音效
                        ShowPlayCardAction(PlaneManager.hit.transform.gameObject);
                        break;
                }

                if (PlaneManager.hit.transform.name.Contains("btn_TriggerBar"))
                {
                    PlayAudio(clickAudioClip); //音效
                    // The number in the button name is cast straight to ShowRank, so the bars must
                    // be numbered in enum order: LOCAL 0, WORLD 1, GAME_FRIEND 2, MOMO_FRIEND 3.
                    ShowRank _showRank = (ShowRank)PlaneManager.GetNameIndex(PlaneManager.hit.transform.name);
                    ShowRankInfo(_showRank);
                }
            }
        }
    }

    IEnumerator ShowChallengePlane()
    {
        // Switches panels only after the frame ends; deactivating this object comes last because
        // it stops coroutines running on it.
        yield return new WaitForEndOfFrame();
        PlayAudio(clickAudioClip); //音效
        //小关卡数据(挑战次数 三星关卡 扫荡)
        challengePlaneObj.SetActive(true);
        //更新挑战次数 和 扫荡
        ChallengePlane.UpdateChallengeBar();
        gameObject.SetActive(false);
    }

    void ShowNewPage(ShowRank showRank)
    {
        InitSlidePlane();
        myRankBox.SetRankMedal(rankDic[showRank]);
    }

    /// <summary>
    /// The reply is split on ';': member entries come first, then the player's rank as the last
    /// field for WORLD or the second to last for LOCAL. For example, the world reply "a;b;c;7"
    /// gives memberIndex 3, rank 7 and three members, ranked 1 to 3 in reply order.
    /// </summary>
    void GetRankScuuess(string rankInfo)
    {
        string[] rankInfoArr = rankInfo.Split(';');
        // An empty first field means no ranking: the tab gets an empty array, so it is not
        // requested again, and touch is restored here because no player info request follows.
        if (rankInfoArr[0] == string.Empty) //返回排名为空
        {
            peopleInfoDic[showRank] = new FriendCardInfo[0];
            ShowNewPage(showRank);
            PlaneManager.SetTouch(self, true);
            return;
        }

        int memberIndex = 0;
        switch (showRank)
        {
            case RankPlane.ShowRank.WORLD:
                memberIndex = rankInfoArr.Length - 1;
                break;
            case RankPlane.ShowRank.LOCAL:
                memberIndex = rankInfoArr.Length - 2;
                break;
        }

        rankDic[showRank] = int.Parse(rankInfoArr[memberIndex]);
        peopleInfoDic[showRank] = new FriendCardInfo[memberIndex];
        string[] ids = new string[memberIndex];
        for (int i = 0; i < memberIndex; i++)
        {
            MomoUserInfo peopleInfo = new MomoUserInfo(rankInfoArr[i]);
            ids[i] = peopleInfo.id;
            FriendType friendType = FriendNet.GetFriendType(ids[i]);
            peopleInfoDic[showRank][i] = new FriendCardInfo(peopleInfo, friendType);
            peopleInfoDic[showRank][i].rank = i + 1;
        }

        // The page is not shown yet; GetPlayersInfoCallBack fills in game data and then shows it.
        FriendNet.GetPlayerInfo(ids, GetPlayersInfoCallBack);
    }

    void GetPlayersInfoCallBack(Dictionary<string, GameUserInfo> userInfoDic)
    {
        // On a null result the page is not redrawn, but touch is still restored below.
        if (userInfoDic != null)
        {
            foreach (KeyValuePair<string, GameUserInfo> info in userInfoDic)
            {
                if (info.Key != null && info.Value != null)
                {
                    // Linear search by id, stopping at the first matching card; ids missing from
                    // the reply leave that card's gameUserInfo as it was.
                    for (int i = 0; i < peopleInfoDic[showRank].Length; i++)
                    {
                        if (peopleInfoDic[showRank][i].momoUserInfo != null &&
                            peopleInfoDic[showRank][i].momoUserInfo.id == info.Key)
                        {
                            peopleInfoDic[showRank][i].gameUserInfo = info.Value;
                            break;
                        }
                    }
                }
            }

            ShowNewPage(showRank);
        }
        PlaneManager.SetTouch(self, true);
    }

    protected override void CloseMainPlane(params System.Action[] overFunction)
    {
        if (ChallengePlane.self != null)
        {
            ChallengePlane.self.CollectNumobj();
        }
        // Frees rank-list textures before the panel objects and the parent's asset bundle are
        // destroyed; base.CloseMainPlane runs last with the callbacks.
        ClearPeopleData();
        
        //卸载prefab
        Destroy(challengePlaneObj);
        parentPlaneObj.GetComponent<PlaneManager>().UnLoadAssetBundle();
        Destroy(parentPlaneObj);
        
        base.CloseMainPlane(overFunction);
    }

    /// <summary>
    /// Only the local and world lists are cleared, since the friend tabs are built from FriendNet's
    /// own records.
    /// </summary>
    public void ClearPeopleData()
    {
        foreach (KeyValuePair<ShowRank, FriendCardInfo[]> info in peopleInfoDic)
        {
            if (info.Key == ShowRank.WORLD || info.Key == ShowRank.LOCAL)
            {
                ClearOtherPeopleData(info.Value);
            }
        }
    }

    public static void ClearOtherPeopleData(FriendCardInfo[] friendCardInfoArr)
    {
        if (friendCardInfoArr != null)
        {
            foreach (FriendCardInfo friendInfo in friendCardInfoArr)
            {
                // Icons of players still in FriendNet.friendInfoDic are left alone; only
                // strangers' textures are destroyed and their references cleared.
                if (friendInfo.momoUserInfo != null && !FriendNet.friendInfoDic.ContainsKey(friendInfo.momoUserInfo.id))
                {
                    Object.Destroy(friendInfo.momoUserInfo.iconTex);
                    friendInfo.momoUserInfo.iconTex = null;
                }
            }
        }
    }
}
