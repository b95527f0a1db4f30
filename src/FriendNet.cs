/*
 * Keeps the player's friend state in static collections and runs the friend-related request and
 * reply pairs. Each request method blocks input (Global.DisableAll or PlaneManager.isCanTouch) and
 * queues a Task on NetworkRoutine. The matching reply method parses the JSON, checks Result,
 * usually restores input, updates friendInfoDic, the request lists or counters, and then fires a
 * stored callback. friendInfoDic maps a user id to a FriendCardInfo whose friendType records the
 * relationship, and friendInfoHireDic is a sorted view rebuilt from it. RequestAddFriend,
 * DeleteFriend and LoadFriendList share static callback fields, so a second request sent before
 * the first reply replaces the first one's callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Wraps a name and a raw int array that is read by position: element 0 is an online flag and
/// element 1 a rank level, so the array needs at least two elements.
/// </summary>
public class FriendInfo{
	int[] infoArr;
	public string name;
	public FriendInfo(string _name,int[] _infoArr)
	{
		name = _name;
		infoArr = _infoArr;
	}
	public bool isOnline
	{
		get{
			// Any non-zero value counts as online.
			return infoArr [0]== 0 ? false : true;
		}
	}
	public int rankLevel
	{
		get{
			return infoArr[1];
		}
	}

}

public class FriendNet {
	
	/// <summary>
	/// 玩家好友信息的Dictionary
	/// key为好友的id
	/// value是对应好友的信息
	/// </summary>
	public static Dictionary<string, FriendCardInfo> friendInfoDic = new Dictionary<string, FriendCardInfo>();
	/// <summary>
	/// Holds the same cards as friendInfoDic, minus the player and incomplete entries, keyed by
	/// momoUserInfo.id; AddGameFriends also inserts new friends here without re-sorting.
	/// </summary>
	public static Dictionary<string, FriendCardInfo> friendInfoHireDic = new Dictionary<string, FriendCardInfo>();

	/// <summary>
	/// 玩家收到的好友申请任务列表
	/// </summary>
	public static ArrayList lstFriendRequest = new ArrayList();


	public static string curFriendRequestInfoId = "";
	/// <summary>
	/// Fired at the end of SetUnauthorizedFriendList, once lstUnauthorizedFriendList has been
	/// rebuilt.
	/// </summary>
	public static System.Action onSetUnauthorizedFriendList;
	/// <summary>
	/// MomoUserInfo entries from the last unauthorized-friend fetch, with uninvited users first and
	/// already-invited ones (IsInvited set) last.
	/// </summary>
	public static ArrayList lstUnauthorizedFriendList = new ArrayList();

	/// <summary>
	/// Ids from sc_get_invited_info; SetUnauthorizedFriendList reads this list to flag and reorder
	/// invited users, so it must be filled first.
	/// </summary>
	public static List<string> lstInvitedMomoFriend = new List<string>();

	#region 初始化玩家自身的游戏信息
	/// <summary>
	/// 获取玩家最高战斗关卡
	/// </summary>
	/// <returns>The player max battle level.</returns>
	public static int GetPlayerMaxBattleLevel()
	{
		int starLevel = 0;
		// Walks level-key/star-count pairs in the collection's enumeration order and keeps the
		// last key with stars, skipping keys whose value mod 1000 is 11 and the key 1000 itself;
		// the first key with zero or fewer stars ends the walk. For example, {1001:3, 1002:2,
		// 1011:1, 1003:0, 1004:2} returns 1002, and an empty collection returns 0.
		foreach (KeyValuePair<int, int> pair in Data.levelStarInfo) {
			if (pair.Value > 0  && pair.Key % 1000 != 11 && pair.Key !=1000) {
					starLevel = pair.Key;
			}
			else if (pair.Value <=0) {
				break;
			}
		}
		return starLevel;
	}
	/// <summary>
	/// 获取玩家最高地狱关卡
	/// </summary>
	/// <returns>The player max hell level.</returns>
	public static int GetPlayerMaxHellLevel()
	{
		int starLevel = 0;
		// Same walk as GetPlayerMaxBattleLevel, but over the hell-level stars.
		foreach (KeyValuePair<int, int> pair in Data.hellLevelStarInfo) {
			if (pair.Value > 0 && pair.Key % 1000 != 11 && pair.Key !=1000) {
				starLevel = pair.Key;
			}
			else if (pair.Value <=0) {
				break;
			}
		}
		return starLevel;
	}
	
	public static void InitSelGameInfo(string id)
	{
		// Both maxima are computed first. An existing card gets only its gameUserInfo and
		// friendType overwritten, so a momoUserInfo already set by InitSelMomoInfo is kept.
		int battleLevel = GetPlayerMaxBattleLevel();
		int hellLevel = GetPlayerMaxHellLevel();
		if (friendInfoDic.ContainsKey (id)) {
			friendInfoDic[id].gameUserInfo = new GameUserInfo(	MechNet.currentMechInfo,
		                                                       	MechNet.equipInfoArr,
		                                                       	ChallengeNet.sumScore,
		                                                       	battleLevel,
		                                                       	hellLevel,
		                                                       	Data.starAll,
		                                               			Data.PlayerTotalExp,
			                                               		Data.fightPower);
			friendInfoDic[id].friendType = FriendType.Self;
		} else {
			FriendCardInfo friendCardInfo = new FriendCardInfo ();
			friendCardInfo.gameUserInfo = new GameUserInfo(	MechNet.currentMechInfo,
			                                                   MechNet.equipInfoArr,
			                                                   ChallengeNet.sumScore,
			                                                   battleLevel,
			                                                   hellLevel,
			                                                   Data.starAll,
			                                                  Data.PlayerTotalExp,
			                                                  Data.fightPower);
			friendCardInfo.friendType = FriendType.Self;
			friendInfoDic.Add (id, friendCardInfo);
		}

	}
	public static void InitSelMomoInfo(MomoUserInfo info)
	{
		// The Momo half of the card, keyed by info.id; any gameUserInfo already on the card stays
		// in place.
		if (friendInfoDic.ContainsKey (info.id)) {
			friendInfoDic [info.id].momoUserInfo = info;
			friendInfoDic[info.id].friendType = FriendType.Self;
		} else {
			FriendCardInfo FCardInfo = new FriendCardInfo();
			FCardInfo.momoUserInfo = info;
			FCardInfo.friendType = FriendType.Self;
			friendInfoDic.Add(info.id,FCardInfo);
		}

	}
	
	#endregion

	#region Init和Revise 游戏好友背包信息
	//在FriendNet.GetPlayersInfo_CallBack后可调用，但是在主界面不推荐

	public static void FreshFriendInfoHireDic()
	{
		friendInfoHireDic.Clear(); //按好友列表的顺序
		List<FriendCardInfo> arr = new List<FriendCardInfo> (); //按派遣时间从小到大
		//从好友列表中获取
		foreach (KeyValuePair<string, FriendCardInfo> pair in friendInfoDic) {
			// Cards lacking either half are skipped, and so is the player's own entry, matched
			// against NetworkRoutine.info.User_id.
			if(pair.Value==null || pair.Value.gameUserInfo ==null||pair.Value.momoUserInfo == null)
			{
				continue;
			}
			if (pair.Key != NetworkRoutine.info.User_id) {
				arr.Add(pair.Value);
			}
		}
		//找出最久的好友点击
		arr.Sort(new HireWaitTimeComPare());

		// Entries are re-keyed by momoUserInfo.id rather than by the friendInfoDic key, and
		// Dictionary.Add throws if two cards share that id.
		foreach (FriendCardInfo value in arr) {
			friendInfoHireDic.Add(value.momoUserInfo.id,value);
		}
		arr.Clear();
	}

	#endregion
	public static void SetUnauthorizedFriendList(string jsonStr)
	{
		// Input blocked by cs_get_invited_info is re-enabled here, when the friend-list reply
		// arrives.
		Global.EnableAll ();
		List<MomoUserInfo> lower = new List<MomoUserInfo>();
		lstUnauthorizedFriendList.Clear ();
		// The payload holds one user record per ';'-separated segment, each parsed by the
		// MomoUserInfo constructor.
		string[] ss = jsonStr.Split (';');
		foreach(string str in ss)
		{
			MomoUserInfo info = new MomoUserInfo(str,null);
			// Invited users are held back in lower and appended after the loop, so they end up
			// after all uninvited ones; the single hard-coded id is dropped only when it is not in
			// the invited list.
			if(lstInvitedMomoFriend.Contains(info.id))
			{
				info.IsInvited = true;
				lower.Add(info);
			}else
			{
				if(info.id!= "NitVbTZQT1hrTHBaNDhyYjZ0MG5rZz09")
				{
					lstUnauthorizedFriendList.Add(info);
				}
			}
		}
		foreach(MomoUserInfo info in lower)
		{
			lstUnauthorizedFriendList.Add(info);
		}
		if (onSetUnauthorizedFriendList != null) {
			onSetUnauthorizedFriendList();
		}
	}
	public static System.Action invite_play_game_callback;
	public static void cs_invite_play_game(string momo_friend_id)
	{
		Global.DisableAll();

		//新建一个socket消息
		Hashtable hashtable = new Hashtable ();		
		// The friend id is sent under Momo_id, and input stays disabled until sc_invite_play_game
		// runs.
		hashtable.Add ("Momo_id", momo_friend_id);
		Task curMsg = new Task ((int)ProtocolType.SOCIAL,
		                        (int)SocialType.invite_play_game,
		                        hashtable,
		                        "v1/social/invite_play_game&");
		NetworkRoutine.AddOneTask (curMsg);
	}
	public static void sc_invite_play_game(string ret)
	{
		Global.EnableAll ();
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo (ret);
		ResultInfo res = (ResultInfo) jsonInfo.ToInt("Result");
		// Any result other than SUCCEED returns here, leaving Data.friendPoint and the callback
		// untouched; input has already been re-enabled above.
		switch (res) {
		case ResultInfo.SUCCEED:
			
			break;

		default:
			return;
		}
		// The reply carries the updated friend-point total, which is stored before the callback so
		// the callback sees it.
		Data.friendPoint = jsonInfo.ToInt("Friendpoint");
		if (invite_play_game_callback != null) {
			invite_play_game_callback();
		}

	}
	public static System.Action<MiniJSON2.JSON> on_get_invited_info_success;
	public static void cs_get_invited_info()
	{
		Global.DisableAll();
		Hashtable hashtable = new Hashtable();
		Task curMsg = new Task((int)ProtocolType.SOCIAL, (int)SocialType.get_invited_info, hashtable, "v1/social/get_invited_info&");
		NetworkRoutine.AddOneTask(curMsg);

	}
	/// <summary>
	/// Re-enables input itself only on a non-success result. On success, SetUnauthorizedFriendList
	/// does that once the friend list arrives.
	/// </summary>
	public static void sc_get_invited_info(string ret)
	{
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt ("Result");
		switch (res) {
		case ResultInfo.SUCCEED:
			// The invited list is replaced rather than merged; when the reply has no Info field it
			// stays empty.
			lstInvitedMomoFriend.Clear();
			if(jsonInfo.fields.ContainsKey("Info"))
			{
				//data.Info[i]是GameUser的接受者。
				string[] ids = jsonInfo.ToArray<string>("Info");
				foreach(string _id in ids)
				{
					lstInvitedMomoFriend.Add(_id);
				}
			}
			// The unauthorized friend list is requested only after lstInvitedMomoFriend is filled,
			// because SetUnauthorizedFriendList uses it to flag invited users. The success
			// callback below fires right away, before that list arrives.
			MomoMsgManager.MomoGetFriendList(MomoMsgManager.MDKAuthType.MDKAuthTypeUnauthorized,SetUnauthorizedFriendList);
			if(on_get_invited_info_success != null)
			{

				on_get_invited_info_success(jsonInfo);
			}else{
				Debug.LogWarning("on_get_invited_info_success == null");
			}
			break;
		default:
			Global.EnableAll ();
			break;
		}
		
	}


	#region 加载好友申请信息
	public static System.Action load_friend_request_list_callback;
	public static void cs_load_friend_request_list()
	{
		Global.DisableAll();
		Hashtable hashtable = new Hashtable();
		Task curMsg = new Task((int)ProtocolType.FRIEND, (int)FriendType.load_friend_request_list, hashtable, "v1/friend/load_friend_request_list&");
		NetworkRoutine.AddOneTask (curMsg);
	}
	public static void sc_load_friend_request_list(string ret)
	{
		Global.EnableAll ();
		MiniJSON2.JSON jsonInfo =StaticFunctions.GetJsonInfo (ret);
		
		ResultInfo res = (ResultInfo)jsonInfo.ToInt ("Result");
		switch (res) {
		case ResultInfo.SUCCEED:
			MiniJSON2.JSON subJson = jsonInfo.ToJSON("Info");
			// Only the keys of Info are used; they are copied into an array for
			// MomoMsgManager.MomoGetUsersInfo.
			string[] arrKeys = new string[subJson.fields.Count];
			int i = 0;
			foreach (string key in  subJson.fields.Keys){
				arrKeys[i++] = key;
			}
            // The pending-request count comes from the key count, and the role panel is refreshed
            // before the user lookup finishes.
            Data.FriendRequestMsgNum = subJson.fields.Count;
            RolePlane.UpdateBaseInfo();
			// With no keys, the list is cleared and the callback fired here instead of in
			// scmomo_load_friend_request_list. A non-SUCCEED result falls out of the switch with
			// nothing changed beyond re-enabled input.
			if(subJson.fields.Count > 0){
				MomoMsgManager.MomoGetUsersInfo(arrKeys, scmomo_load_friend_request_list);
			}
			else if(load_friend_request_list_callback != null)
			{
				lstFriendRequest.Clear ();
				load_friend_request_list_callback();
			}else {
				DebugText.Log("load_friend_request_list_callback == null");
			}
			break;
		}

	}
	public static void scmomo_load_friend_request_list(string jsStr)
	{
		lstFriendRequest.Clear ();
		// Rebuilds the list from scratch, with one MomoUserInfo per ';'-separated record.
		string[] arrUserJson = jsStr.Split (';');
		foreach (string line in arrUserJson) {
			MomoUserInfo info = new MomoUserInfo(line, null);
			lstFriendRequest.Add(info);
			Debug.Log ("lstFriendRequest.Add:" + info.name);
		}
		if(load_friend_request_list_callback != null)
		{
			load_friend_request_list_callback();
		} else {
			Debug.Log("load_friend_request_list_callback == null");
		}
	}
	#endregion
	#region 发送对他人好友请求
	/// <summary>
	/// RequestAddFriend sets both of these fields, while DeleteFriend and LoadFriendList set only
	/// the success one; each new request replaces whatever is stored.
	/// </summary>
	private static System.Action useSuccessFunction;
	private static System.Action useFailFunction;
	public static void RequestAddFriend(string _friend_id, System.Action _useSuccessFuntion = null, System.Action _useFailFunction = null)
	{
		PlaneManager.isCanTouch = false;
		useSuccessFunction = _useSuccessFuntion;
		useFailFunction = _useFailFunction;
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("Friend_id", _friend_id);
		// Employ is sent only when an employed friend is set in either SelectLevel or
		// ChallengeNet.
		if (SelectLevel.employInfo != null || ChallengeNet.employFriendInfo != null) {
			hashtable.Add ("Employ", 1);
		}

		Task curMsg = new Task ((int)ProtocolType.FRIEND,
		                        (int)FriendType.request_add_friend,
		                        hashtable,
		                        "v1/friend/request_add_friend&");
		NetworkRoutine.AddOneTask (curMsg);
	}
	public static void RequestAddFriend_CallBack(string ret){
		PlaneManager.isCanTouch = true;
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo (ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt ("Result");
		// When BoxPlane.HasErrorPlane returns true for res, neither callback runs. Otherwise
		// SUCCEED runs the success callback and any other result runs the failure one, and each is
		// cleared after its single use.
		if (!BoxPlane.HasErrorPlane (res)) {

			switch (res) {
			case ResultInfo.SUCCEED:
				if (useSuccessFunction != null) {
					useSuccessFunction ();
					useSuccessFunction = null;
				}
				break;
			default:
				if (useFailFunction != null) {
					useFailFunction ();
					useFailFunction = null;
				}
				break;
			}
		} else {
		}
	}
	#endregion
	#region 接受他人的好友请求
	public static System.Action acceptOrRejectFriendRequestCallback;
	public static void AcceptAddFriend(string _friend_id, System.Action _useSuccessFuntion = null, System.Action _useFailFunction = null)
	{
		// Blocks both Global input and PlaneManager touch; AcceptAddFriend_CallBack restores both
		// before reading the reply.
		Global.DisableAll();
		PlaneManager.isCanTouch = false;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Friend_id", _friend_id);
	
		Task curMsg = new Task((int)ProtocolType.FRIEND,
		                       (int)FriendType.accept_add_friend,
		                       hashtable,
		                       "v1/friend/accept_add_friend&");
		NetworkRoutine.AddOneTask(curMsg);
	
	}
	public static void AcceptAddFriend_CallBack(string ret)
	{
		Global.EnableAll();
		PlaneManager.isCanTouch = true;
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt("Result");
		switch (res){
		case ResultInfo.SUCCEED:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("AcceptFriendRequestSuccess"));
			// Info is merged through AddGameFriends, then the pending-request count drops by one
			// and the shared accept/reject callback runs.
			AddGameFriends(jsonInfo.fields ["Info"] as MiniJSON2.JSON);
            Data.FriendRequestMsgNum--;
            if(acceptOrRejectFriendRequestCallback != null)
            {
                acceptOrRejectFriendRequestCallback();
            }
			break;
			// The two full-list results get localized messages, and any other failure shows the
			// raw enum name.
			case ResultInfo.FRIEND_FULL:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("FRIEND_FULL"));
			break;
			case ResultInfo.PEER_FRIEND_FULL:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("PEER_FRIEND_FULL"));
			break;
		default:
			FloatMessage.Instance.PlayFloatMessage(res.ToString());
			break;
		}
	}
	/// <summary>
	/// Info maps user id to game info. For a known id, MomoFriend becomes MomoGameFriend,
	/// MomoGameFriend stays one, any other type becomes GameFriend, and the game info is
	/// replaced. A new id goes into both dictionaries as the same object, and the rest of its
	/// info is fetched asynchronously.
	/// </summary>
	static void AddGameFriends(MiniJSON2.JSON user_info)
	{
		foreach(KeyValuePair<string,object> k in user_info.fields){
			FriendCardInfo newacceptInfo = new FriendCardInfo();
			newacceptInfo.gameUserInfo = new GameUserInfo(k.Value as MiniJSON2.JSON);
			newacceptInfo.friendType = FriendType.GameFriend;
			if(FriendNet.friendInfoDic.ContainsKey(k.Key)){
				if(FriendNet.friendInfoDic[k.Key].friendType == FriendType.MomoFriend || FriendNet.friendInfoDic[k.Key].friendType == FriendType.MomoGameFriend){
					FriendNet.friendInfoDic[k.Key].friendType = FriendType.MomoGameFriend;
				}else{
					FriendNet.friendInfoDic[k.Key].friendType = FriendType.GameFriend;
				}
				FriendNet.friendInfoDic[k.Key].gameUserInfo = newacceptInfo.gameUserInfo;
			}else{
				FriendNet.friendInfoDic.Add(k.Key, newacceptInfo);
				FriendNet.friendInfoHireDic.Add(k.Key, newacceptInfo);
				// The Momo details arrive later through Data.AddMomoInfoOfGameFriend. Until then
				// momoUserInfo is null, so FreshFriendInfoHireDic skips this card.
				MomoMsgManager.MomoGetUserInfo(k.Key,Data.AddMomoInfoOfGameFriend);
			}
		}
	}
	#endregion

	#region 拒绝他人好友请求
	public static void cs_RejectAddFriend(string _friend_id)
	{
		Global.DisableAll();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Friend_id", _friend_id);
		
		Task curMsg = new Task((int)ProtocolType.FRIEND,
		                       (int)FriendType.reject_add_friend,
		                       hashtable,
		                       "v1/friend/reject_add_friend&");
		NetworkRoutine.AddOneTask(curMsg);
	}
	public static void sc_RejectAddFriend(string ret){
		Global.EnableAll();

		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt("Result");
		switch (res)
		{
		case ResultInfo.SUCCEED:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("RejectFriendRequestSuccess"));
            // Here the callback runs before Data.FriendRequestMsgNum is decremented, the reverse
            // of AcceptAddFriend_CallBack, so it sees the count from before the decrement.
            if(acceptOrRejectFriendRequestCallback != null)
            {
                acceptOrRejectFriendRequestCallback();
            }
            Data.FriendRequestMsgNum--;
            DebugText.Log("拒绝添加对方为好友。");
			break;
		default:
			FloatMessage.Instance.PlayFloatMessage(res.ToString());
			break;
		}

	}
	#endregion
	#region 删除好友
	/// <summary>
	/// The id is remembered for DeleteFriend_CallBack, which reads it instead of the reply.
	/// </summary>
	public static string  deleteFriendId;
	public static void DeleteFriend(string _friend_id, System.Action _useSuccessFuntion = null, System.Action _useFailFunction = null)
	{
		Global.DisableAll();
		PlaneManager.isCanTouch = false;
		deleteFriendId = _friend_id;
		useSuccessFunction = _useSuccessFuntion;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Friend_id", _friend_id);
		
		Task curMsg = new Task((int)ProtocolType.FRIEND,
		                       (int)FriendType.delete_friend,
		                       hashtable,
		                       "v1/friend/delete_friend&");
		NetworkRoutine.AddOneTask(curMsg);
	}
	public static void DeleteFriend_CallBack(string ret)
	{
		Global.EnableAll();
		PlaneManager.isCanTouch = true;
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(res)) {

			switch (res) {
			case ResultInfo.SUCCEED:
				// On success the relationship is downgraded rather than removed: GameFriend
				// becomes NearBy, MomoGameFriend becomes MomoFriend, and any other type is left as
				// it is.
				if (friendInfoDic.ContainsKey(deleteFriendId)) {
					FriendType type = friendInfoDic [deleteFriendId].friendType;
					switch(type)
					{
					case FriendType.GameFriend:
						friendInfoDic [deleteFriendId].friendType = FriendType.NearBy;
						break;
					case FriendType.MomoGameFriend:
						friendInfoDic [deleteFriendId].friendType = FriendType.MomoFriend;
						break;
					}
				}else{
					DebugText.LogWarning("deleteFriendId not exists:"+deleteFriendId);
				}
				// After the downgrade, onDeleteFrirendSuccess, the tip panel and the stored
				// success callback run in that order; the success callback stays in the shared
				// field afterwards.
				if(onDeleteFrirendSuccess!=null)
					onDeleteFrirendSuccess();
				RolePlane.self.OpenTipPLane(6, PlayerCardPlane.self.AnimationEventAction);
				if (useSuccessFunction != null) {
					useSuccessFunction ();
				}
				break;

			}
		} else {
		}
	}
	#endregion
	/// <summary>
	/// Fired from DeleteFriend_CallBack on success, after the friend type has been downgraded.
	/// </summary>
	public static System.Action onDeleteFrirendSuccess;

	#region 获取好友列表
	public static void LoadFriendList (System.Action _useSuccessFuntion = null, System.Action _useFailFunction = null)
	{
		// Only the touch flag is blocked here; Global input is left enabled.
		PlaneManager.isCanTouch = false;

		useSuccessFunction = _useSuccessFuntion;
		Hashtable hashtable = new Hashtable();
		Task curMsg = new Task((int)ProtocolType.FRIEND,
		                       (int)FriendType.load_friend_list,
		                       hashtable,
		                       "v1/friend/load_friend_list&");
		NetworkRoutine.AddOneTask(curMsg);
	}
	
	public static void LoadFriendList_CallBack(string ret)
	{
		PlaneManager.isCanTouch = true;
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(res))
		{
			switch (res)
			{
			case ResultInfo.SUCCEED:
				// The list goes through AddGameFriends, so existing cards keep their Momo data and
				// only get new game info and type, and friends missing from the reply are not
				// removed.
				AddGameFriends(jsonInfo.fields ["Info"] as MiniJSON2.JSON);
				if (useSuccessFunction != null)
				{
					useSuccessFunction();
				}
				break;
				
			}
		}
		else
		{
		}
	}
	#endregion

	#region 设置好友头像
	/// <summary>
	/// Sets the photo texture.
	/// 给材质图片赋值
	/// </summary>
	/// <param name="mat">Mat.</param>
	/// <param name="texture">Texture.</param>
	public static void SetPhotoTexture(Material mat, Texture2D texture)
	{
		// A null texture leaves the material's current texture in place.
		if (texture != null)
		{
			mat.mainTexture = texture;
		}
	}
	#endregion
	#region 获取指定玩家信息集合
	/// <summary>
	/// This callback is kept apart from the shared success callback, so GetPlayerInfo does not
	/// replace the callbacks of pending friend requests.
	/// </summary>
	private static System.Action<Dictionary<string, GameUserInfo>> getGameInfoCallBack;
	public static void GetPlayerInfo(string[] userIdArr, System.Action<Dictionary<string, GameUserInfo>> _getGameInfoCallBack)
	{
		PlaneManager.isCanTouch = false;
		getGameInfoCallBack = _getGameInfoCallBack;
		Hashtable hashtable = new Hashtable();
		// The ids go out as a string array under Ids.
		hashtable.Add("Ids", userIdArr);
		Task curMsg = new Task((int)ProtocolType.GAME_INFO,
		                       (int)GameInfoType.get_player_info,
		                       hashtable,
		                       "v1/game_info/get_player_info&");
		NetworkRoutine.AddOneTask(curMsg);
	}
	public static void GetPlayersInfo_CallBack(string ret)
	{
		Debug.Log ("GetPlayersInfo_CallBack:" + ret);
		MiniJSON2.JSON jsonInfo = StaticFunctions.GetJsonInfo(ret);
		ResultInfo res = (ResultInfo)jsonInfo.ToInt("Result");
		if (!BoxPlane.HasErrorPlane(res))
		{
			switch (res)
			{
			case ResultInfo.SUCCEED:
				// Each Info entry maps a user id to its game JSON; the callback gets the parsed
				// dictionary only when Info is present.
				if (jsonInfo.fields.ContainsKey("Info"))
				{
					MiniJSON2.JSON infoJson = jsonInfo.ToJSON("Info");
                    Dictionary<string, GameUserInfo> infoDic = new Dictionary<string, GameUserInfo>();
					foreach (KeyValuePair<string, object> pair in infoJson.fields)
					{
						MiniJSON2.JSON friendJson = pair.Value as MiniJSON2.JSON;

                        infoDic.Add(pair.Key, new GameUserInfo(friendJson));
					}
					if (getGameInfoCallBack != null)
					{
						getGameInfoCallBack(infoDic);
					}
				}
				break;
			}
		}
		// Touch is restored whether or not an error plane is shown.
		PlaneManager.isCanTouch = true;
	}
	#endregion
	public static FriendType GetFriendType(string userId)
	{
		// The player's own id counts as Self only for a Momo user, checked against
		// Data.myMomoInfo.id; ids not in friendInfoDic are Other.
		if (Data.isMomoUser && userId == Data.myMomoInfo.id) {
			return FriendType.Self;
		}
		if (friendInfoDic.ContainsKey(userId))
		{
			return friendInfoDic[userId].friendType;
		}
		else
		{
			return FriendType.Other;
		}
	}
}

/// <summary>
/// 玩家好友卡片信息，可与FriendNet.friendInfoDic相匹配，前者是后者中对应好友的信息
/// </summary>
public class FriendCardInfo: System.IComparable<FriendCardInfo>{
	
	/// <summary>
	/// 好友的陌陌信息
	/// </summary>
	public MomoUserInfo momoUserInfo; 

	/// <summary>
	/// Game-side stats, null until set by InitSelGameInfo or AddGameFriends; FreshFriendInfoHireDic
	/// skips cards where this or momoUserInfo is null.
	/// </summary>
	public GameUserInfo gameUserInfo;
	
	/// <summary>
	/// 好友的类型:自己，不是好友
	/// </summary>
	public FriendType friendType; 
	/// <summary>
	/// 计算数据排名时临时保存排序结果集。
	/// </summary>
	public int rank;  
	public bool isApplication; // 显示勇者印章
	/// <summary>
	/// Leaves both info halves null and friendType at the enum's zero value.
	/// </summary>
	public FriendCardInfo(){
	}
	public FriendCardInfo(MomoUserInfo momoInfo ,FriendType type){
		momoUserInfo = momoInfo;
		friendType = type;
	}
	/// <summary>
	/// Compares the other card's score to this one's, so sorting puts higher sumChallengeScore
	/// first. For example, card50.CompareTo(card80) returns 80.CompareTo(50) = 1, which places
	/// card50 after card80. Both cards need a non-null gameUserInfo.
	/// </summary>
	public int CompareTo(FriendCardInfo friendCardInfo){
		return friendCardInfo.gameUserInfo.sumChallengeScore.CompareTo(gameUserInfo.sumChallengeScore);
	}
}
