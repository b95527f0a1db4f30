using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using MiniJSON2;

/// <summary>
/// The battle's state and actions: static flags and tables, and on the instance the towers, skills,
/// heroes and effects of the running level. Sits on a persistent object; each time "Level" loads it
/// resets the battle state, reads the level's waves and builds the map, heroes and cameras.
/// </summary>
public class Global : MonoBehaviour
{
	public static Global instance;

	#region battle flags
	public static bool isPaused;
	public static bool isEnd;
	public static bool isStart;
	public static bool isTowerCanAttack = true;
	public static bool isHeroCanAttack = true;
	public static bool isMonsterPause;
	public static bool isSpawnPause;
	public static bool isSpawnOver;
	public static bool isPauseButtonCanHit = true;
	public static bool isResurrecting;
	/// <summary>
	/// Player setting: when true, hit effects are not spawned.
	/// </summary>
	public static bool isEffectsPause;
	public static int monsterNumOnGrand;
	/// <summary>
	/// Level of the towers the bottom buttons build, raised by the power bar.
	/// </summary>
	public static int curLevel = 1;
	public static float dragOffsetY = 0.5f;
	public const float posOffset = 0f;
	#endregion

	public static GameObject activeObject;
	public static SpriteRoot positionTip;
	public static Action placeTowerAction;
	public static Action combineTowerAction;
	public static Action fireBallAction;

	/// <summary>
	/// Grid cell -> tower standing on it.
	/// </summary>
	public static Dictionary<int, GameObject> placedTower = new Dictionary<int, GameObject>();
	public static List<TowerSkillButton> towerButtons = new List<TowerSkillButton>();
	public static List<TowerSkillButton> coolingdownButtons = new List<TowerSkillButton>();
	public static List<int> eggedGrids = new List<int>();
	public static List<int> lockedEggGrids = new List<int>();
	public static int maxEggCount;
	public static List<int> freeSpaceInfo = new List<int>();
	/// <summary>
	/// Wave number -> rows of that wave, from the level's wave file.
	/// </summary>
	public static Dictionary<int, List<Wave>> waveInfoDic = new Dictionary<int, List<Wave>>();

	public static int attackMonsterLayer
	{
		get
		{
			return 1 << LayerMask.NameToLayer("Monster_Attack");
		}
	}

	/// <summary>
	/// Hell levels raise the tower price by their addition for every tower standing.
	/// </summary>
	public static int towerGoldAddition
	{
		get
		{
			if (SelectLevel.li == null || SelectLevel.li.hellInfo == null)
			{
				return 0;
			}
			return SelectLevel.li.hellInfo.towerGoldAddition * placedTower.Count;
		}
	}

	// power bar: combining fills it, full enables the button that raises curLevel
	const int POWER_FULL = 9;
	static int power;

	#region instance state of the running battle
	public Hero myHero;
	public Hero friendHero;
	public GameObject goMap;
	public MonsterOne activeMonster;
	public bool isClearScreen;
	public int resurrectionCount;
	public List<GameObject> dieMonsterGearList = new List<GameObject>();
	public Dictionary<string, ParticleManager> monsterParticleList = new Dictionary<string, ParticleManager>();
	public List<string> monsterResourceURLs = new List<string>();
	/// <summary>
	/// Poisoned grid cell -> time the poison ends.
	/// </summary>
	public Dictionary<int, object> ruanNiPoisonList = new Dictionary<int, object>();
	/// <summary>
	/// Skill tower id -> times used.
	/// </summary>
	public Dictionary<int, int> skillUserDic = new Dictionary<int, int>();
	float ruanNiPoisonTime;
	bool isShaking;
	#endregion

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (Application.loadedLevelName == "Level")
		{
			EnterLevel();
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if (Application.loadedLevelName == "Level")
		{
			EnterLevel();
		}
	}

