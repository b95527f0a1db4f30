/*
 * Describes each equipment type, loaded once into a static table keyed by id from the
 * GunnerEquipProperty array of the StrengInfo text. The data supplies only the base, per-level and
 * suit values; kind, star, max level, suit membership and skill kind are all derived from the id's
 * digits. GetProperty turns a level into a stat value, and GunnerInfo reads the suit groups to
 * check sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunnerEquipProperty
{
	static Dictionary<int, GunnerEquipProperty> _equipProerptyDic;

	public float baseProperty;
	public float addProperty;
	public float suitProperty;
    public int id;
    public int maxLv;
    public int star;
    public bool isSuit;
    public bool isSkill;
    public GunnerEquipKind kind;
    public GunnerSkillKind skillKind;
	public GunnerEquipProperty(int _id,float _baseProperty,float _addProperty,float _suitProperty) {
		id = _id;
		baseProperty = _baseProperty;
		addProperty = _addProperty;
		suitProperty = _suitProperty;
        // Runs first because GetKindWithId sets isSkill, which the star lookup on the next line
        // reads; star then feeds maxLv.
        kind = GunnerEquipProperty.GetKindWithId(id, this);
        star = GunnerEquipProperty.GetStarWithId(id, isSkill);
        maxLv = GetMaxLvWithStar(star, isSkill);
        isSuit = IsSuit(id);
        skillKind = GetSkillKind(id);
	}

    /// <summary>
    /// GunnerInfo reads entry i and entry i+3 for gunner kind i, so the order of these six groups
    /// matters.
    /// </summary>
    public static List<List<int>> suitList = new List<List<int>>() {
        new List<int>(){6003,6013,6023},//atk
        new List<int>(){6004,6014,6024},
        new List<int>(){6005,6015,6025},
        new List<int>(){6006,6016,6026},//support
        new List<int>(){6007,6017,6027},
        new List<int>(){6008,6018,6028}
    };

	public static Dictionary<int, GunnerEquipProperty> equipProerptyDic {
		get {
			// Built on the first read and reused after that; a duplicate ID in the data makes Add
			// throw.
			if (_equipProerptyDic == null) {
				_equipProerptyDic = new Dictionary<int, GunnerEquipProperty>();
				MiniJSON2.JSON j = new MiniJSON2.JSON();
                j.serialized = StaticFunctions.ReadText("StrengInfo", true);
				MiniJSON2.JSON[] jArr = j.ToArray<MiniJSON2.JSON>("GunnerEquipProperty");
				foreach (MiniJSON2.JSON json in jArr) {
                    int id = json.ToInt("ID");
                    float baseProperty = json.ToFloat("Base");
                    float addProperty = json.ToFloat("Add");
					float suitProperty = json.ToFloat("Suit");
					GunnerEquipProperty equipProerpty = new GunnerEquipProperty(id, baseProperty, addProperty,suitProperty);
					_equipProerptyDic.Add(id, equipProerpty);
				}
            }
			return _equipProerptyDic;
		}
	}

	public float GetProperty(int lv) {
        // For example, base 1.5, add 0.333 and lv 4 give 2.499; multiplying by 100 and casting to
        // int truncates this to 249, so the result is 2.49.
        float property = baseProperty + addProperty * (lv - 1);
        return ((int)(property * 100)) / 100f;
	}

    public static int GetStarWithId(int id,bool isSkill) {
        if (isSkill)
            return 5;
        // Last digit 0-2 gives stars 1-3, 3-5 gives 4, and 6-9 gives 5; for example, 6015 gets 4
        // stars.
        int star = (id % 10) + 1;
        if (star >= 7) {
            star = 5;
        }else if (star >= 4) {
            star = 4;
        }
        return star;
    }

    public static GunnerEquipKind GetKindWithId(int id,GunnerEquipProperty equipProperty) {
        // Uses the tens digit; from 3 up, odd ids move up one kind and are marked as skills, so
        // 6035 becomes kind 4 with isSkill set.
        int kindInt = (id / 10) % 10;
        if (kindInt >= 3) {
            if (id % 2 == 1) {
                kindInt++;
            }
            equipProperty.isSkill = true;
        }
        return (GunnerEquipKind)kindInt;
    }

    public static int GetMaxLvWithStar(int star,bool isSkill) {
            // Star 1 gives 60 and each further star adds 10, reaching 100 at star 5.
            return (star - 1) * 10 + 60;
    }

    public static float GetEquipProperty(int id, int lv) {
        return equipProerptyDic[id].GetProperty(lv);
    }

    public static bool IsSuit(int id) {
        foreach (List<int> suitArr in suitList) {
            foreach (int suitId in suitArr) {
                if (suitId == id) {
                    return true;
                }
            }
        }
        return false;
    }

    public static GunnerSkillKind GetSkillKind(int id) {
        return (GunnerSkillKind)(id % 10 + 1);
    }
}
