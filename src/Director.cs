/*
 * Runs the level's wave schedule. Start waits until Global.waveInfoDic has entries, then after one
 * second shows countdown buttons for the first wave's paths. When a countdown ends, the
 * isShowPreButton setter raises canAppear, and Update spawns the current wave through SpawnWave
 * and advances curWaveNum. SpawnWave starts one PPPP coroutine per spawn group and a WE coroutine
 * that later shows the next wave's buttons, which closes the loop. Update also opens the victory
 * page once spawning is over and no monsters remain. Wave counters are held encrypted, and
 * challenge mode wraps its wave numbers onto a 20-wave table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Director : MonoBehaviour {

    /// <summary>
    /// Held only in encrypted form; waveLen decrypts and parses it on every read and encrypts on
    /// every write.
    /// </summary>
    string _waveLen = "0";
	private bool _canAppear;
	public List<GameObject> preButtons;
	private bool updateOnce;
	private bool gameStarted;
	/// <summary>
	/// Assigned in Awake so other scripts can reach the active director.
	/// </summary>
	public static Director instance;
    private bool isChallenge;
    /// <summary>
    /// One-shot callbacks, each cleared right after it runs: the first runs when pre-buttons are
    /// created, the second when a wave is launched.
    /// </summary>
    public static System.Action preButtonAppearAction;
    public static System.Action preButtonAppearAction2;
    /// <summary>
    /// While true, WE holds back the next wave's buttons and checks again every half second.
    /// </summary>
    public static bool isWaitingDragSkill;
    /// <summary>
    /// Shared by every running PPPP group: any group clears it when it starts and sets it when it
    /// finishes, so it reflects whichever group changed it last.
    /// </summary>
    public static bool isOneWaveOver;
    /// <summary>
    /// While true, CreatePreButton waits before spawning its buttons.
    /// </summary>
    public static bool isPreButtonStop;

    private bool _isShowPreButton = false;
    private float preButtonTime;
    private int tutorialLevel;
    /// <summary>
    /// Maps a wave number to its ordered entry list; Start fills it from Global.waveInfoDic once
    /// that is non-empty.
    /// </summary>
    public Dictionary<int, List<Wave>> dicWave = new Dictionary<int, List<Wave>>();

    static string _curWaveNum = "0";
    public static float durationAfterWave = 1f;
    /// <summary>
    /// Static, so its value outlives this component; normal mode resets it to 1 in Start, while
    /// challenge mode keeps whatever value it already holds.
    /// </summary>
    public static int curWaveNum
    {
        get
        {
            return int.Parse(StaticFunctions.Decrypt(_curWaveNum));
        }
        set
        {
            _curWaveNum = StaticFunctions.Encrypt(value.ToString());
        }
    }
    public int waveLen
    {
        get
        {
            return int.Parse(StaticFunctions.Decrypt(_waveLen));
        }
        set
        {
            _waveLen = StaticFunctions.Encrypt(value.ToString());
        }
    }

    public bool isShowPreButton
    {
        get
        {
            return _isShowPreButton;
        }
        set
        {
            // Only a change from true to false does work: it queues the next wave through
            // canAppear, returns every pre-button to the pool and halts a running countdown. Any
            // other assignment just stores the flag.
            if (value == false && _isShowPreButton == true)
            {
                canAppear = true;
                foreach (GameObject go in preButtons)
                {
                    PI.PoolManager.Despawn(go);
                }
                preButtons.Clear();
                // Stopping by name only affects coroutines started with the string overload, which
                // is how every CreatePreButton start in this class is made.
                StopCoroutine("CreatePreButton");
            }
            _isShowPreButton = value;
        }
    }
    private void Awake(){
		
		instance=this;
        durationAfterWave = 1f;
        // Static fields keep their values across scene loads, so Awake clears callbacks and flags
        // left over from an earlier level.
        preButtonAppearAction = null;
        preButtonAppearAction2 = null;
        isChallenge = StaticFunctions.JudgeChallenge();
        isShowPreButton = false;

        isPreButtonStop = false;
        isOneWaveOver = false;
        isWaitingDragSkill = false;
    }
    IEnumerator Start()
    {
        updateOnce = true;
		while(true)
        {
            // Polls once per frame until the wave table has been loaded; while it stays empty,
            // nothing after this loop runs.
            dicWave = Global.waveInfoDic;
            if (dicWave.Count > 0)
            {
				break;
			}
			yield return null;
		}
        waveLen = dicWave.Count;
        // Challenge mode shows only the wave number, and "0" when at wave 1; normal mode shows
        // "0/total" and restarts from wave 1.
        if (isChallenge)
        {
            if (curWaveNum != 1)
            {
                UIButtonManager.ubm.ShowWave( curWaveNum.ToString());
            }
            else
            {
                UIButtonManager.ubm.ShowWave("0");
            }
        }
        else
        {
            UIButtonManager.ubm.ShowWave("0" + "/" + waveLen.ToString());
            curWaveNum = 1;
        }

        canAppear = false;
		yield return new WaitForSeconds(1f);
        // While either guide object exists, the first countdown is skipped;
        // CreatePreButtonAfterGuideHero can start it later with a 30 second countdown.
        if (GuideManager.self.gl0 != null || GuideManager.self.gl2 != null)
        {
            yield break;
        }
        List<int> pathNums;
        pathNums = GetPathNum();
        if (pathNums.Count != 0)
        {
            // The first countdown lasts 600 seconds when ChallengeNet.isSkip is set, otherwise 50.
            preButtonTime = ChallengeNet.isSkip ? 600: 50;
            StartCoroutine("CreatePreButton", pathNums);
        }
    }

    public void CreatePreButtonAfterGuideHero()
    {
        List<int> pathNums;
        pathNums = GetPathNum();
        preButtonTime = 30;
        StartCoroutine("CreatePreButton", pathNums);
    }
    public bool canAppear
    {
        get
        {
            return _canAppear;
        }
        set
        {
            _canAppear = value;
        }
    }
	
    void Update()
    {

        if (Global.isEnd == true)
        {
            return;
        }
        // canAppear acts as a one-shot trigger: clearing it at once means each raise launches
        // exactly one wave, and the first raise also starts the level.
        if (canAppear == true)
        {
            canAppear = false;
            if (!gameStarted)
            {
                gameStarted = true;
                Global.isStart = true;
                StartGame();
            }

            if (!isChallenge)
            {
                // With 5 waves, curWaveNum reaches 6 after the last launch, so nothing more spawns
                // in normal mode.
                if (curWaveNum > dicWave.Count) // all waves done
                {
                    return;
                }
            }

            if (isChallenge)
            {
                UIButtonManager.ubm.ShowWave(curWaveNum.ToString());
            }
            else {
                UIButtonManager.ubm.ShowWave(curWaveNum.ToString() + "/" + waveLen.ToString());
            }
            
            if (preButtonAppearAction2 != null)
            {
                preButtonAppearAction2();
                preButtonAppearAction2 = null;
            }
            // Challenge mode reports the level and wave before spawning, then maps the
            // ever-growing wave number back onto the 20-wave table.
            if (isChallenge)
            {
                ChallengeNet.SetChallenge(SelectLevel.li.bigLevel - 1, curWaveNum, ChallengeNet.monsterPoint, null);
                StartCoroutine(SpawnWave(Challenge_CurWaveNum()));
            }
            else
            {
                StartCoroutine(SpawnWave(curWaveNum));
            }
            // Incremented after the spawn starts, so GetPathNum and WE, when called later, already
            // look at the following wave.
            curWaveNum++;
        }

        // Victory fires only once, guarded by updateOnce. It needs spawning to be finished, no
        // monsters on the ground, no pause and at least one life left.
        if (Global.isSpawnOver&&updateOnce&&Global.monsterNumOnGrand <= 0 && !Global.isPaused && Player.instance.elapsedLife < Player.instance.life)
        {
            Global.instance.UnloadInvisibleMonsterResource();
            updateOnce = false;
            // Level id 1000 hands victory to the guide object instead of showing the delayed page.
            if (SelectLevel.li.id == 1000)
            {
                GuideManager.self.gl0.Victory();
            }else
            {
                VictoryPageAppear(2f);
            }

        }
    }
    public void VictoryPageAppear(float dua)
    {
        StartCoroutine(VictoryPageAppear_Routine(dua));
    }
    IEnumerator VictoryPageAppear_Routine(float dua)
    {
        yield return new WaitForSeconds(dua);
        // Stars come from lives lost: 0 gives 3, 1 to 9 gives 2, and more gives 1.
        int starNum = 0;
        if (Player.instance.elapsedLife == 0)
        {
            starNum = 3;
        }
        else if (Player.instance.elapsedLife <= 9)
        {
            starNum = 2;
        }
        else
        {
            starNum = 1;
        }

        EndPlane.showPlane = EndPlane.ShowEndPlane.PVE_VICTORY_PLANE;

        Global.isEnd = true;
        // Guest play skips the server call and shows the end panel directly, with no reward items.
        if (Data.isUseGuest==false)
        {
            VictoryNet.EndPve(SelectLevel.li.id, starNum);
        }
        else
        {
            VictoryNet.getObjInfoArr = new ObjInfo[0];
            VictoryNet.starNum = starNum;
            UIButtonManager.ubm.ShowEndPlane();
        }
    }

    /// <summary>
    /// Reads the wave list as markers. "P" starts a group timed from the previous group's start,
    /// "PE" starts one after the latest group end, and "WE" schedules the next wave's buttons. A
    /// group's length is the sum of monsterNum times appearTime over its entries; nextPTime is not
    /// counted.
    /// </summary>
    IEnumerator SpawnWave(int waveNum)
    {
        float ps = 0f, pe = 0f, maxpe = 0f, t1=0f;
        int i = 0;
        List<Wave> list1 = new List<Wave>();
        if (!dicWave.TryGetValue(waveNum, out list1))
        {
            Debug.Log("something wrong !!");
            yield break;
        }
        int arrLen = list1.Count;
        while(i < arrLen)
        {
            if(list1[i].monsterName == "P")
            {
                List<Wave> mL = new List<Wave>();
                t1 = 0;
                // Example: P(appearTime 2) then 3 monsters at 1s gives ps 2, pe 5. A following
                // P(0) with 2 monsters at 2s gives ps 2, pe 6. PE(1) then 1 monster at 4s gives ps
                // 7, pe 11. WE then waits 11 plus durationAfterWave.
                ps += list1[i].appearTime;
                i++;
                while (true)
                {
                    if (i == arrLen || // no next one
                        list1[i].monsterName == "P" ||  // next one is P
                        list1[i].monsterName == "PE" ||
                        list1[i].monsterName == "WE")  // next one is Wave End
                        break;                         
                    t1 += (list1[i].monsterNum * list1[i].appearTime);
                    mL.Add(list1[i]);
                    i++;
                }
                pe = ps + t1;
                // pe never moves backward: a group that ends before an earlier one keeps the later
                // end, so PE and WE wait for the longest group so far.
                if (pe < maxpe) { pe = maxpe; }
                else { maxpe = pe; }
                StartCoroutine(PPPP(mL, ps));
            }
            if (i == arrLen) { break; }
            if (list1[i].monsterName == "PE")
            {
                List<Wave> mL = new List<Wave>();
                t1 = 0;
                ps = pe + list1[i].appearTime;
                i++;
                while (true)
                {
                    if (i == arrLen || // no next one
                        list1[i].monsterName == "P" ||  // next one is P
                        list1[i].monsterName == "PE" ||
                        list1[i].monsterName == "WE")  // next one is Wave End
                        break;
                    t1 += (list1[i].monsterNum * list1[i].appearTime);
                    mL.Add(list1[i]);
                    i++;
                }
                pe = ps + t1;
                if (pe < maxpe) { pe = maxpe; }
                else { maxpe = pe; }
                StartCoroutine(PPPP(mL, ps));
            }
            if (i == arrLen) { break; }
            if (list1[i].monsterName == "WE")
            {
                StartCoroutine(WE(list1[i], pe+ durationAfterWave));  // create new wave ~~~
                i++;
            }
        }
        yield return null;
    }


    /// <summary>
    /// Once the wave's spawn time has passed, it marks spawning over if the last wave was launched,
    /// then shows pre-buttons for the next wave. The WE entry reuses its fields: monsterNum is an
    /// extra delay in seconds and appearTime is the countdown length.
    /// </summary>
    IEnumerator WE(Wave w, float dua ){
		yield return new WaitForSeconds(dua);
        if (!isChallenge)
        {
            // curWaveNum was advanced when this wave launched, so after the last of 5 waves it is
            // 6 and exceeds waveLen.
            if (curWaveNum > waveLen)
            {
                Global.isSpawnOver = true;
            }
        }
        List<int> pathNums;
        pathNums = GetPathNum();
        if (pathNums.Count == 0)
        {
            yield return null;
        }
        if (w.monsterNum != 0)
        {
            yield return new WaitForSeconds((float)w.monsterNum);
        }
        
        preButtonTime = w.appearTime;
        while (isWaitingDragSkill)
        {
            yield return new WaitForSeconds(0.5f);
        }
        StartCoroutine("CreatePreButton", pathNums);
        yield return null;
    }

    /// <summary>
    /// Spawns one group. It waits timeFromWave, then for each entry creates monsterNum monsters,
    /// each after appearTime, on the path given by pathNum and pathPoint, and waits nextPTime
    /// before moving to the next entry.
    /// </summary>
    IEnumerator PPPP(List<Wave> mL, float timeFromWave)
    {
        string pathname = null;
        int forCount = 0;
        isOneWaveOver = false;
        yield return new WaitForSeconds(timeFromWave);
        foreach (Wave w in mL)
        {
            forCount = w.monsterNum;
            int i = 0;
            while (i < forCount)
            {
                yield return new WaitForSeconds(w.appearTime);
                // Pauses are checked at the entry's own appearTime interval, so an appearTime of
                // zero checks every frame.
                while (Global.isSpawnPause)
                {
                    yield return new WaitForSeconds(w.appearTime);
                }
                while (Global.isMonsterPause)
                {
                    yield return new WaitForSeconds(w.appearTime);
                }
                pathname = Global.instance.GetPathName(w.pathNum, w.pathPoint);
                CreateMonster(w.monsterName, pathname);
                i++;
            }
            yield return new WaitForSeconds(w.nextPTime);
        }
        isOneWaveOver = true;
        yield return null;
    }
    public MonsterOne CreateMonster(string monsterName, string pathName)
    {
        return CreateMonster(monsterName, pathName, 0f);
    }
    public MonsterOne CreateMonster(string monsterName, string pathName, float pathPer)
    {
        return CreateMonster(monsterName, MyPath.GetBeginNode(pathName), pathName, pathPer);
    }
    public MonsterOne CreateMonster(string monsterName, Vector3 startPos, string pathName)
    {
        return CreateMonster(monsterName, startPos, pathName, 0f);
    }
    public MonsterOne CreateMonster(string monsterName, Vector3 startPos, string pathName, float pathPer)
    {
		// During replay this returns null and spawns nothing.
		if (StaticFunctions.isReplaying) {
			return null;
		}
        string real_monster = monsterName.Substring(2, monsterName.Length - 2);     // remove the two-character prefix such as "M-"
		// The pool is keyed by the stripped name, while monster data is looked up by the full
		// name.
		GameObject newone = PI.PoolManager.Spawn(real_monster, startPos);
        MonsterOne _oneMonster = newone.GetComponent<MonsterOne>();
        
        MD mdtmp = Global.GetMonsterInfoByName(monsterName);
        _oneMonster.SetName(mdtmp);
        _oneMonster.SetPath(pathName, pathPer);
        return _oneMonster;;
    }

    /// <summary>
    /// Rebuilds a monster from recorded data: the id gives the full name, and the monster is
    /// registered in StaticFunctions.table under hashKey.
    /// </summary>
    public MonsterOne CreateMonster_Replay(int monsterID, Vector3 startPos, string pathName, float pathPer, int hashKey, int spawnCount)
    {
        MD mdtmp = Global.GetMonsterInfoByID(monsterID, false);
        string real_monster = mdtmp.name.Substring(2, mdtmp.name.Length - 2);     // remove the two-character prefix such as "M-"
        GameObject newone = PI.PoolManager.Spawn(real_monster, startPos);
        MonsterOne _oneMonster = newone.GetComponent<MonsterOne>();
        
        _oneMonster.hashKey = hashKey;
		_oneMonster.spawnCount = spawnCount;        
        _oneMonster.SetName(mdtmp);
        _oneMonster.SetPath(pathName, pathPer);
		StaticFunctions.table.Add (hashKey, _oneMonster);
        return _oneMonster; ;
    }

    /// <summary>
    /// Display-only variant: no path is set, the monster is flagged isJustShow and it is moved to
    /// the Monster_NoAttack layer.
    /// </summary>
    public MonsterOne CreateMonster(string monsterName, Vector3 startPos)
    {
        string real_monster = monsterName.Substring(2, monsterName.Length - 2);     // remove the two-character prefix such as "M-"
        GameObject newone = PI.PoolManager.Spawn(real_monster, startPos);
        MonsterOne _oneMonster = newone.GetComponent<MonsterOne>();
        MD mdtmp = Global.GetMonsterInfoByName(monsterName);
        _oneMonster.SetName(mdtmp);
        _oneMonster.isJustShow = true;
        newone.layer = LayerMask.NameToLayer("Monster_NoAttack");
        return _oneMonster;
    }

    /// <summary>
    /// Lists the distinct path numbers of the "P" markers before the first "PE" of the current
    /// wave; P on paths 1, 2, 1 followed by PE gives [1, 2]. Returns empty past the last normal
    /// wave or when the wave is missing.
    /// </summary>
    public List<int> GetPathNum()
    {
        List<int> _pathnum = new List<int>();
        List<Wave> list1 = new List<Wave>();
        if (!isChallenge)
        {
            if (curWaveNum > waveLen)
            {
                return _pathnum;
            }
            if (!dicWave.TryGetValue(curWaveNum, out list1))
            {
                Debug.Log("something wrong !!");
                return _pathnum;
            }
        }
        else
        {
            if (!dicWave.TryGetValue(Challenge_CurWaveNum(), out list1))
            {
                Debug.Log("something wrong !!");
                return _pathnum;
            }
        }

        foreach (Wave w in list1)
        {
            if (w.monsterName == "PE")
            {
                break;
            }
            if (w.monsterName == "P" && !_pathnum.Contains(w.pathNum))
            {
                _pathnum.Add(w.pathNum);
            }
        }
        return _pathnum;
    }

    /// <summary>
    /// Waits while isPreButtonStop is set, then spawns one button per path and starts every
    /// countdown with preButtonTime. It keeps isShowPreButton true until the time runs out, and the
    /// setter then launches the wave. If the flag is set false earlier, the setter stops this
    /// coroutine and the wave launches on the next Update.
    /// </summary>
    public IEnumerator CreatePreButton(List<int> _pathNums)
    {
        while (isPreButtonStop)
        {
            yield return null;
        }
        preButtons.Clear();
        foreach (int num in _pathNums)
        {
            if (preButtonAppearAction != null)
            {
                preButtonAppearAction();
                preButtonAppearAction = null;
            }
            GameObject go = SpawnPreButton(num);
            preButtons.Add(go);
        }
        foreach (GameObject go in preButtons)
        {
            go.GetComponent<PreButton>().CountDown(preButtonTime);
        }
        isShowPreButton = true;
        yield return new WaitForSeconds(preButtonTime);
        isShowPreButton = false;
    }
    public GameObject SpawnPreButton(int pathNum)
    {
        GameObject go = PI.PoolManager.Spawn("PreButton", Vector3.zero);
        go.transform.parent = UIButtonManager.ubm.transform;
        // The button position comes from the grid keyed "A" plus the path number, so path 3 reads
        // "A3".
        go.transform.localPosition = MyPath.preButtonGrids["A" + pathNum.ToString()];
        UIButtonManager.ubm.SM.AddSprite(go);
        return go;
    }

    /// <summary>
    /// Runs on the first wave launch: level group 6 starts fire on every object tagged Volcano,
    /// then Player.StartAddGearBackGround is called.
    /// </summary>
    private void StartGame()
    {
        UnityEngine.GameObject[] go;
        switch (SelectLevel.li.bigLevel)
        {
            case 6:
                {

                    //Volcano
                    go = GameObject.FindGameObjectsWithTag("Volcano");
                    foreach (GameObject go_v in go)
                    {
                        go_v.GetComponent<Volcano>().StartVolcanoFire();

                    }
                }
                break;

        }

        Player.instance.StartAddGearBackGround();
    }

    /// <summary>
    /// Maps the running challenge wave onto waves 1 to 20: 45 gives 5, 40 gives 20, and 0 gives 1.
    /// </summary>
    private int Challenge_CurWaveNum()
    {
        if (curWaveNum > 20)
        {
            int cw = curWaveNum % 20;
            cw = (cw == 0) ? 20 : cw;
            return cw;
        }
        else
        {
            return (curWaveNum == 0) ? 1 : curWaveNum;
        }
    }

    /// <summary>
    /// A curWaveNum of 21 or less gives 0; 22 gives n1 21 and returns 2, and 42 gives n1 41 and
    /// returns 3.
    /// </summary>
    public static int AddBloodTime()
    {
        int n1 = curWaveNum - 1;
        if (n1 > 20)
        {
            return n1 / 20 + 1;
        }
        return 0;
    }
}
