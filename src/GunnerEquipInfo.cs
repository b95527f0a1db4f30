/*
 * Wraps one owned equipment piece. Its id points into the shared property table, its level is
 * stored as a string through Data conversions, and its sale gold is worked out once at
 * construction. CompareTo sorts higher star first, then higher level.
 */
using UnityEngine;
using System;

public class GunnerEquipInfo : IComparable<GunnerEquipInfo>
{
    public GunnerEquipProperty equipProperty;
    public int id;
    public string _lv;
    public int sellGold;
    public GunnerEquipInfo(int _id,int _lv) {
        id = _id;
        // This must run before the level is set, because the lv setter clamps against maxLv, which
        // reads this property; an id missing from the table makes the indexer throw.
        equipProperty = GunnerEquipProperty.equipProerptyDic[id];
        lv = _lv;
        // Uses the level after clamping, and later changes to lv do not update sellGold.
        sellGold = StrengInfo.self.GetGoldWithStar(equipProperty.star, lv, maxLv,true);
    }

    public int lv {
        get {
            return Data.GetRealInt(_lv);
        }
        set {
            // For example, with maxLv 70 a value of 85 is stored as 70 and -3 is stored as 0.
            int _lv = Mathf.Clamp(value, 0, maxLv);
            this._lv = Data.GetStringWithInt(_lv);
        }
    }

    public int maxLv {
        get {
            return equipProperty.maxLv;
        }
    }

    #region IComparable<GunnerEquipInfo> メンバ
    public int CompareTo(GunnerEquipInfo equipInfo) {
        if (equipProperty.star == equipInfo.equipProperty.star) {
            return equipInfo.lv.CompareTo(lv);
        } else {
            return equipInfo.equipProperty.star.CompareTo(equipProperty.star);
        }
    }
    #endregion

    public float GetProperty() {
        return GunnerEquipProperty.GetEquipProperty(id, lv);
    }
}
