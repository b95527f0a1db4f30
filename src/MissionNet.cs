using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;

/// <summary>
/// Missions and their progress counters. A mission's counter is paramsArr[id / 1000]; the server's
/// Task arrays carry mission states as pairs: mission id, (int)MissionDoneType.
/// </summary>
public class MissionNet
{
	public static Dictionary<int, Mission> missionInfoDic = new Dictionary<int, Mission>();
	// counters the *Net handlers bump (indices 9-24 among them); mission kinds id / 1000 reach 26
	const int PARAMS_NUM = 27;
	public static int[] paramsArr = new int[PARAMS_NUM];
	static Action getRewardCallBack;

	/// <summary>
	/// Missions (mission JSONs), Params (the counters) and Task (their states).
	/// </summary>
	public static void ResolveMissionInfo(JSON js)
	{
		missionInfoDic.Clear();
		foreach (JSON missionJs in js.ToArray<JSON>("Missions"))
		{
			Mission mission = new Mission(missionJs);
			missionInfoDic[mission.id] = mission;
		}
		int[] counters = js.ToArray<int>("Params");
		paramsArr = new int[Math.Max(PARAMS_NUM, counters.Length)];
		counters.CopyTo(paramsArr, 0);
		RefreshMissionInfoDic(js.ToArray<int>("Task"));
	}

	public static void RefreshMissionInfoDic(int[] task)
	{
		for (int i = 0; i + 1 < task.Length; i += 2)
		{
			if (missionInfoDic.ContainsKey(task[i]))
			{
				missionInfoDic[task[i]].type = (MissionDoneType)task[i + 1];
			}
		}
	}

	/// <summary>
	/// Activities lists the activities a request completed; each one's reward comes as a system
	/// message.
	/// </summary>
	public static void RefreshActivityMission(int[] activities)
	{
		foreach (int id in activities)
		{
			if (missionInfoDic.ContainsKey(id))
			{
				missionInfoDic[id].type = MissionDoneType.GetRewardDone;
			}
		}
		RefreshActivityMission(activities.Length);
	}

	/// <summary>
	/// msgCnt is the number of reward messages the request produced.
	/// </summary>
	public static void RefreshActivityMission(int msgCnt)
	{
		if (msgCnt > 0)
		{
			Data.SysMsgNum += msgCnt;
		}
	}

	/// <summary>
	/// Finished missions show full progress; others show their counter, capped at the goal.
	/// </summary>
	public static void InitProgressRate(int[] paramsArr, List<Mission> missions)
	{
		foreach (Mission mission in missions)
		{
			int index = mission.id / 1000;
			if (mission.type != MissionDoneType.NotSatisfied)
			{
				mission.progressRate = mission.progressAll;
			}
			else if (index < paramsArr.Length)
			{
				mission.progressRate = Math.Min(paramsArr[index], mission.progressAll);
			}
			else
			{
				mission.progressRate = 0;
			}
		}
	}

	/// <summary>
	/// Missions outside the three tabs (the activities) are special: they are never listed.
	/// </summary>
	public static bool IsSpecialMission(Mission mission)
	{
		return mission.missionType != MissionType.DailyMission
			&& mission.missionType != MissionType.MainMission
			&& mission.missionType != MissionType.Achievement;
	}

	//领取任务奖励
	public static void GetTaskReward(int id, Action callBack)
	{
		PlaneManager.SetTouch("MissionNet", false);
		getRewardCallBack = callBack;
		Hashtable paramsHash = new Hashtable();
		paramsHash.Add("Id", id);
		Task task = new Task(2, 30, paramsHash, "v1/game_info/get_task_reward&");
		NetworkRoutine.AddOneTask(task);
	}

	/// <summary>
	/// GD and CY are the new gold and gem totals; EB, MC and FG are (id, count) as in the mission.
	/// </summary>
	public static void GetTaskReward_CallBack(string ret)
	{
		Debug.Log("GetTaskReward_CallBack:" + ret);
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo result = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(result))
		{
			switch (result)
			{
				case ResultInfo.SUCCEED:
					if (js.fields.ContainsKey("GD")) Data.gold = js.ToInt("GD");
					if (js.fields.ContainsKey("CY")) Data.gem = js.ToInt("CY");
					MechNet.SetObjArrWithNum(js.ToArray<int>("EB"));
					MechNet.SetObjArrWithNum(js.ToArray<int>("MC"));
					MechNet.SetObjArrWithNum(js.ToArray<int>("FG"));
					RefreshMissionInfoDic(js.ToArray<int>("Task"));
					if (getRewardCallBack != null)
					{
						getRewardCallBack();
						getRewardCallBack = null;
					}
					if (MissionPlane.self != null)
					{
						MissionPlane.self.InitMissionUnGetRewardNum();
						MissionPlane.self.ShowMissionInfo(MissionPlane.self.curMissionType);
					}
					RolePlane.UpdateBaseInfo();
					break;
			}
		}
		PlaneManager.SetTouch("MissionNet", true);
	}
}
