/*
 * Sends upgrade, speed-up, queue purchase, praise and skill equip requests as NetworkRoutine tasks
 * and applies the replies to shared static state: gold, gems, cooldowns, skill levels and mission
 * counters. Each handled callback re-enables touch whatever the result. ResolveStrengInfo loads
 * state from a reply and starts a coroutine that counts cooldowns down each second, and a counter
 * ends older countdowns. UpdateStrengProperty turns skill levels into SkillSumProperty values and
 * refreshes every gunner's totals.
 */
using System.Collections;
using MiniJSON2;
using UnityEngine;

public class StrengNet
{
    /// <summary>
    /// Skill upgrade ids are this base plus the skill index, so skill 2 is sent as 4002.
    /// </summary>
    private const int SKILL_ID = 4000;

    /// <summary>
    /// Twenty-four exchangeable equipment entries at level 1, ordered by last digit and then by
    /// tens digit: 6001, 6011, 6021, 6002, up to 6028.
    /// </summary>
    public static GunnerEquipInfo[] exchangeEquipInfoArr = new GunnerEquipInfo[]
                                                               {
                                                                   new GunnerEquipInfo(6001, 1),
                                                                   new GunnerEquipInfo(6011, 1),
                                                                   new GunnerEquipInfo(6021, 1),
                                                                   new GunnerEquipInfo(6002, 1),
                                                                   new GunnerEquipInfo(6012, 1),
                                                                   new GunnerEquipInfo(6022, 1),
                                                                   new GunnerEquipInfo(6003, 1),
                                                                   new GunnerEquipInfo(6013, 1),
                                                                   new GunnerEquipInfo(6023, 1),
                                                                   new GunnerEquipInfo(6004, 1),
                                                                   new GunnerEquipInfo(6014, 1),
                                                                   new GunnerEquipInfo(6024, 1),
                                                                   new GunnerEquipInfo(6005, 1),
                                                                   new GunnerEquipInfo(6015, 1),
                                                                   new GunnerEquipInfo(6025, 1),
                                                                   new GunnerEquipInfo(6006, 1),
                                                                   new GunnerEquipInfo(6016, 1),
                                                                   new GunnerEquipInfo(6026, 1),
																   new GunnerEquipInfo(6007, 1),
																   new GunnerEquipInfo(6017, 1),
																   new GunnerEquipInfo(6027, 1),
																   new GunnerEquipInfo(6008, 1),
																   new GunnerEquipInfo(6018, 1),
																   new GunnerEquipInfo(6028, 1),
                                                               };

    /// <summary>
    /// Count of extra upgrade queues bought. It is set from the reply and increased by each
    /// successful purchase.
    /// </summary>
    public static int buyGnomeNum;
    /// <summary>
    /// Remaining cooldown seconds for each upgrade queue. Replies replace the array and
    /// StrengTimeRecord counts it down.
    /// </summary>
    public static int[] gnomeTimeArr;

    public static SkillSumProperty skillSumProperty;

    public static string lastSkillEquipInfoStr;

    /// <summary>
    /// Generation counter. Each countdown keeps the value it started with and stops once the
    /// counter moves on.
    /// </summary>
    private static int strengTimeRecordId;

    /// <summary>
    /// Reads the upgrade state from a login style reply and starts the cooldown countdown only when
    /// PlaneHandle exists; a countdown started by an earlier reply stops.
    /// </summary>
    public static void ResolveStrengInfo(JSON js)
    {
        buyGnomeNum = js.ToInt("Queue_buynum");
        gnomeTimeArr = js.ToArray<int>("Streng_time");
        if (PlaneHandle.self != null)
        {
            // The pre-increment gives the new coroutine the fresh id, which makes any earlier
            // coroutine's loop end on its next frame.
            PlaneHandle.self.StartCoroutine(StrengTimeRecord(++strengTimeRecordId));
        }

        ResolveSkillInfo(js);

        // Must follow ResolveSkillInfo, because the totals read the skill levels just stored.
        UpdateStrengProperty();
    }

    public static void ResolveSkillInfo(JSON js)
    {
        // Each character is one digit parsed into the matching equip slot, so "3150" sets the
        // slots to 3, 1, 5, 0. The string must hold only digits and be no longer than
        // Data.skillEquipInfo, or parsing or indexing throws.
        string skillInfoStr = lastSkillEquipInfoStr = js.ToString("Skill_equiped");
        for (int i = 0; i < skillInfoStr.Length; i++)
        {
            Data.skillEquipInfo[i] = int.Parse(skillInfoStr[i].ToString());
        }

        // Levels fill row 0 of strengLevelInfo from the front; slots past the reply's length keep
        // their old values.
        int[] skillLevelInfoArr = js.ToArray<int>("Skill_level");
        for (int i = 0; i < skillLevelInfoArr.Length; i++)
        {
            Data.strengLevelInfo[0][i] = skillLevelInfoArr[i];
        }
    }

