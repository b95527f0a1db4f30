/*
 * Tracks a movement speed derived from `orgSpeed` and a table of timed multipliers. `ChangeSpeed`
 * applies an element at once. Stacking elements multiply `curSpeed`. Among non-stacking ones, only
 * the largest speed-up and the smallest slow-down apply at a time, and a zero stops movement. Each
 * element stores `endPer` = 1/`startPer` to undo itself. The table is kept sorted by end time, so
 * `SpeedTableUpdate`, called repeatedly, removes at most one expired element per call from the
 * front and reverses its effect. Removing a stop rebuilds `curSpeed` from `orgSpeed` by replaying
 * the remaining elements in start order.
 */
using PI;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 不能隨意修改這裡檔案
/// speed 的數據存儲在這裡
/// </summary>
public class Speed
{

    // speeds = speeds * curSpeed
    // 關鍵在於curSpeed
    // speeds * per = curSpeed
    // speeds * ((((per * SEx) * SEx )* SEx)* ...)

    SpeedElement curSE;

    /// <summary>
    /// Sorted by `endTime` after each addition or extension, so index 0 is always the next to
    /// expire.
    /// </summary>
    List<SpeedElement> speedTable = new List<SpeedElement>();

    public float curSpeed = 1;
    public float orgSpeed = 1;

    public Speed() { }

    /// <summary>
    /// Drops all effects; both speeds become the new base.
    /// </summary>
    public void InitSpeed(float speed)
    {
        speedTable.Clear();

        curSpeed = orgSpeed = speed;
    }

