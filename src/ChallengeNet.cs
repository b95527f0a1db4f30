/*
 * Keeps the player's challenge records and handles the three challenge requests: begin, submit a
 * result, and sweep. Each request method fills a Hashtable and queues a Task with NetworkRoutine.
 * Its matching _CallBack method parses the JSON reply and returns early when
 * BoxPlane.HasErrorPlane reports an error. On SUCCESS it updates currency, stamina, mission
 * counters and the static record arrays. All state is static and shared with ChallengePlane, which
 * reads the record arrays and whose LoadChallengeLevel enters the battle scene. Normal and hell
 * records sit in separate arrays, chosen through challengeKind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;

public class ChallengeNet
{
    /// <summary>
    /// Written by ChallengePlane.LoadChallengeLevel: -1 after BeginChallenge_CallBack, the reply's
    /// "Gear" value after a sweep.
    /// </summary>
    public static int addGear;

    /// <summary>
    /// Encoded backing string for monsterPoint; read and write the value through that property, not
    /// this field.
    /// </summary>
    public static string _monsterPoint;

    //当前好友所给的积分
    public static int friendPoint = 0;
    /// <summary>
    /// Wave and point last sent by SetChallenge; they are copied to
    /// receiveHighWave/receiveHighPoint only when the server answers SUCCESS.
    /// </summary>
    static int sendHighPoint, sendHighWave;
    public static int receiveHighPoint, receiveHighWave;
    //挑战记录
    public static int[] highWave = new int[8];
    public static int[] highWaveHell = new int[8];
    public static int[] highPoint = new int[8];
    public static int[] highPointHell = new int[8];
    /// <summary>
    /// Sum of all sixteen point slots, normal plus hell, rebuilt by ComputeSumScore.
    /// </summary>
    public static int sumScore;  //总共的积分
    public static FriendCardInfo employFriendInfo;  //我所雇佣的好友信息
    /// <summary>
    /// Set by LoadChallengeLevel: true when the battle scene is entered from a sweep.
    /// </summary>
    public static bool isSkip;
    /// <summary>
    /// Drop lists for the current run: BeginChallenge_CallBack empties them, SetChallenge_CallBack
    /// appends to them and a sweep replaces them.
    /// </summary>
    public static List<ObjInfo> objInfoList = new List<ObjInfo>();
    public static List<GunnerEquipInfo> equipInfoList = new List<GunnerEquipInfo>();
    public static List<EquipFrag> equipFragList = new List<EquipFrag>();
    /// <summary>
    /// Stored by SetChallenge; run at most once, on the next SUCCESS reply, then cleared.
    /// </summary>
    static Action successCallBack;  //设置挑战成功的回调

    //当前是否是挑战模式 个人挑战 或者 挑战地狱
    public static ChallengeKind _challengeKind;

    public static int monsterPoint
    {
        // Every read converts the stored string back with Data.GetRealInt, and every write
        // re-encodes with Data.GetStringWithInt, so the int itself is never kept.
        get { return Data.GetRealInt(_monsterPoint); }
        set { _monsterPoint = Data.GetStringWithInt(value); }
    }

    public static int[] highWaveArr
    {
        get
        {
            // Any kind other than NORMAL reads the hell array.
            return challengeKind == ChallengeKind.NORMAL ? highWave : highWaveHell;
        }
        set
        {
            // Only NORMAL and HELL assign; any other kind leaves both arrays unchanged.
            switch (challengeKind)
            {
                case ChallengeKind.NORMAL:
                    highWave = value;
                    break;
                    
                case ChallengeKind.HELL:
                    highWaveHell = value;
                    break;
            }
        }
    }

    public static int[] highPointArr
    {
        get
        {
            return challengeKind == ChallengeKind.NORMAL ? highPoint : highPointHell;
        }
        set
        {
            switch (challengeKind)
            {
                case ChallengeKind.NORMAL:
                    highPoint = value;
                    break;

                case ChallengeKind.HELL:
                    highPointHell = value;
                    break;
            }
        }
    } 

    public static ChallengeKind challengeKind
    {
        get { return _challengeKind; }
        // Set the mode through this property, not _challengeKind, so LevelPlane.isHellMode stays
        // in step; LoadChallengeLevel relies on that flag to pick hell level info.
        set
        {
            _challengeKind = value;
            LevelPlane.isHellMode = _challengeKind == ChallengeKind.HELL;
        }
    }

    /// <summary>
    /// Full reload from login data: fresh zeroed arrays first, so slots the reply leaves out read
    /// as 0, then parse "Chl_wave" and rebuild sumScore.
    /// </summary>
    public static void ResolveChallengeInfo(JSON js)
    {
        highWave = new int[8];
        highPoint = new int[8];
        highWaveHell = new int[8];
        highPointHell = new int[8];
        ResolveWaveAndHell(js.ToArray<int>("Chl_wave"));
        ComputeSumScore();
    }

    public static void UpdateChallengeData(int[] challengeInfoArr)
    {
        // Unlike ResolveChallengeInfo, this keeps the existing arrays and does not recompute
        // sumScore.
        ResolveWaveAndHell(challengeInfoArr);
    }

    /// <summary>
    /// Splits the flat server array into two 16-value blocks: entries 0–15 fill the normal arrays
    /// and the rest fill the hell arrays. With 20 entries, entries 16–19 become hell levels 0–1 and
    /// the block is padded to 16, so hell waves 2–7 become -1 and their points 0. An empty array
    /// changes nothing.
    /// </summary>
    static void ResolveWaveAndHell(int[] challengeInfoArr)
    {
        List<int> challengeInfoList = new List<int>();
        for(int i = 0;i < challengeInfoArr.Length;i++)
        {
            challengeInfoList.Add(challengeInfoArr[i]);
            // The sixteenth value closes the normal block; the list is cleared so it can collect
            // the hell block.
            if(i == 15)
            {
                ResolveChallengeWave(challengeInfoList.ToArray(), highWave, highPoint);
                challengeInfoList.Clear();
            }
            else if(i == challengeInfoArr.Length - 1)
            {
                // Padding alternates by position: even slots are waves and get -1, odd slots are
                // points and get 0.
                if(challengeInfoList.Count < 16)
                {
                    for(int j = challengeInfoList.Count;j < 16;j++)
                    {
                        challengeInfoList.Add(j % 2 == 0 ? -1 : 0);
                    }
                }
                ResolveChallengeWave(challengeInfoList.ToArray(), highWaveHell, highPointHell);
            }
        }
        challengeInfoList.Clear();
    }
    //解析挑战记录信息并放到一个二维数组中
    static void ResolveChallengeWave(int[] challengeInfoArr,int[] highWaveArr,int[] highPointArr)
    {
        // Values come in (wave, point) pairs, so pair k sits at 2k and 2k+1. For example, [30,
        // 500, 10, 0] sets wave[0]=30, point[0]=500, wave[1]=10, point[1]=0.
        for (int i = 0; i < challengeInfoArr.Length; i++)
        {
            if (i % 2 == 0)
            {
                highWaveArr[i / 2] = challengeInfoArr[i];
            }
            else
            {
                highPointArr[i / 2] = challengeInfoArr[i];
            }
        }
    }

    static void ComputeSumScore()
    {
        // Reset first, because this runs again after every successful SetChallenge.
        sumScore = 0;
        foreach (int points in highPoint)
        {
            sumScore += points;
        }
        foreach (int points in highPointHell)
        {
            sumScore += points;
        }
    }

    //开始挑战
    public static void BeginChallenge(int levelIndex)
    {
        // Touch stays off while the request is in flight; BeginChallenge_CallBack turns it back on
        // for every reply.
        PlaneManager.isCanTouch = false;
        Hashtable paramsHash = new Hashtable();
        // Signed id: for levelIndex 2 this is 3011 in normal mode and -3011 in hell mode.
        paramsHash.Add("Chl_id", ChallengePlane.GetLevelId(levelIndex, true));
        if (employFriendInfo != null)
        {
            paramsHash.Add("Employ_id", employFriendInfo.momoUserInfo.id);
            // Employ_type is 3 for MomoFriend and MomoGameFriend and 2 for any other friend type.
            int employType = employFriendInfo.friendType == FriendType.MomoFriend || employFriendInfo.friendType == FriendType.MomoGameFriend ? 3 : 2;
            paramsHash.Add("Employ_type", employType);
        }
        Task task = new Task(8, 0, paramsHash, "v1/challenge/begin_challenge&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void BeginChallenge_CallBack(string ret)
    {
        Debug.Log("BeginChallenge:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        // On an error reply, touch must be restored here because the final line below is skipped.
        if (BoxPlane.HasErrorPlane(result)) { PlaneManager.isCanTouch = true; return; }
        //关卡全局状态
        switch (result)
        {
            case ResultInfo.ERR_BATTLE_COUNT: break;

            case ResultInfo.ERR_PHYSICAL_POWER_NOT_ENOUGH: break;

            case ResultInfo.SUCCESS:
                // friendPoint becomes the gain, not the total: old Data.friendPoint 50 and a reply
                // of 65 give friendPoint 15, then Data.friendPoint is set to 65.
                if (js.fields.ContainsKey("Friend_point"))
                {
                    friendPoint = Data.friendPoint;
                    friendPoint = js.ToInt("Friend_point") - friendPoint;
                    Data.friendPoint = js.ToInt("Friend_point");
                }
                PhysicalPowerNet.PhysicalPower = js.ToInt("Phy_power");
                PhysicalPowerNet.phySecond = js.ToInt("Phy_lefttime");
                //获得物体信息
                objInfoList = new List<ObjInfo>();
                equipInfoList = new List<GunnerEquipInfo>();
                equipFragList = new List<EquipFrag>();
                // Not a sweep, 0 monster points, start at wave 1, gear -1; the level used is
                // ChallengePlane.nowSelectLevel, not the levelIndex sent.
                ChallengePlane.LoadChallengeLevel(false, 0, 1, -1);
                if(employFriendInfo != null)
                {
                    // Only updates a friend already cached in FriendNet.friendInfoDic; other hires
                    // are not recorded.
                    if (FriendNet.friendInfoDic.ContainsKey(employFriendInfo.momoUserInfo.id))
                    {
                        FriendNet.friendInfoDic[employFriendInfo.momoUserInfo.id].gameUserInfo.hireWaitTime = js.ToFloat("Employ_time");
                    }
                }
                
                // Local mission counters are bumped before the server's Task and Activities arrays
                // are applied.
                MissionNet.paramsArr[16] += 10;
                MissionNet.paramsArr[14]++;
                if (employFriendInfo != null)
                {
                    // Index 13 is bumped only for these three friend types.
                    if (employFriendInfo.friendType == FriendType.GameFriend ||
                       employFriendInfo.friendType == FriendType.MomoFriend ||
                       employFriendInfo.friendType == FriendType.MomoGameFriend)
                    {
                        MissionNet.paramsArr[13]++;
                    }
                }
                MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
                MissionNet.RefreshActivityMission(js.ToArray<int>("Activities"));
                break;
        }
        PlaneManager.isCanTouch = true;
    }
    //设置挑战
    public static void SetChallenge(int levelIndex, int waveNum, int point, Action _successCallBack)
    {
        sendHighPoint = point;
        sendHighWave = waveNum;

        // A null argument keeps any callback still pending from an earlier call.
        if (_successCallBack != null) successCallBack = _successCallBack;
        // Sent as [signed level id, wave, point]; the same wave and point are kept in
        // sendHighWave/sendHighPoint for the reply.
        int[] challengeSendArr = new int[] { ChallengePlane.GetLevelId(levelIndex, true), waveNum, point };
        Hashtable paramsHash = new Hashtable();
        paramsHash.Add("Info", challengeSendArr);
        // Battle data from FraudCheckText is attached only at waves 10, 20, 30 and so on; wave 0
        // is excluded.
        if (waveNum != 0 && waveNum % 10 == 0)
        {
            paramsHash.Add("Cheat", FraudCheckText.GetBattleInfoWithJson());
        }
        Task task = new Task(8, 1, paramsHash, "v1/challenge/set_challenge&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void SetChallenge_CallBack(string ret)
    {
        Debug.Log("SetChallenge_CallBack:" + ret);
        //这里是挑战的接口
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        // Unlike the begin and sweep callbacks, this one never changes touch state.
        if (BoxPlane.HasErrorPlane(result)) return;
        //关卡全局状态
        switch (result)
        {
            case ResultInfo.SUCCESS:
                //记录提交的挑战分
                receiveHighWave = sendHighWave;
                receiveHighPoint = sendHighPoint;

                Data.gold = js.ToInt("Gold_total");
                // Gems are updated only when the reply carries Crystal_total; gold is always
                // overwritten.
                if (js.fields.ContainsKey("Crystal_total")) Data.gem = js.ToInt("Crystal_total");
                if (js.fields.ContainsKey("Props"))
                {
                    // Appends (isClearList false) so drops reported here add to this run's lists.
                    AddObjInfoWithChallenge(js.ToArray<int>("Props"), false);
                }
                // The slot comes from the level now in SelectLevel.li and the array from the
                // current challengeKind.
                int index = SelectLevel.li.bigLevel - 1;
                // The wave always takes the server's value, while the point only rises: a stored
                // 900 stays when 700 is sent and becomes 1200 when 1200 is sent.
                highWaveArr[index] = js.ToInt("Chl_wave");
                if(highPointArr[index] < sendHighPoint)
                {
                    highPointArr[index] = sendHighPoint;
                }
                ComputeSumScore();
                MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
                // Fired after the records and sumScore are updated, so the callback sees the new
                // totals.
                if (successCallBack != null)
                {
                    successCallBack();
                    successCallBack = null;
                }
                break;
        }
    }


    //扫荡
    public static void SkipChallenge(int levelIndex)
    {
        // Uses the keyed PlaneManager.SetTouch instead of isCanTouch; SkipChallenge_CallBack
        // releases the same "ChallengeNet" key.
        PlaneManager.SetTouch("ChallengeNet", false);
        Hashtable paramsHash = new Hashtable();
        paramsHash.Add("Chl_id", ChallengePlane.GetLevelId(levelIndex, true));
        if (employFriendInfo != null)
        {
            paramsHash.Add("Employ_id", employFriendInfo.momoUserInfo.id);
            int employType = employFriendInfo.friendType == FriendType.MomoFriend || employFriendInfo.friendType == FriendType.MomoGameFriend ? 3 : 2;
            paramsHash.Add("Employ_type", employType);
        }
        Task task = new Task(8, 2, paramsHash, "v1/challenge/skip_challenge&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void SkipChallenge_CallBack(string ret)
    {
        Debug.Log("SkipChallenge_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        // The error path must release the touch key itself because it returns before the last
        // line.
        if (BoxPlane.HasErrorPlane(result)) { PlaneManager.SetTouch("ChallengeNet", true); return; }
        //关卡全局状态
        switch (result)
        {
            case ResultInfo.ERR_PHYSICAL_POWER_NOT_ENOUGH: break;
            case ResultInfo.SUCCESS:
                if (js.fields.ContainsKey("Friend_point"))
                {
                    friendPoint = Data.friendPoint;
                    friendPoint = js.ToInt("Friend_point") - friendPoint;
                    Data.friendPoint = js.ToInt("Friend_point");
                }
                // Reads "Gold" here, where SetChallenge_CallBack reads "Gold_total".
                Data.gold = js.ToInt("Gold");
                PhysicalPowerNet.PhysicalPower = js.ToInt("Phy_power");
                PhysicalPowerNet.phySecond = js.ToInt("Phy_lefttime");
                // Replaces the drop lists (isClearList true) with this sweep's rewards.
                AddObjInfoWithChallenge(js.ToArray<int>("Props"), true);
                if(employFriendInfo != null)
                {
                    if (FriendNet.friendInfoDic.ContainsKey(employFriendInfo.momoUserInfo.id))
                    {
                        FriendNet.friendInfoDic[employFriendInfo.momoUserInfo.id].gameUserInfo.hireWaitTime = js.ToFloat("Employ_time");
                    }
                }

                MissionNet.paramsArr[14]++;
                MissionNet.paramsArr[16] += 20;
                MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
                MissionNet.RefreshActivityMission(js.ToArray<int>("Activities"));
                // Called last, after all data is updated, because it hides the camera and starts
                // loading the battle scene with the server's score, wave and gear.
                ChallengePlane.LoadChallengeLevel(true, js.ToInt("Chl_score"), js.ToInt("Chl_wave"), js.ToInt("Gear"));
                break;
        }
        PlaneManager.SetTouch("ChallengeNet", true);
    }

    /// <summary>
    /// MechNet.GetObjArr decodes intArr into three new lists. These either replace the shared drop
    /// lists (isClearList true) or are appended to them (false). An empty array therefore clears
    /// the lists in replace mode and changes nothing in append mode.
    /// </summary>
    public static void AddObjInfoWithChallenge(int[] intArr, bool isClearList)
    {
        List<ObjInfo> newObjInfoList = new List<ObjInfo>();
        List<GunnerEquipInfo> newEquipInfoList = new List<GunnerEquipInfo>();
        List<EquipFrag> newFragList = new List<EquipFrag>();
        //装备碎片
        MechNet.GetObjArr(intArr, true, newObjInfoList, newEquipInfoList, newFragList, true, true);
        ObjInfo[] newObjInfoArr = newObjInfoList.ToArray();
        GunnerEquipInfo[] newEquipInfoArr = newEquipInfoList.ToArray();
        EquipFrag[] newEquipFragArr = newFragList.ToArray();
        if (isClearList)
        {
            objInfoList = new List<ObjInfo>(newObjInfoArr);
            equipInfoList = new List<GunnerEquipInfo>(newEquipInfoArr);
            equipFragList = new List<EquipFrag>(newEquipFragArr);
        }
        else
        {
            foreach (ObjInfo objInfo in newObjInfoArr) objInfoList.Add(objInfo);
            foreach (GunnerEquipInfo equipInfo in newEquipInfoArr) equipInfoList.Add(equipInfo);
            foreach (EquipFrag newEquipFrag in newEquipFragArr) equipFragList.Add(newEquipFrag);
        }
    }
}
