/*
 * Runs periodic consistency checks on player data and builds a JSON snapshot of the battle.
 * SetFraudCheck must be called before Start, which reads the flag only once. When checking is on,
 * a coroutine runs every 10 seconds. Once any check fails it keeps Time.timeScale at 0.2 for good,
 * since isFraud is never cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FraudCheckText : MonoBehaviour {
	static bool isCheckFraud = false;   //测试用，或者从后台获取此值
	bool isFraud;
	void Start () {
		if (isCheckFraud) {
			StartCoroutine(FraudCheckFunction());
		}
	}

	IEnumerator FraudCheckFunction() {
		while (true) {
			// || stops at the first failing check, so later checks are skipped in that pass.
			if(IsGunnerInfoFraud() || IsMachineFraud() || IsSkillInfoFraud()) {
				isFraud = true;
			}
			if (isFraud) {
				Time.timeScale = 0.2f;
			}
			yield return new WaitForSeconds(10);
		};
	}
	#region isFraud
	static bool IsMachineFraud() {
		if (MachineCheck(MechNet.currentMechInfo, MechNet.equipInfoArr)) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Flags a machine above its max level, or any equipment above its max level or of a kind other
	/// than BODY. Null entries are skipped.
	/// </summary>
	static bool MachineCheck(ObjInfo machineObjInfo , ObjInfo[] equipObjInfoArr) {
		if (machineObjInfo != null && machineObjInfo.lv > machineObjInfo.maxLevel) {
			return true; 
		}
		
		foreach (ObjInfo obj in equipObjInfoArr)
		{
			if (obj != null)
			{
				if (obj.lv > obj.maxLevel)
				{
					return true;
				}
			
				if (obj.kind != ObjKind.BODY)
				{
					return true;
				}
			}
		}
		return false;
	}

	static bool IsSkillInfoFraud() {
		foreach (var skillStrengLevel in Data.strengLevelInfo) {
			for (int k = 0; k < skillStrengLevel.Length; k++) {
				if (skillStrengLevel[k] > Data.playerCurLevel) {
					return true;
				}
			}
		}
		return false;
	}

	static bool IsGunnerInfoFraud() {
		int i = 0;
		foreach (var gunnerInfo in GunnerNet.gunnerInfoArr) {
			// Gunners must be stored in kind order: the entry at index i must have kind i.
			if ((int)gunnerInfo.kind != i) {
				return true;
			}

			foreach (var equipInfo in gunnerInfo.equipInfoArr) {
				if (equipInfo != null && equipInfo.lv > equipInfo.maxLv) {
					return true;
				}
			}
			i++;
		}
		return false;
	}
	#endregion
	public static MiniJSON2.JSON GetBattleInfoWithJson() {		
		MiniJSON2.JSON json = new MiniJSON2.JSON();

		json["MyMechInfo"] =  MechSumProperty.GetPropertyInfo(true);
		if(MechSumProperty.hasFriendMech)
		{
			json["FriendMechInfo"] =  MechSumProperty.GetPropertyInfo(false);
		}
		
		json["SkillInfo"] =  SkillSumProperty.sumProperty;

		for (int i = 0; i < GunnerNet.gunnerInfoArr.Length; i++) {
			// Keys are 1-based, so index 0 is written as Gunner1Info.
			string key = "Gunner" + (i + 1) + "Info";
			json[key] =GunnerNet.gunnerInfoArr[i].GetSumPropertyArr() ;
		}

		json["GearInfo"] = new int[]{Data.gear,Data.gearMax};
		json ["Hp"] = Player.instance.life;
		json ["Wave"] = Director.curWaveNum;

		if(StaticFunctions.JudgeChallenge())
		{
			json["Score"] =  ChallengeNet.monsterPoint;
		}
		
		List<int> towerIDList = new List<int>();
		foreach (KeyValuePair<int, GameObject> kvp in Global.placedTower)
		{
			// Every placed tower must carry an ArrowTower component.
			towerIDList.Add(kvp.Value.GetComponent<ArrowTower>().towerID);
		}
		json["TowerId"] = towerIDList.ToArray();
		
		
		List<int> skillUseList = new List<int>();
		// Skill use is flattened into [key, value, key, value, ...].
		foreach (KeyValuePair<int,int> kvp in Global.instance.skillUserDic) {
				skillUseList.Add(kvp.Key);
				skillUseList.Add(kvp.Value);
		}

		if(skillUseList!=null)
			json["SkillUse"] = skillUseList.ToArray();

		json ["Revive"] = Global.instance.resurrectionCount;
		return json;
	}
	
	public static void SetFraudCheck(int checkFraud)
	{
		// Only 1 turns checking on.
		isCheckFraud = checkFraud == 1 ? true : false;
	}
}