	void EnterLevel()
	{
		StopAllCoroutines();
		Data.whichStep = SCENE.battle;

		isPaused = false;
		isEnd = false;
		isStart = false;
		isTowerCanAttack = true;
		isHeroCanAttack = true;
		isMonsterPause = false;
		isSpawnPause = false;
		isSpawnOver = false;
		isPauseButtonCanHit = true;
		isResurrecting = false;
		monsterNumOnGrand = 0;
		curLevel = 1;
		power = 0;
		maxEggCount = 0;
		activeObject = null;
		if (positionTip != null)
		{
			PI.PoolManager.Despawn(positionTip.gameObject);
		}
		positionTip = null;
		placeTowerAction = null;
		combineTowerAction = null;
		fireBallAction = null;
		placedTower.Clear();
		towerButtons.Clear();
		coolingdownButtons.Clear();
		eggedGrids.Clear();
		lockedEggGrids.Clear();
		StaticFunctions.table.Clear();

		myHero = null;
		friendHero = null;
		goMap = null;
		activeMonster = null;
		isClearScreen = false;
		isShaking = false;
		resurrectionCount = 0;
		dieMonsterGearList.Clear();
		monsterParticleList = new Dictionary<string, ParticleManager>();
		monsterResourceURLs.Clear();
		ruanNiPoisonList.Clear();
		skillUserDic.Clear();

		waveInfoDic = LoadWaves();
		StartCoroutine(BuildLevel());
	}

	/// <summary>
	/// Waits for the scene's grid and UI, puts the map texture on goMap, places the heroes, then lets
	/// the cameras draw.
	/// </summary>
	IEnumerator BuildLevel()
	{
		while (PlaneGrid.planeGrid == null || UIButtonManager.ubm == null)
		{
			yield return null;
		}

		string url = StaticFunctions.GetTexAssetUrl(SelectLevel.li.mapName);
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		goMap = new GameObject("Map");
		goMap.AddComponent<MeshRenderer>();
		goMap.transform.position = PlaneGrid.planeGrid.transform.position + new Vector3(0f, 0f, 1f);
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		if (bundle != null)
		{
			goMap.renderer.material.mainTexture = bundle.mainAsset as Texture;
		}

		GameObject objTip = PI.PoolManager.Spawn("ActionEffect", Vector3.zero);
		objTip.name = "AEPositionTip";
		PackedSprite spriteTip = objTip.GetComponent<ActionEffect>().sprite;
		spriteTip.PlayAnim("positionTip");
		spriteTip.Hide(true);
		positionTip = spriteTip;

		// heroes stand on the middle free cells
		int middle = PlaneGrid.freeSpace.Count / 2;
		if (MechNet.currentMechInfo != null)
		{
			myHero = CreateHero(MechNet.currentMechInfo.objIndex, MechNet.currentMechInfo.starLevel, false,
				PlaneGrid.gridPos[PlaneGrid.freeSpace[middle]]);
		}
		if (MechSumProperty.hasFriendMech)
		{
			friendHero = CreateHero(MechSumProperty.mechIndex_f, ObjInfo.GetStarLevel(MechSumProperty.star_f), true,
				PlaneGrid.gridPos[PlaneGrid.freeSpace[middle + 1]]);
		}

		int guiMask = 1 << LayerMask.NameToLayer("GUI");
		Camera.main.cullingMask = ~guiMask;
		UIButtonManager.ubm.SetCameraCullingMask(guiMask);
	}

	/// <summary>
	/// Spawns the hero prefab of mech index (0-based) and star level; the prefab and class are
	/// Hero&lt;index+1&gt;_&lt;star&gt;, falling back to the highest star that has one.
	/// </summary>
	Hero CreateHero(int index, int starLevel, bool isFriend, Vector3 pos)
	{
		string className = "Hero" + (index + 1) + "_" + starLevel;
		while (starLevel > 1 && Type.GetType(className) == null)
		{
			starLevel--;
			className = "Hero" + (index + 1) + "_" + starLevel;
		}
		Hero hero = PI.PoolManager.Spawn(className, pos).GetComponent<Hero>();
		hero.isFriendHero = isFriend;
		hero.SetIDAndStar(index + 1, starLevel);
		return hero;
	}

	#region tables
	static Dictionary<string, TowerInfo> towerInfoDic;
	static Dictionary<string, MD> monsterInfoDic;
	static Dictionary<int, MD> monsterInfoIDDic;
	static JSON monsterSkillJson;

