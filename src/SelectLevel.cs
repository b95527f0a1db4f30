/*
 * Loads and caches the normal and hell level tables: each property parses its text file on first
 * use through GetLevelInfo, which maps header names to column indices, builds a LevelInfo per row,
 * parses an optional hellInfo JSON cell and then merges exp, gold, drop items and bosses from a
 * JSON detail file. The lookup methods scan the cached list linearly and trigger that load on
 * their first call.
 */
using System.Collections.Generic;
using MiniJSON2;

public class SelectLevel {
	public static LevelInfo li;
	
	public static int [] employMechInfo;
	
	/// <summary>
	/// Starting with an empty list makes the getter load on first access; a file with no data rows
	/// leaves it empty, so every access reads and parses the file again.
	/// </summary>
	private static List<LevelInfo> _levelList = new List<LevelInfo>();
	public static List<LevelInfo> levelList {
		get {
			if (_levelList == null || _levelList.Count == 0) {
				_levelList = GetLevelInfo();
			}
			return _levelList;
		}
	}
	
	private static List<LevelInfo> _levelList_hell = new List<LevelInfo> ();
	public static List<LevelInfo> levelList_hell {
		get {
			if (_levelList_hell == null || _levelList_hell.Count == 0) {
				_levelList_hell = GetLevelInfo (true);
			}
			return _levelList_hell;
		}
	}

	//the information of the employed hero
	public static FriendCardInfo employInfo = null;

	/// <summary>
	/// The first line is the header; data rows follow, with "\r" stripped and cells split by
	/// StaticFunctions.sepChar.
	/// </summary>
	public static List<LevelInfo> GetLevelInfo(bool isHell = false)
	{
		string fileName = isHell ? "level_hell" : "level";
		string str = StaticFunctions.ReadText (fileName, true);
		string [] strText = str.Replace("\r", string.Empty).Split('\n');
		int len = strText.Length;
		List<LevelInfo> tmp = new List<LevelInfo>();
		tmp.Clear();
		
		// Looking columns up by header name lets the file reorder them; a duplicated header name
		// makes Add throw, and a missing required name makes the indexer below throw.
		Dictionary<string, int> mapIndex = new Dictionary<string, int>();
		string [] firstLine = strText[0].Split (StaticFunctions.sepChar);
		for (int i = 0, topi = firstLine.Length; i < topi; i++) {
			mapIndex.Add(firstLine[i], i);
		}
		
		int index = 0;
		for (int i = 1; i < len; i++) {
			string [] s = strText[i].Split(StaticFunctions.sepChar);
			// Blank lines, including the one a trailing newline leaves, are skipped.
			if (!string.IsNullOrEmpty(strText[i])) {
				// This local li is separate from the static field of the same name.
				LevelInfo li = new LevelInfo();
				
				// The id is always read from the first column rather than through mapIndex.
				li.id					= int.Parse(s[0]);

				index					= mapIndex["mapName"];
				li.mapName				= s[index];

				index					= mapIndex["mapID"];
				li.mapID				= int.Parse(s[index]);

				index					= mapIndex["initGold"];
				li.initGold_Normal		= int.Parse(s[index]);
				index					= mapIndex["initGold_PVP"];
				li.initGold_PVP			= int.Parse(s[index]);
				
				index					= mapIndex["pathNum"];
				li.pathNum				= int.Parse(s[index]);
				index					= mapIndex["bigLevel"];
				li.bigLevel				= int.Parse(s[index]);
				index					= mapIndex["smallLevel"];
				li.smallLevel			= int.Parse(s[index]);
				index					= mapIndex["posX"];
				li.posX					= float.Parse(s[index]);
				index					= mapIndex["posY"];
				li.posY					= float.Parse(s[index]);
				index					= mapIndex["expPerSweep"];
				li.ExpPerSweep			= int.Parse(s[index]);
				index					= mapIndex["goldPerSweep"];
				li.GoldPerSweep			= int.Parse(s[index]);
				
				//HardcoreInfo
				if (mapIndex.ContainsKey("hellInfo")) {
					index = mapIndex["hellInfo"];
					li.hellInfo = HellInfoParse (s[index]);
				} else {
					li.hellInfo = null;
				}
				
				tmp.Add(li);
			}
		}
		
		// Detail data is merged here, so the cached lists already carry exp, gold and drops.
		LevelDropItemInfoInit(isHell, tmp);
		
		return tmp;
	}
	
