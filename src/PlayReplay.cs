/*
 * Plays back a recorded replay by feeding its lines to the running level. InitData loads every
 * line into the static array. Each frame, Update parses the next line and, once the time since
 * replayStartTime passes the line's time, hands it to Process, which dispatches on its type to the
 * tower, monster, hero and UI code. Recorded hash keys are resolved through StaticFunctions.table,
 * so the objects an event refers to must have been created by earlier lines. At most one line is
 * applied per frame.
 */
using UnityEngine;
using MiniJSON2;

public class PlayReplay : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one used.
	/// </summary>
	public static	PlayReplay instance;
	public 			float pauseRealtimeSinceStartup;

	/// <summary>
	/// Static so that ReplayInit can read lines[0] without an instance, before it loads the level.
	/// </summary>
	public static string[] lines;
	/// <summary>
	/// Index of the next line to apply; it only moves forward.
	/// </summary>
	int curLine = 0;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{

	}
	
	public static void InitData()
	{
		// The replay is stored compressed; it is unpacked to a temp file in the cache folder, where
		// ReadText reads it as text.
		StaticFunctions.DecompressFileLZMA(Application.persistentDataPath+"/replay_csv.zip",StaticFunctions.fileUrl+"temp.txt");
		string str = StaticFunctions.ReadText("temp.txt",true);
		// Carriage returns are removed so that files with CRLF endings split cleanly; a trailing
		// newline leaves an empty last entry, which Update treats as the end.
		lines = str.Replace("\r",string.Empty).Split('\n');
	}
	
	public void ShieldCamera()
	{
		// Gives each camera a BoxCollider, reusing one if present, sized 10 by 10 with no depth
		// and centred 0.1 along the camera's local forward axis.
		Camera[] cameraList =  FindObjectsOfType (typeof(Camera)) as Camera[];
		foreach(Camera cam in cameraList)
		{
			BoxCollider bc = cam.GetComponent<BoxCollider>();
			if(bc == null)
			{
				bc = (BoxCollider)cam.gameObject.AddComponent("BoxCollider");
			}
			bc.size = new Vector3(10f,10f,0);
			bc.center = new Vector3(0,0,0.1f);
		}
	}
			
	// Update is called once per frame
	void Update () 
	{
		if(!StaticFunctions.isReplaying) return;

		// An empty line stops playback at that point, even if more lines follow it.
		if(curLine >= lines.Length || string.IsNullOrEmpty(lines[curLine])) return;
		// The same line is parsed again every frame until its time arrives.
		JSON json = ParseReplay.CSVToJSON(lines[curLine]);
		// The comparison is strictly greater: with replayStartTime 10 and an event time of 3.5,
		// the event runs on the first frame where Time.time exceeds 13.5. Events that share a time
		// run on successive frames.
		if(Time.time - StaticFunctions.replayStartTime > json.ToFloat("time"))
		{
			Process(json);
			curLine++;
		}
	}

	void Process(JSON json)
	{
		// Types with no case here, such as the InitData in the first line, are consumed with no
		// effect.
		switch(json.ToInt("type"))
		{
		case (int)ReplayDataType.CreateMonster:
			CreateMonster(json);
			break;
		case (int)ReplayDataType.CreateTower:
			CreateTower(json);
			break;
		case (int)ReplayDataType.CombineTower:
			CombineTower(json);
			break;
		case (int)ReplayDataType.SellTower:
			SellTower(json);
			break;
		case (int)ReplayDataType.FireBall:
			FireBall(json);
			break;
		case (int)ReplayDataType.NovaSkill:
			NovaSkill(json);
			break;
		case (int)ReplayDataType.Heroic:
			Heroic(json);
			break;
		case (int)ReplayDataType.BecomeSheep:
			BecomeSheep(json);
			break;
		case (int)ReplayDataType.HeroMove:
			HeroMove(json);
			break;
		case (int)ReplayDataType.ShowGear:
			ShowGear(json);
			break;
		case (int)ReplayDataType.ShowLife:
			ShowLife(json);
			break;
		case (int)ReplayDataType.ShowWave:
			ShowWave(json);
			break;
		case (int)ReplayDataType.SpeedUp:
			SpeedUp(json);
			break;
		case (int)ReplayDataType.TowerAttackAnimation:
			TowerAttackAnimation(json);
			break;
		case (int)ReplayDataType.CreateProjectile:
			CreateProjectile(json);
			break;
		case (int)ReplayDataType.AddPath:
			AddPath(json);
			break;
		case (int)ReplayDataType.MonsterApplyDamage:
			MonsterApplyDamage(json);
			break;
		case (int)ReplayDataType.HeroAttack:
			HeroAttack(json);
			break;
		case (int)ReplayDataType.CommonSkill:
			CommonSkill(json);
			break;
		case (int)ReplayDataType.AddBlood:
			AddBlood(json);
			break;
		}
	}
	
	void CreateMonster(JSON json)
	{
		Director.instance.CreateMonster_Replay(json.ToInt("monsterID"),json.ToJSON("startPos"),
			json.ToString("pathName"),json.ToFloat("pathPer"),json.ToInt("hashKey"),json.ToInt("spawnCount"));
	}
	
	void CreateTower(JSON json)
	{
		Global.instance.DisposeTower(json.ToInt("index"),json.ToInt("towerID"),json.ToInt("hashKey"));
	}
	
	void CombineTower(JSON json)
	{
		// The index is a slot in Global.placedTower, so towers must be created in the recorded
		// order for it to point at the same tower.
		GameObject obj = Global.placedTower[json.ToInt("index")];
		TowerManager2 tm2 = obj.GetComponent<TowerManager2>();
		tm2.branch = json.ToInt("branch");
		tm2.NewCombine2_Routine();
	}
	
	void SellTower(JSON json)
	{
		int index = json.ToInt("index");
		GameObject tower = Global.placedTower[index];
		TowerManager2 tm2 = tower.GetComponent<TowerManager2>();
		Global.instance.SellTower(index,tm2);
	}
	
	void FireBall(JSON json)
	{
		Vector3 pos = json.ToJSON("firstPos");
		Global.instance.FireBall(pos);
	}
	
	void Heroic(JSON json)
	{
		Global.instance.Heroic(json.ToInt("index"),json.ToFloat("per"));
	}
	
	void NovaSkill(JSON json)
	{
		Vector3 pos = json.ToJSON("pos");
		float attackRange = json.ToFloat("attackRange");
		Global.instance.NovaSkill(pos,attackRange);
	}
	
	void BecomeSheep(JSON json)
	{
		Vector3 pos = json.ToJSON("pos");
		float attackRange = json.ToFloat("attackRange");
		Global.instance.BecomeSheep(pos,attackRange);
	}

	void BombSheep(JSON json)
	{
		Global.instance.BombSheep(json);
	}
	
	void HeroMove(JSON json)
	{
		//修改勇者状态
		Hero hero = json.ToInt("heroType") == 1 ? Global.instance.myHero : Global.instance.friendHero;
		//得到list
		Vector3 [] list = json.ToArray<Vector3>("list");
		hero.ReadyMove(list);
		hero.stateMachine.ChangeState(DragMoveState.Instance);
	}
	
	void HeroAttack(JSON json)
	{
		Hero hero = json.ToInt("heroType") == 1 ? Global.instance.myHero : Global.instance.friendHero;
		MonsterOneSpawnCount victim = new MonsterOneSpawnCount();
		// A negative key records an attack with no monster; victim is then null, but the recorded
		// position is still applied.
		if(json.ToInt("mHashKey") < 0)
		{
			victim = null;
		}
		else
		{
			victim.mo = (MonsterOne)StaticFunctions.table[json.ToInt("mHashKey")];
			victim.spawnCount = json.ToInt("mSpawnCount");
		}
		hero.victim = victim;
		hero.victimPosition = json.ToJSON("victimPosition");
		hero.skillID = json.ToInt("skillID");
		hero.stateMachine.ChangeState(AttackMonsterState.Instance);
	}
	
	void ShowGear(JSON json)
	{
		UIButtonManager.ubm.ShowGear_Replay(json.ToString("value"));
	}
	
	void ShowLife(JSON json)
	{
		UIButtonManager.ubm.ShowLife_Replay(json.ToString("value"));
	}
	
	void ShowWave(JSON json)
	{
		UIButtonManager.ubm.ShowWave_Replay(json.ToString("value"));
	}
	
	void SpeedUp(JSON json)
	{
		UIButtonManager.ubm.SpeedUp_Press();
	}
	
	void CreateProjectile(JSON json)
	{
		TowerManager2 tm2 = (TowerManager2)StaticFunctions.table[json.ToInt("tHashKey")];
		Vector3 targetPos = json.ToJSON("targetPos");
		// The projectile spawns at the recorded fire point, not at the tower's current one.
		GameObject obj = PI.PoolManager.Spawn("Projectile",json.ToJSON("firePoint"));

		obj.name = "Projectile";
		Projectile pt = obj.GetComponent<Projectile>();
		MonsterOneSpawnCount victim = new MonsterOneSpawnCount();
		if(json.ToInt("mHashKey") < 0)
		{
			victim = null;
		}
		else
		{
			victim.mo = (MonsterOne)StaticFunctions.table[json.ToInt("mHashKey")];
			victim.spawnCount = json.ToInt("mSpawnCount");
		}
		int damage = json.ToInt("damage");

		// Damage comes from the recording, not from the tower's current stats.
		pt.SetTower(tm2,damage);
		pt.SetTarget(victim,targetPos);
	}
	
	void TowerAttackAnimation(JSON json)//还是手动调用吧。。。不记录发射时间了。
	{
		TowerManager2 tm2 = (TowerManager2)StaticFunctions.table[json.ToInt("tHashKey")];
		Vector3 targetPos = json.ToJSON("targetPos");
		tm2.ReadyAndPlayFireAnim(targetPos);
	}

	void AddPath(JSON json)
	{
		string name = json.ToString("pathName");
		Vector3[] list = json.ToArray<Vector3>("list");
		MyPath.AddPath_Replay(name,list);
	}

	void MonsterApplyDamage(JSON json)
	{
		MonsterOne mo = (MonsterOne)StaticFunctions.table[json.ToInt("mHashKey")];
		mo.ApplyDamage_Replay(json.ToInt("damage"),(DamageType)json.ToInt("damageType"),(DieStyle)json.ToInt("style"));
	}
	
	void CommonSkill(JSON json)
	{
		MonsterOne mo = (MonsterOne)StaticFunctions.table[json.ToInt("hashKey")];
		// The coroutine runs on this component, so it stops if the replay object is disabled or
		// destroyed.
		StartCoroutine(mo.CommonSkill_Replay(json));
	}
	
	void AddBlood(JSON json)
	{
		MonsterOne mo = (MonsterOne)StaticFunctions.table[json.ToInt("mHashKey")];
		mo.AddBlood_Replay(json.ToInt("cnt"));
	}
}