	/// <summary>
	/// Reads a ';' table whose first line names the columns; each row maps column name to cell.
	/// </summary>
	static List<Dictionary<string, string>> ReadTable(string fileName)
	{
		string[] lines = StaticFunctions.ReadText(fileName, true).Replace("\r", string.Empty).Split('\n');
		string[] head = lines[0].Split(StaticFunctions.sepChar);
		List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
		for (int i = 1; i < lines.Length; i++)
		{
			if (string.IsNullOrEmpty(lines[i]))
			{
				continue;
			}
			string[] s = lines[i].Split(StaticFunctions.sepChar);
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int j = 0; j < head.Length && j < s.Length; j++)
			{
				row[head[j]] = s[j];
			}
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>
	/// A cell of ',' separated numbers; empty gives null.
	/// </summary>
	static float[] ParseFloats(string cell)
	{
		if (string.IsNullOrEmpty(cell))
		{
			return null;
		}
		string[] s = cell.Split(StaticFunctions.sepChar2);
		float[] values = new float[s.Length];
		for (int i = 0; i < s.Length; i++)
		{
			values[i] = float.Parse(s[i]);
		}
		return values;
	}

	static void LoadTowerInfo()
	{
		towerInfoDic = new Dictionary<string, TowerInfo>();
		foreach (Dictionary<string, string> r in ReadTable("TowerInfo"))
		{
			TowerInfo ti = new TowerInfo();
			ti.id = int.Parse(r["id"]);
			ti.name = r["name"];
			ti.level = int.Parse(r["level"]);
			ti.attackForceU = float.Parse(r["attackForceU"]);
			ti.attackForceB = float.Parse(r["attackForceB"]);
			ti.attackForceAdditional = float.Parse(r["attackForceAdditional"]);
			ti.attackRange = float.Parse(r["attackRange"]);
			ti.ProjectileType = r["ProjectileType"];
			ti.ProjectileNum = int.Parse(r["ProjectileNum"]);
			ti.rateOfFire = float.Parse(r["rateOfFire"]);
			ti.towerGold = int.Parse(r["towerGold"]);
			ti.fireTimer = float.Parse(r["fireTimer"]);
			ti.slowPer = float.Parse(r["slowPer"]);
			ti.slowDuration = float.Parse(r["slowDuration"]);
			ti.jiansheRange = float.Parse(r["jiansheRange"]);
			ti.points = int.Parse(r["points"]);
			ti.levelNum = int.Parse(r["levelNum"]);
			ti.firePointX = ParseFloats(r["firePointX"]);
			ti.firePointY = ParseFloats(r["firePointY"]);
			ti.damageType = int.Parse(r["damageType"]);
			ti.fireFramePer = float.Parse(r["fireFramePer"]);
			ti.offsetY = float.Parse(r["offsetY"]);
			towerInfoDic.Add(ti.name, ti);
		}
	}

	static void LoadMonsterInfo()
	{
		monsterInfoDic = new Dictionary<string, MD>();
		monsterInfoIDDic = new Dictionary<int, MD>();
		foreach (Dictionary<string, string> r in ReadTable("MonsterInfo"))
		{
			MD md = new MD();
			md.id = ushort.Parse(r["id"]);
			md.name = r["name"];
			md.health = int.Parse(r["health"]);
			md.speed = float.Parse(r["speed"]);
			md.defense = float.Parse(r["defense"]);
			md.damage = int.Parse(r["damage"]);
			md.monsterGear = ushort.Parse(r["monsterGear"]);
			md.monsterGem = byte.Parse(r["monsterGem"]);
			md.level = byte.Parse(r["level"]);
			md.isSky = r["isSky"] == "1";
			md.magicDefense = float.Parse(r["magicDefense"]);
			md.skillID = byte.Parse(r["skillID"]);
			md.dieActionType = byte.Parse(r["dieActionType"]);
			md.canDivision = r["canDivision"] == "1";
			md.division = r["division"];
			md.hasAperture = r["hasAperture"] == "1";
			md.tipAsBoss = int.Parse(r["tipAsBoss"]);
			md.point = int.Parse(r["point"]);
			md.chineseName = r["chineseName"];
			md.note = r["note"];
			md.skillNote = r["skillNote"];
			md.weaknessNote = r["weaknessNote"];
			monsterInfoDic.Add(md.name, md);
			monsterInfoIDDic.Add(md.id, md);
		}
	}

	/// <summary>
	/// Null when the table has no tower of that name.
	/// </summary>
	public static TowerInfo GetTowerInfoByName(string name)
	{
		if (towerInfoDic == null)
		{
			LoadTowerInfo();
		}
		TowerInfo ti;
		towerInfoDic.TryGetValue(name, out ti);
		return ti;
	}

	static TowerInfo GetTowerInfoByID(int id)
	{
		if (towerInfoDic == null)
		{
			LoadTowerInfo();
		}
		foreach (TowerInfo ti in towerInfoDic.Values)
		{
			if (ti.id == id)
			{
				return ti;
			}
		}
		return null;
	}

	/// <summary>
	/// Names carry the level prefix, e.g. "1_TuFu".
	/// </summary>
	public static MD GetMonsterInfoByName(string name)
	{
		if (monsterInfoDic == null)
		{
			LoadMonsterInfo();
		}
		MD md;
		monsterInfoDic.TryGetValue(name, out md);
		return md;
	}

	public static MD GetMonsterInfoByID(int id, bool isLogMissing)
	{
		if (monsterInfoIDDic == null)
		{
			LoadMonsterInfo();
		}
		MD md;
		if (!monsterInfoIDDic.TryGetValue(id, out md) && isLogMissing)
		{
			Debug.LogError("monster id " + id + " not in MonsterInfo");
		}
		return md;
	}

	/// <summary>
	/// The skill's parameters as a JSON object, keyed in the file by skill id; null when absent.
	/// </summary>
	public static JSON GetMonsterSkillByID(byte id)
	{
		if (monsterSkillJson == null)
		{
			monsterSkillJson = new JSON { serialized = StaticFunctions.ReadText("MonsterSkill", true) };
		}
		return monsterSkillJson.ToJSON(id.ToString());
	}

	/// <summary>
	/// Buildable cells of the map; the list is freeSpaceInfo, refilled on each call.
	/// </summary>
	public static List<int> GetFreeInfo(int mapID)
	{
		freeSpaceInfo.Clear();
		string[] lines = StaticFunctions.ReadText("freeSpace", true).Replace("\r", string.Empty).Split('\n');
		// line 0 is the header
		for (int i = 1; i < lines.Length; i++)
		{
			string[] s = lines[i].Split(StaticFunctions.sepChar);
			if (string.IsNullOrEmpty(lines[i]) || int.Parse(s[0]) != mapID)
			{
				continue;
			}
			for (int j = 1; j < s.Length; j++)
			{
				if (s[j] != string.Empty)
				{
					freeSpaceInfo.Add(int.Parse(s[j]));
				}
			}
		}
		return freeSpaceInfo;
	}

	/// <summary>
	/// wave[hell]_&lt;big&gt;_&lt;small&gt;.txt, grouped by wave number in file order.
	/// </summary>
	static Dictionary<int, List<Wave>> LoadWaves()
	{
		string fileName = (LevelPlane.isHellMode ? "wavehell_" : "wave_") + SelectLevel.li.bigLevel + "_" + SelectLevel.li.smallLevel + ".txt";
		Dictionary<int, List<Wave>> dic = new Dictionary<int, List<Wave>>();
		foreach (Dictionary<string, string> r in ReadTable(fileName))
		{
			Wave w = new Wave();
			w.wave = int.Parse(r["wave"]);
			w.monsterName = r["monsterName"];
			w.monsterNum = int.Parse(r["monsterNum"]);
			w.pathNum = int.Parse(r["pathNum"]);
			w.appearTime = float.Parse(r["appearTime"]);
			w.pathPoint = int.Parse(r["pathPoint"]);
			w.nextPTime = float.Parse(r["nextPTime"]);
			if (!dic.ContainsKey(w.wave))
			{
				dic.Add(w.wave, new List<Wave>());
			}
			dic[w.wave].Add(w);
		}
		return dic;
	}
	#endregion

	/// <summary>
	/// Lane pathPoint (1 to 3) of route A&lt;pathNum&gt;; 0 picks a lane at random.
	/// </summary>
	public string GetPathName(int pathNum, int pathPoint)
	{
		int lane = pathPoint > 0 ? pathPoint : UnityEngine.Random.Range(1, 4);
		return "A" + pathNum + "_" + lane;
	}

	#region towers
	TowerManager2 PlaceTower(int index, TowerInfo ti)
	{
		GameObject go = PI.PoolManager.Spawn("Tower", PlaneGrid.gridPos[index] + new Vector3(0f, posOffset, 0f));
		go.tag = ti.name;
		go.layer = 21;
		ArrowTower tower = go.GetComponent<ArrowTower>();
		tower.curIndex = index;
		tower.SetName(ti, null, false);
		tower.DrawLayerBaseY();
		tower.attackRangeSprite.Hide(true);
		placedTower.Add(index, go);
		PlaneGrid.freeSpace.Remove(index);
		PlaneGrid.roadblocks.Add(index);
		return tower;
	}

	/// <summary>
	/// Replay: places the recorded tower and registers it under its hash key.
	/// </summary>
	public void DisposeTower(int index, int towerID, int hashKey)
	{
		TowerManager2 tower = PlaceTower(index, GetTowerInfoByID(towerID));
		tower.hashKey = hashKey;
		StaticFunctions.table.Add(hashKey, tower);
		MarkCheck(index);
	}

	/// <summary>
	/// Places a tower that drops onto its cell from above.
	/// </summary>
	public void DisposeTowerDown(int index, int towerID)
	{
		TowerManager2 tower = PlaceTower(index, GetTowerInfoByID(towerID));
		Vector3 pos = tower._transform.position;
		tower._transform.position = pos + new Vector3(0f, 10f, 0f);
		iTween.MoveTo(tower.gameObject, iTween.Hash("position", pos, "time", 0.3f, "easetype", "linear"));
	}

	public void SellTower(int index, TowerManager2 tower)
	{
		DestroyTower(index, tower.gameObject, true);
	}

	/// <summary>
	/// Frees the cell; with isRefund the tower's gold comes back as gears. Its neighbours are marked
	/// again, since their group lost a member.
	/// </summary>
	public void DestroyTower(int index, GameObject go, bool isRefund)
	{
		TowerManager2 tower = go.GetComponent<TowerManager2>();
		List<int> group = new List<int>();
		PlaneGrid.planeGrid.CheckAll(index, go, group);
		if (isRefund)
		{
			ProduceGears(tower.towerGold, tower._transform.position + new Vector3(0f, 0.6f, -1f));
		}
		GameObject obj = PI.PoolManager.Spawn("ActionEffect", tower._transform.position + new Vector3(0f, 0f, -0.1f));
		obj.GetComponent<ActionEffect>().TowerDestroy();
		RemoveWillCombine(tower);
		tower.OnComplete(index);
		foreach (int i in group)
		{
			RemoveWillCombine(placedTower[i].GetComponent<TowerManager2>());
		}
		foreach (int i in group)
		{
			MarkCheck(i);
		}
	}

	public void DestroyRandomTower()
	{
		if (placedTower.Count == 0)
		{
			return;
		}
		int[] keys = new int[placedTower.Count];
		placedTower.Keys.CopyTo(keys, 0);
		int index = keys[UnityEngine.Random.Range(0, keys.Length)];
		DestroyTower(index, placedTower[index], false);
	}

	/// <summary>
	/// Three or more connected towers of one kind get the will-combine mark; tapping one combines
	/// them.
	/// </summary>
	public void MarkCheck(int index)
	{
		GameObject go;
		if (!placedTower.TryGetValue(index, out go))
		{
			return;
		}
		List<int> group = new List<int>();
		PlaneGrid.planeGrid.CheckAll(index, go, group);
		if (group.Count < 2)
		{
			return;
		}
		group.Add(index);
		foreach (int i in group)
		{
			TowerManager2 tower = placedTower[i].GetComponent<TowerManager2>();
			tower.willCombineNumber = group.Count;
			if (tower.aeWillCombine == null)
			{
				GameObject obj = PI.PoolManager.Spawn("ActionEffect", tower._transform.position + new Vector3(0f, 0f, 0.1f));
				obj.name = "AEWillCombine";
				tower.aeWillCombine = obj.GetComponent<ActionEffect>();
				tower.aeWillCombine.WillCombine(group.Count >= 9);
				obj.transform.parent = tower._transform;
			}
		}
		TouchManager.objNewCombineTower = go;
	}

	public void RemoveWillCombine(GameObject go)
	{
		RemoveWillCombine(go.GetComponent<TowerManager2>());
	}

	public void RemoveWillCombine(TowerManager2 tower)
	{
		tower.willCombineNumber = 0;
		if (tower.aeWillCombine != null)
		{
			tower.aeWillCombine.transform.parent = null;
			PI.PoolManager.Despawn(tower.aeWillCombine.gameObject);
			tower.aeWillCombine = null;
		}
	}

	/// <summary>
	/// Hell feature: each combine speeds up and heals the monsters on the field.
	/// </summary>
	public void CombineEvent()
	{
		HellInfo hi = SelectLevel.li.hellInfo;
		foreach (MonsterOne mo in GetLiveMonsters())
		{
			if (hi.combineAddSpeed != 0f)
			{
				mo.speedClass.ChangeSpeed(hi.combineAddSpeed, float.MaxValue, true);
			}
			if (hi.combineAddBlood != 0f)
			{
				mo.AddBlood((int)(mo.allHP * hi.combineAddBlood));
			}
		}
	}

	public void SetGearTowerButtonState()
	{
		foreach (TowerSkillButton button in towerButtons)
		{
			button.TowerAdditionChanged();
			button.NextTower();
		}
	}

	public static void AddPower(int level, int combineCount)
	{
		if (!FunctionOpen.dicUnlockState["power"])
		{
			return;
		}
		power += level * combineCount;
		UIButtonManager.ubm.progressBar_Yellow.Value = Mathf.Min(1f, (float)power / POWER_FULL);
		if (power >= POWER_FULL)
		{
			UIButtonManager.ubm.powerButton.controlIsEnabled = true;
		}
	}

	/// <summary>
	/// Spends the power bar: the tower buttons switch to curLevel, back to 1 past the last level.
	/// </summary>
	public static void ChangeTowerLevels()
	{
		if (GetTowerInfoByName("ArrowTower" + curLevel) == null)
		{
			curLevel = 1;
		}
		foreach (TowerSkillButton button in towerButtons)
		{
			button.ChangeTowerLevel();
		}
		power = 0;
		UIButtonManager.ubm.progressBar_Yellow.Value = 0f;
		UIButtonManager.ubm.powerButton.controlIsEnabled = false;
	}
	#endregion

	#region skills
	public void FireBall(Vector3 pos)
	{
		GameObject obj = PI.PoolManager.Spawn("Projectile", pos + new Vector3(-1.5f, 3f, -1f));
		obj.name = "Projectile";
		obj.GetComponent<Projectile>().FireBall(pos);
		if (fireBallAction != null)
		{
			Action action = fireBallAction;
			fireBallAction = null;
			action();
		}
	}

	/// <summary>
	/// Towers on the cell and the eight around it fire faster.
	/// </summary>
	public void Heroic(int index, float per)
	{
		foreach (KeyValuePair<int, GameObject> kvp in placedTower)
		{
			if (Vector3.Distance(PlaneGrid.gridPos[kvp.Key], PlaneGrid.gridPos[index]) <= PlaneGrid.cellWidth * 1.5f)
			{
				kvp.Value.GetComponent<TowerManager2>().SpeedUp(per);
			}
		}
	}

	public void NovaSkill(Vector3 pos, float range)
	{
		foreach (MonsterOne mo in GetMonstersInRange(pos, range))
		{
			mo.NovaStop(SkillSumProperty.FrostNova);
		}
	}

	public void BecomeSheep(Vector3 pos, float range)
	{
		foreach (MonsterOne mo in GetMonstersInRange(pos, range))
		{
			mo.BecomeSheep(SkillSumProperty.Transfiguration);
		}
	}

	/// <summary>
	/// Sends the suicide sheep (the monster with skill 28) back up every monster route, one on each
	/// lane.
	/// </summary>
	public void BombSheep(JSON json)
	{
		if (monsterInfoDic == null)
		{
			LoadMonsterInfo();
		}
		MD sheep = null;
		foreach (MD md in monsterInfoDic.Values)
		{
			if (md.skillID == 28)
			{
				sheep = md;
			}
		}
		if (sheep == null)
		{
			return;
		}
		List<int> routes = new List<int>();
		foreach (string key in PlaneGrid.freePathDic.Keys)
		{
			if (key[0] == 'A')
			{
				routes.Add(int.Parse(key.Substring(1)));
			}
		}
		if (!MyPath.hasAddReversePath)
		{
			PlaneGrid.planeGrid.AddReversePath(routes.Count);
		}
		foreach (int route in routes)
		{
			for (int lane = 1; lane <= 3; lane++)
			{
				Director.instance.CreateMonster(sheep.name, "Z" + (route + routes.Count) + "_" + lane);
			}
		}
	}

	/// <summary>
	/// Revive: full life, and a fireball that clears the screen while towers hold fire.
	/// </summary>
	public void Resurrection()
	{
		resurrectionCount++;
		isEnd = false;
		isResurrecting = true;
		isClearScreen = true;
		StaticFunctions.BackTimeScale();
		UIButtonManager.ubm.UnShowResurrection();
		UIButtonManager.ubm.RemoveCollider();
		Player.instance.isDefeat = false;
		Player.instance.SetLife(-Player.instance.elapsedLife);
		FireBall(PlaneGrid.planeGrid.transform.position);
		StartCoroutine(ResurrectionOver());
	}

	IEnumerator ResurrectionOver()
	{
		// the fireball flies 0.6 s
		yield return new WaitForSeconds(1f);
		isClearScreen = false;
		isResurrecting = false;
	}
	#endregion

	#region monsters
	List<MonsterOne> GetLiveMonsters()
	{
		List<MonsterOne> list = new List<MonsterOne>();
		foreach (MonsterOne mo in FindObjectsOfType(typeof(MonsterOne)))
		{
			if (mo.gameObject.activeInHierarchy && !mo.isDie && !mo.isJustShow)
			{
				list.Add(mo);
			}
		}
		return list;
	}

	List<MonsterOne> GetMonstersInRange(Vector3 pos, float range)
	{
		List<MonsterOne> list = new List<MonsterOne>();
		foreach (Collider c in Physics.OverlapSphere(pos, range, attackMonsterLayer))
		{
			// monster colliders sit on a child of the MonsterOne object
			if (c.transform.parent != null)
			{
				list.Add(c.transform.parent.GetComponent<MonsterOne>());
			}
		}
		return list;
	}

	/// <summary>
	/// A monster kind is announced with a tip the first time the player meets it.
	/// </summary>
	public void CheckNewMonsterTip(string name)
	{
		if (PlayerPrefs.GetInt(name + "tip") == 1)
		{
			return;
		}
		PlayerPrefs.SetInt(name + "tip", 1);
		TipManager.instance.AddTip(name);
	}

	/// <summary>
	/// Unloads the monster bundles no living monster uses.
	/// </summary>
	public void UnloadInvisibleMonsterResource()
	{
		List<string> used = new List<string>();
		foreach (MonsterOne mo in GetLiveMonsters())
		{
			used.Add(mo.assetName);
		}
		for (int i = monsterResourceURLs.Count - 1; i >= 0; i--)
		{
			if (!used.Contains(monsterResourceURLs[i]))
			{
				AssetBundleManager.Unload("file://" + Application.dataPath + "/../ios/Monster/" + monsterResourceURLs[i] + ".unity3d");
				monsterResourceURLs.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// NvYao's curse: every tower shows the down effect while she lives.
	/// </summary>
	public void NvYaoDownAttackWithTower(Dictionary<string, ParticleManager> particles)
	{
		ParticleManager pm;
		if (!particles.TryGetValue("DownEffectParticle", out pm))
		{
			return;
		}
		List<GameObject> effects = new List<GameObject>();
		foreach (GameObject tower in placedTower.Values)
		{
			GameObject obj = Instantiate(pm.gameObject) as GameObject;
			obj.transform.parent = tower.transform;
			obj.GetComponent<ParticleManager>().Play(tower.transform.position + new Vector3(0.05f, 0.25f, 0f), true);
			effects.Add(obj);
		}
		StartCoroutine(NvYaoDownAttackOver(effects));
	}

	IEnumerator NvYaoDownAttackOver(List<GameObject> effects)
	{
		while (MonsterOne.IsNvYaoExist())
		{
			yield return null;
		}
		foreach (GameObject obj in effects)
		{
			Destroy(obj);
		}
	}

	/// <summary>
	/// RuanNi leaves poison on the cells it crosses; monsters on them run faster until it wears off.
	/// </summary>
	public void RuanNiPoisonManager(float poisonTime)
	{
		ruanNiPoisonTime = poisonTime;
		StopCoroutine("RuanNiPoisonRoutine");
		StartCoroutine("RuanNiPoisonRoutine");
	}

	public void AddRuanNiPoison(int index)
	{
		if (index != 0)
		{
			ruanNiPoisonList[index] = Time.time + ruanNiPoisonTime;
		}
	}

	IEnumerator RuanNiPoisonRoutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			List<int> over = new List<int>();
			foreach (KeyValuePair<int, object> kvp in ruanNiPoisonList)
			{
				if ((float)kvp.Value <= Time.time)
				{
					over.Add(kvp.Key);
				}
			}
			foreach (int index in over)
			{
				ruanNiPoisonList.Remove(index);
			}
		}
	}
	#endregion

	#region effects
	/// <summary>
	/// Pays gear after the gear animation, showing "+num".
	/// </summary>
	public void ProduceGears(int num, Vector3 pos)
	{
		GameObject obj = PI.PoolManager.Spawn("ActionEffect", pos);
		obj.name = "AEGear";
		obj.GetComponent<ActionEffect>().Gear(num);
	}

	/// <summary>
	/// A gear dropped by a dead monster, collected by touch or after a while.
	/// </summary>
	public void CreateGear(Vector3 pos)
	{
		PI.PoolManager.Spawn("Gear", pos).GetComponent<Gear>().InitGear();
	}

	public void ShowDamage(string text, Vector3 pos)
	{
		GameObject obj = PI.PoolManager.Spawn("DamageNum", Vector3.zero);
		obj.transform.parent = UIButtonManager.ubm.transform;
		obj.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
		obj.GetComponent<DamageNum>().ShowNum(text);
	}

	public void ShakeCamera(bool isStrong)
	{
		if (isShaking)
		{
			return;
		}
		StartCoroutine(ShakeCamera_Routine(isStrong ? 0.1f : 0.05f));
	}

	IEnumerator ShakeCamera_Routine(float range)
	{
		isShaking = true;
		Transform tr = Camera.main.transform;
		Vector3 orgPos = tr.position;
		float endTime = Time.time + 0.3f;
		while (Time.time < endTime)
		{
			tr.position = orgPos + new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), 0f);
			yield return null;
		}
		tr.position = orgPos;
		isShaking = false;
	}
	#endregion

