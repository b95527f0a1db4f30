/*
 * Tracks which tower, combine, skill and power features the player has unlocked, and marks them on
 * the level map. The unlock flags live in one static int bitmask, unlockState. Its setter rebuilds
 * dicUnlockState so that each name reads the bit at its position in that dictionary's key order.
 * In the Main scene a polling coroutine spawns tips over the shown area's levels whose feature is
 * still locked. In the Level scene the current level id first equips a newly reached skill, then
 * queues unlock tips, marks earlier features unlocked, and sends the mask to the server if it
 * changed.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON2;


public class FunctionOpen : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the most recently woken instance.
    /// </summary>
    public static FunctionOpen self;
    //缓存的当前记录的关卡ID
    private int curLevel;
    //当前关卡号
    private int low;
    //当前关卡号*1000+1
    private int high;
    //当前关卡号*1000+10
    private List<GameObject> levelTips;
    //关卡中的Tip列表

    private Dictionary<string, Dictionary<int, string>> fun_table;
    //所有功能及触发关卡表

    // 在超级关处理 指向多个功能开启
    private Dictionary<int, string> levelExtras;
    //额外触发关卡功能

    private Dictionary<int, string> levelBaseTowers;
    //可操作基础塔(无前置功能塔)列表

    private Dictionary<int, string> levelPowers;
    //首次开启道具关卡列表

    private Dictionary<int, string> levelSkills;
    //可触发技能列表

    private Dictionary<int, string> levelCombines;
    //可合成塔列表

    private Dictionary<int, string> levelBranchTowers;
    //可开启的分支塔列表

    public static int _unlockState;

    /// <summary>
    /// Read with the indexer by CheckTip, CheckOldUnlock, SkillExtraProcess and UnLockAtLevel, so
    /// every name in the level tables must be a key here.
    /// </summary>
    public static Dictionary<string, bool> dicUnlockState;

    private static Dictionary<string, int> rs;

    void Awake()
    {
        self = this;
    }
    public FunctionOpen()
    {
        levelTips = new List<GameObject>();
        fun_table = new Dictionary<string, Dictionary<int, string>>();
        // Each table maps a level id (area*1000 + level number, so 2007 is area 2, level 7) to the
        // feature that level unlocks; 1000 is below every such id, so CheckOldUnlock grants
        // combine1to2 on any level load.
        levelExtras = new Dictionary<int, string>
    {
        {1000, "combine1to2"},
    };
        
        levelBaseTowers = new Dictionary<int, string>
    {
        {1001, "cannonTower"},
        {1003, "magicTower"},
    };
        levelPowers = new Dictionary<int, string>
    {
        {1006,"power"},
    };
        levelSkills = new Dictionary<int, string>
    {
        {2001, "fireBall"},
        {2007, "heroic"},
        {3001, "novaSkill"},
        {3005, "becomeSheep"},
        {3010, "bombSheep"},
    };
        levelCombines = new Dictionary<int, string>
    {
        {1006, "combine2to3"},
        {1010, "combine3to4"},
        {2010, "combine4to5"},
    };
        
        levelBranchTowers = new Dictionary<int, string>()
    {
        {1010,"ArrowTower41"},
        {2002,"MagicTower41"},
        {2004,"MagicTower42"},
        {2006,"CannonTower41"},
        {2008,"CannonTower42"},
        {2010,"ArrowTower42"},
    };
        
    }

    /// <summary>
    /// Uses the string forms because Unity's StopCoroutine by name only stops coroutines started by
    /// name, which prevents two polling loops after re-entering Main. SkillExtraProcess must run
    /// before UnlockOrder, since UnlockOrder marks the current level's skill unlocked and the skill
    /// would then not be equipped.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        StopCoroutine("CheckSelectLevelChange");
        switch (Application.loadedLevelName)
        {
            case "Main":
                StartCoroutine("CheckSelectLevelChange");
                break;
            case "Level":
                SkillExtraProcess();
                UnlockOrder();
                break;
        }
    }


    //监听LevelPlane的状态首次激活塔（如界面激活未产生flag则无效）
    private IEnumerator CheckSelectLevelChange()
    {
        bool hasLevelTip = false;
        while (true)
        {
            // hasLevelTip makes tips appear once per opening of the plane, until it is hidden
            // again.
            if (LevelPlane.self != null && LevelPlane.self.isLevelPlaneShow && !LevelPlane.self.isMoving && !hasLevelTip)
            {
                hasLevelTip = true;

                LevelTip();

            }
            if (LevelPlane.self != null && !LevelPlane.self.isLevelPlaneShow && !LevelPlane.self.isMoving && hasLevelTip)
            {
                hasLevelTip = false;
                UnloadLevelTip();
            }

            // This loop waits while LevelChanged runs; LevelChanged ends in LevelTip, which
            // updates curLevel so this condition clears.
            if (LevelPlane.self != null && curLevel != LevelPlane.self.curLevel && hasLevelTip)
            {
                yield return StartCoroutine("LevelChanged");
            }

            yield return null;
        }
    }

    //针对新解锁的塔做Tip
    private void LevelTip()
    {
        // Only base towers, branch towers and skills get tips; combines and powers do not.
        curLevel = LevelPlane.self.curLevel;
        low = LevelPlane.self.curLevel * 1000 + 1;
        high = LevelPlane.self.curLevel * 1000 + 10;
        foreach (int k in levelBaseTowers.Keys)
        {
            CheckTip(k, levelBaseTowers[k]);
        }
        foreach (int k in levelBranchTowers.Keys)
        {
            CheckTip(k, levelBranchTowers[k]);
        }
        foreach (int k in levelSkills.Keys)
        {
            CheckTip(k, levelSkills[k]);
        }
    }

    //卸载Tip
    private void UnloadLevelTip()
    {
        foreach (GameObject tip in levelTips)
        {
            PI.PoolManager.Despawn(tip);
        }
        levelTips.Clear();
    }

    //区域切换时重做Tip
    private IEnumerator LevelChanged()
    {
        yield return new WaitForSeconds(0.2f);  //等待界面Box完成Lock变化期，防止数据出错
        UnloadLevelTip();
        while (LevelPlane.self.isMoving)  //等待切换动画结束
        {
            yield return null;
        }
        LevelTip();
    }

    //关卡Tip处理核心方法
    private void CheckTip(int key, string val)
    {
        if (key >= low && key <= high && !dicUnlockState[val])
        {

            //粘Tip
            //获取排序用最高星关卡
            LevelInfo levelinfo = SelectLevel.GetLevelInfoByID(key, LevelPlane.isHellMode);
            //获取关卡坐标
            Vector3 tipPos = new Vector3(levelinfo.posX + 0.01f, levelinfo.posY + GetOffsetY(key), -3.5f);
            // Parenting to the current map keeps the tip on its level marker; levelTips tracks it
            // for despawning.
            GameObject tip = PI.PoolManager.Spawn("LevelTip", tipPos);
            tip.GetComponent<LevelTip>().Init(val);
            levelTips.Add(tip);
            tip.transform.parent = LevelPlane.self.curMap.transform;
        }
    }

    //纵向调整Tip位置，方便看到
    //有和无
    //所以位置最多应该分为2-3级；如有序列关卡1关空白，2关有刷子塔，则序列关卡2应该在最高位置
    //关卡n没有三星通过，则n+1的位置应下调一级，特别的，第1关未通过，则应该下调，即为0，第10关不存在，区域10如果2是通关状态则为0
    private float GetOffsetY(int levelID)
    {
        // Returns 0.68, or 0.3 when the preceding level has no stars. Example: 2005 checks 2004,
        // 2001 checks area 1's last level 1010, and 1001 has no predecessor and stays at 0.68.
        int subID = levelID / 1000;
        float offsetY = 0.68f;
        if (levelID % 1000 == 1)
        {
            //前一区域存在，且其三星没通过，则将此偏移下降一级
            //开启后即使清除三星也依然需要开启以便解锁荣誉
            if (subID != 1 && Data.levelStarInfo[(subID - 1) * 1000 + 10] == 0)
            {
                offsetY = 0.3f;
            }
        }
        else
        {
            //上一关没有通过，将此偏移下降一级
            if (Data.levelStarInfo[levelID - 1] == 0)
            {
                offsetY = 0.3f;
            }
        }
        return offsetY;
    }


    private void UnlockOrder()
    {
        // Rebuilt on every Level load; Extra only gets silent unlocks, while the other tables also
        // get a tip for the level being entered.
        fun_table.Clear();
        fun_table.Add("Extra", levelExtras);
        fun_table.Add("TowerUnlock", levelBaseTowers);
        fun_table.Add("CombineTowerUnlock", levelCombines);
        fun_table.Add("AddOpenTowerTip", levelBranchTowers);

        fun_table.Add("SkillUnlock", levelSkills);
        fun_table.Add("PowerUnlock", levelPowers);
        // Snapshot so the server is told only when this pass changed the mask.
        int unlockState = FunctionOpen.unlockState;
        foreach (string mName in fun_table.Keys)
        {
            if(mName == "Extra")
                CheckOldUnlock(fun_table[mName]);
            else
            {
                // Must come before CheckOldUnlock, which marks this level's own feature unlocked,
                // after which UnLockAtLevel would return null and no tip would be queued.
                string f = UnLockAtLevel(SelectLevel.li.id, fun_table[mName]);
                if(f!=null)
                {
                    JSON jon = new JSON();
                    jon["methodName"] = mName;
                    jon["para"] = f;
                    TipManager.instance.AddUnlockTip(jon);
                }
                CheckOldUnlock(fun_table[mName]);
            }
        }
        if (unlockState != FunctionOpen.unlockState)
        {
            SetUnlockState_Net();
        }
    }

    /// <summary>
    /// Unlocks every entry at or below the current level id without a tip; each SetUnlockState call
    /// rewrites the mask and the whole dictionary.
    /// </summary>
    private void CheckOldUnlock(Dictionary<int, string> dic)
    {
        foreach (int pID in dic.Keys)
        {
            if(SelectLevel.li.id>=pID && !dicUnlockState[dic[pID]])
            {
                //老玩家第一次进入要检测 并直接解锁
                SetUnlockState(dic[pID], true);
            }
        }
    }

    private void SkillExtraProcess()
    {
        // index is the skill's position among the first three keys in enumeration order, and that
        // position, not the level id, is what gets equipped.
        int index = 1;
        foreach (int lvID in levelSkills.Keys)
        {
            if (index > 3) break;
            if (lvID == SelectLevel.li.id && !dicUnlockState[levelSkills[lvID]])
            {
                SetSkillEquip(index);
            }
            index++;
        }
        // Called on every Level load, whether or not a slot changed.
        StrengNet.SetSkillInfo();
    }

    private void SetSkillEquip(int skillID)
    {
        // Returns if the skill already sits in one of the three slots; otherwise it fills the
        // first slot holding 0, and with no empty slot the skill stays unequipped.
        for (int k = 0; k < 3; k++ )
        {
            if (Data.skillEquipInfo[k] == skillID) return;
        }
        for (int k = 0; k < 3; k++)
        {
            if (Data.skillEquipInfo[k] == 0)
            {
                Data.skillEquipInfo[k] = skillID;
                break;
            }
        }
    }

    private static void SetUnlockStateDic()
    {
        
        // Keys are copied to an array so values can be assigned while looping.
        string[] keys = new string[dicUnlockState.Keys.Count];
        dicUnlockState.Keys.CopyTo(keys, 0);
        for (int i = 0; i < keys.Length; i++)
        {
            // Bit i drives the i-th key, the same order SetUnlockState(string) uses to pick a bit.
            dicUnlockState[keys[i]] = IsUnlockPassed(i);
        }
    }

    /// <summary>
    /// Finds the key's position by linear search in the same key order; an unknown name is logged
    /// and ignored.
    /// </summary>
    public static void SetUnlockState(string key, bool is_on)
    {
        int index = 0;
        string[] keys = new string[dicUnlockState.Keys.Count];
        dicUnlockState.Keys.CopyTo(keys, 0);
        for (index = 0; index < keys.Length; index++)
        {
            if (keys[index] == key)
            {
                break;
            }
        }
        if (index >= keys.Length)
        {
            Debug.Log("not found " + key);
            return;
        }
        SetUnlockState(index, is_on);
    }
    public static void SetUnlockState(int idx, bool is_on)
    {
        // Writing through the property, not _unlockState, triggers the dictionary rebuild; idx &
        // 31 keeps the shift inside an int, e.g. idx 4 sets bit value 16.
        if (is_on)
            unlockState |= (1 << (idx & 31));
        else
            unlockState &= ~(1 << (idx & 31));
    }
    public static bool IsUnlockPassed(int idx)
    {
        int val = unlockState & (1 << idx);
        return val > 0;
    }

    /// <summary>
    /// The setter rebuilds dicUnlockState only when the value changes.
    /// </summary>
    public static int unlockState
    {
        get
        {
            return _unlockState;
        }
        set
        {
            if (_unlockState != value)
            {
                _unlockState = value;
                SetUnlockStateDic();
            }
        }
    }
    
    static FunctionOpen()
    {
        // All 18 features start locked; each name's bit is its place in this key order.
        _unlockState = 0;
        dicUnlockState = new Dictionary<string, bool>
    {
        {"combine1to2",false},
        {"combine2to3",false},
        {"combine3to4",false},
        {"combine4to5",false},
        {"fireBall",false},
        {"heroic",false},
        {"novaSkill",false},
        {"becomeSheep",false},
        {"bombSheep",false},
        {"power", false},
        {"ArrowTower41",false},
        {"ArrowTower42",false},
        {"CannonTower41",false},
        {"CannonTower42",false},
        {"MagicTower41",false},
        {"MagicTower42",false},
        {"cannonTower",false},
        {"magicTower",false},
    };
    }

    public static void SetUnlockState_Net()
    {
        // Sends the whole mask as Unlock_state through the network task queue.
        Hashtable sendData = new Hashtable();
        sendData.Add("Unlock_state", unlockState);
        Task t = new Task(2, 4, sendData, "v1/game_info/set_unlock_state&");
        NetworkRoutine.AddOneTask(t);
    }

    public static void SetUnlockState_CallBack(string ret)
    {
        Debug.Log("SetUnlockState_CallBack:" + ret);

        JSON jsonData = StaticFunctions.GetJsonInfo(ret);

        // Errors are left to BoxPlane.HasErrorPlane; success is only logged and changes no state.
        ResultInfo res = (ResultInfo)jsonData.ToInt("Result");

        if (BoxPlane.HasErrorPlane(res))
        {

        }
        else
        { //成功
            switch (res)
            {
                case ResultInfo.SYS_SUCCESS:
                    Debug.Log("SetUnlockState_CallBack: succeed");
                    break;
            }
        }
    }

    /// <summary>
    /// Unlocks by name and always sends the mask, unlike UnlockOrder, which sends only on change.
    /// </summary>
    public void SaveUnlockState(string guideName)
    {
        SetUnlockState(guideName, true);
        SetUnlockState_Net();
    }




    /// <summary>
    /// Returns the feature unlocked exactly at levelID if it is still locked, else null;
    /// UnlockOrder queues a tip only for non-null.
    /// </summary>
    private string UnLockAtLevel(int levelID ,Dictionary<int, string> table)
    {
        string f = null;
        if (table.ContainsKey(levelID)) 
        {
            f = table[levelID];
            if (FunctionOpen.dicUnlockState[f]) f = null;
        }
        return f;
    }
}
