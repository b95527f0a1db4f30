/*
 * Checks client data. CheckLocalData and CheckTowerData return true outright, while CheckLv
 * recomputes the level from experience.
 */
using UnityEngine;
/// <summary>
/// 检查客户端和服务器数据是否同步
/// </summary>
public class CheckDataInfo : MonoBehaviour {
	// Use this for initialization
	void Start () {
		CheckLocalData ();
	}
	public static bool CheckLocalData () {
		return true;
	}
	static bool CheckLv () {
		int origLevel = Data.playerCurLevel;
		// The recomputed level stays stored even when the check returns false.
		Data.SetPlayerLevel (Data.PlayerCurExp);
		if (origLevel != Data.playerCurLevel) {
			return false;
		}
		return true;
	}
	static bool CheckTowerData () {
		return true;
	}
}