    public static void UpdateStrengProperty()
    {
        // Five values, one per skill, each the property at the skill's current level. For example,
        // base 10 with addition 2.5 at level 3 gives 15.
        float[] tmpFloatArr = new float[5];
        for (int i = 0; i < tmpFloatArr.Length; i++)
        {
            int typeIndex = 0;
            int lvIndex = Data.strengLevelInfo[typeIndex][i];
            tmpFloatArr[i] = StrengInfo.self.propertyList[typeIndex][i].GetSumProperty(lvIndex);
        }
        SkillSumProperty.sumProperty = tmpFloatArr;

        // Runs after the array is replaced, so each gunner's UpdateSumPropertyArr sees the new
        // sums.
        foreach (var NetGunnerItem in GunnerNet.gunnerInfoArr)
        {
            NetGunnerItem.UpdateSumPropertyArr();
        }
    }

    public static void SetSkillInfo()
    {
        string skillInfo = string.Empty;
        // Joins the equip slots digit by digit into the same string form that the Skill_equiped
        // reply field is read in.
        for (int i = 0; i < Data.skillEquipInfo.Length; i++)
        {
            skillInfo += Data.skillEquipInfo[i];
        }
        // Sends only when the equipped skills differ from the last value read from or sent to the server.
        if (lastSkillEquipInfoStr == skillInfo)
        {
            return;
        }
		
		// Recorded when the task is queued; the callback leaves it unchanged.
		lastSkillEquipInfoStr = skillInfo;
		Task tempTask = new Task((int)TaskType.GAME_INFO, (int)StrengTaskType.CHANGE_SKILL, new Hashtable{{"Skill_info", skillInfo}}, "v1/game_info/set_skill_info&");
        NetworkRoutine.AddOneTask(tempTask);
    }

    public static void SetSkillInfo_CallBack(string ret)
    {
        Debug.Log("SetSkillInfo_CallBack:" + ret);
        NetworkRoutine.CompleteOneTask();
    }

    public static void StrengSkill(int strengIndex)
    {
        // Type 4 with the id pair {4000 + index, 0}. Gunner requests send the equipment level in
        // the second entry instead.
        SetStrengthenInfo(4, new int[] { SKILL_ID + strengIndex, 0 });
    }

    public static void StrengGunner(int type, GunnerEquipInfo equipInfo)
    {
        // Remembered so the reply can set this equipment's level when its id matches.
        GunnerNet.strengEquipInfp = equipInfo;
        SetStrengthenInfo(type, new int[] { equipInfo.id, equipInfo.lv });
    }

    public static void SetStrengthenInfo(int type, int[] strengIdArr)
    {
        Task tempTask = new Task((int)TaskType.STRENG, (int)StrengTaskType.SET_INFO,
                                       new Hashtable
                                           {
                                               {
                                                   "Type", type
                                                   },
                                               {
                                                   "Id", strengIdArr
                                                   }
                                           }, "v1/strengthen/begin_streng&");
        NetworkRoutine.AddOneTask(tempTask);
    }

    public static void SetStrengthenInfo_CallBack(string ret)
    {
        Debug.Log("SetStrengthenInfo_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.OK:
                    Data.gold = js.ToInt("Gold");
                    MainPlaneManager.UpdateBaseInfo();

                    // Level holds the upgraded code and its new level. The tens digit of the code
                    // picks the row and the units digit the slot, so 4002 gives row 0, slot 2.
                    int[] jsonInfoArr = js.ToArray<int>("Level");

                    int levelCode = jsonInfoArr[0];
                    int level = jsonInfoArr[1];

                    int type = (levelCode / 10) % 10;
                    int index = levelCode % 10;

                    gnomeTimeArr = js.ToArray<int>("ColdTime");
                    // The open plane picks the branch. On the skill plane the level goes into
                    // strengLevelInfo and mission counter 19 rises. Otherwise the remembered
                    // equipment takes the level if its id equals the code, and counter 18 rises.
                    if (StrengPlane.showPlane == StrengPlane.ShowPlane.SKILL_PLANE)
                    {
                        Data.strengLevelInfo[type][index] = level;
                        MissionNet.paramsArr[19] += 1;
                    }
                    else
                    {
                        if (GunnerNet.strengEquipInfp.id == levelCode)
                        {
                            GunnerNet.strengEquipInfp.lv = level;
                        }
                        MissionNet.paramsArr[18] += 1;
                    }

                    // Plane refresh, sound and tip run only while the upgrade plane is open; the
                    // state above is updated either way.
                    if (StrengPlane.self != null)
                    {
                        StrengPlane.self.InitGnome();
                        StrengPlane.self.UpdatePropertyInfo();

                        StrengPlane.self.PlaySuccessClip();
                        RolePlane.self.OpenTipPLane(0);
                    }

                    Data.fightPower = js.ToInt("Fight");
                    // Recomputed after strengLevelInfo changes, so skill and gunner totals follow
                    // the new level.
                    UpdateStrengProperty();

                    MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));

