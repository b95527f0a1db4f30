/*
 * Wraps a native library for login, user lookups, friends, ranks, purchases, sharing and
 * Android-only preference storage. Each public static request stores its callbacks in static
 * fields and calls the native function only on iPhone or Android; elsewhere most requests do
 * nothing, and login completes at once with stub values. Replies arrive on the string-taking
 * instance methods, which run the stored callbacks and clear the wait flag. Rank, purchase and
 * invite requests set the wait flag, which also disables touch until a reply arrives.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using MiniJSON2;

/// <summary>
/// The instance must have run Start before MomoUserInfo starts icon downloads, because those
/// coroutines run on self.
/// </summary>
public class MomoMsgManager : MonoBehaviour {
    public static MomoMsgManager self ;
    /// <summary>
    /// True from a rank, purchase or invite request until the next success or fail reply; IsWait
    /// exposes it.
    /// </summary>
    private static bool isWait;
    /// <summary>
    /// Callbacks are held in single static slots, so a new request overwrites the callbacks of any
    /// request still pending, and a reply runs whichever callbacks were set last. Only the success
    /// callbacks of MomoGetUserInfo are kept by the user id asked for, as a list's rows each ask.
    /// </summary>
    private static Action<string> MomoSuccessCallBack;
    private static Action<string> MomoFailCallBack;
    /// <summary>
    /// Maps a requested user id to the combined success delegates of every pending request for that
    /// id; the entry is removed when a reply for that id arrives.
    /// </summary>
    private static Dictionary<string, Action<string>> MomoGetUserInfoSuccessCallbackDic = new Dictionary<string, Action<string>>();
    private static Action<string> MomoGetUserListSuccessCallback;

    private static float nowTiming;

    #region Momo SDK voids

    [DllImport("pideajni")]
    public static extern void _MomoLogin(bool isUserLogin);

    [DllImport("pideajni")]
    private static extern void _MomoCancellation();

    //***** 取得使用者基本資訊 *****
    [DllImport("pideajni")]
    private static extern void _MomoGetUserInfo(string userId);

    [DllImport("pideajni")]
    private static extern void _MomoGetUsersInfo(string usersId);

    //***** 取得附近 N 個友友 *****
    [DllImport("pideajni")]
    private static extern void _MomoGetNearbyUserInfo(int num);

    //***** 取得與登入者與好友之間的關係 *****
    [DllImport("pideajni")]
    private static extern void _MomoGetFriendList(int friendType);

    [DllImport("pideajni")]
    private static extern void _MomoAddFriend(string userId);

    [DllImport("pideajni")]
    private static extern void _MomoGetRank(int rankType, int num);

    [DllImport("pideajni")]
    private static extern void _MomoBuyProduct(int buyIndex);

    [DllImport("pideajni")]
    private static extern void _MomoInviteFriend(string userId);

    [DllImport("pideajni")]
    private static extern void _MomoBindAccount();

    [DllImport("pideajni")]
    private static extern void _MomoLaunchToTieBa();

    //* 設置推送訊息通知時間
    [DllImport("pideajni")]
    private static extern void _SetNotification(int noticeTime);

    //* 用於儲存離線資料, 下次開啟遊戲時可讀取
    [DllImport("pideajni")]
    private static extern void _SavePreferences(string jsonInfo);

    //* 清空已儲存的離線資料
    [DllImport("pideajni")]
    private static extern void _ClearPreferencesData();

    //***** 開啟遊戲幫助中心 *****
    [DllImport("pideajni")]
    private static extern void _MomoFAQView();

    //***** 會出現一個包含社群分享窗 *****
    [DllImport("pideajni")]
    private static extern void _MomoShare(string msg);
    #endregion

    #region Momo SDK return string value
    /// <summary>
    /// DontDestroyOnLoad keeps this reply target alive across the Cartoon and Main scene loads that
    /// login triggers.
    /// </summary>
    private void Start() {
        self = this;
        DontDestroyOnLoad(this);
    }
    /// <summary>
    /// Mirrors the wait flag into PlaneManager under the "MomoMsg" key, so touch is off exactly
    /// while waiting.
    /// </summary>
    private static void WaitRun(bool _isWait) {
        isWait = _isWait;
        PlaneManager.SetTouch("MomoMsg", !isWait);
    }
    public static bool IsWait() {
        return isWait;
    }
    /// <summary>
    /// The reply is a semicolon-separated string that needs at least three fields; for "a;b;1",
    /// user info is "a", the login code is "b" and the user flag is true.
    /// </summary>
    public void MomoLoginSuccess(string msg) {
        string[] infoStr = msg.Split(';');
        foreach (string info in infoStr) {
            DebugText.Log(info);
        }
        CompleteMomoLogin(infoStr);
    }
    /// <summary>
    /// If a login has already happened and the Cartoon scene is not loaded, a failure sends the
    /// player to Cartoon instead of showing the error.
    /// </summary>
    public void MomoLoginFail(string msg) {
        if (Startup.hasMomoLogin && Application.loadedLevelName != "Cartoon") {
            Application.LoadLevelAsync("Cartoon");
        }
        else {
            NetworkRoutine.ShowError(msg);
        }
    }

    /// <summary>
    /// The third field is stored in PlayerPrefs as the raw string, and only "1" counts as true.
    /// After the data is set, an initialized network reconnects right away; otherwise Main loads
    /// with the server-status and connect-complete steps.
    /// </summary>
    private static void CompleteMomoLogin(string[] infoArr) {
        Loading.CompleteOneProgress("MomoInfo");
        Data.InitMyUserInfo(infoArr[0]);
        NetworkRoutine.info.LoginCode = infoArr[1];
        Data.isMomoUser = infoArr[2] == "1";
        PlayerPrefs.SetString("IsMomoUserLogin", infoArr[2]);
        if (NetworkRoutine.isInited) {
            NetworkRoutine.ConnectToServer();
        }
        else {
            Loading.LoadLevelAsync("Main", true, Startup.GetServerStatus, NetworkRoutine.HasCompleteConnect);
        }
    }
    
    /// <summary>
    /// Shared success reply for requests that use the single slot; the callback is not cleared, so
    /// a later reply runs it again unless a newer request has replaced it.
    /// </summary>
    public void MomoSuccessFunction(string msg) {
        DebugText.Log(msg);
        if (MomoSuccessCallBack != null) {
            MomoSuccessCallBack(msg);
        }
        WaitRun(false);
    }
    /// <summary>
    /// The fail callback runs before the error dialog. A message of "-1" or an empty message fails
    /// silently.
    /// </summary>
    public void MomoFailFunction(string msg) {
        DebugText.Log(msg);
        if (MomoFailCallBack != null) {
            MomoFailCallBack(msg);
        }
        WaitRun(false);
        if (msg != string.Empty && msg != "-1") {
            NetworkRoutine.ShowError(msg);
        }
    }
    public void MomoTokenInvalid() {
        SettingPlane.SignOut(true);
    }
    #endregion

    public static void OpenMovie() {
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
                break;
        }
    }

    #region Momo SDK function
    /// <summary>
    /// hasCompleteConnect is cleared first, so the connect that follows login is tracked anew.
    /// Off-device, the editor user id is set and login completes with empty info, an empty login
    /// code and "0", which means not flagged.
    /// </summary>
    public static void MomoLogin(bool isUserLogin) {
        NetworkRoutine.hasCompleteConnect = false;
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                _MomoLogin(isUserLogin);
                break;
            default:
                DebugText.SetEditorUserID();
                CompleteMomoLogin(new string[] { string.Empty, string.Empty, "0" });
                break;
        }
    }

    public static void MomoCancellation() {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoCancellation();
        }
    }
    private static void LogAndWaitRun(string msg) {
        DebugText.Log(msg);
        WaitRun(false);
    }
    /// <summary>
    /// Off-device, the callback is still stored but no request is made, so the entry stays in the
    /// dictionary.
    /// </summary>
    public static void MomoGetUserInfo(string userId, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        Action<string> pending;
        // When no entry exists, pending stays null, and null + SuccessCallBack is just
        // SuccessCallBack. Two requests for one id therefore run both callbacks once on a single
        // reply.
        MomoGetUserInfoSuccessCallbackDic.TryGetValue(userId, out pending);
        MomoGetUserInfoSuccessCallbackDic[userId] = pending + SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoGetUserInfo(userId);
        }
    }
    /// <summary>
    /// Reply target for a single user: it runs the callbacks of the requests for the user it
    /// names. It also clears the wait state even though this request never sets it.
    /// </summary>
    void _MomoGetUserInfoSuccessCallback(string msg) {
        // The id is taken from the reply's own Id field, so it must match the requested id string
        // exactly for the callbacks to run.
        string userId = new MomoUserInfo(msg).id;
        Action<string> callback;
        if (MomoGetUserInfoSuccessCallbackDic.TryGetValue(userId, out callback)) {
            // The entry is removed before the callback runs, so a callback that asks for the same
            // user again starts a fresh entry.
            MomoGetUserInfoSuccessCallbackDic.Remove(userId);
            if (callback != null) {
                callback(msg);
            }
        }
        LogAndWaitRun(msg);
    }
    /// <summary>
    /// Ids are joined with ";"; for example, ["12","34"] becomes "12;34", and an empty array sends
    /// an empty string.
    /// </summary>
    public static void MomoGetUsersInfo(string[] userIdArr, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        string id = string.Empty;
        for (int i = 0; i < userIdArr.Length; i++) {
            if (i != 0) {
                id += ";";
            }
            id += userIdArr[i];
        }
        //訂閱
        MomoGetUserListSuccessCallback = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoGetUsersInfo(id);
        }
    }
    /// <summary>
    /// Uses its own slot, separate from MomoSuccessCallBack, but the fail reply still goes through
    /// the shared fail slot.
    /// </summary>
    void _MomoGetUserListSuccessCallback(string msg) {
        if (MomoGetUserListSuccessCallback != null) {
            MomoGetUserListSuccessCallback(msg);
        }
        LogAndWaitRun(msg);
    }
    public static void MomoGetNearbyUserInfo(int num, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoGetNearbyUserInfo(num);
        }
    }
    public static void MomoGetFriendList(MomoMsgManager.MDKAuthType authType, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoGetFriendList((int)authType);
        }
    }
    public static void MomoAddFriend(string userId, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoAddFriend(userId);
        }
    }
    /// <summary>
    /// The wait flag is set only on device and after the native call, so off-device touch stays on.
    /// </summary>
    public static void MomoGetRank(MomoMsgManager.RankType rankType, int num, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoGetRank((int)rankType, num);
            //開啟等待
            WaitRun(true);
        }
    }
    //* 必須傳入物件id
    public static void MomoBuyProduct(int buyIndex, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoBuyProduct(buyIndex);
            //開啟等待
            WaitRun(true);
        }
    }
    public static void MomoInviteFriend(string userId, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        //訂閱
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoInviteFriend(userId);
            //開啟等待
            WaitRun(true);
        }
    }
    public static void MomoBindAccount(Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoBindAccount();
        }
    }
    public static void MomoLaunchToTieBa(Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoLaunchToTieBa();
        }
    }
    public static void MomoFAQView(Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoFAQView();
        }
    }
    public static void MomoShare(string msg, Action<string> SuccessCallBack = null, Action<string> FailCallBack = null) {
        MomoSuccessCallBack = SuccessCallBack;
        MomoFailCallBack = FailCallBack;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            _MomoShare(msg);
        }
    }
    #endregion

    #region 自己獨有的插件
    /// <summary>
    /// Android only; on every other platform these preference calls do nothing.
    /// </summary>
    public static void SetNotification(int noticeTime) {
        if (Application.platform == RuntimePlatform.Android) {
            _SetNotification(noticeTime);
        }
    }
    /// <summary>
    /// Each call sends one JSON object with "Key" and "Value" members, so a native side can store
    /// one pair per call.
    /// </summary>
    public static void SavePreferences(string key, string val) {
        if (Application.platform == RuntimePlatform.Android) {
            JSON info = new JSON();
            info["Key"] = key;
            info["Value"] = val;
            _SavePreferences(info.serialized);
        }
    }
    public static void ClearPreferencesData() {
        if (Application.platform == RuntimePlatform.Android) {
            _ClearPreferencesData();
        }
    }
    #endregion

    /// <summary>
    /// These values are cast to int and passed as the rank type to the native call.
    /// </summary>
    public enum RankType {
        LOCAL_RANK = 0,
        WORLD_RANK = 1
    }
    /// <summary>
    /// Cast to int and passed as the friendType argument of _MomoGetFriendList.
    /// </summary>
    public enum MDKAuthType {
        MDKAuthTypeAll          = 0,
        MDKAuthTypeUnauthorized = 1,
        MDKAuthTypeAuthorized   = 2
    }
}
