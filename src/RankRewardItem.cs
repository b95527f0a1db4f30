/*
 * One reward entry, built from JSON in one of two forms. The world-rank form parses a flat
 * "rewards" array into an inclusive rank range, gold, crystal and mech id/value pairs. The other
 * form reads gift amounts, writes the player's totals into Data, PhysicalPowerNet and MechNet, and
 * builds mechs as id/count pairs from the EB, MC and PT lists. In that second form range stays
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankRewardItem
{
	private int[] range;
	private int gold;
	private int crystal;
	private int[] mechs;

	public RankRewardItem(MiniJSON2.JSON json, bool isWorldRank)
	{
		if (isWorldRank)
		{
			range = new int[2];
			// Layout is [min, max, id, value, id, value, ...]; for example
			// [1,3,4000,500,4001,20,101,1] gives range 1-3, gold 500, crystal 20 and mechs
			// [101,1].
			int[] arr = json.ToArray<int>("rewards");
			List<int> mechList = new List<int>();
			if (arr != null && arr.Length >= 2)
			{
				range[0] = arr[0];
				range[1] = arr[1];
				for (int i = 2; i < arr.Length; i += 2)
				{

					if (arr[i] == 4000)
					{
						gold = arr[i + 1];
					}
					else if (arr[i] == 4001)
					{
						crystal = arr[i + 1];
					}
					else
					{
						mechList.Add(arr[i]);
						mechList.Add(arr[i + 1]);
					}

				}	
			}
			// Ends up as an empty array when the array is null or shorter than two.
			mechs = mechList.ToArray();
			mechList.Clear();
		}
		else
		{
			MiniJSON2.JSON giftInfoJson = json.ToJSON("GiftInfo");
			gold = giftInfoJson.ToInt("GD");
			crystal = giftInfoJson.ToInt("CY");
			
			MiniJSON2.JSON infoJson = json.ToJSON("Info");
			// Overwrites the player's totals with the server's values from Info.
			Data.gold = infoJson.ToInt("GD");
			Data.gem = infoJson.ToInt("CY");
			PhysicalPowerNet.PhysicalPower = infoJson.ToInt("PP");
			
			MechNet.AddObjList(infoJson.ToArray<int>("EB"));
			MechNet.AddObjList(infoJson.ToArray<int>("MC"));
			MechNet.AddObjList(infoJson.ToArray<int>("PT"));
			if (infoJson.fields.ContainsKey("FG"))
			{
				MechNet.GetObjArr(infoJson.ToArray<int>("FG"), true, null, null, new List<EquipFrag>(), true, true);
			}
			int[] tessArr = GetMechsIdAndNum(infoJson.ToArray<int>("EB"));
			int[] mechsArr = GetMechsIdAndNum(infoJson.ToArray<int>("MC"));
			int[] propsArr = GetMechsIdAndNum(infoJson.ToArray<int>("PT"));
			
			// Concatenated in the order EB, MC, PT.
			mechs = new int[tessArr.Length+mechsArr.Length+propsArr.Length];
			tessArr.CopyTo(mechs, 0);
			mechsArr.CopyTo(mechs, tessArr.Length);
			propsArr.CopyTo(mechs, tessArr.Length + mechsArr.Length);
		}
	}

	public int[] Range
	{
		get 
		{
			return range;
		}
	}

	public int Gold
	{
		get 
		{
			return gold;
		}
	}

	public int Crystal
	{
		get
		{
			return crystal;
		}
	}

	public int[] Mechs
	{
		get
		{
			return mechs;
		}
	}

	/// <summary>
	/// Counts how often each id appears, reading only the even indices; [7,a,7,b,9,c] becomes
	/// [7,2,9,1]. A null or empty input yields an empty array, and the output order follows
	/// Dictionary enumeration.
	/// </summary>
	private int[] GetMechsIdAndNum(int[] mechArr)
	{
		Dictionary<int, int> dic = new Dictionary<int, int>();
		if (mechArr != null && mechArr.Length > 0)
		{
			for (int i = 0; i < mechArr.Length; i += 2)
			{
				if (!dic.ContainsKey(mechArr[i]))
				{
					dic.Add(mechArr[i], 1);
				}
				else
				{
					dic[mechArr[i]]++;
				}
			}
		}

		int[] idAndNumArr = new int[dic.Count * 2];
		int index = 0;
		foreach (KeyValuePair<int, int> pair in dic)
		{
			idAndNumArr[index] = pair.Key;
			idAndNumArr[index + 1] = pair.Value;
			index += 2;
		}

		return idAndNumArr;
	}
}
