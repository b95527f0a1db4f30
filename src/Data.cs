using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;

/// <summary>
/// The player's state: currencies, level and exp, stars, skills, sign-in, message counts and the
/// current scene. Static, shared by every scene.
/// </summary>
public static class Data
{
	public static int gold;
	public static int gem;
	public static int gemUsedNum;
	public static int friendPoint;
	public static int fightPower;
	public static int WorldRank;
	public static int monthlyCard;
	public static int payNum;
	public static int PhyBuyNum;
	public static bool showFirstPayPlane = true;

	// level id -> stars; currentLevelStarInfo is a copy of one of the two for the shown mode
	public static Dictionary<int, int> levelStarInfo = new Dictionary<int, int>();
	public static Dictionary<int, int> hellLevelStarInfo = new Dictionary<int, int>();
	public static Dictionary<int, int> currentLevelStarInfo = new Dictionary<int, int>();
	// level id -> battles left today
	public static Dictionary<int, int> levelTimeLimitInfo = new Dictionary<int, int>();
	public static int starAll;

	// three skill slots, 0 = empty; strengthen levels [type][index]
	public static int[] skillEquipInfo = new int[3];
	public static int[][] strengLevelInfo = new int[][] { new int[5], new int[5], new int[5], new int[5] };

	// exps[i] is the exp that finishes level i + 1; the last level is exps.Length
	public static int[] exps = new int[0];
	public static int playerTotalExp;
	public static int playerCurLevel = 1;
	public static int PlayerCurExp;
	public static string playerNameStr = string.Empty;
	public static int PlayerUid;

	public static int Sign_num;
	// reward id, amount, reward id, amount...
	public static int[] signArr = new int[0];
	public static bool IsSigned;

	public static EmployInfo employInfo = new EmployInfo();

	public static MomoUserInfo myMomoInfo;
	public static bool isMomoUser;
	public static bool isUseGuest;
	public static bool hasGuestLogined;
	public static bool isChallengeMode;
	public static int languageID = 1;
	// bit n set hides the plane ReviewPlane n
	public static int reviewState;

	public static SCENE whichStep;
	public static int slStep;

	public static Action onSysMsgChanged;
	public static Action onPPMsgNumChanged;
	public static Action onFriendMsgNumChanged;

	static int sysMsgNum;
	static int ppMsgNum;
	static int friendRequestMsgNum;
	static int _gear;
	// the most gear held since the gear was last emptied
	public static int gearMax;

	public static int PlayerTotalExp
	{
		get { return playerTotalExp; }
		set { playerTotalExp = value; }
	}

	/// <summary>
	/// Battle gear. Setting 0 (a battle's start) also clears gearMax.
	/// </summary>
	public static int gear
	{
		get { return _gear; }
		set
		{
			_gear = value;
			gearMax = value == 0 ? 0 : Math.Max(gearMax, value);
		}
	}

	public static int SysMsgNum
	{
		get { return sysMsgNum; }
		set
		{
			sysMsgNum = value;
			if (onSysMsgChanged != null) onSysMsgChanged();
		}
	}

	public static int PpMsgNum
	{
		get { return ppMsgNum; }
		set
		{
			ppMsgNum = value;
			if (onPPMsgNumChanged != null) onPPMsgNumChanged();
		}
	}

	public static int FriendRequestMsgNum
	{
		get { return friendRequestMsgNum; }
		set
		{
			friendRequestMsgNum = value;
			if (onFriendMsgNumChanged != null) onFriendMsgNumChanged();
		}
	}

	/// <summary>
	/// Builds the player's own Momo info from the native user JSON and, when it names a user,
	/// logs in as that user and takes its name and puts it on the player's own friend card, and asks
	/// the SDK for the user's Momo friends.
	/// </summary>
	public static void InitMyUserInfo(string userJson)
	{
		myMomoInfo = new MomoUserInfo(userJson);
		if (!string.IsNullOrEmpty(myMomoInfo.id))
		{
			NetworkRoutine.info.User_id = myMomoInfo.id;
			playerNameStr = myMomoInfo.name;
			FriendNet.InitSelMomoInfo(myMomoInfo);
			MomoMsgManager.MomoGetFriendList(MomoMsgManager.MDKAuthType.MDKAuthTypeAuthorized, msg => AddMomoInfo(msg, FriendType.MomoFriend));
		}
	}

