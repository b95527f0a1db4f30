/*
 * Reports the end of a PVE level to the server and applies the reply. EndPve builds the request,
 * records the star count in starNum and queues the task. EndPve_CallBack uses that starNum to
 * update stars, experience, gold, gems, daily level limits, missions and rewards. The reward
 * results are kept in static fields, and then the end panel is shown or the Main scene is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VictoryNet
{
	public static int lastExp;

	public static int getExp;

	public static int getGold;

	public static int getFriendPoint;

	public static int getGem;

	public static bool isLevelUp;

	public static bool isFrist3Star;

	public static int starNum;

	public static ObjInfo[] getObjInfoArr;

	public static EquipFrag[] getFragArr;

	public static void EndPve(int levelId, int modeID)
	{
		// Hell-mode levels are sent with a negative id, so 1010 becomes -1010.
		levelId = ((!LevelPlane.isHellMode) ? levelId : (levelId * -1));
		Data.slStep = SelectLevel.li.bigLevel;
		starNum = modeID;
		Hashtable hashtable;
		// Only a win, meaning a positive star count, carries the battle check data; the -1 and 0
		// sent by ReturnAction do not.
		if (starNum > 0)
		{
			Hashtable hashtable2 = new Hashtable();
			hashtable2.Add("Level", levelId);
			hashtable2.Add("Star", modeID);
			hashtable2.Add("Cheat", FraudCheckText.GetBattleInfoWithJson());
			hashtable = hashtable2;
		}
		else
		{
			Hashtable hashtable3 = new Hashtable();
			hashtable3.Add("Level", levelId);
			hashtable3.Add("Star", modeID);
			hashtable = hashtable3;
		}
		// Revive is added only when at least one resurrection happened.
		if (Global.instance.resurrectionCount > 0)
		{
			hashtable.Add("Revive", Global.instance.resurrectionCount);
		}
		Task task = new Task(2, 41, hashtable, "v1/game_info/end_pve&");
		NetworkRoutine.AddOneTask(task);
	}

	public static void EndPve_CallBack(string ret)
	{
		// The task is completed before the error check, so the network queue moves on even when an
		// error panel returns early.
		NetworkRoutine.CompleteOneTask();
		Debug.Log("EndPveCallBack:" + ret);
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)jsonInfo.ToInt("Result");
		if (BoxPlane.HasErrorPlane(resultInfo))
		{
			return;
		}
		switch (resultInfo)
		{
		case ResultInfo.SUCCESS:
		{
			// Stars are stored only if they improve on the old count, and starAll grows by the
			// gain; a level that had 1 star and now gets 3 adds 2.
			int num = Data.currentLevelStarInfo[SelectLevel.li.id];
			if (num < starNum)
			{
				if (LevelPlane.isHellMode)
				{
					Data.hellLevelStarInfo[SelectLevel.li.id] = starNum;
				}
				else
				{
					Data.levelStarInfo[SelectLevel.li.id] = starNum;
				}
				Data.starAll += starNum - num;
			}
			if (jsonInfo.fields.ContainsKey("Exp"))
			{
				lastExp = Data.playerTotalExp;
				// The experience gain is the server total minus the local total, reported as 0
				// from level 80 up, although the total is still stored.
				getExp = jsonInfo.ToInt("Exp") - Data.playerTotalExp;
				if (Data.playerCurLevel >= 80)
				{
					getExp = 0;
				}
				int playerCurLevel = Data.playerCurLevel;
				Data.playerTotalExp = jsonInfo.ToInt("Exp");
				Data.SetPlayerLevel(Data.playerTotalExp);
				// Level-up is found by comparing the level before and after SetPlayerLevel.
				isLevelUp = Data.playerCurLevel != playerCurLevel;
			}
			isFrist3Star = jsonInfo.ToInt("First_3star") == 1;
			if (jsonInfo.fields.ContainsKey("Phy_power"))
			{
				PhysicalPowerNet.PhysicalPower = jsonInfo.ToInt("Phy_power");
			}
			if (jsonInfo.fields.ContainsKey("Gold"))
			{
				getGold = jsonInfo.ToInt("Gold") - Data.gold;
				Data.gold = jsonInfo.ToInt("Gold");
			}
			if (jsonInfo.fields.ContainsKey("Crystal"))
			{
				Data.gem = jsonInfo.ToInt("Crystal");
			}
			RolePlane.UpdateBaseInfo();
			if (jsonInfo.fields.ContainsKey("Chl_wave"))
			{
				ChallengeNet.UpdateChallengeData(jsonInfo.ToArray<int>("Chl_wave"));
			}
			if (jsonInfo.fields.ContainsKey("Level_num") && jsonInfo.fields.ContainsKey("Level_next"))
			{
				SelectLevel.li.dayTimesLimit = jsonInfo.ToInt("Level_num");
				// Stores the current level's daily limit and sets the next level's limit to
				// Level_next, except for 8010; the loop breaks right after writing, so the changed
				// dictionary is never enumerated further.
				foreach (KeyValuePair<int, int> item in Data.levelTimeLimitInfo)
				{
					if (item.Key == SelectLevel.li.id)
					{
						Data.levelTimeLimitInfo[item.Key] = SelectLevel.li.dayTimesLimit;
						if (item.Key != 8010)
						{
							int num3 = 0;
							int num4 = item.Key % 10;
							// An id ending in 0 moves on to the next thousand's first level, so
							// 2010 leads to 3001; any other id adds 1, so 2003 leads to 2004.
							if (num4 == 0)
							{
								num3 = (Mathf.FloorToInt((float)(item.Key / 1000)) + 1) * 1000 + 1;
							}
							else
							{
								num3 = item.Key + 1;
							}
							Data.levelTimeLimitInfo[num3] = jsonInfo.ToInt("Level_next");
						}
						break;
					}
				}
			}
			List<ObjInfo> list = new List<ObjInfo>();
			List<EquipFrag> list2 = new List<EquipFrag>();
			// Props are split into item and fragment lists, which are kept as arrays for the end
			// panel.
			MechNet.GetObjArr(jsonInfo.ToArray<int>("Props"), true, list, null, list2, true, true);
			getObjInfoArr = list.ToArray();
			getFragArr = list2.ToArray();
			MissionNet.RefreshMissionInfoDic(jsonInfo.ToArray<int>("Task"));
			// Only the victory panel is shown in place; any other end goes back to Main.
			if (EndPlane.showPlane == EndPlane.ShowEndPlane.PVE_VICTORY_PLANE)
			{
				UIButtonManager.ubm.ShowEndPlane();
			}
			else
			{
				Loading.LoadLevelAsync("Main", false);
			}
			break;
		}
		}
	}
}
