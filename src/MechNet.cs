/*
 * Keeps the player's mech bag and two loadouts in static fields; each loadout is a mech plus three
 * equipment slots. ResolveMechInfo rebuilds this state from server JSON, and every other method
 * expects it to have run first. Each request method packs ObjInfo values as flat id/exp int pairs
 * into a Hashtable and queues a network Task. The matching _CallBack parses the reply, then
 * updates objInfoList, the slot fields, Data and the mission counters. The equipLast* and
 * currentLast* fields hold the last confirmed loadout so a failed change can be rolled back, while
 * MechSumProperty and MechInfo hold the summed stats and the config tables that ObjInfo reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON2;

public class MechNet
{
	/// <summary>
	/// Every owned object, including the ones sitting in loadout slots; entries are removed by
	/// reference, so the same ObjInfo instance must be used when adding and removing.
	/// </summary>
	public static List<ObjInfo> objInfoList;
	
	public static ObjInfo currentMechInfo;
	public static ObjInfo currentMech2Info;
	/// <summary>
	/// Target of the strengthen and evolve requests; it is compared by reference against the
	/// loadout fields to work out the request's Type.
	/// </summary>
	public static ObjInfo currentStrengObjInfo;
		
	/// <summary>
	/// Snapshot of the confirmed loadout; ChangeObj_CallBack copies the current fields here on
	/// success and copies them back on failure.
	/// </summary>
	public static ObjInfo currentLastMechInfo;
	public static ObjInfo currentLastMech2Info;
		
	/// <summary>
	/// Set by SetNewObj to the newly created object after an evolution, since that path clears
	/// currentStrengObjInfo.
	/// </summary>
	public static ObjInfo evoltuionAfterObj;
	
	/// <summary>
	/// Loadout 0's three equipment slots, where null means an empty slot; index i is also the slot
	/// sent at position i by ChangeObj.
	/// </summary>
	public static ObjInfo[] equipInfoArr;
	public static ObjInfo[] equipInfo2Arr;
	/// <summary>
	/// 保存之前的装备，因为换装失败没办法拿到最新的装备数据，需要换装失败后替换回来
	/// </summary>
	public static ObjInfo[] equipLastInfoArr;
	/// <summary>
	/// Rollback copy of equipInfo2Arr, kept the same way as equipLastInfoArr.
	/// </summary>
	public static ObjInfo[] equipLast2InfoArr;
	
	/// <summary>
	/// Material slots for strengthening (five) and evolving (two); SetNewObj maps each non-null
	/// index to an on-screen position and then clears it.
	/// </summary>
	public static ObjInfo[] strengInfoArr;
	public static ObjInfo[] evolutionInfoArr;
	public static ObjInfo[] sellInfoArr;
	
	/// <summary>
	/// Returns without touching any state while MachinePlane.self is non-null; the MECH_NOT_EXIST
	/// path in StrengObj_CallBack calls CloseThisPlane on it before calling this method.
	/// </summary>
	public static void ResolveMechInfo(JSON js)
	{
        if(MachinePlane.self != null)   return;
		
		// The list and arrays must be allocated before AddObjList and SetMachineInfo run, because
		// both append to objInfoList and write into the slot arrays.
		objInfoList = new List<ObjInfo>();
		evoltuionAfterObj = null;
		
		currentLastMechInfo = null;
		currentStrengObjInfo = null;
		currentMech2Info = null;
		currentMechInfo = null;
		
		strengInfoArr = new ObjInfo[5];
		evolutionInfoArr = new ObjInfo[2];
		equipInfoArr = new ObjInfo[3];
		equipInfo2Arr = new ObjInfo[3];
		
		equipLastInfoArr = new ObjInfo[3];
		equipLast2InfoArr = new ObjInfo[3];
		
		// Mech_bag is a flat id/exp pair array; AddObjList drops entries whose id is exactly 4000.
		AddObjList(js.ToArray<int>("Mech_bag"));
		
		SetMachineInfo(js.ToArray<int>("Mech"), 0);
		SetMachineInfo(js.ToArray<int>("Mech2"), 1);
		
		// Only loadout 0 (currentMechInfo plus equipInfoArr) feeds the summed stats here.
		ComputeCurrentMechProperty();
	}
	
	/// <summary>
	/// Reads id/exp pairs: the first pair becomes the loadout's mech and each later pair fills the
	/// next equipment slot. Example: [a,10,b,20,c,30] gives mech (a,10), slot0 (b,20), slot1
	/// (c,30), and slot2 stays null. An unpaired trailing id is ignored. Because the slot arrays
	/// hold three entries, at most four pairs are expected.
	/// </summary>
	static void SetMachineInfo(int[] mechJsInfoArr, int machineIndex) {
		int id = 0;
		int equipIndex = 0;
		for (int i = 0; i < mechJsInfoArr.Length; i++) {
			if (i % 2 == 0) {
				id = mechJsInfoArr[i];
				continue;
			} else {
				ObjInfo mechInfo = new ObjInfo(id, mechJsInfoArr[i]);
				if (i == 1) {
					if (machineIndex == 0) {
						// The same instance goes into the current and rollback fields, so a later
						// rollback restores references and not copies.
						currentMechInfo = currentLastMechInfo = mechInfo;
					} else {
						currentMech2Info = currentLastMech2Info = mechInfo;
					}
				} else {
					if (machineIndex == 0) {
						equipInfoArr[equipIndex] = equipLastInfoArr[equipIndex] = mechInfo;
					} else {
						equipInfo2Arr[equipIndex] = equipLast2InfoArr[equipIndex] = mechInfo;
					}
					equipIndex ++;
				}
				
				// Slot objects are also listed in objInfoList, so bag views include equipped
				// items.
				objInfoList.Add(mechInfo);
			}
		}	
	}
	
	/// <summary>
	/// 换出战机器并且装备后
	/// </summary>
	public static void ComputeCurrentMechProperty()
	{
		// Reads currentMechInfo.id and lv, so a mech must be set. Each non-null slot's stats are
		// passed to AddSumProperty along with the mech's array, and that array is then stored as
		// loadout 0's stats.
		float[] mechSumPropertyArr = MachinePlane.GetSumProperty(currentMechInfo.id, currentMechInfo.lv);
		for (int i = 0; i < equipInfoArr.Length; i++) {
			ObjInfo equipInfo = equipInfoArr[i];
			if (equipInfo != null) {
				float[] equipSumPropertyArr = MachinePlane.GetSumProperty(equipInfo.id, equipInfo.lv);
				MachinePlane.AddSumProperty(mechSumPropertyArr, equipSumPropertyArr);
			}
		}
		
		MechSumProperty.SetProperty(currentMechInfo.id, mechSumPropertyArr , true);
	}
	
	/// <summary>
	/// Returns 1 when the target is loadout 0's mech or one of its slots, 2 for loadout 1, and 0
	/// when it sits in neither, i.e. in the bag. Both slot loops run, so an object found in both
	/// arrays yields 2.
	/// </summary>
	static int StrengObjHasEquip()
	{
		int type = 0;

		if(currentStrengObjInfo == currentMechInfo)
		{
			type = 1;	
		}
		else if(currentStrengObjInfo == currentMech2Info)
		{
			type = 2;	
		}
		else
		{
			for (int i = 0; i < equipInfoArr.Length; i++) {
				if (equipInfoArr[i] == currentStrengObjInfo) {
					type = 1;
					break;
				}
			}
			for (int i = 0; i < equipInfo2Arr.Length; i++) {
				if (equipInfo2Arr[i] == currentStrengObjInfo) {
					type = 2;
					break;
				}
			}
		}
		
		return type;
	}
	
	/// <summary>
	/// 强化机器人
	/// </summary>
	public static void StrengObj()
	{
		Debug.Log("start = " + objInfoList.Count);
		
		// The "StrengObj" key disables touch until StrengObj_CallBack re-enables it with the same
		// key.
		PlaneManager.SetTouch("StrengObj",false);
        Hashtable ht = new Hashtable();

        // ToIntArr skips nulls, so empty material slots are left out of Mat and only filled ones
        // are sent as id/exp pairs.
        ht.Add("Id", ObjInfo.ToIntArr(currentStrengObjInfo));
        ht.Add("Mat", ObjInfo.ToIntArr(strengInfoArr));
        ht.Add("Type", StrengObjHasEquip());

        Task task = new Task(4, 0, ht, "v1/mech/strengthen_mech&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void StrengObj_CallBack(string ret)
	{
		Debug.Log("StrengObj_CallBack:" + ret);
		
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(resultInfo)) {
			switch (resultInfo) {
			case ResultInfo.SUCCEED:
				// Kept because SetNewObj overwrites currentStrengObjInfo with the new object,
				// while StrengUpFinish needs the object as it was before strengthening.
				ObjInfo oldStrengInfo = currentStrengObjInfo;
				// Passing false leaves the strengthened object selected as the new
				// currentStrengObjInfo.
				Vector3[] moveToArr = SetNewObj(strengInfoArr,js,false);
				
				//如果有Gold金钱更新
				Data.gold = js.ToInt("Gold");
	            Data.fightPower = js.ToInt("Fight");
	            // moveToArr has one entry per consumed material; that count is also added to
	            // paramsArr[11], so three materials add 3.
	            MachinePlane.StrengUpFinish(oldStrengInfo,moveToArr);
				
				//强化任务计数器
				MissionNet.paramsArr[11] += moveToArr.Length;
				//子任务强化一次机器计数加一
				MissionNet.paramsArr[17] ++;
						
				MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));

				break;
				
			case ResultInfo.MECH_NOT_EXIST:
				//战机不存在，刷新机甲背包数据(此方法 仅存在一次，无需判断)
				if (MachinePlane.self != null)
				{
					((MachinePlane)MachinePlane.self).CloseThisPlane();
				}
				// On MECH_NOT_EXIST the reply is read as a full mech snapshot (Mech_bag, Mech,
				// Mech2) and the local state is rebuilt from it.
				ResolveMechInfo(js);
				break;
			}
		}
		
		// Runs for every result, including errors reported by HasErrorPlane, so input never stays
		// locked after a reply.
		PlaneManager.SetTouch("StrengObj",true);
	}
	
	/// <summary>
	/// 进化机器人
	/// </summary>
	public static void EvolutionObj()
	{
		// Uses the global isCanTouch flag instead of a keyed SetTouch; EvolutionObj_CallBack
		// restores it.
		PlaneManager.isCanTouch = false;
		
		Hashtable ht = new Hashtable();

        ht.Add("Id", ObjInfo.ToIntArr(currentStrengObjInfo));
        ht.Add("Mat", ObjInfo.ToIntArr(evolutionInfoArr));
        ht.Add("Type", StrengObjHasEquip());
		
		Task task = new Task(4,1,ht,"v1/mech/evolve_mech&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void EvolutionObj_CallBack(string ret)
	{
		Debug.Log("EvolutionObj_CallBack:" + ret);
		
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(resultInfo)) {
			switch (resultInfo) {
			case ResultInfo.SUCCEED:
				// Passing true moves the result into evoltuionAfterObj and clears
				// currentStrengObjInfo, so a further upgrade needs a new target.
				Vector3[] moveToArr = SetNewObj(evolutionInfoArr,js,true);
				
				//如果有Gold金钱更新
				if (js.fields.ContainsKey("Gold")) {
	                Data.gold = js.ToInt("Gold");
				}
	            Data.fightPower = js.ToInt("Fight");
				MachinePlane.EvolutionUpFinish(moveToArr);
				
				MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
				break;
			}
		}
			
		PlaneManager.isCanTouch = true;
	}
	
	/// <summary>
	/// Builds the result object from the reply's "Id" pair [id, exp] and swaps it into whichever
	/// loadout field held the target, so the UI shows it in place. For a bag target neither loadout
	/// holds it, so only objInfoList changes. StrengObjHasEquip must be called before
	/// currentStrengObjInfo is reassigned at the end, because it compares against the old target.
	/// </summary>
	static Vector3[] SetNewObj(ObjInfo[] objInfoArr, JSON js, bool isEvolution)
	{
		List<Vector3> moveToArr = new List<Vector3>();
		
		int[] newObjIdArr = js.ToArray<int>("Id");
		ObjInfo newObj = new ObjInfo(newObjIdArr[0],newObjIdArr[1]);
		objInfoList.Add(newObj);
		//更改数据引用值的Id，这样就能在显示中改变被强化对象的属性
		if(StrengObjHasEquip() == 1)
		{
			if(currentMechInfo == currentStrengObjInfo)
			{
				currentMechInfo = newObj;
			}
			else
			{
				for (int i = 0; i < equipInfoArr.Length; i++) 
				{
					if(equipInfoArr[i] == currentStrengObjInfo)
					{
						equipInfoArr[i] = newObj;
						break;
					}
				}
			}
		}
		else
		{
			if(currentMech2Info == currentStrengObjInfo)
			{
				currentMech2Info = newObj;
			}
			else
			{
				for (int i = 0; i < equipInfo2Arr.Length; i++) 
				{
					if(equipInfo2Arr[i] == currentStrengObjInfo)
					{
						equipInfo2Arr[i] = newObj;
						break;
					}
				}
			}
		}
		
		for (int i = 0; i < objInfoArr.Length; i++)
		{
			if(objInfoArr[i] != null)
			{
				// Collects slot i's screen position, nudged -0.1 on z, for each consumed material.
				// With materials in slots 0 and 3 it returns two positions.
				moveToArr.Add(MachinePlane.GetEquipPos(i) + new Vector3(0,0,-0.1f));
				objInfoList.Remove(objInfoArr[i]);
				// Clearing the slot means the next request starts with empty material slots.
				objInfoArr[i] = null;
			}
		}
		// The old target is dropped after newObj was already added, so the list swaps one object
		// for the other.
		objInfoList.Remove(currentStrengObjInfo);
		
		if (isEvolution) {
			evoltuionAfterObj = newObj;
			currentStrengObjInfo = null;
		}
		else {
			currentStrengObjInfo = newObj;
		}
		
		return moveToArr.ToArray();
	}
	
	/// <summary>
	/// 更换出只机器
	/// </summary>
	public static void ChangeObj()
	{
		// The selected loadout's fields are sent as they stand; ChangeObj_CallBack either commits
		// them as the new baseline or restores the saved ones.
		PlaneManager.SetTouch("ChangeObj",false);
		
		Hashtable ht = new Hashtable();
		
		if (MachinePlane.machineSelectIndex == 0) {
			ht.Add("Id", ObjInfo.ToIntArr(currentMechInfo,equipInfoArr[0],equipInfoArr[1],equipInfoArr[2]));
		} else {
			ht.Add("Id", ObjInfo.ToIntArr(currentMech2Info,equipInfo2Arr[0],equipInfo2Arr[1],equipInfo2Arr[2]));
		}
		
		// machineSelectIndex 0 or 1 is sent as Type 1 or 2, matching the numbering that
		// StrengObjHasEquip returns.
		ht.Add("Type", MachinePlane.machineSelectIndex + 1);
		
		Task task = new Task(4,2,ht,"v1/mech/change_mech&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void ChangeObj_CallBack(string ret)
	{
		Debug.Log("ChangeObj_CallBack:" + ret);
		
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(resultInfo)) {
			switch (resultInfo) {
			case ResultInfo.SUCCEED:
				// Apart from the fight value, a successful change needs no reply data because the
				// local slot fields already hold the new loadout.
				Data.fightPower = js.ToInt("Fight");
				break;
			
			default:
				break;
			}
		}
		
		// On success the current slots become the new rollback baseline; on any other result the
		// saved slots are restored.
		if (resultInfo == ResultInfo.SUCCEED) {
			currentLastMechInfo = currentMechInfo;
			currentLastMech2Info = currentMech2Info;
			for (int i = 0; i < equipInfoArr.Length; i++) {
				equipLastInfoArr[i] = equipInfoArr[i];
			}
			for (int i = 0; i < equipInfo2Arr.Length; i++) {
				equipLast2InfoArr[i] = equipInfo2Arr[i];
			}
		} else {
			currentMechInfo = currentLastMechInfo;
			currentMech2Info = currentLastMech2Info;
			for (int i = 0; i < equipInfoArr.Length; i++) {
				equipInfoArr[i] = equipLastInfoArr[i];
			}
			for (int i = 0; i < equipInfo2Arr.Length; i++) {
				equipInfo2Arr[i] = equipLast2InfoArr[i];
			}
		}
		
		PlaneManager.SetTouch("ChangeObj",true);
	}
	
	/// <summary>
	/// 抽取
	/// </summary>
	/// <param name="drawType">Draw type.</param>
	public static void DrawObj(int drawType)
	{
		PlaneManager.isCanTouch = false;
		
		Hashtable ht = new Hashtable();
		ht.Add("Type", drawType);
		
		Task task = new Task(4,3,ht,"v1/mech/draw_mech&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void DrawObj_CallBack(string ret)
	{
		// Touch is restored before parsing, so it is re-enabled even when the reply reports an
		// error.
		PlaneManager.isCanTouch = true;
		
		Debug.Log("DrawObj_CallBack:" + ret);
		
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(resultInfo)) {
			switch (resultInfo) {
			case ResultInfo.SUCCEED:
				// Any non-zero DrawInfo sets the flag to true.
				ActiveNet.hasFirstGemDraw = (js.ToInt("DrawInfo") == 0) ? false : true;
				
				List<ObjInfo> drawObjInfoArr = new List<ObjInfo>();
				// isFilterGold false keeps id 4000 entries in drawObjArr for the draw effect.
				// AddObjList(ObjInfo[]) still keeps them out of objInfoList, and kind-6 entries
				// are dropped because both equipment lists are null.
				GetObjArr(js.ToArray<int>("Id"),false,drawObjInfoArr,null,null,true);
				
				ObjInfo[] drawObjArr = drawObjInfoArr.ToArray();
				
				Data.gem = js.ToInt("Crystal");
				//摇晶获得的友情点计数器
				int getFriendPoint = Data.friendPoint - js.ToInt("Friendpoint");
				if (getFriendPoint > 0) {
					MissionNet.paramsArr[9] += getFriendPoint / 200;
				}
				//如果有Gold金钱更新
				if (js.fields.ContainsKey("Gold")) {
					Data.gold = js.ToInt("Gold");
				}
				Data.friendPoint = js.ToInt("Friendpoint");
				
				//刷新界面
				MainPlaneManager.UpdateBaseInfo();
				GetPlane.ShowDrawEffect(drawObjArr);
				MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
				MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));
				break;
				
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// 向服务器确定出售战机
	/// </summary>
	public static void SellMech()
	{
		PlaneManager.isCanTouch = false;
		
		Hashtable ht = new Hashtable();

        // Empty entries in sellInfoArr are skipped by ToIntArr.
        ht.Add("Id", ObjInfo.ToIntArr(sellInfoArr));
		Task task = new Task(4,4,ht,"v1/mech/sell_mech&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void SellMech_CallBack(string ret)
	{
		PlaneManager.isCanTouch = true;
		
		Debug.Log("SellMech_CallBack:" + ret);
		
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(resultInfo)) {
			switch (resultInfo) {
			case ResultInfo.SUCCEED:
				// Sold objects are removed from objInfoList by reference, and the sell slots are
				// cleared for the next selection.
				for (int i = 0; i < sellInfoArr.Length; i++)
				{
					if(sellInfoArr[i] != null)
					{
						objInfoList.Remove(sellInfoArr[i]);
						sellInfoArr[i] = null;
					}
				}
				
				//如果有Gold金钱更新
				if (js.fields.ContainsKey("Gold")) {
					Data.gold = js.ToInt("Gold");
				}
				
				if(RolePlane.self !=null)
				{
					((RolePlane)RolePlane.self).OpenTipPLane(7);
				}
				
				//刷新界面
				MachinePlane.SetNewPlane(MachinePlane.ShowPlane.MACHINE_PLANE);
				break;
				
			default:
				break;
			}
		}
	}

    /// <summary>
    /// 完成一次购买
    /// </summary>
    public static void BuyEnergy()
    {
        PlaneManager.SetTouch("BuyEnergy", false);

        // The request carries no parameters.
        Task task = new Task(4, 6, null, "v1/mech/buy_energy&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void BuyEnergy_CallBack(string ret)
    {
        PlaneManager.SetTouch("BuyEnergy", true);

        Debug.Log("BuyEnergy_CallBack:" + ret);

        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo resultInfo = (ResultInfo)js.ToInt("Result");
        if (!BoxPlane.HasErrorPlane(resultInfo))
        {
            switch (resultInfo)
            {
                case ResultInfo.SUCCEED:
                    Data.gem = js.ToInt("Crystal");
                    // Energy is a flat id/exp pair array and is added to objInfoList through the
                    // same path as the bag.
                    AddObjList(js.ToArray<int>("Energy"));
                    GetPlane.BuySuccess();
                    MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));
                    break;
                default:
                    break;
            }
        }
    }
	
	/// <summary>
	/// Takes [id, count] and ignores any further entries. Kinds 1–3 (id/1000) add count fresh
	/// ObjInfo objects with zero exp. For kind 6, a hundreds digit of 9 (e.g. 6912: 69 % 10 = 9)
	/// adds count to the existing equipFragDic entry, which must already exist; otherwise count
	/// GunnerEquipInfo objects are made, each with 1. Any other kind is ignored.
	/// </summary>
	public static void SetObjArrWithNum(int[] objNumArr)
	{
		if (objNumArr == null || objNumArr.Length < 2) {
			return;
		}
		
		int objId = objNumArr[0];
		int objNum = objNumArr[1];
		
		switch (objId / 1000) {
			case 1:
			case 2:
			case 3:
				ObjInfo[] objInfoArr = new ObjInfo[objNum];
				for (int i =0; i < objInfoArr.Length; i++) {
					objInfoArr[i] = new ObjInfo(objId);
				}
				AddObjList(objInfoArr);
				break;
			
			case 6:
				if (objId / 100 % 10 == 9) {
					GunnerNet.equipFragDic[objId].AddNum(objNum);
				} else {
					GunnerEquipInfo[] equipFragArr = new GunnerEquipInfo[objNum];
					for (int i =0; i < equipFragArr.Length; i++) {
						equipFragArr[i] = new GunnerEquipInfo(objId,1);
					}
					GunnerNet.AddEquipInfo(equipFragArr);
				}
				break;
		}
	}
	
	/// <summary>
	/// 获取返回的物品列表
	/// </summary>
	/// <param name="objInfoArr">Object info arr.</param>
	/// <param name="isFilterGold">是否过滤掉4：金钱物品</param>
	public static void GetObjArr(int[] objInfoArr, bool isFilterGold, List<ObjInfo> saveObjList, List<GunnerEquipInfo> saveEquipList, List<EquipFrag> saveFragList, bool isAutoAdd, bool isAddOneFrag = false)
	{
		int objId = 0;
		
		for (int i = 0; i < objInfoArr.Length; i++) {
			if (i % 2 == 0) {
				objId = objInfoArr[i];
				continue;
			} else {
				if (objId == 4000 && isFilterGold) {
					continue;
				}
				switch (objId / 1000) {
					case 1:
					case 2:
					case 3:
					case 4:
						saveObjList.Add(new ObjInfo(objId,objInfoArr[i]));
						break;
						
					case 6:
                        if (objId / 100 % 10 == 9)          //装备碎片
                        {
                            if (saveFragList != null)
                            {
                                EquipFrag equipFrag = new EquipFrag(objId);
                                equipFrag.SetNum(objInfoArr[i]);
                                saveFragList.Add(equipFrag);
                            }
                        }
                        else if (saveEquipList != null)
                        {
						    saveEquipList.Add(new GunnerEquipInfo(objId,objInfoArr[i]));
                        }
						break;
				}
			}
		}
		
		// When isAutoAdd is set, the collected objects are also committed: objects go to
		// objInfoList, equipment to GunnerNet, and fragment counts to existing equipFragDic
		// entries. isAddOneFrag chooses between adding the reply's count and overwriting with it.
		if (isAutoAdd) {
            if (saveObjList != null)
            {
			    AddObjList(saveObjList.ToArray());
            }
            if (saveEquipList != null)
            {
			    GunnerNet.AddEquipInfo(saveEquipList.ToArray());
            }
            if (saveFragList != null)
            {
			    foreach (EquipFrag equipFrag in saveFragList) {
				    if (isAddOneFrag) {
					    GunnerNet.equipFragDic[equipFrag.id].AddNum(equipFrag.num);
				    } else {
					    GunnerNet.equipFragDic[equipFrag.id].SetNum(equipFrag.num);
				    }
			    }
            }
		}
	}
	
	public static void AddObjList(int[] objInfoArr)
	{
		// A null or empty array leaves the bag unchanged.
		if(objInfoArr == null || objInfoArr.Length == 0)
        {
            return;
        }
		List<ObjInfo> addObjList = new List<ObjInfo>();
		GetObjArr(objInfoArr, true, addObjList, null, null, true);
	}
	
	/// <summary>
	/// 如果是服务器的物品列表就不需要进行切割计算，因为服务器传过来就是以ObjInfo的（ID，EXP）形式，不需要进行是否多ID得或则数量的判断
	/// </summary>
	public static void AddObjList(ObjInfo[] newObjInfo)
	{
		// Skips id 4000 again, so callers of GetObjArr that pass isFilterGold false still never
		// put those objects into objInfoList.
		foreach (ObjInfo item in newObjInfo) {
			if (item.id == 4000) {
				continue;
			}
			objInfoList.Add(item);
		}
	}
	
	/// <summary>
	/// Flattens loadout 1 into [mech id, exp, slot id, exp, ...], skipping empty slots, and hands
	/// it to SetFriendProperty. When there is no second mech it passes null, which clears the _f
	/// stats so hasFriendMech becomes false.
	/// </summary>
	public static void SetHellMech()
	{
		int[] newMechInfoArr = null;
		if (currentMech2Info != null) 
		{
			List<int> equipIdAndExpList = new List<int>(){currentMech2Info.id,currentMech2Info.nowExp};
			foreach(ObjInfo equipInfo in equipInfo2Arr)
			{
				if(equipInfo != null)
				{
					equipIdAndExpList.Add(equipInfo.id);
					equipIdAndExpList.Add(equipInfo.nowExp);
				}
			}
			
			newMechInfoArr = equipIdAndExpList.ToArray();
		}
		
		MechSumProperty.SetFriendProperty(newMechInfoArr);
	}
}

/// <summary>
/// 机甲属性
/// </summary>
public class MechSumProperty
{
	/// <summary>
	/// Loadout 0's summed stats; the getters read indices 0–4, so the array needs at least five
	/// entries and must be set before any getter is read.
	/// </summary>
	static float[] sumProperty;
	
	public static int mechId;
	/// <summary>
	/// Reads currentMechInfo directly rather than mechId, so it follows the live loadout even
	/// before SetProperty runs again.
	/// </summary>
	public static int mechIndex {
		get {
			return MechNet.currentMechInfo.objIndex;
		}
	}
	public static int star {
		get {
			return ObjInfo.GetStarWithId(mechId);
		}
	}
	
	static int mechId_f;
	static float[] sumProperty_f;
	
	public static int mechIndex_f {
		get {
			// Uses the same derivation as ObjInfo.objIndex: 12345 / 10 = 1234, then % 100 = 34.
			return mechId_f / 10 % 100;
		}
	}
	
	public static int star_f {
		get {
			return ObjInfo.GetStarWithId(mechId_f);
		}
	}
	
	/// <summary>
	/// 是否设置过好友机甲（有没有好友机甲，push的时候才有效）
	/// </summary>
	/// <value><c>true</c> if has friend mech; otherwise, <c>false</c>.</value>
	public static bool hasFriendMech {
		get {
			return sumProperty_f != null;
		}
	}
	public static int power {
		get {
			return (int)sumProperty[0];
		}
	}
	
	/// <summary>
	/// 攻速:配置值除以10
    /// </summary>
    /// <value>The default attack speed.</value>
	public static float attackSpeed {
		get {
            // A configured 15 reads as 1.5; the _f version divides the same way.
            return sumProperty[1] / 10;
		}
	}
	
	public static float moveSpeed {
		get {
			return sumProperty[2];
		}
	}
	
	public static float skill1Value {
		get {
			return sumProperty[3];
		}
	}
	
	public static float skill2Value {
		get {
			return sumProperty[4];
		}
	}
	
	public static int power_f {
		get {
			return (int)sumProperty_f[0];
		}
	}
	
	public static float attackSpeed_f {
		get {
			return sumProperty_f[1] / 10;
		}
	}
	
	public static float moveSpeed_f {
		get {
			return sumProperty_f[2];
		}
	}
	
	public static float skill1Value_f {
		get {
			return sumProperty_f[3];
		}
	}
	
	public static float skill2Value_f {
		get {
			return sumProperty_f[4];
		}
	}
	
	public static float[] GetPropertyInfo(bool isMyMech)
	{
		// false returns the _f array, which is null when no second mech is set.
		return isMyMech ? sumProperty : sumProperty_f;
	}
	
	/// <summary>
	/// An array of length 0 or 1 clears the _f set. Otherwise the first pair is the mech, and each
	/// odd index i forms an equipment pair (arr[i-1], arr[i]) whose stats are summed into the
	/// mech's. Example: [m,e0,a,e1,b,e2] adds (a,e1) at i=3 and (b,e2) at i=5. A trailing unpaired
	/// id is ignored.
	/// </summary>
	public static void SetFriendProperty(int[] propertyDataArr)
	{
		if (propertyDataArr == null || propertyDataArr.Length <= 1) {
			SetProperty(0, null ,false);
		} else {
			//sumProperty = 机甲等级属性 + mechInfoArr装备等级属性 对应值相加
			int mechId = propertyDataArr[0];
			ObjInfo mechInfo = new ObjInfo(mechId, propertyDataArr[1]);
			float[] mechPropertyArr = MachinePlane.GetSumProperty(mechInfo.id, mechInfo.lv);
			
			for (int i = 2; i < propertyDataArr.Length; i++) {
				if (i % 2 == 1) {
					ObjInfo equipInfo = new ObjInfo(propertyDataArr[i - 1],propertyDataArr[i]);
					float[] equipPropertyArr = MachinePlane.GetSumProperty(equipInfo.id, equipInfo.lv);
					MachinePlane.AddSumProperty(mechPropertyArr, equipPropertyArr);
				}
			}
			
			SetProperty(mechId, mechPropertyArr, false);
		}
	}
	
	/// <summary>
	/// Stores the array reference as given; isMyMech selects loadout 0's fields or the _f fields.
	/// </summary>
	public static void SetProperty(int _mechId, float[] _sumProperty, bool isMyMech)
	{
		if (isMyMech) {
			mechId = _mechId;
			sumProperty = _sumProperty;
		} else {
			mechId_f = _mechId;
			sumProperty_f = _sumProperty;
		}
	}
}

public class MechData
{
	/// <summary>
	/// addDic is keyed by the maxStarLevel value that matches each AddN field, as MechInfoInit
	/// builds it.
	/// </summary>
	public float[] baseArr;
	public Dictionary<int,float[]> addDic;
	
	public MechData(float[] _baseArr, Dictionary<int, float[]> _addDic)
	{
		baseArr = _baseArr;
		addDic = _addDic;
	}
}

public class EnertyData
{
	public int star;
	public int exp;
	public int sellGold;
	
	/// <summary>
	/// The parameter order (exp, star, sellGold) differs from the field order, so callers must pass
	/// exp first.
	/// </summary>
	public EnertyData(int _exp, int _star, int _sellGold)
	{
		exp = _exp;
		star = _star;
		sellGold = _sellGold;
	}
}

public class MechInfo {
	
	static MechInfo _self;
	
	/// <summary>
	/// Lazy singleton: the first access reads the "MechInfo" text asset and builds every table, so
	/// any ObjInfo creation can trigger that load.
	/// </summary>
	public static MechInfo self {
		get {
			if (_self == null) {
				_self = new MechInfo();
				_self.MechInfoInit();
			}
			return _self;
		}
	}
	
	void MechInfoInit() {
		JSON mechInfoJson = new JSON();
		mechInfoJson.serialized = StaticFunctions.ReadText("MechInfo", true);
		
		_maxStarLevel = mechInfoJson.ToArray<int>("MaxStarLevel");
		_mechInfoDic = new Dictionary<int, MechData>();
		
		JSON[] mechDataJsonArr = mechInfoJson.ToArray<JSON>("MechInfo");
		foreach (JSON item in mechDataJsonArr) {
			int id = item.ToInt("ID");
			float[] baseArr = item.ToArray<float>("Base");
			Dictionary<int,float[]> addDic = new Dictionary<int, float[]>();
			
			int j =0;
			// Reads Add1, Add2 and so on until the first missing name. Add(j+1) is keyed by
			// _maxStarLevel[j], so maxStarLevel needs at least that many entries with distinct
			// values, or Dictionary.Add throws.
			while (true) {
				string addName = "Add" + (j + 1);
				//需要遍历没有的add保存数据，下面跳出
				if (item.fields.ContainsKey(addName)) {
					float[] addArr = item.ToArray<float>(addName);
					addDic.Add(_maxStarLevel[j],addArr);
				} else {
					break;
				}
				j ++;
			}
			
			MechData mechData = new MechData(baseArr, addDic);
			// The same MechData is registered under id*10+i for each Add field; for example, id
			// 101 with three Add fields gives keys 1010, 1011 and 1012.
			for (int i = 0; i < addDic.Count; i++) {
				int dicId = id * 10 + i;
				_mechInfoDic.Add(dicId, mechData);
			}
		}
		
		_enertyInfoDic = new Dictionary<int, EnertyData>();
		
		_expArr = mechInfoJson.ToArray<int>("Exp");
		// The last Exp threshold becomes maxExp, so the Exp array must not be empty.
		_maxExp = _expArr[_expArr.Length - 1];
		_getStarExp = mechInfoJson.ToArray<int>("GetStarExp");
		_takeGold = mechInfoJson.ToArray<int>("StrengGold");
		_evolveGold = mechInfoJson.ToArray<int>("EvolveGold");
		_sellGold = mechInfoJson.ToArray<int>("SellGold");
		
		JSON[] enertyInfoJsonArr = mechInfoJson.ToArray<JSON>("EnergyInfo");
		foreach (JSON item in enertyInfoJsonArr) {
			int id = item.ToInt("ID");
			int exp = item.ToInt("Exp");
			int star = item.ToInt("Star");
			int sellGold = item.ToInt("SellGold");
			
			EnertyData enertyData = new EnertyData(exp, star, sellGold);
			
			// Energy rows are keyed by ID, and a repeated ID makes Dictionary.Add throw.
			_enertyInfoDic.Add(id, enertyData);
		}
	}
	
	private Dictionary<int, MechData> _mechInfoDic;
	public Dictionary<int, MechData> mechInfoDic {
		get {
			return _mechInfoDic;
		}
	}
	
	private Dictionary<int, EnertyData> _enertyInfoDic;
	public Dictionary<int, EnertyData> enertyInfoDic {
		get {
			return _enertyInfoDic;
		}
	}
	
	private int[] _expArr;
	public int[] expArr {
		get {
			return _expArr;
		}
	}
	
	private int _maxExp;
	public int maxExp {
		get {
			return _maxExp;
		}
	}
	
	private int[] _maxStarLevel;
	public int[] maxStarLevel {
		get {
			return _maxStarLevel;
		}
	}
	
	private int[] _getStarExp;
	public int[] getStarExp {
		get {
			return _getStarExp;
		}
	}
	
	private int[] _takeGold;
	public int[] takeGold {
		get {
			return _takeGold;
		}
	}
	
	private int[] _evolveGold;
	public int[] evolveGold {
		get {
			return _evolveGold;
		}
	}
	
	private int[] _sellGold;
	public int[] sellGold {
		get {
			return _sellGold;
		}
	}
}
