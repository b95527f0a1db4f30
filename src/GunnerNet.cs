/*
 * Holds gunner equipment state in statics and talks to the gunner endpoints. ResolveGunnerInfo
 * rebuilds equipInfoList, the fragment counts and the three gunners from flat id/level or id/count
 * int arrays. The query helpers read that state, and GetEquipArrInfo flattens items back into the
 * same pair layout for requests. Each request blocks a named touch key and queues a Task, and the
 * matching callback applies the result on pass and unblocks the same key whatever the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class GunnerNet
{
    // 炮手获取数量
    private const int GUNNER_NUM = 3;

    private const int GUNNER_ID = 401;

    public static GunnerInfo[] gunnerInfoArr = new GunnerInfo[GUNNER_NUM];

    /// <summary>
    /// Items picked for selling; SellEquip sends them and SellEquip_CallBack removes them from
    /// equipInfoList, so the list must not change while a sell is in flight.
    /// </summary>
    public static List<GunnerEquipInfo> sellEquipList = new List<GunnerEquipInfo>();

    /// <summary>
    /// Every owned item, equipped and unequipped; IsEquip tells them apart.
    /// </summary>
    public static List<GunnerEquipInfo> equipInfoList = new List<GunnerEquipInfo>();

    /// <summary>
    /// Only these five fragment ids are tracked; ResolveEquipFrag ignores others.
    /// </summary>
    public static Dictionary<int, EquipFrag> equipFragDic = new Dictionary<int, EquipFrag>()
    {
        {6910, new EquipFrag(6910)}, {6911, new EquipFrag(6911)}, {6912, new EquipFrag(6912)}, {6913, new EquipFrag(6913)}, {6914, new EquipFrag(6914)}
    };

    public static GunnerEquipInfo strengEquipInfp;
    /// <summary>
    /// Star of the last requested exchange, kept in a static so it outlives the request, which
    /// carries only the id.
    /// </summary>
    public static int exchangeStar;

    public static void ResolveGunnerInfo(MiniJSON2.JSON js)
    {
        // Parsing is skipped while a StrengPlane exists but shows another plane.
        if (StrengPlane.self != null && StrengPlane.showPlane != StrengPlane.ShowPlane.GUNNER_PLANE)
        {
            return;
        }
        
        // Cleared first so a repeated parse does not duplicate items.
        equipInfoList.Clear();

        // gunnerEquip: 没装备的炮手
        AddEquipInfo(js.ToArray<int>("GunnerEquip"));

        // gunnerFrag: 炮手碎片
        ResolveEquipFrag(js.ToArray<int>("GunnerFrag"));

        // gunner: 炮手        
        int[] gunnerArr = js.ToArray<int>("Gunner");
        // Gunner holds 3 gunners × 5 slots × 2 ints = 30 values; an id of -1 leaves the slot null
        // but still uses its pair, so arrIndex always advances by 2.
        int arrIndex = 0;
        for (int j = 0; j < gunnerInfoArr.Length; j++)
        {
            GunnerEquipInfo[] equipInfoArr = new GunnerEquipInfo[5];
            for (int i = 0; i < equipInfoArr.Length; i++)
            {
                if (gunnerArr[arrIndex] != -1)
                {
                    equipInfoArr[i] = new GunnerEquipInfo(gunnerArr[arrIndex], gunnerArr[arrIndex + 1]);
                    // Equipped items are also added to equipInfoList, so counts and filters
                    // include them.
                    AddEquipInfo(new GunnerEquipInfo[] { equipInfoArr[i] });
                }
                arrIndex += 2;
            }
            // Gunner j gets id 401 + j and (GunnerKind)j.
            gunnerInfoArr[j] = new GunnerInfo(GUNNER_ID + j, equipInfoArr, (GunnerKind)j);
        }
    }

    /// <summary>
    /// Sets every tracked fragment count to 0; the entries stay in the dictionary.
    /// </summary>
    public static void ClearEquipFrag()
    {
        foreach (KeyValuePair<int, EquipFrag> pair in equipFragDic)
        {
            pair.Value.SetNum(0);
        }
    }

    private static void ResolveEquipFrag(int[] fragArr)
    {
        int id = 0;
        for (int i = 0; i < fragArr.Length; i++)
        {
            // Even positions are ids and odd positions counts; ids not already in equipFragDic are
            // ignored, a trailing id without a count is dropped, and SetNum replaces the count
            // rather than adding to it.
            if (i % 2 == 0)
            {
                id = fragArr[i];
            }
            else
            {
                int num = fragArr[i];
                if (equipFragDic.ContainsKey(id))
                {
                    equipFragDic[id].SetNum(num);
                }
            }
        }
    }

    public static GunnerEquipInfo[] FilterGunnerEquip(params GunnerEquipKind[] needEquipKind)
    {
        List<GunnerEquipInfo> list = new List<GunnerEquipInfo>();

        foreach (GunnerEquipInfo equipInfo in equipInfoList)
        {
            foreach (GunnerEquipKind kind in needEquipKind)
            {
                // break adds each item at most once even if a kind is repeated; list order is
                // kept, and passing no kinds gives an empty result.
                if (equipInfo.equipProperty.kind == kind)
                {
                    list.Add(equipInfo);
                    break;
                }
            }
        }
        
        return list.ToArray();
    }

    public static void Test()
    {
        StrengPlane.showPlane = StrengPlane.ShowPlane.TOWER1_PLANE;

        string test = "{\"Gunner\":[2,6003,1,-1,0,6023,3,6030,4,6031,5,4,6000,6,6010,7,6020,8,6032,9,6033,10,1,6000,11,6010,12,6020,13,6034,14,6035,15],\"GunnerBag\":[6001,11,6012,20,6023,20]}";
        
        ResolveGunnerInfo(new MiniJSON2.JSON { serialized = test });

    }

    public static void AddEquipInfo(int[] equipInfoArr)
    {
        // Same pair layout as the fragments, [id, lv, id, lv, ...]; an odd final id is ignored.
        if (equipInfoArr == null)
        {
            return;
        }
        int id = 0;
        for (int i = 0; i < equipInfoArr.Length; i++)
        {
            if (i % 2 == 0)
            {
                id = equipInfoArr[i];
            }
            else
            {
                GunnerEquipInfo equipInfo = new GunnerEquipInfo(id, equipInfoArr[i]);
                AddEquipInfo(new GunnerEquipInfo[] { equipInfo });
            }
        }

    }

    /// <summary>
    /// A null array adds nothing; entries are appended without a duplicate check.
    /// </summary>
    public static void AddEquipInfo(params GunnerEquipInfo[] equipInfoArr)
    {
        if (equipInfoArr != null)
        {
            foreach (GunnerEquipInfo equipInfo in equipInfoArr)
            {
                equipInfoList.Add(equipInfo);
            }
        }
    }

    public static bool IsEquip(GunnerEquipInfo equipInfo)
    {
        foreach (GunnerInfo gunnerInfo in gunnerInfoArr)
        {
            foreach (GunnerEquipInfo gEquipInfo in gunnerInfo.equipInfoArr)
            {
                // Compared with ==, the same test IsExist uses for the sell list.
                if (equipInfo == gEquipInfo)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsExist(GunnerEquipInfo equipInfo, List<GunnerEquipInfo> equipInfoList)
    {
        return IsExist(equipInfo, equipInfoList.ToArray());
    }

    public static bool IsExist(GunnerEquipInfo equipInfo, GunnerEquipInfo[] equipInfoArr)
    {
        foreach (GunnerEquipInfo i in equipInfoArr)
        {
            if (i == equipInfo)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts matches across equipInfoList, so equipped copies are included.
    /// </summary>
    public static int GetSameIdNum(int id)
    {
        int num = 0;
        foreach (GunnerEquipInfo equipInfo in equipInfoList)
        {
            if (equipInfo.id == id)
            {
                num++;
            }
        }
        return num;
    }

    public static int[] GetEquipArrInfo(GunnerEquipInfo[] _equipInfoArr)
    {
        // Inverse of the pair parsing: two items give [id0, lv0, id1, lv1].
        int[] idLvArr = new int[_equipInfoArr.Length * 2];

        for (int i = 0; i < _equipInfoArr.Length; i++)
        {
            int index = i * 2;
            idLvArr[index] = _equipInfoArr[i].id;
            idLvArr[index + 1] = _equipInfoArr[i].lv;
        }

        return idLvArr;
    }

    // 更改装备上炮手
    public static void ChangeEquip(int gunnerId)
    {

        // This touch key string must match the one released in the callback.
        PlaneManager.SetTouch("GunnerChange", false);
        Hashtable ht = new Hashtable();
        Task task;
        // Type is sent one-based: gunner index 0 goes out as 1.
        ht.Add("Type", gunnerId + 1);
        ht.Add("Id", gunnerInfoArr[gunnerId].GetEquipIntArr());
        task = new Task(
            MAIN_MESSAGE.GUNNER, 1,
            ht,
           "v1/gunner/change_gunner&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void ChangeEquip_CallBack(string ret)
    {
        Debug.Log("ChangeEquip_CallBack:" + ret);
        MiniJSON2.JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");

        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.pass:
                    Data.fightPower = js.ToInt("Fight");
                    MissionNet.RefreshMissionInfoDic(js.ToArray<int>("Task"));
                    // Commits to the gunner at StrengPlane.gunnerIndex, not to the id that was
                    // sent, so that index must still name the same gunner when the reply arrives.
                    gunnerInfoArr[StrengPlane.gunnerIndex].SaveChangeEquip();
                    break;
            }
        }
        // Released after any result, including errors reported through HasErrorPlane.
        PlaneManager.SetTouch("GunnerChange", true);
    }
    // 掉落炮手
    public static void DrawGunner(int type)
    {
        PlaneManager.SetTouch("DrawGunner", false);
        Hashtable ht = new Hashtable();
        Task task;

        ht.Add("Type", type);
        task = new Task(
            MAIN_MESSAGE.GUNNER, 2,
            ht,
           "v1/gunner/draw_gunner&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void DrawGunner_CallBack(string ret)
    {
        Debug.Log("DrawGunner_CallBack:" + ret);
        MiniJSON2.JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");

        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.pass:
                    // A passing draw changes no state here; only the touch block is released.
                    break;
            }
        }
        PlaneManager.SetTouch("DrawGunner", true);
    }
    // 兑换装备
    public static void ExchangeEquip(GunnerEquipInfo equipInfo)
    {
        PlaneManager.SetTouch("ExchangeEquip", false);
        exchangeStar = equipInfo.equipProperty.star;
        Hashtable ht = new Hashtable();
        Task task;

        ht.Add("Id", equipInfo.id);
        task = new Task(
            MAIN_MESSAGE.GUNNER, 4,
            ht,
           "v1/gunner/exchange_gunner&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void ExchangeEquip_CallBack(string ret)
    {
        Debug.Log("ExchangeEquip_CallBack:" + ret);
        MiniJSON2.JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");

        if (!BoxPlane.HasErrorPlane(result))
        {
            switch(result)
            {
                case ResultInfo.pass:

                    int[] equipInfoArr = js.ToArray<int>("Equip");
                    // Returned pairs are appended to the owned list, and fragment counts are
                    // overwritten with the returned values.
                    AddEquipInfo(equipInfoArr);
                    ResolveEquipFrag(js.ToArray<int>("Frag"));
                    StrengPlane.ExchangeSuccess();
                    RolePlane.OpenTipPlane(16, true);
                    break;
            }
        }
        PlaneManager.SetTouch("ExchangeEquip", true);
    }
    // 卖装备
    public static void SellEquip()
    {
        PlaneManager.SetTouch("SellEquip", false);
        Hashtable ht = new Hashtable();
        Task task;

        ht.Add("Id", GetEquipArrInfo(sellEquipList.ToArray()));        
        task = new Task(
            MAIN_MESSAGE.GUNNER, 3,
            ht,
           "v1/gunner/sell_gunner&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void SellEquip_CallBack(string ret)
    {
        Debug.Log("SellMech_CallBack:" + ret);
        MiniJSON2.JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");

        if (!BoxPlane.HasErrorPlane(result))
        {
            switch (result)
            {
                case ResultInfo.pass:

                    // List.Remove drops the first equal entry; null entries in the sell list are
                    // skipped.
                    for (int i = 0; i < sellEquipList.Count; i++)
                    {
                        if (sellEquipList[i] != null)
                        {
                            equipInfoList.Remove(sellEquipList[i]);
                        }
                    }
                    sellEquipList.Clear();

                    // Gold is updated only when the reply includes it.
                    if (js.fields.ContainsKey("Gold"))
                    {
                        Data.gold = js.ToInt("Gold");
                    }

                    if (RolePlane.self != null)
                    {
                        RolePlane.self.OpenTipPLane(7);
                    }

                    StrengPlane.SellSuccessEvent();
                    break;
            }
        }
        PlaneManager.SetTouch("SellEquip", true);
    }

   
}
