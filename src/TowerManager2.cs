/*
 * Drives one tower on the grid: dragging and placing it, merging it with matching neighbours into
 * a higher level, picking targets, firing projectiles, and running timed buffs and debuffs on it.
 * A merge runs in steps: NewCombine2 either asks for a branch choice or calls NewCombine2_Routine,
 * which stores the group size in combineCount and slides the other towers in; an iTween callback
 * then runs CompleteCombine, which spawns the upgraded tower and despawns this one. Firing shares
 * state between calls: Fire refreshes targetList at most every 0.2 seconds, and SetFirePoint fills
 * firePoint before StartFire coroutines spawn projectiles from it. Placement and merging keep
 * Global.placedTower, PlaneGrid.freeSpace and PlaneGrid.roadblocks in step with each other.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TowerManager2 : TowerManager1
{
    /// <summary>
    /// Group size from which a level-2 merge is handled as a jump to level 4 in NewCombine2 and
    /// CompleteCombine.
    /// </summary>
    private const int LEVEL2_TO_4_MIN_NUM = 9;
    /// <summary>
    /// World-space spawn points for projectiles, rebuilt by SetFirePoint each time a fire animation
    /// starts, so it must run before StartFire or CannonTower52 read it.
    /// </summary>
    Vector3[] firePoint;
    /// <summary>
    /// Number of towers in the current merge, this one included; written by NewCombine2_Routine and
    /// read later by CompleteCombine.
    /// </summary>
    int combineCount = 0;
    /// <summary>
    /// Time.time after which Fire may run a new target search.
    /// </summary>
    float findMonsterTimer = 0f;
    /// <summary>
    /// Targets sorted by FindMonsterAndSort, with the ones nearest the path end first; spread and
    /// chain shots read this field when they fire.
    /// </summary>
    List<MonsterOneSpawnCount> targetList = new List<MonsterOneSpawnCount>();
    /// <summary>
    /// Set while the AddAttack bonus is active, so the bonus cannot stack and the saved base values
    /// are not overwritten.
    /// </summary>
    public bool isAddAttack = false;
    int orgAttackForceB;
    int orgAttackForceU;
    /// <summary>
    /// Four burn effect sprites, the last being the finger effect; null when no burn is running.
    /// </summary>
    PackedSprite[] psFireEffect = null;
    /// <summary>
    /// Real time of the latest Poison call; PoisonRoutine measures the poison's length from this
    /// value.
    /// </summary>
    float posionStartTime;
    /// <summary>
    /// When set, Place and DragMove use the raw hit point with no vertical drag offset.
    /// </summary>
    bool isClickMode = false;

    public void NewCombine2()
    {
        // At level 3 the merge always waits for a branch choice instead of merging at once.
        if (level == 3)								//Lv4->Lv5 (includign two branches)
        {
            UpCombine();
            return;
        }
        if (level == 2)									//Lv3->Lv4, need 9 units
        {
            hadChecked.Clear();
            PlaneGrid.planeGrid.CheckAll(curIndex, gameObject, hadChecked);
            // The count adds one for this tower on top of the towers CheckAll collected.
            int _LeftNum = hadChecked.Count + 1;
            // With 9 or more towers at level 2 the player chooses a branch first; smaller groups
            // fall through to an ordinary merge.
            if (_LeftNum >= 9)
            {
                UpCombine();
                return;
            }
        }
        NewCombine2_Routine();
    }

    /********branch start********/
    void UpCombine()
    {
        // The comparison keeps the buttons from being shown again while this tower is already the
        // one waiting for a branch choice.
        if (UIButtonManager.ubm.tmBranch != this)
        {
            UIButtonManager.ubm.tmBranch = this;
            // Tower IDs above 30 get the MagicTower branches, 21 to 30 the CannonTower ones, and
            // all lower IDs the ArrowTower ones.
            if (towerID > 30)
            {
                UIButtonManager.ubm.ShowBranchButton("MagicTower41", "MagicTower42");
            }
            else if (towerID > 20)
            {
                UIButtonManager.ubm.ShowBranchButton("CannonTower41", "CannonTower42");
            }
            else
            {
                UIButtonManager.ubm.ShowBranchButton("ArrowTower41", "ArrowTower42");
            }
        }
    }

    public void NewCombine2_Routine()
    {
        // Collects the connected matching towers again, so the group reflects the grid at the
        // moment of the merge.
        hadChecked.Clear();
        PlaneGrid.planeGrid.CheckAll(curIndex, gameObject, hadChecked); 

        GameObject checkGo = null;
        TowerManager2 checkTM2 = null; 
        
        combineCount = hadChecked.Count + 1;
        
        foreach (int index in hadChecked)
        {
            // Each merged cell leaves placedTower, returns to freeSpace and stops being a
            // roadblock, which undoes what Place registered.
            if (Global.placedTower.TryGetValue(index, out checkGo))
            {
                Global.placedTower.Remove(index);
                PlaneGrid.freeSpace.Add(index); 
                PlaneGrid.roadblocks.Remove(index);  
                if (index == curIndex)
                {
                    continue;
                }

                // The other towers slide into this one over 0.1 seconds after a 0.05 second delay,
                // and each runs OnCompleteDestroySelf when it arrives.
                checkTM2 = checkGo.GetComponent<TowerManager2>();
                Global.instance.RemoveWillCombine(checkTM2);
                checkTM2.isCombineMoving = true;
                iTween.MoveTo(checkGo, iTween.Hash("position", _transform.position, "time", 0.1f,
                   "delay", 0.05f, "easetype", "linear", "oncomplete", "OnCompleteDestroySelf", "oncompletetarget", checkGo));
            }
        }
        // A zero-length move with a 0.2 second delay serves as a timer: CompleteCombine(curIndex)
        // runs only after the other towers have finished sliding in.
        Global.instance.RemoveWillCombine(this);
        iTween.MoveTo(gameObject, iTween.Hash("position", _transform.position, "delay", 0.2f,
                   "time", 0f, "oncomplete", "CompleteCombine", "oncompleteparams", curIndex));
    }

    /// <summary>
    /// The parameter hides the curIndex field, so the grid cell used throughout comes from the
    /// iTween callback argument.
    /// </summary>
    public void CompleteCombine(int curIndex)
    {
        if (Global.positionTip != null)
        {
            (Global.positionTip as SpriteBase).Hide(true);
        }

        GameObject checkGo = null;
        TowerManager2 existTower = null;

        //If selected tower has been destroyed, end
        if (!Global.placedTower.TryGetValue(curIndex, out checkGo))
        {
            return;
        }

        existTower = checkGo.GetComponent<TowerManager2>();

        // Finds the largest power of three that fits in the group. For 5 towers: 3 < 5 raises
        // exponent to 2, 9 is not below 5, then 9 > 5 lowers it back to 1. For 9 it stays 2, and
        // for 1 or 2 towers it ends at 0.
        int exponent = 1;
        while (Mathf.Pow(3, exponent) < combineCount)
        {
            exponent++;
        }
        if (Mathf.Pow(3, exponent) > combineCount)
        {
            exponent--;
        } 

        // Caps the gain so the new level never goes past maxLevel.
        if (existTower.level + exponent > existTower.maxLevel)
        {
            exponent = existTower.maxLevel - existTower.level;
        }

        int modifyCount = combineCount;
        // A level-2 group of 9 or more is forced into a single step up from level 3, with 6 fewer
        // units counted as used. For 10 towers: modifyCount becomes 4, 3 of them go into the step,
        // and 1 is left over, giving a level-4 tower.
        if (existTower.level == 2 && combineCount >= LEVEL2_TO_4_MIN_NUM)
        {
            {
                exponent = 1;
                existTower.level = 3;
                modifyCount -= 6;
            } 
        }

        // While combine2to3 is locked, a large level-1 group only gains one level.
        if (existTower.level == 1 && combineCount >= LEVEL2_TO_4_MIN_NUM && !FunctionOpen.dicUnlockState["combine2to3"])
        {
            exponent = 1;
            existTower.level = 1;
        }
        // This check also sees a tower that was raised from level 2 to 3 just above; while
        // combine4to5 is locked, it keeps exponent at 1.
        if (existTower.level == 3 && combineCount >= LEVEL2_TO_4_MIN_NUM && !FunctionOpen.dicUnlockState["combine4to5"])
        {
            exponent = 1;
            existTower.level = 3;
        }

        // Towers not used by the power-of-three merge are paid back as gears at towerGold each.
        // For example, 5 towers at exponent 1 leave 2, worth 2 * towerGold.
        int leftMaterialCount = modifyCount - (int)Mathf.Pow(3, exponent);
        int leftGadgetCount = leftMaterialCount * existTower.towerGold;
        if (leftGadgetCount > 0)
        {
            Global.instance.ProduceGears(leftGadgetCount, existTower._transform.position +
                new Vector3(0f, 0.6f, -1f));
        }

        string _almostToweName;
        int len = existTower.name.Length;
        // If the second-last character of the name is a digit, the last two characters are
        // replaced by the new level, otherwise only the last one. A name ending in "41" with level
        // 4 plus exponent 1 becomes the base plus "5", and then the branch number is added back
        // when branch is not zero.
        char chr = existTower.name[len - 2];
        if (chr >= '0' && chr <= '9')
        {
            _almostToweName = existTower.name.Substring(0, existTower.name.Length - 2) + (existTower.level + exponent).ToString();
        }
        else
        {
            _almostToweName = existTower.name.Substring(0, existTower.name.Length - 1) + (existTower.level + exponent).ToString();
        }
        _almostToweName = branch == 0 ? _almostToweName : _almostToweName + branch.ToString();
        
        // The upgraded tower is a new pooled object that takes over the cell in placedTower; this
        // object is despawned at the end of the method.
        GameObject go = PI.PoolManager.Spawn("Tower", PlaneGrid.gridPos[curIndex] + new Vector3(0, Global.posOffset, 0f));
        Global.placedTower[curIndex] = go;
        go.tag = _almostToweName;
        go.layer = 21;
        ArrowTower towerScript = go.GetComponent<ArrowTower>();
        towerScript.curIndex = curIndex;
        towerScript.branch = branch;
        towerScript.level = existTower.level + exponent;
        towerScript.willCombineNumber = 0;
        towerScript.DrawLayerBaseY();
        if (towerScript.attackRangeSprite != null)
        {
            towerScript.attackRangeSprite.Hide(true);
        }
        towerScript.SetName(null, _almostToweName, true);
        // The merge sound is picked by the new level, using the clip "combine" plus (level - 1).
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("combine" + (towerScript.level - 1).ToString()));

        if (Global.combineTowerAction != null)
        {
            // The callback is cleared before it runs, so it fires only once and may set a new
            // callback itself.
            System.Action action = Global.combineTowerAction;
            Global.combineTowerAction = null;
            action();
        }
        if (SelectLevel.li.hellInfo != null)
        {
            if (SelectLevel.li.hellInfo.combineAddSpeed != 0f || SelectLevel.li.hellInfo.combineAddBlood != 0f)
            {
                Global.instance.CombineEvent();
            }
        }
        Global.instance.MarkCheck(curIndex);
        // Passes existTower.level as changed by the adjustments above, together with the full
        // group size.
        Global.AddPower(existTower.level, combineCount);
        PI.PoolManager.Despawn(gameObject);
    }

    /// <summary>
    /// Sorts the caller's list in place and reports whether its values form a run of consecutive
    /// numbers, assuming no repeats. For {7, 5, 6} the sorted ends give 7 - 5 = 2 = 3 - 1, so it
    /// returns true. The list must hold at least one value.
    /// </summary>
    bool CheckInARow(List<int> list)
    {
        int count = list.Count;

        list.Sort();
        if (list[count - 1] - list[0] == count - 1)
        {
            return true;
        }

        return false;
    }

    public void Place()
    {
        TowerSkillButton.activeButton = null;
        TowerSkillButton.StopActiveButton();
        Ray ray;
        RaycastHit hit;
        Vector3 blockPosition = Vector3.zero;
        int index = 0;

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // A missed raycast leaves blockPosition at zero, which is then used to look up the grid
        // index.
        if (Physics.Raycast(ray.origin, ray.direction, out hit, 100f, 8192))
        {
            float _dragOffsetY = (isClickMode ? 0f : Global.dragOffsetY);
            blockPosition = new Vector3(hit.point.x, hit.point.y + _dragOffsetY, 0); 
        }
        gameObject.layer = 0;

        //Hide the position tip
        if (Global.positionTip != null)
        {
            (Global.positionTip as SpriteBase).Hide(true);
        }

        // Index 0 is not special here; CheckCanPlace decides whether the cell can be used.
        index = PlaneGrid.AtWhichIndex(blockPosition);

        if (CheckCanPlace(index))
        {
            curIndex = index;
            _transform.position = PlaneGrid.gridPos[index] + new Vector3(0, Global.posOffset, 0f);
            if (towerID == 23)
            {
                _transform.position += new Vector3(0f, 0.05f, 0f);
            }

            // TakeMoney despawns this tower when gears are short, and the placement below is then
            // skipped.
            bool _canPay = Data.gear >= towerGold + Global.towerGoldAddition;
            TakeMoney();
            if (!_canPay)
            {
                return;
            }
            // Registers the cell in all three grid collections; NewCombine2_Routine undoes the
            // same three entries when this tower is merged.
            Global.placedTower.Add(index, gameObject);
            PlaneGrid.freeSpace.Remove(index);
            PlaneGrid.roadblocks.Add(index);

            // Stops any tween on the image and resets its scale so the tower is placed at normal
            // size.
            iTween.Stop(childImage);
            childImage.transform.localScale = Vector3.one;
            if (proButtonScript != null)
            {
                proButtonScript.CoolBegin();
            }

            PlayCreateSound();

            if (Global.placeTowerAction != null)
            {
                System.Action action = Global.placeTowerAction;
                Global.placeTowerAction = null;
                action();
            }
            // Restores the layer set to 0 above; Fire only shoots while the tower is on this
            // layer, so the tower cannot fire while it is being dragged.
            gameObject.layer = 21;
            DrawLayerBaseY();

            if (attackRangeSprite != null)
            {
                attackRangeSprite.Hide(true);
            }

            Global.instance.MarkCheck(curIndex);
        }
        else
        {
            // A rejected cell despawns the tower and charges nothing.
            PI.PoolManager.Despawn(gameObject);
        }
        Global.activeObject = null;
    }

    void PlayCreateSound()
    {
        // IDs 11 to 17, 21 to 27 and 31 to 37 each get their own creation sound; any other ID uses
        // the arrow sound.
        if (towerID >= 11 && towerID <= 17)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("createArrow"));
        }
        else if (towerID >= 21 && towerID <= 27)
        { 
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("createCannon"), 0.6f);
        }
        else if (towerID >= 31 && towerID <= 37)
        { 
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("createMagic"), 1f);
        }
        else
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("createArrow"));
        }
    }

    public void DragSkill()
    {
        Ray ray;
        RaycastHit hit;
        Vector3 blockPosition = Vector3.zero;

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, 100f, 8192))
        {
            // Holds the skill 0.5 above the pointer and slightly forward in z, so skills that read
            // _transform.position act at that raised point.
            blockPosition = new Vector3(hit.point.x, hit.point.y + 0.5f, -0.2f);
        }
        _transform.position = blockPosition;
    }

    public void PlaceSkill()
    {
        TowerSkillButton.activeButton = null;
        TowerSkillButton.StopActiveButton();
        Ray ray;
        RaycastHit hit;
        Vector3 blockPosition = Vector3.zero;

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, 100f, 8192))
        {
            blockPosition = new Vector3(hit.point.x, hit.point.y, 0f);
        }
        // A drop below the first monster end position cancels the skill: the object is despawned
        // with no cooldown and no usage count.
        if (blockPosition.y < MyPath.monsterEndPosition[0].y)
        {
            PI.PoolManager.Despawn(gameObject);
            Global.activeObject = null;
            return;
        }

        if (proButtonScript != null)
        {
            proButtonScript.CoolBegin();
        }

        switch (towerID)
        {
            case 201:
                Global.instance.FireBall(blockPosition);
                break;

            case 202:
                // The point is raised by 0.2 before the grid lookup, and the cell found is passed
                // to Heroic.
                int index = PlaneGrid.AtWhichIndex(blockPosition + new Vector3(0, 0.2f, 0));
                Global.instance.Heroic(index, slowPer);
                break;

            case 203:
                // Nova and sheep use the position DragSkill last set, not the drop point found by
                // this raycast.
                Global.instance.NovaSkill(_transform.position, attackRange);
                break;

            case 204:
                Global.instance.BecomeSheep(_transform.position, attackRange);
                break;

            case 205:
                Global.instance.BombSheep(null);
                break;
        }

        SetSkillUser(towerID);

        Global.activeObject = null;
        PI.PoolManager.Despawn(gameObject);
    }

    /// <summary>
    /// Counts each use of a skill by its ID, adding the key with 0 on first use.
    /// </summary>
    void SetSkillUser(int id)
    {
        if (!Global.instance.skillUserDic.ContainsKey(id))
        {
            Global.instance.skillUserDic.Add(id, 0);
        }
        Global.instance.skillUserDic[id]++;
    }

    void TakeMoney()
    {
        // When the balance is too low the tower is despawned and the active object cleared; Place
        // relies on this and returns early.
        if (Data.gear < towerGold + Global.towerGoldAddition)
        {
            Global.activeObject = null;
            PI.PoolManager.Despawn(gameObject);
            return;
        }
        else
        {
            Player.instance.SetGear(-(towerGold + Global.towerGoldAddition));
        }
    }



    //Drag
    public void DragMove()
    {
        Ray ray;
        RaycastHit hit;
        Vector3 blockPosition = Vector3.zero;

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, 100f, 8192))
        {
            // The offset shifts the tower above the hit point while dragging; click mode uses the
            // hit point as is.
            float _dragOffsetY = (isClickMode ? 0f : Global.dragOffsetY);
            blockPosition = new Vector3(hit.point.x, hit.point.y + _dragOffsetY, -0.2f);
        }

        _transform.position = blockPosition;


        // Index 0 is treated as "no cell": curIndex stays 0 and the tip is not moved, so the next
        // real cell always counts as a change.
        int previous = curIndex;
        curIndex = PlaneGrid.AtWhichIndex(blockPosition);
        if (curIndex == 0)
        {
            return;
        }
        // The tip is moved only when the pointer enters a different cell.
        if (previous == curIndex)
        {
            return;
        }

        if (Global.positionTip != null)
        {
            Global.positionTip.transform.position = PlaneGrid.gridPos[curIndex];
            if (Global.positionTip.IsHidden())
            {
                (Global.positionTip as SpriteBase).Hide(false);
            }
        }
    }
     
    /// <summary>
    /// Returns null when nothing is inside attackRange, otherwise a list of living targets this
    /// tower may hit, sorted by distance left to the end of the path, with
    /// Global.instance.activeMonster moved to the front when it is in range.
    /// </summary>
    List<MonsterOneSpawnCount> FindMonsterAndSort()
    { 
        GameObject checkGo = null;
        MonsterOneSpawnCount mosc = null;
        MonsterOneSpawnCount markMOSC = null;
        MonsterOne checkMScript;
        MonsterOne curNormalM = null;
        List<MonsterOneSpawnCount> mList = new List<MonsterOneSpawnCount>();
        float checkRange = attackRange;
        Collider[] hitColliders = Physics.OverlapSphere(_transform.position, checkRange, (int)Global.attackMonsterLayer);
        if (hitColliders.Length == 0)
        {
            return null;
        }

        if (Global.instance.activeMonster != null)
        {
            curNormalM = Global.instance.activeMonster.GetComponent<MonsterOne>();
        }

        foreach (Collider c in hitColliders)
        {
            // Colliders are expected on a child of the monster, so the parent holds the MonsterOne
            // script.
            if (c.transform.parent == null)
            {
                continue;
            }
            checkGo = c.transform.parent.gameObject;
            if (checkGo.activeInHierarchy == false)
            {
                continue;
            }

            if (checkGo.layer == 9)
            {
                continue;
            }
            checkMScript = checkGo.GetComponent<MonsterOne>();
            if (checkMScript.isDie || checkMScript.isShiFa)
            {
                continue;
            }

            // Towers 21, 22, 23, 25 and 27 skip monsters marked isSky.
            if (towerID == 21 || towerID == 22 || towerID == 23 || towerID == 25 || towerID == 27)
            {
                if (checkMScript.isSky)
                {
                    continue;
                }
            }

            // Monsters whose predicted position preTime ahead lies outside range are left out, so
            // shots are not wasted on targets about to leave.
            if (CheckOutSide(checkMScript))
            {
                continue;
            }
            mosc = new MonsterOneSpawnCount();
            mosc.mo = checkMScript;
            mosc.spawnCount = checkMScript.spawnCount;
            // For example, pathLength 20 with curPerc 0.75 gives 5 units left, which sorts ahead
            // of a monster with 8 left.
            mosc.distanceFromEnd = checkMScript.pathLength * (1f - checkMScript.curPerc);//distance from monster to endpoint
            mList.Add(mosc);

            if (curNormalM == checkMScript)
            {
                markMOSC = mosc;
            }
        }

        // Ascending order puts the monster with the least path left first.
        mList.Sort(CompareByFScore);
        if (markMOSC != null)
        {
            mList.Remove(markMOSC);
            mList.Insert(0, markMOSC);
        }
        return mList;
    }

    int CompareByFScore(MonsterOneSpawnCount mosc1, MonsterOneSpawnCount mosc2)
    {
        return mosc1.distanceFromEnd.CompareTo(mosc2.distanceFromEnd);
    }

    /// <summary>
    /// Copies the pairs into a list sorted by ascending value; a null dictionary gives an empty
    /// list.
    /// </summary>
    List<KeyValuePair<MonsterOne, int>> SortByValue(Dictionary<MonsterOne, int> dict)
    { 
        List<KeyValuePair<MonsterOne, int>> list = new List<KeyValuePair<MonsterOne, int>>();
        if (dict != null)
        {
            list.AddRange(dict);
            list.Sort(delegate(KeyValuePair<MonsterOne, int> kvp1, KeyValuePair<MonsterOne, int> kvp2)
            {
                return kvp1.Value - kvp2.Value;
            });
        }
        return list;
    }

    bool CheckOutSide(MonsterOne mScript)
    {
        // Measures range against where the monster will be after preTime, not where it is now.
        Vector3 nextP = mScript.GetNextPosition(preTime);
        float dis = Vector3.Distance(_transform.position, nextP);
        if (dis > attackRange)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns cell positions along the target's path, starting at the cell of endPt and walking
    /// back up to cnt cells, so at most cnt + 1 positions. For pos 5 and cnt 3 it visits 5, 4, 3
    /// and 2, stopping early at a -1 entry. Off-grid points give just endPt, and a missing path or
    /// cell gives an empty list.
    /// </summary>
    List<Vector3> GetBoomPositions(int cnt, MonsterOne targetScript, Vector3 endPt)
    {
        List<Vector3> poss = new List<Vector3>();
        int index = PlaneGrid.AtWhichIndex(endPt);
        if (index == 0)
        {
            poss.Add(endPt);
            return poss;
        }

        if (targetScript != null)
        {
            // The path list is looked up by the first two characters of the monster's path name.
            string key = targetScript.pathname.Substring(0, 2);
            List<int> list = new List<int>();
            if (PlaneGrid.freePathDic.TryGetValue(key, out list))
            {
                if (list.Contains(index))
                {
                    int pos = list.IndexOf(index);
                    int tmpPos = pos - cnt;
                    tmpPos = tmpPos < 0 ? 0 : tmpPos;
                    for (int i = pos; i >= tmpPos; i--)
                    {
                        if (list[i] == -1)
                        {
                            break;
                        }
                        poss.Add(PlaneGrid.gridPos[list[i]]);
                    }
                }
            }
        }
        else
        {
            poss.Add(PlaneGrid.gridPos[index]);
        }

        return poss;
    }



    public void SetFireDirection(Vector3 _targetPos)
    {
        // IDs 31 to 37, 21, 25 and 27 never flip; they always use unmirrored fire points.
        if ( (towerID >= 31 && towerID <= 37)
			|| (towerID == 21 || towerID == 25 || towerID == 27)
			)
        {
            SetFirePoint(1); 
            return;
        }

        // A target to the left keeps the sprite's normal scale, and a target to the right mirrors
        // it on x and mirrors the fire points to match.
        if (_transform.position.x >= _targetPos.x)
        { 
            animSprite.transform.localScale = new Vector3(1, 1, 1);
            SetFirePoint(1);
        }
        else
        {
            animSprite.transform.localScale = new Vector3(-1, 1, 1);
            SetFirePoint(-1);
        }
    }

    /// <summary>
    /// Uses trFirePoint as a scratch transform to turn each local offset into a world position,
    /// mirroring x when dir is not 1. Afterwards it resets trFirePoint to the first offset.
    /// </summary>
    void SetFirePoint(int dir)
    {
        int _len = vecFirePoint.Length;
        firePoint = new Vector3[_len];
        for (int i = 0; i < _len; i++)
        {
            if (dir == 1)
            {
                trFirePoint.localPosition = new Vector3(vecFirePoint[i].x, vecFirePoint[i].y, vecFirePoint[i].z);
            }
            else
            {
                trFirePoint.localPosition = new Vector3(-vecFirePoint[i].x, vecFirePoint[i].y, vecFirePoint[i].z);
            }
            firePoint[i] = trFirePoint.position;

            // IDs 11 to 15 put projectiles at z 0.1, all others at -0.1, which sets their depth
            // against the tower sprites.
            if (towerID >= 11 && towerID <= 15)
            {
                firePoint[i].z = 0.1f;
            }
            else
            {
                firePoint[i].z = -0.1f;
            }
        }
        trFirePoint.localPosition = vecFirePoint[0];
    }

    public void ReadyAndPlayFireAnim(Vector3 targetPos)
    {
        SetFireDirection(targetPos);
        animSprite.StopAnim();
        animSprite.PlayAnim(name + "_Fire");
        // FireAnimComplete returns the sprite to its idle animation once the fire animation ends.
        animSprite.SetAnimCompleteDelegate(FireAnimComplete);
    }

    void FireAnimComplete(SpriteBase sb)
    {
        // Clearing the delegate first means it fires only for this one animation.
        sb.SetAnimCompleteDelegate(null);
        sb.PlayAnim(name);
    }

    public void Fire()
    {
        if (stopFire || gameObject.layer != 21 || gameObject.activeInHierarchy == false)
        {
            return;
        }

        // Searches for targets at most every 0.2 seconds; calls in between reuse the last sorted
        // list.
        if (Time.time > findMonsterTimer)
        {
            findMonsterTimer = Time.time + 0.2f;
            if (targetList != null)
            {
                targetList.Clear();
            }
            targetList = FindMonsterAndSort();
        }

        if (targetList == null)
        {
            return;
        }
        int num = targetList.Count;
        if (num == 0)
        {
            return;
        }

        // Laser towers 24 and 26 keep their current beam while its target is still in the list.
        // Otherwise the old beam is removed and a new target is chosen below.
        if (towerID == 24 || towerID == 26)
        {
            for (int i = 0; i < num; i++)
            {
                if (targetList[i].mo == laserTarget)
                {
                    return;
                }
            }
            if (laserProjectile != null)
            {
                laserProjectile.DestroySelf();
                laserProjectile = null;
                laserTarget = null;
            }
        }

        if (towerID == 35 || towerID == 37)
        {
            StartCoroutine(MagicTowerSpread());
            return;
        }

        if (towerID == 27)
        {
            StartCoroutine(CannonTower52(targetList[0]));
            return;
        }

        // A ProjectileNum of 0 counts as one shot; each shot aims at the next target in the list,
        // and shooting stops early when there are fewer targets than shots.
        int _ProjectileNum = ProjectileNum == 0 ? 1 : ProjectileNum;
        Vector3 targetPos = targetList[0].mo.GetNextPosition(preTime);
        // Also rebuilds firePoint, which the StartFire coroutines read after their delay.
        ReadyAndPlayFireAnim(targetPos);

        float wait = fireWaitTime;
        for (int i = 0; i < _ProjectileNum; i++)
        {
            if (num <= i)
            {
                return;
            }

            if (i != 0)
            {
                targetPos = targetList[i].mo.GetNextPosition(preTime);
            }

            if (towerID == 24 || towerID == 26)
            {
                laserTarget = targetList[i].mo;
            }

            // Tower 16 spaces its shots by a growing delay: with base wait f, the shots leave at
            // f, f + 0.08 and f + 0.24.
            if (towerID == 16)
            {
                wait += (float)i * 0.08f;
            }

            StartCoroutine(StartFire(wait, targetPos, targetList[i], i));
        }
    }

    IEnumerator MagicTowerSpread()
    {
        // Fires ProjectileNum bursts, or 3 when it is 0, spaced 0.6 seconds apart; each burst
        // plays the animation, waits 0.3 seconds, then launches a spread shot.
        int cnt = ProjectileNum == 0 ? 3 : ProjectileNum;
        for (int i = 0; i < cnt; i++)
        {
            ReadyAndPlayFireAnim(_transform.position);  
            yield return new WaitForSeconds(0.3f);
            StartCoroutine(StartFire(0f, Vector3.zero, null, i));
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Launches four shells 0.13 seconds apart: the first follows the monster, and the others hit
    /// the path cells from GetBoomPositions, falling back to the predicted point when there are
    /// fewer cells. It reads firePoint[0] to [3], so the tower needs at least four fire points.
    /// </summary>
    IEnumerator CannonTower52(MonsterOneSpawnCount mosc)
    { 
        Vector3 targetPos = mosc.mo.GetNextPosition(preTime);
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("cannon"));
        ReadyAndPlayFireAnim(targetPos);
        List<Vector3> poss = GetBoomPositions(3, mosc.mo, targetPos);
 
        GameObject projectile = null;
        for (int i = 0; i < 4; i++)
        {
            projectile = PI.PoolManager.Spawn("Projectile", firePoint[i]);
            projectile.name = "Projectile";
            Projectile projectileScript = projectile.GetComponent<Projectile>();
            // The first projectile after SpeedUp starts the timers that end the speed bonus, so
            // its length counts from the first shot, not from the skill call.
            if (isSpeedUping && !isSpeedUped)
            {
                isSpeedUped = true;
                StartCoroutine("ResumeSpeed", SkillSumProperty.Bloodlust);
                StartCoroutine("SkillOver", SkillSumProperty.Bloodlust);
            }

            MonsterOneSpawnCount tmpMosc = i == 0 ? mosc : null;
            Vector3 tmpTargetPos = targetPos;
            if (i != 0 && i - 1 < poss.Count)
            {
                tmpTargetPos = poss[i - 1];
            }

            // The upper bound is increased by one because the integer Random.Range excludes its
            // maximum, which makes attackForceU a possible damage value.
            int damage = UnityEngine.Random.Range(attackForceB, attackForceU + 1);
            projectileScript.SetTower(this, damage);

            projectileScript.SetTarget(tmpMosc, tmpTargetPos); 
            yield return new WaitForSeconds(0.13f);
        }
    }

    IEnumerator StartFire(float duration, Vector3 targetPos, MonsterOneSpawnCount target, int idx)
    {
        yield return new WaitForSeconds(duration);

        // Only one laser may be alive at a time: if one already exists when the delay ends, this
        // shot is dropped.
        if (towerID == 24 || towerID == 26)
        {
            if (laserProjectile != null)
            { 
                yield break;
            }
        }

        PlayFireSound();
        GameObject projectile = PI.PoolManager.Spawn("Projectile", firePoint[idx]); 
        projectile.name = "Projectile";
        Projectile projectileScript = projectile.GetComponent<Projectile>();
        if (isSpeedUping && !isSpeedUped)
        {
            isSpeedUped = true;
            StartCoroutine("ResumeSpeed", SkillSumProperty.Bloodlust);
            StartCoroutine("SkillOver", SkillSumProperty.Bloodlust);
        }

        if (towerID == 24 || towerID == 26)
        {
            laserProjectile = projectileScript;
        }

        int damage = UnityEngine.Random.Range(attackForceB, attackForceU + 1);
        projectileScript.SetTower(this, damage);

        // Spread and chain shots take targetList as it is when the delay ends, which may be a
        // newer search than the one Fire used.
        if (towerID == 35 || towerID == 37)//spark spread install
        {
            projectileScript.SetSpreadTarget(targetList);
        }
        else if (towerID == 34 || towerID == 36)//chain install
        {
            projectileScript.SetBranchTarget(targetList, targetPos);
        }
        else
        {
            projectileScript.SetTarget(target, targetPos);
        }
    }

    void PlayFireSound()
    {
        // IDs 24 and 26 are tested before the 21 to 27 range, so they use the magic sound; IDs in
        // no listed range play nothing.
        if (towerID == 24 || towerID == 26)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("magic"), 1);
        }
        else if (towerID >= 11 && towerID <= 17)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("arrow"), 0.2f);
        }
        else if (towerID >= 21 && towerID <= 27)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("cannon"));
        }
        else if (towerID >= 31 && towerID <= 33 || towerID == 34 || towerID == 36)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("Electricity"), 0.5f);
        }
        else if (towerID == 35 || towerID == 37)
        {
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("Electricity_35_37"), 0.6f);
        }
    }

    void FirePointAnimComplete(SpriteBase sb)
    {
        sb.SetAnimCompleteDelegate(null);
        sb.StopAnim();
        sb.Hide(true);
    }

    /// <summary>
    /// Sets depth from the bottom edge's height: z = (bottom y - topY) * 0.001, so a tower lower on
    /// screen gets a smaller z. For example, bottom y 2 with topY 5 gives -0.003.
    /// </summary>
    public void DrawLayerBaseY()
    {
        Vector3 pos = _transform.position;
        pos.z = (trBottomCenter.position.y - StaticFunctions.topY) * 0.001f;
        _transform.position = pos;
    }

    public void SetSpeedAndResume(float percent, float duration)
    {
        SetSpeed(percent);
        StartCoroutine(ResumeSpeed(duration));
    } 

    /// <summary>
    /// The base rate is stored once, with 0 meaning "not stored yet", and every call divides that
    /// base. The factors therefore do not stack: base 1.0 with percent 2 gives 0.5 however often it
    /// is called.
    /// </summary>
    public void SetSpeed(float percent)
    {
        if (orgRateOfFire == 0f)
        {
            orgRateOfFire = rateOfFire;
        }
        rateOfFire = orgRateOfFire/percent;
    }

    public bool IsStopFire()
    {
        return stopFire;
    }

    public void StopFire(float stopTime)
    {
        // Started by name, so StopCoroutine calls that use this name can reach it.
        StartCoroutine("StopFire_Routine", stopTime);
    }

    IEnumerator StopFire_Routine(float stopTime)
    {
        stopFire = true;
        yield return new WaitForSeconds(stopTime);
        stopFire = false;
    }

    /// <summary>
    /// Stores the current rate as the base, then scales it by (1 - per). For example, 1.0 with per
    /// 0.3 becomes 0.7, and ResumeSpeed brings it back to 1.0.
    /// </summary>
    void AddSpeed(float per)
    {
        orgRateOfFire = rateOfFire;
        rateOfFire *= (1 - per);
    }

    IEnumerator ResumeSpeed(float dua)
    {
        yield return new WaitForSeconds(dua);
        rateOfFire = orgRateOfFire;
    }

    void ResumeSpeed()
    {
        rateOfFire = orgRateOfFire;
    }

    public void AddAttack(float per)
    {
        if (isAddAttack)
        {
            return;
        }
        isAddAttack = true;

        orgAttackForceB = attackForceB;
        orgAttackForceU = attackForceU;

        // Both damage bounds are rounded up. For example, 10 with per 0.25 becomes 12.5 and then
        // 13.
        attackForceB = Mathf.CeilToInt(attackForceB * (1 + per));
        attackForceU = Mathf.CeilToInt(attackForceU * (1 + per));

        objAttackBuff = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0f, 0.6f, -0.0001f));
        objAttackBuff.name = "AEAddAttack";
        objAttackBuff.GetComponent<PackedSprite>().PlayAnim("Buf");
    }

    /// <summary>
    /// Restores the values saved by AddAttack and removes the buff effect when one exists.
    /// </summary>
    public void CancelAddAttack()
    {
        isAddAttack = false;

        attackForceB = orgAttackForceB;
        attackForceU = orgAttackForceU;

        if (objAttackBuff != null)
        {
            PI.PoolManager.Despawn(objAttackBuff);
            objAttackBuff = null;
        }
    }

    public void DestroySkill()
    {
        //Sell the tower
        Global.instance.SellTower(curIndex, this);
    }

    /// <summary>
    /// Ignored while a speed-up is active; it fires at once so the first shot starts the timers
    /// that end the skill.
    /// </summary>
    public void SpeedUp(float per)
    {
        if (isSpeedUping)
        {
            return;
        }
        attackRangeSprite.Hide(true);
        SkillLogo();
        isSpeedUping = true;
        isSpeedUped = false;
        AddSpeed(per);
        Fire();
    }

    void SkillLogo()
    {
        objSkillLogo = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(0f, 0.6f, -0.0001f));
        objSkillLogo.name = "AEHeroicEffect";
        objSkillLogo.transform.parent = _transform;
        objSkillLogo.GetComponent<ActionEffect>().HeroicEffect();
    }

    IEnumerator SkillOver(float dua)
    {
        yield return new WaitForSeconds(dua);
        isSpeedUping = false;
        isSpeedUped = false;

        if (objSkillLogo != null && objSkillLogo.activeInHierarchy)
        {
            objSkillLogo.transform.parent = null;
            PI.PoolManager.Despawn(objSkillLogo);
            objSkillLogo = null;
        } 
    }

    /****************HuoEMo***************/
    public void HuoEMo_Fire(int _fireTapCount, float duration)
    {
        // Only one burn can run at a time. The player must call FireTap _fireTapCount times before
        // duration ends to save the tower.
        if (isFiring)
        {
            return;
        } 
        isFiring = true;
        fireTapCount = _fireTapCount;

        StartCoroutine("HuoEMo_Fire_Routine", duration);
    }
    
    IEnumerator HuoEMo_Fire_Routine(float duration)
    {
        // The first three positions hold flame effects and the fourth holds the pulsing finger
        // effect.
        Vector3[] poss = new Vector3[]{ _transform.position + new Vector3(-0.15f, 0.1f, -0.0001f),
                                        _transform.position + new Vector3(0.15f, 0.1f, -0.0001f),
                                        _transform.position + new Vector3(0f, 0.4f, -0.0001f),
                                        _transform.position + new Vector3(0.2f, -0.15f, -0.01f)
        };
        psFireEffect = new PackedSprite[4];
        for (int i = 0; i < 3; i++)
        { 
            GameObject tmpObj = PI.PoolManager.Spawn("ActionEffect", poss[i]);
            tmpObj.name = "AEHuoEmoFire";
            psFireEffect[i] = tmpObj.GetComponent<ActionEffect>().sprite;
            psFireEffect[i].PlayAnim("TowerFire");
        }

        GameObject obj = PI.PoolManager.Spawn("ActionEffect", poss[3]);
        obj.name = "AEHuoEmoFinger";
        psFireEffect[3] = obj.GetComponent<ActionEffect>().sprite;
        psFireEffect[3].PlayAnim("Finger");
        iTween.ScaleTo(obj, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.15f, "easetype", "linear", "LoopType", "pingPong"));
        // Reaching the end of this wait means the taps did not come in time, so the effects are
        // removed and the tower is destroyed.
        yield return new WaitForSeconds(duration);

        for (int i = 0; i < 4; i++)
        { 
            iTween.Stop(psFireEffect[i].gameObject);
            PI.PoolManager.Despawn(psFireEffect[i].gameObject);
        }
        psFireEffect = null;

        Global.instance.DestroyTower(curIndex, gameObject, false); 
    }

    public void FireTap()
    {
        // When the count reaches zero during a burn, the routine is stopped before it can destroy
        // the tower, and its effects are despawned.
        fireTapCount --;
        if (isFiring && fireTapCount <= 0)
        {
            isFiring = false;
            StopCoroutine("HuoEMo_Fire_Routine");
            for (int i = 0; i < 4; i++)
            {
                iTween.Stop(psFireEffect[i].gameObject);
                PI.PoolManager.Despawn(psFireEffect[i].gameObject); 
            }
            psFireEffect = null;
        }
    } 

    /// <summary>
    /// Cleans up a burn that is still running, so no effects remain spawned after the tower is
    /// removed.
    /// </summary>
    public void FireOver_OnDisable()
    {
        if (isFiring && psFireEffect != null)
        {
            isFiring = false;
            StopCoroutine("HuoEMo_Fire_Routine");
            for (int i = 0; i < 4; i++)
            {
                iTween.Stop(psFireEffect[i].gameObject);
                PI.PoolManager.Despawn(psFireEffect[i].gameObject);
            }
            psFireEffect = null;
        }
    }
    /**************HuoEMo end*************/


    /**************Take In*************/
    public void DieDestoryTower(GameObject monster, float time)
    {
        StartCoroutine(DieDestroyTower_Routine(monster, time));
    }

    /// <summary>
    /// Slides and shrinks the tower into the monster over the given time, then destroys the tower
    /// at its cell.
    /// </summary>
    IEnumerator DieDestroyTower_Routine(GameObject monster, float time)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", monster.transform.position, "time", time,
                "delay", 0.05f, "easetype", "linear"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", time,
                "delay", 0.05f, "easetype", "linear"));

        yield return new WaitForSeconds(time);

        Global.instance.DestroyTower(curIndex, gameObject, false);
    }
    /**************Take In end*************/

    public void Poison(float duration)
    {
        // Each call moves the start time forward, so poisoning again makes the poison last longer;
        // a new routine starts only when no poison effect exists.
        posionStartTime = Time.realtimeSinceStartup;
        if (gameObject.activeInHierarchy && objPoison == null)
        {
            StartCoroutine("PoisonRoutine", duration);
        }
    }

    IEnumerator PoisonRoutine(float duration)
    {
        // Plays the poison explosion animation once, then keeps the looping poison animation for
        // at least duration.
        if (objPoison == null)
        {
            objPoison = PI.PoolManager.Spawn("ActionEffect", _transform.position + new Vector3(-0.02f, 0.3f, -0.1f));
            if (objPoison != null)
            {
                objPoison.name = "AETowerPoison";
                objPoison.transform.parent = _transform;
                yield return new WaitForSeconds(1f);

                PackedSprite ps = objPoison.GetComponent<PackedSprite>(); 
                if (ps != null)
                {
                    ps.PlayAnim("TowerPoisonExplosion");
                    yield return new WaitForSeconds(ps.GetCurAnim().GetLength());
                    ps.PlayAnim("TowerPoison");
                    yield return new WaitForSeconds(duration);
                } 
            } 
        }

        // Every 0.5 seconds, checks the real time passed since the latest Poison call. Once it
        // exceeds duration, the fire rate is restored to orgRateOfFire and the effect is removed.
        do
        {
            yield return new WaitForSeconds(0.5f);
            if (posionStartTime != 0f && objPoison != null)
            {
                if (objPoison.activeInHierarchy && (Time.realtimeSinceStartup - posionStartTime > duration))
                { 
                    ResumeSpeed();
                    objPoison.transform.parent = null;
                    PI.PoolManager.Despawn(objPoison);
                    objPoison = null; 
                    break;
                }
            }
        }
        while (Time.realtimeSinceStartup - posionStartTime < duration);
    }

    public void poisonParticleEffect(float duration)
    {
        if (gameObject.activeInHierarchy)
        {
            // Loads the particle effect from a resource path and attaches it to the tower so it
            // moves with it.
            string strpath = "Particle/DownEffectParticle";
            GameObject downAtkEffect = (GameObject)BaseAsset.Instantiate_mainAsset(strpath);
            if (downAtkEffect != null)
            {
                downAtkEffect.transform.parent = _transform;
                ParticleManager td = downAtkEffect.GetComponent<ParticleManager>();
                td.Play(_transform.position + new Vector3(0.05f, 0.25f, 0), duration, true);
            }
        }
    }

    public void SetClickMode(bool _isClickMode)
    {
        isClickMode = _isClickMode;
    }
}
