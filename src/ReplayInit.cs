/*
 * Shows two on-screen buttons that start a level, either by replaying a recorded session or by
 * entering directly. Both paths fill static game data, then load the "Level" scene and remove this
 * object's Startup component. The replay path takes the map, skills and mechs from the first
 * recorded line; the direct path uses fixed values.
 */
using UnityEngine;
using MiniJSON2;

public class ReplayInit : MonoBehaviour
{
	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,200,200),"播放"))
		{
			// Set before the level loads so that the level starts in replay mode; the lines must
			// be loaded before lines[0] is read.
			StaticFunctions.isReplaying = true;
			PlayReplay.InitData();
			JSON json = new JSON{serialized = PlayReplay.lines[0]};
			JoinInLevel_Replay(json);
			Loading.LoadLevelAsync("Level");
			Destroy(gameObject.GetComponent<Startup>());
		}

		//勇猛的进入直接开始选关卡
		if(GUI.Button(new Rect(0,300,200,200),"直接进入"))
		{
			StaticFunctions.isReplaying = false;
			JoinInLevel();
			Loading.LoadLevelAsync("Level");
			Destroy(gameObject.GetComponent<Startup>());
		}
	}
	
	void JoinInLevel()//这个join是层级的概念，只是用了join别无选择。
	{
		ChallengeNet.highWave = new int[]{-1, -1,-1,-1,-1,-1,-1,-1};
		LevelInfo li = SelectLevel.GetLevelInfoByID(1010, LevelPlane.isHellMode);
		SelectLevel.li = li;
		
		Data.skillEquipInfo[0] = 5;
		Data.skillEquipInfo[1] = 3;
		Data.skillEquipInfo[2] = 4;
		
		for (int i = 0;i < Data.strengLevelInfo.Length;i ++)
		{
			for(int n = 0;n < Data.strengLevelInfo[i].Length;n ++)
			{
				Data.strengLevelInfo[i][n] = 30;
			}
		}
		
		StrengNet.UpdateStrengProperty();
		MechNet.currentMechInfo = new ObjInfo(1010, 51001);
		MechNet.equipInfoArr = new ObjInfo[0];
		MechNet.ComputeCurrentMechProperty();
		
		foreach ( LevelInfo l in SelectLevel.levelList)
		{
			if (!Data.levelStarInfo.ContainsKey (l.id))
			{	
				Data.levelStarInfo.Add (l.id, 0);
			}
		}

		Data.hasGuestLogined = true;
		Data.isUseGuest = true;
	}
	
	void JoinInLevel_Replay(JSON json)//这个join是层级的概念，只是用了join别无选择。
	{
		ChallengeNet.highWave = new int[]{-1, -1,-1,-1,-1,-1,-1,-1};
		LevelInfo li = SelectLevel.GetLevelInfoByID(json.ToInt("mapID"), LevelPlane.isHellMode);
		SelectLevel.li = li;
		
		// Only the first three entries are read, so the recorded array needs at least three.
		int[]skillEquipInfo = json.ToArray<int>("skillEquipInfo");
		Data.skillEquipInfo[0] = skillEquipInfo[0];
		Data.skillEquipInfo[1] = skillEquipInfo[1];
		Data.skillEquipInfo[2] = skillEquipInfo[2];
		
		// Every upgrade level is set to 30 on both paths, because the recording does not carry
		// these values.
		for (int i = 0;i < Data.strengLevelInfo.Length;i ++)
		{
			for(int n = 0;n < Data.strengLevelInfo[i].Length;n ++)
			{
				Data.strengLevelInfo[i][n] = 30;
			}
		}
		
		StrengNet.UpdateStrengProperty();
		int[] mechInfo = json.ToArray<int>("mechInfo");
		MechNet.currentMechInfo = new ObjInfo(mechInfo[0],mechInfo[1]);
		// A zero third entry skips the employed mech; otherwise entries 2 and 3 make it up, so the
		// array then needs four entries.
		if(mechInfo[2] != 0)
		{
			SelectLevel.employMechInfo = new int[2];
			SelectLevel.employMechInfo[0] = mechInfo[2];
			SelectLevel.employMechInfo[1] = mechInfo[3];
			MechSumProperty.SetFriendProperty(SelectLevel.employMechInfo);
		}

		MechNet.equipInfoArr = new ObjInfo[0];
		MechNet.ComputeCurrentMechProperty();
		
		foreach ( LevelInfo l in SelectLevel.levelList)
		{
			// Missing levels get 0 stars so that later lookups find a key.
			if (!Data.levelStarInfo.ContainsKey (l.id))
			{	
				Data.levelStarInfo.Add (l.id, 0);
			}
		}
		
		Data.hasGuestLogined = true;
		Data.isUseGuest = true;
	}
}
