/*
 * Describes one owned object from its id and experience. Setting id derives kind (id/1000),
 * objIndex (id/10%100), star and the display indices. Setting nowExp then derives level, remaining
 * exp, feed exp and sell price from the MechInfo tables. Both constructors set id before nowExp,
 * which is required because the nowExp setter reads kind, star and maxLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON2;

public class ObjInfo : System.IComparable<ObjInfo>
{
	private int _id;
	public int id {
		get {
			return _id;
		}
		set {
			_id = value;
			
			kind = (ObjKind)(_id / 1000);
			
			objIndex = _id / 10 % 100;
			
			switch (kind) {
				case ObjKind.MECH:
				case ObjKind.BODY:
					SetBaseInfo();
					
					int level = 0;
					// The star is id % 10 + 1, so for id 12344 the star is 5, the level becomes 3,
					// and animIndex is 12343.
					if (star == 5 || star == 6) {
						level = 3;
					} else if (star >= 7) {
						level = 6;
					} else {
						level = _id % 10;
					}
					
					nameIndex = animIndex = _id / 10 * 10 + level;
					
					//在机甲中心需要显示为原星级缩小后的外貌
					if (kind == ObjKind.BODY) {
						nameIndex = _id / 10 * 10;
					}
					break;
				
				case ObjKind.ENERGY:
					star = MechInfo.self.enertyInfoDic[id].star;
					starLevel = GetStarLevel(star);
					
					nameIndex = animIndex = _id;
					break;
				
				case ObjKind.GOLD:
					animIndex = _id;
					break;
			}
		}
	}
	
	public int objIndex;
	
	private int _nowExp;
	public int nowExp {
		get {
			return _nowExp;
		}
		set {
			_nowExp = value;
			
			GetExpInfo(_nowExp);
			
			switch (kind) {
				case ObjKind.MECH:
				case ObjKind.BODY:
					//获取对应获得的经验值（按等级为1时给400经验值，其他按shell经验100%计算）
					getExp =  lv == 1 ? 400 : (int)((nowExp + 400) * (MechInfo.self.getStarExp[star - 1] / 100.0f));
					
					sellGold = MechInfo.self.sellGold[lv - 1];
					break;
				
				case ObjKind.ENERGY:
                    getExp = MechInfo.self.enertyInfoDic[_id].exp;
					
					sellGold = MechInfo.self.enertyInfoDic[_id].sellGold;
					break;
			}
		}
	}
	
	public int nameIndex;
	public int animIndex;
	
	public int lv;
	public int upExp;
	public int maxExp;
	public int star;
	public int starLevel;
	public int getExp;
	public int maxLevel;
	public int sellGold;
	public float nowExpProgress;
	
	public ObjKind kind;
	
	public string animIndexName {
		get {
			return animIndex.ToString();
		}
	}
			
	public string nameIndexStr {
		get {
			return nameIndex.ToString();
		}
	}
	
	public ObjInfo (int _id) {
		id = _id;
		nowExp = 0;
	}
	
	public ObjInfo (int _id, int _exp) {
		id = _id;
		nowExp = _exp;
	}
	
	public int CompareTo(ObjInfo objInfo)
	{
		return id.CompareTo(objInfo.id);
	}
	
	/// <summary>
	/// lv becomes the first index whose threshold exceeds exp, capped at maxLevel, where upExp and
	/// maxExp are 0. Example: expArr [0,100,300], exp 150, maxLevel 3 gives lv 2 and upExp 150.
	/// Kinds that never set maxLevel stop at lv 0.
	/// </summary>
	void GetExpInfo(int exp)
	{	
		
		int[] upExpArr = MechInfo.self.expArr;
		
		for (int i = 0; i < upExpArr.Length; i++) {
			if (upExpArr[i] > exp || i >= maxLevel) {
				lv = i;
				if (lv >= maxLevel) {
					upExp = 0;
					maxExp = 0;
				} else {
					upExp = upExpArr[i] - exp;
					if (upExp < 0) {
						upExp = 0;
					}
					
					maxExp = MechInfo.self.expArr[maxLevel - 1] - exp;
					if (maxExp < 0) {
						maxExp = 0;
					}
					
					nowExpProgress = StaticFunctions.GetScaleValue(exp, upExpArr[i -1], upExpArr[i]);
				}
				
				return;
			}
		}
		lv = upExpArr.Length;
		upExp = 0;
		maxExp = 0;
	}
	
	/// <summary>
	/// 星级数字转换 五六星对应四级，七八九十星对应五级，其余不变
	/// </summary>
	/// <returns>The star level.</returns>
	/// <param name="starNum">Star number.</param>
	public static int GetStarLevel(int starNum)
	{
		int starLevel = starNum;
		switch (starLevel) {
		case 5:
		case 6:
			starLevel = 4;
			break;
		case 7:
		case 8:
		case 9:
		case 10:
			starLevel = 5;
			break;
		}
		return starLevel;
	}
	
	/// <summary>
	/// Null entries are skipped, so (a, null, b) gives [a.id, a.nowExp, b.id, b.nowExp].
	/// </summary>
	public static int[] ToIntArr(params ObjInfo[] objInfoArr)
	{
		List<int> intArr = new List<int>();
		for (int i = 0; i < objInfoArr.Length; i++) {
			if (objInfoArr[i] != null) {
				intArr.Add(objInfoArr[i].id);
				intArr.Add(objInfoArr[i].nowExp);
			}
		}
		return intArr.ToArray();
	}

	void SetBaseInfo()
	{
		star = GetStarWithId(id);
		starLevel = GetStarLevel(star);
		maxLevel = MechInfo.self.maxStarLevel[star - 1];
	}
		
	public static int GetStarWithId(int id)
	{
		int star = id % 10 + 1;
		return star;
	}
}