    /// <summary>
    /// 識別 per 和是否疊加 相同則延長結束時間
    /// </summary>
    bool UpdateSameElement(float per, bool isSuperPosition, float sustainedTime)
    {
        for (int i = 0, cnt = speedTable.Count; i < cnt; i++)
        {
            // Exact float comparison: only an identical multiplier counts as the same effect. The
            // end time only ever moves later; a shorter new duration changes nothing.
            if (per == speedTable[i].startPer && speedTable[i].isSuperPosition == isSuperPosition)
            {
                float endTime = Time.time + sustainedTime;
                if (endTime > speedTable[i].endTime)
                {
                    speedTable[i].endTime = endTime;
                    speedTable.Sort(CompareByEndTime);
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 改變速度
    /// </summary>
    /// <param name="per">乘以比例</param>
    /// <param name="sustained_time">持續時間</param>
    /// <param name="is_super_position">是否疊加</param>
    public void ChangeSpeed(float per, float sustainedTime, bool isSuperPosition = false)
    {
		// Only non-stacking, finite effects are merged with an existing match. Stacking effects
		// and `float.MaxValue` durations always add a new element.
		if (!isSuperPosition && sustainedTime != float.MaxValue && UpdateSameElement(per, isSuperPosition, sustainedTime)) {
			return;
		}

        SpeedElement addSE = new SpeedElement();
        addSE.startPer = per;
        addSE.sustainedTime = sustainedTime;
        addSE.startTime = Time.time;
        addSE.endTime = Time.time + sustainedTime;

        // A zero multiplier is a stop; its `endPer` is 0 instead of an undefined 1/0.
        addSE.isStop = per == 0 ? true : false;
        addSE.isSuperPosition = isSuperPosition;

        if(addSE.isStop)
            addSE.endPer = 0;
        else
            addSE.endPer = 1 / addSE.startPer;

        AddElement(addSE);
    }

    public void Stop()
    {
        // With `float.MaxValue` duration, the end time never passes, so only `Resume` removes this
        // stop.
        ChangeSpeed(0, float.MaxValue);
    }

    public void Resume(float per = 0)
    {
        // Removes the first endless element with the given multiplier, by default a stop.
        // `RemoveStop` then recomputes `curSpeed` from scratch.
        SpeedElement se = FindInfinitySpeedElement(per);

        if (se != null)
            speedTable.Remove(se);

        RemoveStop();
    }

    void AddElement(SpeedElement addSE)
    {
        // A multiplier of exactly 1 or below 0 falls into no branch: it is stored but never
        // changes `curSpeed`.
        if (addSE.startPer > 1)
        {
            AddSpeedUp(addSE);
        }

        if (addSE.startPer < 1 && addSE.startPer > 0)
        {
            AddSpeedDown(addSE);
        }

        if (addSE.isStop)
        {
            AddStop(addSE);
        }

        speedTable.Add(addSE);
        speedTable.Sort(CompareByEndTime);
    }

    void AddSpeedUp(SpeedElement addSE)
    {
        if (addSE.isSuperPosition)
        {
            curSpeed *= addSE.startPer;

            return;
        }

        // The search runs before the new element is added, so it finds the current winner.
        // Example: orgSpeed 2 with a 1.5 boost gives 3. Adding 2.0 undoes 1.5 (×0.667 gives 2) and
        // applies 2 (gives 4). A smaller boost is stored without changing speed.
        SpeedElement maxSpeedSE = FindMaxSpeedElement();

        if (maxSpeedSE != null)
        {
            if (addSE.startPer > maxSpeedSE.startPer)
            {
                curSpeed *= maxSpeedSE.endPer;
                curSpeed *= addSE.startPer;
            }
        }
        else
        {
            curSpeed *= addSE.startPer;
        }

    }

    void AddSpeedDown(SpeedElement addSE)
    {
        if (addSE.isSuperPosition)
        {
            curSpeed *= addSE.startPer;

            return;
        }

        // Mirrors `AddSpeedUp`. Speed 1 under a 0.5 slow, then a 0.25 slow: ×2 gives 2, ×0.25
        // gives 0.5. The 0.5 element is kept for later.
        SpeedElement minSpeedSE = FindMinSpeedElement();

        if (minSpeedSE != null)
        {
            if (addSE.startPer < minSpeedSE.startPer)
            {
                curSpeed *= minSpeedSE.endPer;
                curSpeed *= addSE.startPer;
            }
        }
        else
        {
            curSpeed *= addSE.startPer;
        }
    }

    void AddStop(SpeedElement addSE)
    {
        curSpeed = 0;
    }

    public void SpeedTableUpdate()
    {
        // 通过定时检查 CurSE.EndTime 来决定当前的curSE是否失效
        // 失效移除 然后做一次最快的se和最慢se的区分 改变当前的curSE

        if (speedTable.Count == 0) return;

        float time = Time.time;

        if (time > speedTable[0].endTime)
        {
            // curSE 为失效SE
            curSE = speedTable[0];

            // The expired element is already out of the table before the Find methods search for
            // the next winner.
            speedTable.RemoveAt(0);

            if (curSE.isStop == true)
            {
                RemoveStop();
                return;
            }

            if (curSE.startPer > 1)
            {
                RemoveSpeedUp();

                return;
            }

            if (curSE.startPer < 1)
            {
                RemoveSpeedDown();

                return;
            }
        }

    }

    void RemoveStop() // 在Update重新計算公式
    {
        curSpeed = orgSpeed;

        speedTable.Sort(CompareByStartTime);

        // Copies the table before clearing it because `AddElement` refills `speedTable` during the
        // loop. Replaying a remaining stop sets speed back to 0.
        List<SpeedElement> cp = new List<SpeedElement>(speedTable.ToArray());

        speedTable.Clear();

        foreach (SpeedElement se in cp)
        {
            AddElement(se);
        }
    }

    void RemoveSpeedUp()
    {
        if (curSE.isSuperPosition)
        {
            curSpeed *= curSE.endPer;

            return;
        }

        SpeedElement maxSE = FindMaxSpeedElement();
        if (maxSE != null)
        {
            // Only an expiring winner changes speed. Example at 4 with 2.0 expiring and 1.5 left:
            // ×0.5 gives 2, ×1.5 gives 3. If 1.5 expires first, 2.0 still wins and speed stays.
            if (curSE.startPer > maxSE.startPer)
            {
                curSpeed = curSpeed * curSE.endPer;
                curSpeed *= maxSE.startPer;

            }
        }
        else
        {
            curSpeed = curSpeed * curSE.endPer;
        }

    }

    void RemoveSpeedDown()
    {
        if (curSE.isSuperPosition)
        {
            curSpeed = curSpeed * curSE.endPer;

            return;
        }

        SpeedElement minSE = FindMinSpeedElement();
        if (minSE != null)
        {
            // Continuing the `AddSpeedDown` example: when 0.5 expires first, 0.25 still wins and
            // speed stays at 0.5. When 0.25 later expires with nothing left, ×4 gives 2.
            if (curSE.startPer < minSE.startPer)
            {
                curSpeed = curSpeed * curSE.endPer;
                curSpeed *= minSE.startPer;

            }
        }
        else
        {
            curSpeed = curSpeed * curSE.endPer;
        }
    }

    SpeedElement FindInfinitySpeedElement(float per = 0)
    {
        SpeedElement se = null;

        for (int i = 0, cnt = speedTable.Count; i < cnt; i++)
        {
            if (speedTable[i].startPer == per && speedTable[i].sustainedTime == float.MaxValue)
            {
                se = speedTable[i];
                break;
            }
        }

        return se;
    }

    SpeedElement FindMaxSpeedElement()
    {
        // A= 跟著最快
        // B= 跟著最快 = A (用EndPer * A)
        // C= 跟著最快 = A (用EndPer * A)
        // 不可能影響到已移除的 E
        float maxSpeed = 1;
        SpeedElement maxSE = null;

        for (int i = 0, cnt = speedTable.Count; i < cnt; i++)
        {
            if (speedTable[i].isSuperPosition)
                continue;

            if (speedTable[i].startPer > maxSpeed)
            {
                maxSpeed = speedTable[i].startPer;
                maxSE = speedTable[i];
            }
        }

        return maxSE;
    }

    SpeedElement FindMinSpeedElement()
    {
        // Starting at 1 means only multipliers below 1 qualify, including a stop at 0.
        float minSpeed = 1;
        SpeedElement minSE = null;

        for (int i = 0, cnt = speedTable.Count; i < cnt; i++)
        {
            if (speedTable[i].isSuperPosition) // 是疊加技能
                continue;

            if (speedTable[i].startPer < minSpeed)
            {
                minSpeed = speedTable[i].startPer;
                minSE = speedTable[i];
            }
        }

        return minSE;
    }

    int CompareByStartTime(SpeedElement se1, SpeedElement se2)
    {
        return se1.startTime.CompareTo(se2.startTime);
    }

    int CompareByEndTime(SpeedElement se1, SpeedElement se2)
    {
        return se1.endTime.CompareTo(se2.endTime);
    }
}

public class SpeedElement
{
    public float startPer;
    public float endPer;
    public float sustainedTime;
    public float startTime;
    public float endTime;

    public bool isStop;
    public bool isSuperPosition;
}
