/*
 * Runs two separate queues of on-screen hints. Monster tips appear as up to three Tip icons in
 * fixed slots down the left side. Further names wait in a list and move up as RemoveTip frees
 * slots, and the remaining icons slide into place. Unlock tips are JSON entries handled one at a
 * time: StartOneUnlockTip waits, then invokes the method the entry names, and CompleteOneUnlockTip
 * must be called to advance. Input is blocked from the first entry of a batch until the list is
 * empty, and each unlock box stops the game with time scale 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using PI;

using MiniJSON2;

public class TipManager : MonoBehaviour
{
	/// <summary>
	/// Tips now on screen, in slot order; AddTip keeps this at three or fewer.
	/// </summary>
	List<Tip> showedList = new List<Tip>();
	/// <summary>
	/// Monster names waiting for a free slot, taken first in, first out.
	/// </summary>
	List<string> allList = new List<string>();
	
	Vector3[] poss = new Vector3[3];
	
	public static TipManager instance;
	public Texture2D imageBackground;
	
	void Awake()
	{
		instance = this;
	}
	
	
	void Start()
	{
		float y = LevelPlane.isHellMode ? 1.7f : 1;
		// Slots sit 0.7 apart below the top-left corner, starting 1 unit down, or 1.7 in hell
		// mode. With leftTop at y 3 in normal mode they fall at y 2, 1.3 and 0.6.
		poss[0] = new Vector3(StaticFunctions.leftTop.x + 0.4f, StaticFunctions.leftTop.y - y , 1.5f); 
		poss[1] = new Vector3(StaticFunctions.leftTop.x + 0.4f, StaticFunctions.leftTop.y - y -0.7f , 1.5f); 
		poss[2] = new Vector3(StaticFunctions.leftTop.x + 0.4f, StaticFunctions.leftTop.y - y -1.4f , 1.5f); 
	}
	
    public List<JSON> unlockTipList = new List<JSON>();
    public void AddUnlockTip(JSON tip)
    {
        unlockTipList.Add(tip);
        // A coroutine starts on every add, but it quits at once while another entry is in
        // progress, so only the head of the list is ever shown.
        StartCoroutine(StartOneUnlockTip());
    }
    
    /// <summary>
    /// Set when an entry starts showing and cleared only by CompleteOneUnlockTip.
    /// </summary>
    bool isDealingUnlockTip = false;
    bool hasUseBeforeFunction = false;
    public void CompleteOneUnlockTip()
    {
        if (unlockTipList.Count == 0) return;
        
        // The head entry is the one just shown, so it is removed before the next starts. When the
        // list empties, input is given back and the flag reset, so the next batch again gets the
        // longer first delay.
        isDealingUnlockTip = false;
        unlockTipList.RemoveAt(0);
        if (unlockTipList.Count > 0) 
        {
            StartCoroutine(StartOneUnlockTip());
        }
        else
        {
            hasUseBeforeFunction = false;
            AfterShowTip();
        }
    }
    
    IEnumerator StartOneUnlockTip()
    {
        if (isDealingUnlockTip) yield break;
        
        isDealingUnlockTip = true;
        var interval = 1.5f;
        // Only the first entry of a batch blocks input and waits 2.5 seconds; later entries wait
        // 1.5.
        if (!hasUseBeforeFunction)
        {
            interval = 2.5f;
            hasUseBeforeFunction = true;
            BeforeShowTip();
        }
        yield return new WaitForSeconds(interval);
        var json = unlockTipList[0];
        var methodName = json.ToString("methodName");
        var para = json.ToString("para");
        // The entry's methodName must be a public method of this class that takes one string, such
        // as TowerUnlock or SkillUnlock, and para is passed as that string.
        GetType().GetMethod(methodName).Invoke(this, new object[]{para});
    }
    
    
    public void CombineTowerUnlock(string combine)
    {
		// Each unlock box is parented to this manager and placed in front at (0, 10, -1), and the
		// game is then stopped with time scale 0.
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().CombineTowerUnlock(combine, null);
		StaticFunctions.ChangeTimeScale(0);
    }
    
    public void CombineTowerUnlockWithAction(string combine, Action _action)
    {
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().CombineTowerUnlock(combine, _action);
		StaticFunctions.ChangeTimeScale(0);
    }

    public void TowerUnlock(string towerName)
    {
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().TowerUnlock(towerName);
		StaticFunctions.ChangeTimeScale(0);
    }
    
    public void SkillUnlock(string skillName)
    {
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().SkillUnlock(skillName, null);
		StaticFunctions.ChangeTimeScale(0);
    }
    
    public void PowerUnlock(string _name)
    {
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().PowerUnlock();
		StaticFunctions.ChangeTimeScale(0);
    }
    
	public void AddOpenTowerTip(string name)
	{
        GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
        // Unlike the unlock boxes, this one is parented to the UI button manager.
        go.transform.parent = UIButtonManager.ubm.transform;
		go.transform.localPosition = new Vector3(0, 10, -1);
		go.GetComponent<InfoBoxPlane>().AdvancedTower(name);
		StaticFunctions.ChangeTimeScale(0);
	}
	
	public void AddTip(string name)
	{
		// Once three tips are shown, new names wait in allList until RemoveTip frees a slot.
		if (showedList.Count == 3)
		{
			allList.Add(name);
			return;
		}
		else
		{
			AddToShowedList(name);
			return;
		}		
	}
	
	void AddToShowedList(string name)
	{
		GameObject go = PoolManager.Spawn("Tip", Vector3.zero);
		StaticFunctions.MyAddSprite(SMType.uiSM, go);
		go.transform.parent = transform;
		// The current count is the index of the first free slot, so it is read before the new tip
		// is added.
		go.transform.localPosition = poss[showedList.Count]; 
		Tip tip = go.GetComponent<Tip>();
		// Monster info is looked up under the name with a "1_" prefix; its tipAsBoss value picks
		// the boss or small look.
		var md =  Global.GetMonsterInfoByName("1_" + name);
		tip.MonsterTip(name, md.tipAsBoss); 		
		showedList.Add(tip);
	}
	
	public void RemoveTip(Tip tip)
	{
		showedList.Remove(tip);
		RePosition();

		// Waiting names fill freed slots in order until three are shown again or the queue is
		// empty.
		while (allList.Count!=0)
		{
			if (showedList.Count < 3)
			{
				AddToShowedList(allList[0]);
				allList.RemoveAt(0);
			}
			else
			{
				break;
			}
		}
	}
	
	public void RePosition()
	{
		for (int i = 0, count = showedList.Count; i < count; i++)
		{
			// ignoretimescale lets the slide run while Tip.ShowTip has set time scale to 0.
			iTween.MoveTo(showedList[i].gameObject, iTween.Hash("position", poss[i], "time", 0.3f, "isLocal", true,"ignoretimescale",true));
		}
	}
	
	void BeforeShowTip()
	{
		// Blocks touches on the UI and the game field while unlock tips are shown; AfterShowTip
		// undoes both.
		StaticFunctions.AddCollider(UIButtonManager.ubm.gameObject, -1);
		TouchManager.instance.canHit = false;
	}
	
	public void AfterShowTip()
	{
		StaticFunctions.RemoveCollider(UIButtonManager.ubm.gameObject);
		TouchManager.instance.canHit = true;
	}
}
