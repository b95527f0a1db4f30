/*
 * Holds one player's profile: mech, equipment, challenge score, highest normal and hell levels,
 * stars, experience, fight power, and the two writable fields isSendPhy and hireWaitTime. It is
 * built either from a JSON object or directly from values. In the JSON form, key "1" is an object
 * list decoded by MechNet.GetObjArr and key "2" is a float array in fixed order. The other fields
 * are read-only after construction.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;

//游戏用户信息类
public class GameUserInfo
{
    int _userExp;  //用户经验

    bool _isSendPhy;
    public bool isSendPhy
    {
        get { return _isSendPhy; }
        set { _isSendPhy = value; }
    }

    int _userStars;  //用户星星数

    int _sumChallengeScore;  //总的挑战积分

    int _userMaxBattleLevel;  //最大冒险模式关卡

    int _userMaxHellLevel;  //最大地狱模式关卡

    int _fightPower; //战斗力

    float _hireWaitTime;
    ObjInfo _mechInfo;
    ObjInfo[] _equipInfoArr;

    public GameUserInfo(JSON jsonInfo)
    {
        List<ObjInfo> objInfoList = new List<ObjInfo>();
        // The first decoded object is the mech and the rest are equipment.
        MechNet.GetObjArr(jsonInfo.ToArray<int>("1"), true, objInfoList, null, null, false, false);
        ObjInfo[] objInfoArr = objInfoList.ToArray();
        _mechInfo = objInfoArr[0];
        int equipLength = objInfoArr.Length - 1;
        // With only a mech in the list, _equipInfoArr stays null rather than empty.
        if (equipLength > 0)
        {
            _equipInfoArr = new ObjInfo[equipLength];
            for (int i = 1; i < objInfoArr.Length; i++) _equipInfoArr[i - 1] = objInfoArr[i];
        }
        // Fixed order: [0] send flag (1 means true), [1] hire wait time, [2] challenge score, [3]
        // max battle level, [4] max hell level, [5] stars, [6] exp, [7] fight power.
        float[] userInfo = jsonInfo.ToArray<float>("2");
        _isSendPhy = (int)userInfo[0] == 1;
        _hireWaitTime = userInfo[1];
        _sumChallengeScore = (int)userInfo[2];
        _userMaxBattleLevel = (int)userInfo[3];
        // Stored without sign, so -5 becomes 5.
        _userMaxHellLevel = Mathf.Abs((int)userInfo[4]);
        _userStars = (int)userInfo[5];
        _userExp = (int)userInfo[6];
        _fightPower = (int)userInfo[7];
    }

    /// <summary>
    /// This form leaves isSendPhy false and hireWaitTime 0, and it keeps the passed equipment array
    /// itself, not a copy.
    /// </summary>
    public GameUserInfo(ObjInfo myMechInfo, ObjInfo[] myEquipInfoArr, int mySumChallengeScore, int myMaxBattleLevel, int myMaxHellLevel, int myStars, int myUserExp, int myFightPower)
    {
        _mechInfo = myMechInfo;
        _equipInfoArr = myEquipInfoArr;
        _sumChallengeScore = mySumChallengeScore;
        _userMaxBattleLevel = myMaxBattleLevel;
        _userMaxHellLevel = myMaxHellLevel;
        _userStars = myStars;
        _userExp = myUserExp; 
        _fightPower = myFightPower;
    }

    public int userExp
    {
        get { return _userExp; }
    }

    public int userStars
    {
        get { return _userStars; }
    }

    public int sumChallengeScore
    {
        get { return _sumChallengeScore; }
    }

    public int userMaxBattleLevel
    {
        get { return _userMaxBattleLevel; }
    }

    public int userMaxHellLevel
    {
        get { return _userMaxHellLevel; }
    }

    public int fightPower
    {
        get { return _fightPower; }
    }

    public float hireWaitTime
    {
        get { return _hireWaitTime; }
        set { _hireWaitTime = value; }
    }

    public ObjInfo mechInfo
    {
        get { return _mechInfo; }
    }

    public ObjInfo[] equipInfoArr
    {
        get { return _equipInfoArr; }
    }
}