                    break;
            }
        }
        PlaneManager.SetTouch("Streng", true);
    }

    public static void AccelerateStreng(int queueId)
    {
        PlaneManager.SetTouch("Streng", false);
		Task tempTask = new Task((int)TaskType.STRENG, (int)StrengTaskType.ACCELERATE_STRENG, new Hashtable { { "Queue_id", queueId } }, "v1/strengthen/buy_streng_time&");
        NetworkRoutine.AddOneTask(tempTask);
    }

    public static void AccelerateStreng_CallBack(string ret)
    {
        Debug.Log("AccelerateStrengthen_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.OK:
                    DealCallBackInfo(js);
                    //加速
                    MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));

                    break;
            }
        }
        PlaneManager.SetTouch("Streng", true);
    }

    public static void BuyGnome()
    {
        PlaneManager.SetTouch("Streng", false);
        Task tempTask = new Task((int)TaskType.STRENG, (int)StrengTaskType.BUY_GOLD, null, "v1/strengthen/buy_streng_queue&");
        NetworkRoutine.AddOneTask(tempTask);
    }

    public static void BuyGnome_CallBack(string ret)
    {
        Debug.Log("BuyGnome_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.OK:
                    // Counted locally on success rather than read from the reply.
                    buyGnomeNum++;

                    DealCallBackInfo(js);
                    //吉祥物招募
                    MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));
                    break;
            }
        }
        PlaneManager.SetTouch("Streng", true);
    }

    public static void SetGood()
    {
        PlaneManager.SetTouch("SetGood", false);
        Task tempTask = new Task((int)TaskType.STRENG, (int)StrengTaskType.SET_GOOD, null, "v1/strengthen/get_praised_queue&");
        NetworkRoutine.AddOneTask(tempTask);
    }

    public static void SetGood_CallBack(string ret)
    {
        Debug.Log("SetGood_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.OK:
                    DealCallBackInfo(js);
                    SettingPlane.SetGood();

                    break;
            }
        }
        PlaneManager.SetTouch("SetGood", true);
    }

    /// <summary>
    /// Applies only the fields present. ColdTime replaces the cooldowns and refreshes the plane's
    /// queue display; Crystal updates gems and the header.
    /// </summary>
    private static void DealCallBackInfo(JSON js)
    {
        if (js.fields.ContainsKey("ColdTime"))
        {
            gnomeTimeArr = js.ToArray<int>("ColdTime");
            if (StrengPlane.self != null)
            {
                StrengPlane.self.InitGnome();
            }
        }

        if (js.fields.ContainsKey("Crystal"))
        {
            Data.gem = js.ToInt("Crystal");
            MainPlaneManager.UpdateBaseInfo();
        }
    }

    /// <summary>
    /// Counts each cooldown down by one every real second and stops each one at zero, until a later
    /// ResolveStrengInfo starts another countdown.
    /// </summary>
    private static IEnumerator StrengTimeRecord(int id)
    {
        // Starts at now and moves forward by exactly one second per tick. A frame delayed by 2.4
        // seconds therefore catches up over the next frames, one tick each, without losing time.
        float strengTime = Time.realtimeSinceStartup;
        while (id == strengTimeRecordId)
        {
            if (Time.realtimeSinceStartup - strengTime >= 1)
            {
                // Each tick lowers every queue and clamps it at 0; the plane refreshes once per
                // queue inside the loop.
                for (int i = 0; i < gnomeTimeArr.Length; i++)
                {
                    gnomeTimeArr[i]--;
                    if (gnomeTimeArr[i] <= 0)
                    {
                        gnomeTimeArr[i] = 0;
                    }
                    if (StrengPlane.self != null)
                    {
                        StrengPlane.self.InitGnome();
                    }
                }
                strengTime += 1;
            }

            // Waits one frame per check.
            yield return null;
        }
    }
}
