/*
 * Sends the begin-PVE request and handles its reply. BeginPve stores the success and fail
 * callbacks in static fields, blocks touch input and queues a network task. A later call replaces
 * the stored callbacks. BeginPve_CallBack completes the task. On SUCCEED it updates hire wait
 * time, friend points, physical power and mission counters, then invokes the success callback. For
 * the three listed failure codes it invokes and clears the fail callback.
 */
using UnityEngine;
using System.Collections;
using MiniJSON2;
/// <summary>
/// Pve网络请求
/// </summary>
public class PveNet {
	private static System.Action useSuccessFunction;
	private static System.Action useFailFunction;

	//开始pve
	/// <summary>
	/// 开始Pve
	/// </summary>
	/// <param name='_levelId'>
	/// 关卡ID
	/// </param>
	/// <param name='employInfo'>
	/// 雇佣的好友信息
	/// </param>
	public static void BeginPve (int _levelId, FriendCardInfo employInfo,System.Action _useSuccessFunction = null, System.Action _useFailFunction = null) {
		// Hell mode is sent as a negated level id, so level 12 becomes -12.
		_levelId = LevelPlane.isHellMode ? _levelId * -1 : _levelId;
		PlaneManager.isCanTouch = false;
		useFailFunction = _useFailFunction;
		useSuccessFunction = _useSuccessFunction;
		Hashtable hasht;
		hasht = new Hashtable () {
			{ "Level", _levelId }
		};
		if (employInfo != null) {
			hasht.Add ("EmployID", employInfo.momoUserInfo.id);
			FriendType employType = employInfo.friendType;
			// MomoGameFriend is reported to the server as MomoFriend.
			if (employType == FriendType.MomoGameFriend) {
				employType = FriendType.MomoFriend;
			}
			hasht.Add ("EmployClass", (int)employType);
		} else {
			Debug.Log ("BeginPve NoemployId");
		}


		//加入任务
		Task netTask = new Task (2, 40, hasht, "v1/game_info/begin_pve&");
		NetworkRoutine.AddOneTask (netTask);//加入网络执行器
	}

	//开始pve回调
	/// <summary>
	/// 开始Pve回调
	/// </summary>
	/// <param name='ret'>
	/// Array:Result,Phy_lefttime,Task.
	/// </param>
	public static void  BeginPve_CallBack (string ret) {
		NetworkRoutine.CompleteOneTask ();
		Debug.Log ("BeginPve_CallBack:" + ret);
		JSON jsonArr = StaticFunctions.GetJsonInfo (ret);
		ResultInfo ri = (ResultInfo)jsonArr.ToInt ("Result");
		// Results are dispatched only when HasErrorPlane returns false. Codes other than those
		// listed do nothing here.
		if (!BoxPlane.HasErrorPlane (ri)) {
			switch (ri) {
			case ResultInfo.SUCCEED:        
				// Starting a level preselects the defeat end plane.
				EndPlane.showPlane = EndPlane.ShowEndPlane.PVE_DEFEAT_PLANE;
				if (SelectLevel.employInfo != null && FriendNet.friendInfoDic.ContainsKey (SelectLevel.employInfo.momoUserInfo.id)) {
					FriendNet.friendInfoDic [SelectLevel.employInfo.momoUserInfo.id].gameUserInfo.hireWaitTime = jsonArr.ToFloat ("Employ_time");
				}

				PhysicalPowerNet.phySecond = jsonArr.ToInt ("Phy_lefttime");
				if (SelectLevel.employInfo == null) {
					VictoryNet.getFriendPoint = 0;
				} else {
					// Friend points per hire are 20 for either Momo friend type and 10 for
					// GameFriend. Any other type, or no hire, gives 0.
					switch (SelectLevel.employInfo.friendType) {
					case FriendType.MomoFriend:
					case FriendType.MomoGameFriend:
						VictoryNet.getFriendPoint = 20;
						break;
					case FriendType.GameFriend:
						VictoryNet.getFriendPoint = 10;
						break;
					default:
						VictoryNet.getFriendPoint = 0;
						break;
					}
				}

				//第一次挑战关卡好友雇佣奖励友点
				if (jsonArr.fields.ContainsKey ("FriendPoint")) {
					// FriendPoint is optional, and when present it replaces the stored total
					// rather than adding to it.
					Data.friendPoint = jsonArr.ToInt ("FriendPoint");
				}

				//任务
				if (SelectLevel.li.bossNames == null || SelectLevel.li.bossNames.Length == 0) {//如果这关没有精英
					// The elite-point mission gains 10 when the level lists no bosses, and 20 when
					// it lists any.
					MissionNet.paramsArr [(int)MissionTypeInfo.POINT_ELITE_NUM] += 10;
				} else {//有精英
					MissionNet.paramsArr [(int)MissionTypeInfo.POINT_ELITE_NUM] += 20;
				}
				if (SelectLevel.employInfo != null) {
					// Only these three friend types count toward the use-friend mission.
					if (SelectLevel.employInfo.friendType == FriendType.GameFriend || SelectLevel.employInfo.friendType == FriendType.MomoFriend || SelectLevel.employInfo.friendType == FriendType.MomoGameFriend) {
						MissionNet.paramsArr [(int)MissionTypeInfo.USE_FRIEND_NUM]++;
					}
				}
				
				//活动
				MissionNet.paramsArr [(int)MissionTypeInfo.USE_FPOINT]++;
				
				PhysicalPowerNet.PhysicalPower = jsonArr.ToInt ("Phy_power");
				MissionNet.RefreshMissionInfoDic (jsonArr.ToArray<int> ("Task"));
				MissionNet.RefreshActivityMission (jsonArr.ToArray<int> ("Activities"));
				// Unlike the fail callback, the success callback is not cleared after use.
				if (useSuccessFunction != null) {
					useSuccessFunction ();
				}
				break;
			case ResultInfo.PHYSICALPOWER_NOT_ENOUGH:
			case ResultInfo.LEVELNUM_NOT_ENOUGH:
			case ResultInfo.MECH_BAG_FULL:
				if (useFailFunction != null) {
					useFailFunction ();
					useFailFunction = null;
				}
				break;
			}
		}
		// Touch is restored after every reply, including error planes and unhandled codes.
		PlaneManager.isCanTouch = true;
	}

	private static void BeginPveOpenSelectPlaneYes () {
		PhysicalPowerNet.BuyPhysicalPower ();
	}
}
