/*
 * Sends message-service requests (energy gifts between friends and system messages that may carry
 * rewards) as queued Tasks on NetworkRoutine, and parses each JSON reply in the matching sc_
 * handler. Most cs_ methods block input with Global.DisableAll or PlaneManager.isCanTouch, and
 * their sc_ handler restores it before parsing, so the UI stays locked for the whole round trip.
 * Handlers read Result and on success rebuild the static message lists, badge counts in Data,
 * energy in PhysicalPowerNet, currencies, items through MechNet and mission progress through
 * MissionNet. Callers learn the outcome either through the shared useSuccessFunction slot filled
 * by the request or through public static Action fields they assign before sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using cn.sharesdk.unity3d;

/// <summary>
/// Client side of the message service: cs_ methods queue requests and the matching sc_ methods
/// handle replies, updating shared counters and resources.
/// </summary>
public class MessageNet
{

    /// <summary>
    /// Rebuilt from scratch by each successful sc_GetPhysicalPowerMessage and then sorted, so it
    /// only ever holds the latest server snapshot.
    /// </summary>
    public static List<PhysicalPowerMessageInfo> PhysicalPowerMessageInfos = new List<PhysicalPowerMessageInfo>();
    /// <summary>
    /// Rebuilt by FreshSysMessageInfoList on each successful get or claim-all system message reply;
    /// active messages come first, then expired ones.
    /// </summary>
    public static List<SystemInfoData> SysMessageInfoList = new List<SystemInfoData>();

    /// <summary>
    /// Passed to PlayFloatMessage for the ENERGY_FULL and missing-message notices, so it has to be
    /// set before those replies can arrive.
    /// </summary>
    public static Transform transformRoot;//Trans_Tip根物体
    
    /// <summary>
    /// Overwritten from PhyGiveNum on each successful energy-message fetch; nothing in this class
    /// decrements it.
    /// </summary>
    public static int GetPhyRemainTimes = 0;

    /// <summary>
    /// Invoked by sc_check_pp_message with the Result for every outcome, not only success, so
    /// callers branch on the value themselves.
    /// </summary>
    public static Action<ResultInfo> check_pp_message_callback = null;
    
    /// <summary>
    /// One slot is shared by all requests, so a newer request replaces the callback of one still
    /// waiting.
    /// </summary>
    private static Action useSuccessFunction = null;
    
    /// <summary>
    /// Queues send_pp_message with only the receiver id; the optional success action goes into the
    /// shared slot and runs from sc_SendPhysicalPowerMessage. Unlike most requests here, input is
    /// not locked.
    /// </summary>
    public static void cs_SendPhysicalPowerMessage(string ReceiverId, Action _useSuccessFuntion = null, Action _useFailFunction = null)
    {
        DebugText.Log("SendPhysicalPowerMessage, ReceiverId:" + ReceiverId);
        useSuccessFunction = _useSuccessFuntion;
        Hashtable hash = new Hashtable();
        hash.Add("ReceiverId", ReceiverId);
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.SEND_PP_MESSAGE, hash,
            "v1/message/send_pp_message&");
        NetworkRoutine.AddOneTask(task);
        // Marks the friend as already sent energy before the server replies.
        if(FriendNet.friendInfoDic.ContainsKey(ReceiverId))
        	FriendNet.friendInfoDic[ReceiverId].gameUserInfo.isSendPhy = true;
    }
    /// <summary>
    /// Touch is restored for every result; only SUCCEED runs the stored action and updates mission
    /// progress. On failure the isSendPhy flag set by the request stays true.
    /// </summary>
    public static void sc_SendPhysicalPowerMessage(string ret)
    {
		PlaneManager.isCanTouch = true;
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        switch (result)
        {
            case ResultInfo.SUCCEED:
            {
                if (useSuccessFunction != null)
                {
                    useSuccessFunction();
                }
				// Runs after the success action, so that action still sees the old value in
				// paramsArr[12].
				MissionNet.paramsArr[12] += 1;
				// Task is read from the top-level reply and handed to MissionNet to refresh its
				// mission table.
				MissionNet.RefreshMissionInfoDic(json.ToArray<int>("Task"));
                break;
            }
        }
    }


    /// <summary>
    /// Run by sc_GetPhysicalPowerMessage on success; callers set it before
    /// cs_GetPhysicalPowerMessage to react to the rebuilt list.
    /// </summary>
    public static Action get_pp_message_callback = null;

    //查看体力消息
    public static void cs_GetPhysicalPowerMessage(Action _useSuccessFuntion = null, Action _useFailFunction = null)
    {
        // Locks all input until sc_GetPhysicalPowerMessage calls Global.EnableAll.
        Global.DisableAll();
        useSuccessFunction = _useSuccessFuntion;
        Hashtable hash = new Hashtable();
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.GET_PP_MESSAGE, hash,
            "v1/message/get_pp_message&");
        NetworkRoutine.AddOneTask(task);
    }
    public static void sc_GetPhysicalPowerMessage(string ret)
    {
        // Input is re-enabled and the friend request list is queued before Result is checked, so
        // both happen even when the fetch fails.
        Global.EnableAll();
        FriendNet.cs_load_friend_request_list();//加载好友符灵信息
        
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        switch (result)
        {
            case ResultInfo.SUCCEED:
                // Cleared only on success; any other result keeps the previous list and
                // Data.PpMsgNum unchanged.
                PhysicalPowerMessageInfos.Clear();
                var j = json.ToJSON("Info");
                // Updated only on success, together with the rebuilt list.
                GetPhyRemainTimes = json.ToInt("PhyGiveNum");
                // Each key of Info is a sender's user id, so one sender can produce several
                // entries.
                foreach (string key in j.fields.Keys)
                {
                    int[] arr = j.ToArray<int>(key);
                    // Each user's array holds pairs of [energy amount, unix time], e.g. [5, 1000,
                    // 5, 2000] gives two messages.
                    for (int i = 0; i < arr.Length; i += 2)
                    {
                        PhysicalPowerMessageInfo info = new PhysicalPowerMessageInfo();
                        info.userid = key;
                        info.physicalPower = arr[i];
                        // The raw unix value is kept because cs_check_pp_message sends it back as
                        // Timestamp to identify this exact message.
                        info.unixTimeStamp = arr[i + 1];
                        // Converted copy of the same value, kept alongside the raw one.
                        info.timestamp = Global.FromUnixTimeStamp(arr[i + 1]);
                        PhysicalPowerMessageInfos.Add(info);
                    }
                }
                // List.Sort with no argument uses the element type's default comparer, so the
                // order depends on how PhysicalPowerMessageInfo compares itself.
                PhysicalPowerMessageInfos.Sort();
                // Drives the energy badge count shown in MessagePlane.
                Data.PpMsgNum = PhysicalPowerMessageInfos.Count;
                // Called after PpMsgNum is set, so the refreshed display picks up the new count.
                RolePlane.UpdateBaseInfo();
                // Uses get_pp_message_callback, not the success function stored by the request.
                if (get_pp_message_callback != null)
                {
                    get_pp_message_callback();
                }
                else
                {
                    DebugText.Log("useSuccessFunction is null");
                }
                break;
            // Only logged: the list, count and callback are left untouched.
            case ResultInfo.PPMSG_NOT_EXIST:
            default:
                DebugText.Log(result.ToString());
                break;
        }
    }


    /// <summary>
    /// Invoked by sc_check_all_pp_message with the Result for every outcome, after any energy
    /// values in the reply are applied.
    /// </summary>
    public static Action<ResultInfo> check_pp_all_message_callback = null;

    //查看单条体力消息
    public static void cs_check_pp_message(PhysicalPowerMessageInfo ppInfo)
    {
		// Locks input until sc_check_pp_message runs.
		Global.DisableAll();
        Hashtable hash = new Hashtable();
        // The server identifies one message by sender id plus the raw timestamp taken from the
        // fetched entry.
        hash.Add("TargetUserid", ppInfo.userid);
        hash.Add("Timestamp", ppInfo.unixTimeStamp);
		Task task = new Task(NetCodeType.MESSAGE, Code_Message.CHECK_PP_MESSAGE, hash,
            "v1/message/check_pp_message&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void sc_check_pp_message(string ret)
    {
		// Restored before anything else, so input is unlocked whatever the result.
		Global.EnableAll();
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        // The callback runs before energy values are updated, so it sees the old PhysicalPower.
        if (check_pp_message_callback != null)
        {
            check_pp_message_callback(result);
        }
        else
        {
            DebugText.Log("check_pp_message_callback is null");
        }
        
        switch (result)
        {
            case ResultInfo.SUCCEED:
                // PP and PPTime are applied independently here, so a reply with only one of them
                // updates just that one.
                if (json.fields.ContainsKey("PP"))
                {
                    PhysicalPowerNet.PhysicalPower = json.ToInt("PP");
                }
                if (json.fields.ContainsKey("PPTime"))
                {
                    PhysicalPowerNet.phySecond = json.ToInt("PPTime");
                }
                break;
            // Energy stays as it was; the caller already received this result through the callback
            // above.
            case ResultInfo.ENERGY_FULL:
            case ResultInfo.RECEIVE_PP_TOO_MUCH:
                break;
        }
    }

    //查看所有体力消息
    public static void cs_check_all_pp_message()
    {
        // Takes no parameters: the server claims every pending energy message at once and the
        // reply carries the new totals.
        Global.DisableAll();
        Hashtable hash = new Hashtable();
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.CHECK_ALL_PP_MESSAGE, hash,
            "v1/message/check_all_pp_message&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void sc_check_all_pp_message(string ret)
    {
        // Neither this handler nor sc_check_pp_message changes PhysicalPowerMessageInfos or
        // Data.PpMsgNum; a new cs_GetPhysicalPowerMessage rebuilds them.
        Global.EnableAll();
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        // Energy is read whatever the result, so partial claims still update the total.
        if (json.fields.ContainsKey("PP"))
        {
            PhysicalPowerNet.PhysicalPower = json.ToInt("PP");
        }
        if (json.fields.ContainsKey("PPTime"))
        {
            PhysicalPowerNet.phySecond = json.ToInt("PPTime");
        }
        // Runs after PP and PPTime are applied, so unlike the single-message path the callback
        // sees the new energy.
        if (check_pp_all_message_callback != null)
        {
            check_pp_all_message_callback(result);
        }
        else
        {
            DebugText.Log("check_pp_message_callback is null");
        }
    }

    //查看任务或者是系统消息
    public static void cs_get_system_message(Action _useSuccessFuntion = null)
    {
        // Locks input until sc_get_system_message re-enables it; the success action goes into the
        // shared slot.
        Global.DisableAll();
        useSuccessFunction = _useSuccessFuntion;
        Hashtable hash = new Hashtable();
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.GET_SYSTEM_MESSAGE, hash, "v1/message/get_system_message&");
        NetworkRoutine.AddOneTask(task);
    }
    
    public static void sc_get_system_message(string ret)
    {
        // Unlocks input for every result, while the list is refreshed only on SUCCEED.
        Global.EnableAll();
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        switch (result)
        {
            case ResultInfo.SUCCEED:
                // The list and SysMsgNum are rebuilt before the success action runs, so the action
                // already sees the new data.
                FreshSysMessageInfoList(json.ToJSON("Info"));
                if (useSuccessFunction != null)
                {
                    useSuccessFunction();
                }
                break;
        }
    }


    /// <summary>
    /// Rebuilds the whole list: active messages with rewards are unclaimed, expired ones with
    /// rewards count as claimed, and reward 0 never counts. Only unclaimed messages add to
    /// SysMsgNum.
    /// </summary>
    static void FreshSysMessageInfoList(MiniJSON2.JSON js)
    {
        // Cleared before refilling, so messages the server no longer sends disappear from the
        // list.
        SysMessageInfoList.Clear();

        // Entries keep the order the server sends them in within each of the two arrays.
        MiniJSON2.JSON[] sysmsg = js.ToArray<MiniJSON2.JSON>("sysmsg");
        foreach (var t in sysmsg)
        {
            SystemInfoData data = new SystemInfoData(t);
            if (data.reward == 0)
            {
                data.type = SystemInfoType.NoReward;
            }
            else
            {
                data.type = SystemInfoType.GetRewardNotDone;
            }
            SysMessageInfoList.Add(data);
        }

        // Expired entries are appended after active ones and never add to the badge count.
        MiniJSON2.JSON[] sysmsg_expired = js.ToArray<MiniJSON2.JSON>("sysmsg_expired");
        foreach (var t in sysmsg_expired)
        {
            SystemInfoData data = new SystemInfoData(t);
            if (data.reward == 0)
            {
                data.type = SystemInfoType.NoReward;
            }
            else
            {
                data.type = SystemInfoType.GetRewardDone;
            }
            SysMessageInfoList.Add(data);
        }

        // Example: active rewards 100 and 0 plus one expired with reward 50 become
        // GetRewardNotDone, NoReward and GetRewardDone, so SysMsgNum is 1.
        int iSysMsgNum = 0;
        foreach (var t in SysMessageInfoList)
        {
            if (t.type == SystemInfoType.GetRewardNotDone)
            {
                iSysMsgNum++;
            }
        }
        Data.SysMsgNum = iSysMsgNum;
    }

    public static void cs_check_system_message(int id, Action _useSuccessFuntion = null)
    {
		// Blocks touch until sc_check_system_message sets it back; the message is identified only
		// by Id.
		PlaneManager.isCanTouch = false;
        useSuccessFunction = _useSuccessFuntion;
        Hashtable hash = new Hashtable();
        hash.Add("Id", id);
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.CHECK_SYSTEM_MESSAGE, hash, "v1/message/check_system_message&");
        NetworkRoutine.AddOneTask(task);
    }
    public static void sc_check_system_message(string ret)
    {
		// Touch is restored for every result, including the error results that show a notice or
		// open a panel.
		PlaneManager.isCanTouch = true;
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        switch (result)
        {
            // The success action runs before gold, gems, energy and items are applied, so it still
            // sees the old values; SysMessageInfoList is not changed here.
            case ResultInfo.SUCCEED:
                if (useSuccessFunction != null)
                {
                    useSuccessFunction();
                }
                var j = json.ToJSON("Info");
                if (j.fields.ContainsKey("GD"))
                {
                    // Resources are assigned as totals from the reply, not added, so the server
                    // value replaces the local one.
                    Data.gold = j.ToInt("GD");
                }
                if (j.fields.ContainsKey("CY"))
                {
                    Data.gem = j.ToInt("CY");
                }
                // Energy and its timer are updated only together, so the pair stays consistent.
                if (j.fields.ContainsKey("PP") && j.fields.ContainsKey("PPTime"))
                {
                    PhysicalPowerNet.PhysicalPower = j.ToInt("PP");
                    PhysicalPowerNet.phySecond = j.ToInt("PPTime");
                }
                if (j.fields.ContainsKey("FP"))
                {
                    Data.friendPoint = j.ToInt("FP");
                }
                // EB, MC and PT each go through MechNet.AddObjList; FG goes through GetObjArr with
                // fixed flags and a new empty fragment list.
                MechNet.AddObjList(j.ToArray<int>("EB"));
                MechNet.AddObjList(j.ToArray<int>("MC"));
                MechNet.AddObjList(j.ToArray<int>("PT"));
				MechNet.GetObjArr(j.ToArray<int>("FG"), true, null, null, new List<EquipFrag>(), true, false);  
				// Task comes from the top-level reply, not from Info.
				MissionNet.RefreshMissionInfoDic(json.ToArray<int>("Task"));
                RolePlane.UpdateBaseInfo();
                break;
            case ResultInfo.ENERGY_FULL:
                {
                    FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), transformRoot);
                    break;
                }
            case ResultInfo.RESP_SYS_MSG_NOT_EXIST:
                {
                    FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("RESP_SYS_MSG_NOT_EXIST"), transformRoot);
                    break;
                }
            case ResultInfo.MECH_BAG_FULL:
                {
                    // The NGUI camera is disabled before the bag-full panel opens; the flag is
                    // true for MECH_BAG_FULL and false for GUNNER_BAGL_FULL.
                    Global.DisableNGUICamera();
                    PlaneManager.boxPlane.OpenBagFullPlane(true);
                    break;
                }
            case ResultInfo.GUNNER_BAGL_FULL:
                {
                    Global.DisableNGUICamera();
                    PlaneManager.boxPlane.OpenBagFullPlane(false);
                    break;
                }
        }
    }

    public static void cs_check_all_system_message(Action _useSuccessFuntion = null)
    {
		// Blocks touch until sc_check_all_system_message runs; the success action is kept in the
		// shared slot.
		PlaneManager.isCanTouch = false;
        useSuccessFunction = _useSuccessFuntion;
        Hashtable hash = new Hashtable();
        Task task = new Task(NetCodeType.MESSAGE, Code_Message.CHECK_ALL_SYSTEM_MESSAGE, hash, "v1/message/check_all_system_message&");
        NetworkRoutine.AddOneTask(task);
    }
    public static void sc_check_all_system_message(string ret)
    {
		PlaneManager.isCanTouch = true;
        var json = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)json.ToInt("Result");
        // Info is read before the result check, and resources below are applied for every result.
        MiniJSON2.JSON j = json.ToJSON("Info");
        switch (result)
        {
            // Only shows a notice: the resource block after the switch still applies whatever Info
            // carries.
            case ResultInfo.ENERGY_FULL:
                {
                    FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), transformRoot);
                    break; 
                }
            case ResultInfo.SUCCEED:
                {
                    // Rebuilds the list from the same Info object that the resource block reads
                    // below.
                    FreshSysMessageInfoList(j);
                    if (useSuccessFunction != null)
                    {
                        useSuccessFunction();
                    }
                    break;
                }
            case ResultInfo.MECH_BAG_FULL:
                {
                    Global.DisableNGUICamera();
                    PlaneManager.boxPlane.OpenBagFullPlane(true);
                    break;
                }
            case ResultInfo.GUNNER_BAGL_FULL:
                {
                    Global.DisableNGUICamera();
                    PlaneManager.boxPlane.OpenBagFullPlane(false);
                    break;
                }
        }
        // Guards against a reply without Info or without its resource object; in that case no
        // resources are applied.
        MiniJSON2.JSON jsonObj = j != null ? j.ToJSON("resource") : null;
        if (jsonObj != null)
        {
            if (jsonObj.fields.ContainsKey("GD"))
            {
                Data.gold = jsonObj.ToInt("GD");
            }
            if (jsonObj.fields.ContainsKey("CY"))
            {
                Data.gem = jsonObj.ToInt("CY");
            }
            if (jsonObj.fields.ContainsKey("PP") && jsonObj.fields.ContainsKey("PPTime"))
            {
                PhysicalPowerNet.PhysicalPower = jsonObj.ToInt("PP");
                PhysicalPowerNet.phySecond = jsonObj.ToInt("PPTime");
            }
            if (jsonObj.fields.ContainsKey("FP"))
            {
                Data.friendPoint = jsonObj.ToInt("FP");
            }
            MechNet.AddObjList(jsonObj.ToArray<int>("EB"));
            MechNet.AddObjList(jsonObj.ToArray<int>("MC"));
            MechNet.AddObjList(jsonObj.ToArray<int>("PT"));
            // FG is read from Info, not from the resource object.
            MechNet.GetObjArr(j.ToArray<int>("FG"), true, null, null, new List<EquipFrag>(), true, false);  

        }
		// Runs for every result, even when Info is missing, so mission progress and the displayed
		// totals are always refreshed.
		MissionNet.RefreshMissionInfoDic(json.ToArray<int>("Task"));
        RolePlane.UpdateBaseInfo();
    }
}