	#region input
	/// <summary>
	/// Blocks touches while a request is out.
	/// </summary>
	public static void DisableAll()
	{
		PlaneManager.isCanTouch = false;
		SetNGUICamera(false);
	}

	public static void EnableAll()
	{
		PlaneManager.isCanTouch = true;
		SetNGUICamera(true);
	}

	public static void DisableNGUICamera()
	{
		SetNGUICamera(false);
	}

	static void SetNGUICamera(bool isEnabled)
	{
		if (UICamera.currentCamera != null)
		{
			UICamera.currentCamera.GetComponent<UICamera>().enabled = isEnabled;
		}
	}
	#endregion

	#region text and time
	/// <summary>
	/// Characters above ASCII become \uXXXX.
	/// </summary>
	public static string EncodeNonAsciiCharacters(string value)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in value)
		{
			if (c > 127)
			{
				sb.Append("\\u" + ((int)c).ToString("x4"));
			}
			else
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}

	public static string DecodeEncodedNonAsciiCharacters(string value)
	{
		return Regex.Replace(value, @"\\u([a-fA-F0-9]{4})",
			m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
	}

	/// <summary>
	/// Server seconds since 1970 (UTC) as local time.
	/// </summary>
	public static DateTime FromUnixTimeStamp(int timeStamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp).ToLocalTime();
	}
	#endregion
}
