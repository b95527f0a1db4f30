/*
 * Matches the game's requests to their replies and drives the login. ConnectToServer clears
 * hasCompleteConnect and starts NetTransport with ConnectSucessEvent, which calls the account
 * entry's send delegate, SendAccount; that queues a Task for mid 0, aid 0. Each reply reaches
 * NetPacketFilter, which finds its handler by the packed (mid, aid) key and passes it to
 * NetTransport.CallBack. For the account reply that handler is Account_CallBack, which fills Data
 * and the other modules from the JSON and, only on success, sets isInited and hasCompleteConnect.
 * NetInfoInit must run before any request body is built, since GetGameJson and GetAccountJson read
 * info.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using MiniJSON2;

/// <summary>
/// Sends the game's requests (Task) through NetTransport, routes each reply by its (mid, aid) to the
/// handler in packetDic on the main thread, and logs in: connect, account request (mid 0), then the
/// player's state from the reply.
/// </summary>
public class NetworkRoutine
{
	/// <summary>
	/// With Key these ids give 0, the entry that ConnectSucessEvent looks up to send the login.
	/// </summary>
	private const int ACCOUNT_MID = 0;
	private const int ACCOUNT_AID = 0;
	private const string ACCOUNT_SIGN = "v1/account/login&";
	/// <summary>
	/// Copied into info by NetInfoInit; Client_version then goes into every GetGameJson body, while
	/// App_name goes only into the account body.
	/// </summary>
	private const string CLIENT_VERSION = "1.1.1";
	private const string APP_NAME = "td";

	/// <summary>
	/// Null until NetInfoInit runs; GetGameJson and GetAccountJson read it without a check.
	/// </summary>
	public static NetInfo info;
	/// <summary>
	/// Set only by a successful account reply and never cleared in this class, so it stays true
	/// across reconnects.
	/// </summary>
	public static bool isInited = false;
	/// <summary>
	/// Cleared by ConnectToServer and set by a successful Account_CallBack; while it is false,
	/// every successful connection sends the account request again.
	/// </summary>
	public static bool hasCompleteConnect = false;

	// The task whose reply handler has not called CompleteOneTask yet.
	private static Task curTask;

	// (mid << 8 | aid) -> packet; every request of the game and its reply handler.
	private static Dictionary<int, NetPacket> packetDic = new Dictionary<int, NetPacket>
	{
		{ Key(ACCOUNT_MID, ACCOUNT_AID), new NetPacket(SendAccount, Account_CallBack) },

		{ Key(2, 3), new NetPacket(null, GuideManager.SetGuideState_CallBack) },
		{ Key(2, 4), new NetPacket(null, FunctionOpen.SetUnlockState_CallBack) },
		{ Key(2, 6), new NetPacket(null, UISweep.SweepLevel_CallBack) },
		{ Key(2, 9), new NetPacket(null, ShopNet.LuckDraw_CallBack) },
		{ Key(2, 10), new NetPacket(null, ShopNet.UpdateLuckDrawList_CallBack) },
		{ Key(2, 19), new NetPacket(null, ShopNet.EndPay_CallBack) },
		{ Key(2, 20), new NetPacket(null, SignInNet.SignIn_CallBack) },
		{ Key(2, 30), new NetPacket(null, MissionNet.GetTaskReward_CallBack) },
		{ Key(2, 31), new NetPacket(null, PhysicalPowerNet.BuyPhysicalPower_CallBack) },
		{ Key(2, 40), new NetPacket(null, PveNet.BeginPve_CallBack) },
		{ Key(2, 41), new NetPacket(null, VictoryNet.EndPve_CallBack) },
		{ Key(2, 50), new NetPacket(null, ReceiveAwardNet.CheckGift_CallBack) },
		{ Key((int)NetType.SendJson, (int)NetTask.buyGold), new NetPacket(null, ActiveNet.BuyGold_CallBack) },
		{ Key((int)TaskType.GAME_INFO, (int)StrengTaskType.CHANGE_SKILL), new NetPacket(null, StrengNet.SetSkillInfo_CallBack) },
		{ Key((int)ProtocolType.GAME_INFO, (int)GameInfoType.get_player_info), new NetPacket(null, FriendNet.GetPlayersInfo_CallBack) },

		{ Key(4, 0), new NetPacket(null, MechNet.StrengObj_CallBack) },
		{ Key(4, 1), new NetPacket(null, MechNet.EvolutionObj_CallBack) },
		{ Key(4, 2), new NetPacket(null, MechNet.ChangeObj_CallBack) },
		{ Key(4, 3), new NetPacket(null, MechNet.DrawObj_CallBack) },
		{ Key(4, 4), new NetPacket(null, MechNet.SellMech_CallBack) },
		{ Key(4, 5), new NetPacket(null, GuideSelectHero.SetInitMech_CallBack) },
		{ Key(4, 6), new NetPacket(null, MechNet.BuyEnergy_CallBack) },

		{ Key(8, 0), new NetPacket(null, ChallengeNet.BeginChallenge_CallBack) },
		{ Key(8, 1), new NetPacket(null, ChallengeNet.SetChallenge_CallBack) },
		{ Key(8, 2), new NetPacket(null, ChallengeNet.SkipChallenge_CallBack) },
		{ Key(8, 4), new NetPacket(null, ReceiveAwardNet.GetRankReward_CallBack) },

		{ Key((int)TaskType.STRENG, (int)StrengTaskType.SET_INFO), new NetPacket(null, StrengNet.SetStrengthenInfo_CallBack) },
		{ Key((int)TaskType.STRENG, (int)StrengTaskType.ACCELERATE_STRENG), new NetPacket(null, StrengNet.AccelerateStreng_CallBack) },
		{ Key((int)TaskType.STRENG, (int)StrengTaskType.BUY_GOLD), new NetPacket(null, StrengNet.BuyGnome_CallBack) },
		{ Key((int)TaskType.STRENG, (int)StrengTaskType.SET_GOOD), new NetPacket(null, StrengNet.SetGood_CallBack) },

		{ Key(MAIN_MESSAGE.GUNNER, 1), new NetPacket(null, GunnerNet.ChangeEquip_CallBack) },
		{ Key(MAIN_MESSAGE.GUNNER, 2), new NetPacket(null, GunnerNet.DrawGunner_CallBack) },
		{ Key(MAIN_MESSAGE.GUNNER, 3), new NetPacket(null, GunnerNet.SellEquip_CallBack) },
		{ Key(MAIN_MESSAGE.GUNNER, 4), new NetPacket(null, GunnerNet.ExchangeEquip_CallBack) },

		{ Key((int)ProtocolType.SOCIAL, (int)SocialType.invite_play_game), new NetPacket(null, FriendNet.sc_invite_play_game) },
		{ Key((int)ProtocolType.SOCIAL, (int)SocialType.get_invited_info), new NetPacket(null, FriendNet.sc_get_invited_info) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.load_friend_request_list), new NetPacket(null, FriendNet.sc_load_friend_request_list) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.request_add_friend), new NetPacket(null, FriendNet.RequestAddFriend_CallBack) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.accept_add_friend), new NetPacket(null, FriendNet.AcceptAddFriend_CallBack) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.reject_add_friend), new NetPacket(null, FriendNet.sc_RejectAddFriend) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.delete_friend), new NetPacket(null, FriendNet.DeleteFriend_CallBack) },
		{ Key((int)ProtocolType.FRIEND, (int)FriendType.load_friend_list), new NetPacket(null, FriendNet.LoadFriendList_CallBack) },

		{ Key(NetCodeType.MESSAGE, Code_Message.SEND_PP_MESSAGE), new NetPacket(null, MessageNet.sc_SendPhysicalPowerMessage) },
		{ Key(NetCodeType.MESSAGE, Code_Message.GET_PP_MESSAGE), new NetPacket(null, MessageNet.sc_GetPhysicalPowerMessage) },
		{ Key(NetCodeType.MESSAGE, Code_Message.CHECK_PP_MESSAGE), new NetPacket(null, MessageNet.sc_check_pp_message) },
		{ Key(NetCodeType.MESSAGE, Code_Message.CHECK_ALL_PP_MESSAGE), new NetPacket(null, MessageNet.sc_check_all_pp_message) },
		{ Key(NetCodeType.MESSAGE, Code_Message.GET_SYSTEM_MESSAGE), new NetPacket(null, MessageNet.sc_get_system_message) },
		{ Key(NetCodeType.MESSAGE, Code_Message.CHECK_SYSTEM_MESSAGE), new NetPacket(null, MessageNet.sc_check_system_message) },
		{ Key(NetCodeType.MESSAGE, Code_Message.CHECK_ALL_SYSTEM_MESSAGE), new NetPacket(null, MessageNet.sc_check_all_system_message) },
	};

	/// <summary>
	/// Packs both ids into one int, e.g. Key(4, 2) = 4 * 256 + 2 = 1026; keys stay distinct only
	/// while aid is below 256.
	/// </summary>
	private static int Key(int mid, int aid)
	{
		return mid << 8 | aid;
	}

	public static void NetInfoInit()
	{
		info = new NetInfo();
		info.App_name = APP_NAME;
		info.Client_version = CLIENT_VERSION;
		info.User_id = string.Empty;
		info.LoginCode = string.Empty;
		info.Mac_addr = StaticFunctions.GetMacAddress();
		// The uppercase hex SHA-1 of the MAC text followed by the machine name, 40 characters
		// long, so it is the same on every run while both stay the same.
		info.deviceUniqueIdentifier = SHA1Encrypt(info.Mac_addr + Environment.MachineName).ToUpper();
		info.Device_uuid = info.deviceUniqueIdentifier;
		info.Device_id = Environment.MachineName;
	}

	public static bool HasCompleteConnect()
	{
		return hasCompleteConnect;
	}

	/// <summary>
	/// Logs in again from the start: the account request goes out once the connection is made.
	/// </summary>
	public static void ConnectToServer()
	{
		hasCompleteConnect = false;
		// The success delegate is what sends the login; ConnectToServer itself sends nothing.
		NetTransport.ConnectStart(ConnectSucessEvent);
	}

	/// <summary>
	/// Called on the socket thread once a connection is made with nothing waiting to be resent; sends
	/// the account request while the login is not complete.
	/// </summary>
	public static void ConnectSucessEvent()
	{
		DebugText.Log("ConnectSucess");
		// A connection made after login has completed sends nothing, so a reconnect logs in again
		// only if ConnectToServer has cleared the flag first.
		if (!hasCompleteConnect)
		{
			// Goes through the table so that the account entry's send delegate, SendAccount, is
			// the one used.
			packetDic[Key(ACCOUNT_MID, ACCOUNT_AID)].callPacket();
		}
	}

	private static void SendAccount()
	{
		// No data is passed; AddOneTask replaces the null with an empty Hashtable.
		AddOneTask(new Task(ACCOUNT_MID, ACCOUNT_AID, null, ACCOUNT_SIGN));
	}

	/// <summary>
	/// Reply of the account request: the player's state.
	/// </summary>
	public static void Account_CallBack(string ret)
	{
		JSON js = StaticFunctions.GetJsonInfo(ret);
		ResultInfo result = (ResultInfo)js.ToInt("Result");
		// Any other result shows the enum's name as the error and leaves Data and both login flags
		// untouched, so hasCompleteConnect stays false.
		if (result != ResultInfo.SUCCEED)
		{
			ShowError(result.ToString());
			return;
		}
		Data.PlayerUid = js.ToInt("Uid");
		if (!Data.isMomoUser)
		{
			Data.playerNameStr = js.ToString("Name");
		}
		Data.gold = js.ToInt("Gold");
		Data.gem = js.ToInt("Crystal");
		Data.friendPoint = js.ToInt("Friendpoint");
		Data.exps = js.ToArray<int>("Exps");
		Data.playerTotalExp = js.ToInt("Exp");
		Data.SetPlayerLevel(Data.playerTotalExp);
		Data.fightPower = js.ToInt("Fight");
		Data.WorldRank = js.ToInt("WorldRank");
		Data.PhyBuyNum = js.ToInt("Phy_buynum");
		Data.SysMsgNum = js.ToInt("Sysmsg");
		ResolveLevelInfo(js.ToJSON("Level_star"), Data.levelStarInfo);
		ResolveLevelInfo(js.ToJSON("Hell_level_star"), Data.hellLevelStarInfo);
		ResolveLevelInfo(js.ToJSON("Level_limit"), Data.levelTimeLimitInfo);
		// Reset before summing so a second login does not add onto the first total; e.g. levels
		// with 3 and 2 stars plus a hell level with 1 give 6.
		Data.starAll = 0;
		foreach (int star in Data.levelStarInfo.Values)
		{
			Data.starAll += star;
		}
		foreach (int star in Data.hellLevelStarInfo.Values)
		{
			Data.starAll += star;
		}
		PhysicalPowerNet.PhysicalPower = js.ToInt("Phy_power");
		PhysicalPowerNet.phySecond = js.ToInt("Phy_lefttime");

		// Each module reads its own fields from the same reply object.
		MissionNet.ResolveMissionInfo(js);
		MechNet.ResolveMechInfo(js);
		GunnerNet.ResolveGunnerInfo(js);
		StrengNet.ResolveStrengInfo(js);
		ChallengeNet.ResolveChallengeInfo(js);
		ActiveNet.ResolveActiveInfo(js);
		ChallengeRankReward.InitRankRewardInfo(js);
		NotificationText.ResolveNoticeInfo(js);
		FraudCheckText.SetFraudCheck(js.ToInt("FraudCheck"));
		GuideManager.guideState = js.ToInt("Guide_state");
		FunctionOpen.unlockState = js.ToInt("Unlock_state");
		// the reply does not hold the friends: they come with the friend list
		FriendNet.LoadFriendList();

		// The flags are set last, so if anything above throws, the login stays incomplete.
		isInited = true;
		hasCompleteConnect = true;
	}

	// {"<level id>": value} into the dictionary.
	private static void ResolveLevelInfo(JSON js, Dictionary<int, int> dic)
	{
		// A missing object leaves the dictionary as it is.
		if (js == null)
		{
			return;
		}
		foreach (string key in js.fields.Keys)
		{
			// Entries are set or overwritten, never removed, so levels from an earlier reply stay
			// in place; e.g. {"12": 3} sets dic[12] = 3, and a key that is not integer text makes
			// int.Parse throw.
			dic[int.Parse(key)] = js.ToInt(key);
		}
	}

	/// <summary>
	/// Queues the task's text for NetTransport; a task without data or route goes with the base fields.
	/// </summary>
	public static void AddOneTask(Task task)
	{
		// Null data and route are filled in, so a task never goes out with either one null.
		if (task.dataHash == null)
		{
			task.dataHash = new Hashtable();
		}
		if (task.sign == null)
		{
			task.sign = string.Empty;
		}
		// Only the latest task is kept: sending another before the reply replaces it, and
		// CompleteOneTask then clears the newer one.
		curTask = task;
		NetTransport.Send(task.GetTaskSign(), task.MID, task.AID);
	}

	/// <summary>
	/// Logs and clears the pending task; with none pending it does nothing, so a second call adds
	/// no log line.
	/// </summary>
	public static void CompleteOneTask()
	{
		if (curTask != null)
		{
			DebugText.Log("CompleteOneTask:" + curTask.MID + "," + curTask.AID);
			curTask = null;
		}
	}

	/// <summary>
	/// Runs on the socket thread: hands the reply to its handler, which NetTransport runs in the next frame.
	/// </summary>
	public static void NetPacketFilter(string json, int mid, int aid)
	{
		NetPacket packet;
		// An unknown pair is only logged and an entry without a handler is dropped; either way no
		// handler runs and curTask stays set.
		if (packetDic.TryGetValue(Key(mid, aid), out packet))
		{
			if (packet.callBackPacket != null)
			{
				NetTransport.CallBack(packet.callBackPacket, json);
			}
		}
		else
		{
			DebugText.Log("NoPacket:" + mid + "," + aid);
		}
	}

	/// <summary>
	/// The account body is the common GetGameJson fields plus the device and login fields from
	/// info.
	/// </summary>
	public static JSON GetAccountJson()
	{
		JSON json = GetGameJson();
		json["App_name"] = info.App_name;
		json["Mac_addr"] = info.Mac_addr;
		json["Device_id"] = info.Device_id;
		json["Device_uuid"] = info.Device_uuid;
		json["LoginCode"] = info.LoginCode;
		return json;
	}

	public static JSON GetGameJson()
	{
		JSON json = new JSON();
		json["User_id"] = info.User_id;
		json["Client_version"] = info.Client_version;
		// Whole seconds, so two requests sent in the same second carry the same Time.
		json["Time"] = GetTimeStamp();
		return json;
	}

	/// <summary>
	/// Adds "Sign" = SHA1 of the route and the JSON text, and returns the text to send.
	/// </summary>
	public static string GetSignature2(JSON json, string sign)
	{
		// The hash is taken before Sign is set, so it covers the route followed by the body
		// without Sign; the returned text is serialized again and so carries Sign as well.
		json["Sign"] = SHA1Encrypt(sign + json.serialized);
		return json.serialized;
	}

	public static int GetTimeStamp()
	{
		// The cast drops the fraction, e.g. 1.9 seconds after the Unix epoch gives 1.
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	public static string SHA1Encrypt(string str)
	{
		using (SHA1 sha1 = SHA1.Create())
		{
			// The UTF-8 bytes are hashed and each of the 20 hash bytes is written as two lowercase
			// hex digits, giving 40 characters; NetInfoInit uppercases the result, while the
			// signature keeps it lowercase.
			byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(str));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static void ShowError(int textId)
	{
		// Looks up the text for the id, then takes the same path as a string message.
		ShowError(GlobalTextInfo.GetGlobalText(textId));
	}

	/// <summary>
	/// The native dialog on a device; in the editor only the log.
	/// </summary>
	public static void ShowError(string msg)
	{
		Debug.Log("ShowError:" + msg);
		DebugText.Log(msg);
		XCodeMsgManager.ShowServerInfo(msg);
	}
}
