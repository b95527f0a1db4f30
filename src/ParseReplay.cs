/*
 * Converts recorded replay events between JSON objects and text lines with semicolon-separated
 * cells. The static constructor builds two tables for each event type: dicTypes gives the kind of
 * each cell and dicFields gives its JSON key, matched by position. JSONToCSV walks a JSON object's
 * keys and writes each value using the kind at the same position. CSVToJSON reads the type from
 * the first cell and rebuilds the object from both tables. InitData lines are kept as raw JSON and
 * pass through unchanged in both directions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON2;

public class ParseReplay 
{
	/// <summary>
	/// Kinds must appear in the order the fields are added to the JSON, since JSONToCSV pairs them
	/// by position, not by key. V3 takes three cells and V3A takes every remaining cell, so V3A can
	/// only come last, as it does in AddPath and HeroMove.
	/// </summary>
	static Dictionary<ReplayDataType,MT[]> dicTypes;
	/// <summary>
	/// Keys used when reading a line back; each array has the same length as its dicTypes entry.
	/// </summary>
	static Dictionary<ReplayDataType,string[]> dicFields;
	
	static ParseReplay()
	{
		dicTypes = new Dictionary<ReplayDataType, MT[]>();
		dicTypes.Add(ReplayDataType.CreateMonster	 	   ,new MT[]{MT.I,MT.F,MT.I,MT.S,MT.F,MT.I,MT.I,MT.V3});
		dicTypes.Add(ReplayDataType.FireBall     		   ,new MT[]{MT.I,MT.F,MT.V3});
		dicTypes.Add(ReplayDataType.AddPath		 		   ,new MT[]{MT.I,MT.F,MT.S,MT.V3A});
		dicTypes.Add(ReplayDataType.ShowGear	 		   ,new MT[]{MT.I,MT.F,MT.S});
		dicTypes.Add(ReplayDataType.ShowLife 		  	   ,new MT[]{MT.I,MT.F,MT.S});
		dicTypes.Add(ReplayDataType.ShowWave 		  	   ,new MT[]{MT.I,MT.F,MT.S});
		dicTypes.Add(ReplayDataType.SpeedUp				   ,new MT[]{MT.I,MT.F});
		dicTypes.Add(ReplayDataType.MonsterApplyDamage     ,new MT[]{MT.I,MT.F,MT.I,MT.I,MT.I,MT.I});
		dicTypes.Add(ReplayDataType.CreateTower			   ,new MT[]{MT.I,MT.F,MT.I,MT.I,MT.I});
		dicTypes.Add(ReplayDataType.CombineTower           ,new MT[]{MT.I,MT.F,MT.I,MT.I});
		dicTypes.Add(ReplayDataType.CommonSkill            ,new MT[]{MT.I,MT.F,MT.I,MT.F,MT.F,MT.I,MT.I});
		dicTypes.Add(ReplayDataType.CreateProjectile       ,new MT[]{MT.I,MT.F,MT.I,MT.I,MT.I,MT.I,MT.V3,MT.V3});
		dicTypes.Add(ReplayDataType.TowerAttackAnimation   ,new MT[]{MT.I,MT.F,MT.I,MT.V3});
		dicTypes.Add(ReplayDataType.HeroAttack			   ,new MT[]{MT.I,MT.F,MT.I,MT.I,MT.I,MT.I,MT.V3});
		dicTypes.Add(ReplayDataType.HeroMove			   ,new MT[]{MT.I,MT.F,MT.I,MT.V3A});
		dicTypes.Add(ReplayDataType.SellTower			   ,new MT[]{MT.I,MT.F,MT.I});
		dicTypes.Add(ReplayDataType.NovaSkill              ,new MT[]{MT.I,MT.F,MT.V3,MT.F});
		dicTypes.Add(ReplayDataType.Heroic                 ,new MT[]{MT.I,MT.F,MT.I,MT.F});
		dicTypes.Add(ReplayDataType.BecomeSheep		       ,new MT[]{MT.I,MT.F,MT.V3,MT.F});
		dicTypes.Add(ReplayDataType.AddBlood			   ,new MT[]{MT.I,MT.F,MT.I,MT.I});

		dicFields = new Dictionary<ReplayDataType, string[]>();
		dicFields.Add(ReplayDataType.CreateMonster	 	   ,new string[]{"type","time","monsterID","pathName","pathPer","hashKey","spawnCount","startPos"});
		dicFields.Add(ReplayDataType.FireBall     		   ,new string[]{"type","time","firstPos"});
		dicFields.Add(ReplayDataType.AddPath		 	   ,new string[]{"type","time","pathName","list"});
		dicFields.Add(ReplayDataType.ShowGear	 		   ,new string[]{"type","time","value"});
		dicFields.Add(ReplayDataType.ShowLife 			   ,new string[]{"type","time","value"});
		dicFields.Add(ReplayDataType.ShowWave 			   ,new string[]{"type","time","value"});
		dicFields.Add(ReplayDataType.SpeedUp			   ,new string[]{"type","time"});
		dicFields.Add(ReplayDataType.MonsterApplyDamage    ,new string[]{"type","time","mHashKey","damage","damageType","style"});
		dicFields.Add(ReplayDataType.CreateTower		   ,new string[]{"type","time","index","towerID","hashKey"});
		dicFields.Add(ReplayDataType.CombineTower          ,new string[]{"type","time","index","branch"});
		dicFields.Add(ReplayDataType.CommonSkill           ,new string[]{"type","time","hashKey","duration","firstWaitTime","runDir","skillType"});
		dicFields.Add(ReplayDataType.CreateProjectile      ,new string[]{"type","time","tHashKey","mHashKey","damage","mSpawnCount","firePoint","targetPos"});
		dicFields.Add(ReplayDataType.TowerAttackAnimation  ,new string[]{"type","time","tHashKey","targetPos"});
		dicFields.Add(ReplayDataType.HeroAttack			   ,new string[]{"type","time","heroType","skillID","mHashKey","mSpawnCount","victimPosition"});
		dicFields.Add(ReplayDataType.HeroMove			   ,new string[]{"type","time","heroType","list"});
		dicFields.Add(ReplayDataType.SellTower			   ,new string[]{"type","time","index"});
		dicFields.Add(ReplayDataType.NovaSkill             ,new string[]{"type","time","pos","attackRange"});
		dicFields.Add(ReplayDataType.Heroic                ,new string[]{"type","time","index","per"});
		dicFields.Add(ReplayDataType.BecomeSheep		   ,new string[]{"type","time","pos","attackRange"});
		dicFields.Add(ReplayDataType.AddBlood			   ,new string[]{"type","time","mHashKey","cnt"});
	}
	
	public static string JSONToCSV(JSON json)
	{
		// A type missing from dicTypes makes the dictionary lookup below throw
		// KeyNotFoundException.
		ReplayDataType type = (ReplayDataType)json.ToInt("type");
		switch(type)
		{
		case ReplayDataType.InitData:
			return json.serialized;
		}

		return JSONToCSV(json,dicTypes[type]);
	}
	
	public static JSON CSVToJSON(string str)
	{
		// A leading brace marks a raw JSON line such as InitData; an empty string throws here
		// because it has no first character.
		if(str[0] == '{')
		{
			return new JSON{serialized = str};
		}
		
		string[] array = str.Split(';');
		ReplayDataType type = (ReplayDataType)int.Parse(array[0]);
		switch(type)
		{
		case ReplayDataType.InitData:
			return new JSON{serialized = str};
		}
		
		return CSVToJSON(array,dicTypes[type],dicFields[type]);
	}
		
	static string JSONToCSV(JSON json , MT[] types)
	{
		string str = string.Empty;
		int i = 0;
		int iLength = json.fields.Count;
		// Relies on the keys coming back in insertion order, with the first key paired with
		// types[0]. For example, a FireBall with time 1.5 and firstPos (1,2,0) becomes
		// "<type>;1.5;1;2;0".
		foreach(var item in json.fields.Keys)
		{
			switch(types[i])
			{
			case MT.I:
			case MT.F:
			case MT.S:
				str += json.ToString(item);
				break;
			case MT.V3:
				str += Vector3ToCSV(json.ToJSON(item));
				break;
			case MT.V3A:
				str += Vector3ToCSV(json.ToArray<Vector3>(item));
				break;
			}
			// The separator goes only between fields, never after the last one.
			if(i < iLength-1)
			{
				str += ";";
			}
			i++;
		}
		return str;
	}
	
	static JSON CSVToJSON(string[] array , MT[] types , string[] fields)
	{
		JSON ret = new JSON();
		int i = 0;
		Vector3 v3 = Vector3.zero;
		// fieldI walks the fields while i walks the cells. A V3 adds two to i here and one more at
		// the end of the loop, so the next field starts three cells later.
		for(int fieldI = 0;fieldI < types.Length;fieldI++)
		{
			switch(types[fieldI])
			{
			case MT.I:
				ret[fields[fieldI]] = int.Parse(array[i]);
				break;
			case MT.F:
				ret[fields[fieldI]] = float.Parse(array[i]);
				break;
			case MT.S:
				ret[fields[fieldI]] = array[i];
				break;
			case MT.V3:
				v3.x = float.Parse(array[i]);
				v3.y = float.Parse(array[i+1]);
				v3.z = float.Parse(array[i+2]);
				ret[fields[fieldI]] = (JSON)v3;
				i += 2;
				break;
			case MT.V3A:
				int n = 0;
				// For example, HeroMove "<type>;2;1;0;0;0;1;1;0" leaves six cells after heroType,
				// which gives two points.
				int length = (array.Length - i)/3;
				JSON[] arrayV3 = new JSON[length];
				// A cell count not divisible by three leaves the extra cells unread, and a single
				// empty trailing cell yields an empty list.
				for(int j = i;n < length;j += 3)
				{
					v3.x = float.Parse(array[j]);
					v3.y = float.Parse(array[j+1]);
					v3.z = float.Parse(array[j+2]);
					arrayV3[n++] = (JSON)v3;
				}
				ret[fields[fieldI]] = arrayV3;
				// Moves i past every remaining cell, so nothing can follow a V3A field.
				i += array.Length - i;
				break;
			}
			i++;
		}
		return ret;
	}
	
	static string Vector3ToCSV(Vector3 vec)
	{
		// Components are written with float.ToString and read back with float.Parse in CSVToJSON,
		// both in the current culture.
		string ret = vec.x.ToString()+";"+vec.y.ToString()+";"+vec.z.ToString();
		return ret;
	}
	
	static string Vector3ToCSV(Vector3[] list)
	{
		// An empty array gives an empty string, which reads back as one empty trailing cell.
		string ret = string.Empty;
		for(int i = 0;i < list.Length;i++)
		{
			if(i != list.Length-1)
			{
				ret += Vector3ToCSV(list[i]) + ";";
			}
			else
			{
				ret += Vector3ToCSV(list[i]);
			}
		}
		return ret;
	}
}