	/// <summary>
	/// Sign_num (days signed this week), Is_signed (1 once signed today) and Sign_reward (id,
	/// amount pairs); each is applied only when present.
	/// </summary>
	public static void ResolveSignInfo(JSON js)
	{
		if (js.fields.ContainsKey("Sign_num"))
		{
			Sign_num = js.ToInt("Sign_num");
		}
		if (js.fields.ContainsKey("Is_signed"))
		{
			IsSigned = js.ToInt("Is_signed") == 1;
		}
		if (js.fields.ContainsKey("Sign_reward"))
		{
			signArr = js.ToArray<int>("Sign_reward");
		}
	}

	public static void SetPlayerLevel(int totalExp)
	{
		playerCurLevel = GetPlayerLevel(totalExp);
		PlayerCurExp = GetPlayerCurExp(totalExp);
	}

	public static int GetPlayerLevel(int totalExp)
	{
		int level = 1;
		while (level < exps.Length && totalExp >= exps[level - 1])
		{
			totalExp -= exps[level - 1];
			level++;
		}
		return level;
	}

	/// <summary>
	/// The exp gained inside the current level.
	/// </summary>
	public static int GetPlayerCurExp(int totalExp)
	{
		int level = GetPlayerLevel(totalExp);
		for (int i = 0; i < level - 1; i++)
		{
			totalExp -= exps[i];
		}
		return totalExp;
	}

	/// <summary>
	/// Keeps an int only in encrypted form, as Player does with its life; read it with GetRealInt.
	/// </summary>
	public static string GetStringWithInt(int value)
	{
		return StaticFunctions.Encrypt(value.ToString());
	}

	public static int GetRealInt(string hidden)
	{
		if (hidden == null) return 0;
		return int.Parse(StaticFunctions.Decrypt(hidden));
	}

	public static string GetLanguageSuffix()
	{
		// 1 is Chinese, as FontText reads it
		return languageID == 1 ? "_CN" : "_EN";
	}

	public static bool IsShowReview(ReviewPlane plane)
	{
		return (reviewState & (1 << (int)plane)) == 0;
	}

	/// <summary>
	/// A killed boss gives the gear of one gear pick-up.
	/// </summary>
	public static void Get_Boss_Reward()
	{
		Player.instance.SetGear(ConfigInfo.monsterGearNumber);
	}

	/// <summary>
	/// msg is one or more ';'-separated native user JSONs. A user not in FriendNet.friendInfoDic is
	/// added with the given type; a known one gets the new info and keeps its type, but a GameFriend
	/// named as a MomoFriend becomes MomoGameFriend.
	/// </summary>
	public static void AddMomoInfo(string msg, FriendType type)
	{
		foreach (string userJson in msg.Split(';'))
		{
			if (userJson == string.Empty) continue;
			MomoUserInfo info = new MomoUserInfo(userJson);
			if (FriendNet.friendInfoDic.ContainsKey(info.id))
			{
				FriendNet.friendInfoDic[info.id].momoUserInfo = info;
				if (type == FriendType.MomoFriend && FriendNet.friendInfoDic[info.id].friendType == FriendType.GameFriend) FriendNet.friendInfoDic[info.id].friendType = FriendType.MomoGameFriend;
			}
			else
			{
				FriendNet.friendInfoDic.Add(info.id, new FriendCardInfo(info, type));
			}
		}
	}

	public static void AddMomoInfoOfGameFriend(string msg)
	{
		AddMomoInfo(msg, FriendType.GameFriend);
	}

	/// <summary>
	/// Logs in again, which reloads the player's state (used on resume).
	/// </summary>
	public static void UpdateGameData()
	{
		if (NetworkRoutine.isInited)
		{
			NetworkRoutine.ConnectToServer();
		}
	}
}
