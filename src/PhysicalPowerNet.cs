using System;
using System.Collections;
using UnityEngine;
using MiniJSON2;

/// <summary>
/// Physical power: the points, the countdown to the next point and buying power with gems. Below
/// MAX_POWER one point comes back every RECOVER_SECOND seconds.
/// </summary>
public class PhysicalPowerNet
{
	public const int MAX_POWER = 100;
	public const int RECOVER_SECOND = 300;

	public static int PhysicalPower;
	// realtimeSinceStartup at which the next point comes back
	static float nextPointTime;

	/// <summary>
	/// Seconds to the next point, as the replies give it.
	/// </summary>
	public static int phySecond
	{
		get
		{
			Recover();
			return Math.Max(0, Mathf.CeilToInt(nextPointTime - Time.realtimeSinceStartup));
		}
		set { nextPointTime = Time.realtimeSinceStartup + value; }
	}

	/// <summary>
	/// "power/100", followed by the mm:ss countdown while power is below the maximum.
	/// </summary>
	public static string showPhyTime
	{
		get
		{
			int second = phySecond;
			string text = PhysicalPower + "/" + MAX_POWER;
			if (PhysicalPower < MAX_POWER)
			{
				text += " " + (second / 60).ToString("00") + ":" + (second % 60).ToString("00");
			}
			return text;
		}
	}

	static void Recover()
	{
		while (PhysicalPower < MAX_POWER && Time.realtimeSinceStartup >= nextPointTime)
		{
			PhysicalPower++;
			nextPointTime += RECOVER_SECOND;
		}
	}

	//购买体力
	public static void BuyPhysicalPower()
	{
		PlaneManager.SetTouch("PhysicalPowerNet", false);
		Task task = new Task(2, 31, new Hashtable(), "v1/game_info/buy_phy_power&");
		NetworkRoutine.AddOneTask(task);
	}

	public static void BuyPhysicalPower_CallBack(string ret)
	{
		Debug.Log("BuyPhysicalPower_CallBack:" + ret);
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo result = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(result))
		{
			switch (result)
			{
				case ResultInfo.SUCCEED:
					PhysicalPower = js.ToInt("Phy_power");
					phySecond = js.ToInt("Phy_lefttime");
					Data.gem = js.ToInt("Crystal");
					Data.PhyBuyNum = js.ToInt("Phy_buynum");
					MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));
					RolePlane.UpdateBaseInfo();
					break;
			}
		}
		PlaneManager.SetTouch("PhysicalPowerNet", true);
	}
}