	/// <summary>
	/// Each key present in the JSON sets its field and appends its feature, so features lists
	/// exactly the keys given, in this fixed order, whatever their values;
	/// {"maxLife":5,"isDoubleDamage":false} gives maxLife 5 and features [MaxLife, DoubleDamage].
	/// </summary>
	private static HellInfo HellInfoParse (string info) {
		if (string.IsNullOrEmpty (info)) {
			return null;
		}
		
		JSON json = new JSON ();
		json.serialized = info;
		
		HellInfo result = new HellInfo ();
		
		if (json.fields.ContainsKey ("isDestroyRandomTower")) {
			result.isDestroyRandomTower = json.ToBoolean ("isDestroyRandomTower");
			result.features.Add (LevelFeatureEnum.DestroyRandomTower);
		}
		
		if (json.fields.ContainsKey ("maxLife")) {
			result.maxLife = json.ToInt ("maxLife");
			result.features.Add (LevelFeatureEnum.MaxLife);
		}
		
		if (json.fields.ContainsKey ("combineAddSpeed")) {
			result.combineAddSpeed = json.ToFloat ("combineAddSpeed");
			result.features.Add (LevelFeatureEnum.CombineAddSpeed);
		}
		
		if (json.fields.ContainsKey ("combineAddBlood")) {
			result.combineAddBlood = json.ToFloat ("combineAddBlood");
			result.features.Add (LevelFeatureEnum.CombineAddBlood);
		}
		
		if (json.fields.ContainsKey ("isDoubleDamage")) {
			result.isDoubleDamage = json.ToBoolean ("isDoubleDamage");
			result.features.Add (LevelFeatureEnum.DoubleDamage);
		}
		
		if (json.fields.ContainsKey ("skillCoolingTimeAddition")) {
			result.skillCoolingTimeAddition = json.ToFloat ("skillCoolingTimeAddition");
			result.features.Add (LevelFeatureEnum.SkillCoolingTimeAddition);
		}
		
		if (json.fields.ContainsKey ("towerGoldAddition")) {
			result.towerGoldAddition = json.ToInt ("towerGoldAddition");
			result.features.Add (LevelFeatureEnum.TowerGoldAddition);
		}
		
		if (json.fields.ContainsKey ("useTowerMask")) {
			result.useTowerMask = json.ToInt ("useTowerMask");
			result.features.Add (LevelFeatureEnum.UseTowerMask);
		}
		
		if (json.fields.ContainsKey ("appearAddBloodBuff")) {
			result.appearAddBloodBuff = json.ToFloat ("appearAddBloodBuff");
			result.features.Add (LevelFeatureEnum.AppearAddBloodBuff);
		}
		
		if (json.fields.ContainsKey ("halfLifeAddSpeed")) {
			result.halfLifeAddSpeed = json.ToFloat ("halfLifeAddSpeed");
			result.features.Add (LevelFeatureEnum.HalfLifeAddSpeed);
		}
		
		return result;
	}
	
	/// <summary>
	/// Levels with smallLevel 11 never receive detail data. For each key under Level_info, the
	/// level whose id prints as that key, such as 1003 for "1003", gets the key's exp, gold, items
	/// and optional comma-separated boss names; levels without a key keep their defaults.
	/// </summary>
	private static void LevelDropItemInfoInit (bool isHell, List<LevelInfo> levelList) {
		List<LevelInfo> normalLevelList = new List<LevelInfo> ();
		foreach (LevelInfo info in levelList) {
			if (info.smallLevel != 11) {
				normalLevelList.Add (info);
			}
		}
		
		JSON jsonFile = new JSON ();
		
		string fileName = isHell ? "LevelDetailInfo_Hell" : "LevelDetailInfo";
		jsonFile.serialized = StaticFunctions.ReadText (fileName, true);
		
		JSON jsonLevel_info = jsonFile.ToJSON ("Level_info");
		foreach (string key in jsonLevel_info.fields.Keys) {
			foreach (LevelInfo info in normalLevelList) {
				if (info.id.ToString () == key) {
					JSON jsonKey					= jsonLevel_info.ToJSON (key);
					info.threeStarExp				= jsonKey.ToInt ("exp");
					info.threeStarGold				= jsonKey.ToInt ("gold");
					info.dropItems					= jsonKey.ToArray <int> ("items");
					if (jsonKey.fields.ContainsKey ("boss")) {
						string bossString			= jsonKey.ToString ("boss");
						string [] bossNames			= bossString.Split (',');
						info.bossNames				= bossNames;
					}
					// Only the first level with a matching id is filled.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first level with this id from the chosen table, or null.
	/// </summary>
	public static LevelInfo GetLevelInfoByID(int levelID, bool isHellMode = false)
	{
		int count = isHellMode ? levelList_hell.Count : levelList.Count;
		for (int i = 0; i < count; i ++) {
			LevelInfo curLevel = isHellMode ? levelList_hell [i] : levelList [i];
			if (curLevel.id == levelID) {
				return curLevel;
			}
		}
		return null;
	}
	
	public static LevelInfo GetLevelInfoByMapID(int mapID, bool isHellMode = false)
	{
		int count = isHellMode ? levelList_hell.Count : levelList.Count;
		for (int i = 0; i < count; i ++) {
			LevelInfo curLevel = isHellMode ? levelList_hell [i] : levelList [i];
			if (curLevel.mapID == mapID) {
				return curLevel;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Rows with smallLevel 0 are left out; no match gives an empty list, never null.
	/// </summary>
	public static List<LevelInfo> GetLevelInfoByBigLevel (int bigLevel, bool isHellMode = false) {
		List<LevelInfo> result = new List<LevelInfo> ();
		
		int count = isHellMode ? levelList_hell.Count : levelList.Count;
		for (int i = 0; i < count; i ++) {
			LevelInfo curLevel = isHellMode ? levelList_hell [i] : levelList [i];
			if (curLevel.bigLevel == bigLevel && curLevel.smallLevel != 0) {
				result.Add (curLevel);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when no level has this map name, which cannot be told apart from a level whose
	/// bigLevel is 0.
	/// </summary>
	public static int GetBigLevelByMapName (string mapName, bool isHellMode = false) {
		int count = isHellMode ? levelList_hell.Count : levelList.Count;
		for (int i = 0; i < count; i++) {
			LevelInfo curLevel = isHellMode ? levelList_hell [i] : levelList [i];
			if (curLevel.mapName == mapName) {
				return curLevel.bigLevel;
			}
		}
		return 0;
	}
}
