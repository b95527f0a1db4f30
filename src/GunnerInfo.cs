/*
 * Tracks one gunner's equipment slots, a snapshot of them for change detection, and the stat
 * totals the slots produce. SaveChangeEquip copies the slots into the snapshot, and IsChangeEquip
 * compares the two. UpdateSumPropertyArr totals each piece's level stat by kind and adds suit
 * bonuses when IsActiveSuit holds. The stat properties read those totals, so an update must run
 * first. The static CanEquipSuit overloads decide from kind, star and suit groups whether a piece
 * fits a gunner kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunnerInfo
{
    public const int SKILL_NUM = 2;
    public const int EQUIP_NUM = 3;

    public int id;
    public GunnerKind kind;
    float[] sumPropertyArr;
    public GunnerEquipInfo[] equipInfoArr;
    public GunnerEquipInfo[] lastEquipInfoArr;

    public GunnerInfo(int _id,GunnerEquipInfo[] _equipInfoArr,GunnerKind _kind) {
        id = _id;
        equipInfoArr = _equipInfoArr;
        // Sized from the given slots so that both arrays keep the same length for IsChangeEquip.
        lastEquipInfoArr = new GunnerEquipInfo[_equipInfoArr.Length];
        SaveChangeEquip();
        kind = _kind;
    }

    public void SetEquip(GunnerEquipInfo equipInfo,int index) {
        equipInfoArr[index] = equipInfo;
    }

    public static bool CanEquipSuit(GunnerEquipInfo equipInfo, GunnerKind gunnerKind, bool isCheckKind) {
        return CanEquipSuit(equipInfo, gunnerKind, GunnerEquipKind.ATK, isCheckKind);
    }

    public static bool CanEquipSuit(GunnerEquipInfo equipInfo, GunnerKind gunnerKind, GunnerEquipKind kind) {
        return CanEquipSuit(equipInfo, gunnerKind, kind, true);
    }

    public static bool CanEquipSuit(GunnerEquipInfo equipInfo,GunnerKind gunnerKind,GunnerEquipKind kind, bool isCheckKind) {
        if (isCheckKind && equipInfo.equipProperty.kind != kind) {
            return false;
        }
        // Pieces below four stars fit any gunner kind; from four stars up, the id must be in suit
        // group gunnerKind or gunnerKind+3, so gunnerKind must be 0 to 2. For example, kind 1
        // checks 6004/6014/6024 and 6007/6017/6027.
        if (equipInfo.equipProperty.star < 4) {
            return true;
        } else if(equipInfo.equipProperty.star >= 4) {
            int index = (int)gunnerKind;
            if (GunnerEquipProperty.suitList[index].Contains(equipInfo.id) || 
                GunnerEquipProperty.suitList[index+3].Contains(equipInfo.id)) {
                return true;
            }
        }
        return false;
    }

    public bool IsChangeEquip() {
        bool isChange = false;
        for (int i = 0; i < equipInfoArr.Length; i++) {
            // Compares references, so a different object with the same id and level still counts
            // as a change.
            if (equipInfoArr[i] != lastEquipInfoArr[i]) {
                isChange = true;
                break;
            }
        }
        return isChange;
    }

    public void SaveChangeEquip() {
        for (int i = 0; i < lastEquipInfoArr.Length; i++) {
            lastEquipInfoArr[i] = equipInfoArr[i];
        }
    }

    public void RemoveEquip(int index) {
        equipInfoArr[index] = null;
    }

    public int[] GetEquipIntArr() {
        // Six ints hold an id and level pair for each of the three slots, and an empty slot gives
        // -1 and 0; for example, [6003,5,-1,0,6013,2].
        int[] infoIntArr = new int[EQUIP_NUM * SKILL_NUM];
        for (int i = 0; i < EQUIP_NUM; i++) {
            int id = -1;
            int lv = 0;
            if (equipInfoArr[i] != null) {
                id = equipInfoArr[i].id;
                lv = equipInfoArr[i].lv;
            }
            int num = i * 2;
            infoIntArr[num] = id;
            infoIntArr[num+1] = lv;
        }
        return infoIntArr;
    }

    public void UpdateSumPropertyArr() {
        // Recreated on each call so totals never carry over; each kind's enum value is its index.
        sumPropertyArr = new float[5]; //0 is atk
        for (int i = 0; i < equipInfoArr.Length; i++) {
            if (equipInfoArr[i] != null) {
                float property = equipInfoArr[i].GetProperty();
                AddProperty(sumPropertyArr, property, equipInfoArr[i].equipProperty.kind);
            }
        }
        if (IsActiveSuit()) {
            //only normal
            for (int i = 0; i < equipInfoArr.Length - SKILL_NUM; i++) {
                AddProperty(sumPropertyArr, equipInfoArr[i].equipProperty.suitProperty, equipInfoArr[i].equipProperty.kind);
            }
        }
    }

    public static void AddProperty(float[] sumPropertyArr,float addProperty,GunnerEquipKind kind) {
        sumPropertyArr[(int)kind] += addProperty;
    }
    public float[] GetSumPropertyArr() {
        UpdateSumPropertyArr();
        return sumPropertyArr;
    }

    public bool IsActiveSuit() {
        List<int> getEquipListSuit = null;
        int num = 0;
        // True only if no slot is empty and the first three slots all fall in the one suit group
        // holding the first id, such as 6004, 6014 and 6024. Returning at num 2 skips any later
        // slots, and an empty array gives true.
        foreach (GunnerEquipInfo equipInfo in equipInfoArr) {
            if (equipInfo == null) {
                return false;
            }
            if (getEquipListSuit == null) {
                foreach (List<int> equipListSuit in GunnerEquipProperty.suitList) {
                    if (equipListSuit.Contains(equipInfo.id)) {
                        getEquipListSuit = equipListSuit;
                        break;
                    }
                }
                if (getEquipListSuit == null) {
                    return false;
                }
            } else if (!getEquipListSuit.Contains(equipInfo.id)) {
                return false;
            }
            if (num == 2) {
                return true;
            }
            num++;
        }
        return true;
    }

    /// <summary>
    /// Reads the totals from the last update, since sumPropertyArr stays null until
    /// UpdateSumPropertyArr or GetSumPropertyArr runs; every value except skill1Value is divided by
    /// 100.
    /// </summary>
    public float power {
        get {
            return (sumPropertyArr[0] / 100f);
        }
    }

    public float attackSpeed {
        get {
            return sumPropertyArr[1] / 100f;
        }
    }

    public float attackRange {
        get {
            return sumPropertyArr[2] / 100f;
        }
    }

    public float skill1Value {
        get {
            return sumPropertyArr[3];
        }
    }

    public float skill2Value {
        get {
            return sumPropertyArr[4] / 100f;
        }
    }
}
