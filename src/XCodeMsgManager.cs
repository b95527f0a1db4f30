/*
 * A persistent receiver for native messages and device events. It asks for the Android device
 * model at start and stores the reply in machineStr. The Escape key pauses a battle, or otherwise
 * opens plane 13 with Application.Quit as its action. When the app becomes active again, it
 * refreshes game data in menu scenes or pauses a running battle. ShowServerInfo keeps a one-shot
 * action that ShowInfoOkAction runs when the native dialog confirms.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System;

public class XCodeMsgManager : MonoBehaviour {
    /// <summary>
    /// Stays empty until GetAndroidMachineSuccess runs, and so always stays empty off Android.
    /// </summary>
    public static string machineStr = string.Empty;
    void Start() {
        DontDestroyOnLoad(this);
        GetAndroidMachine();
    }

    public static Action showInfoOkAction;

    #region Momo SDK voids

    //***** 取得手機型號 *****
    [DllImport("pideajni")]
    private static extern void _GetAndroidMachine();

    //***** 顯示訊息 *****
    [DllImport("pideajni")]
    private static extern void _ShowServerInfo(string serverInfo);

    public static void GetAndroidMachine() {
        if (Application.platform == RuntimePlatform.Android) {
            _GetAndroidMachine();
        }
    }
    //***** 取得手機型號 *****
    public void GetAndroidMachineSuccess(string _machineStr) {
        machineStr = _machineStr;
        print ("Machine Model :" + machineStr); 
    }
    #endregion

    /// <summary>
    /// In battle, pause runs only while the button camera's culling mask is non-zero. Outside
    /// battle, the quit prompt opens only if a box plane exists and the announcement is not active.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Data.whichStep == SCENE.battle) {
                if (UIButtonManager.ubm != null && UIButtonManager.ubm.camera.cullingMask != 0) {
                    UIButtonManager.ubm.Pause_Press();
                }
            }
            else if (PlaneManager.boxPlane != null && !Announcement.self.gameObject.activeInHierarchy) {
                PlaneManager.boxPlane.OpenSelectPlane(13, Application.Quit);
            }
        }
    }

    public void PlayMovieOver() {
        Startup.PlayCgOver();
    }
    /// <summary>
    /// Menu scenes reload game data only when GetPlane.self is null. A battle that has not ended is
    /// paused through the coroutine, which waits until the pause can be pressed.
    /// </summary>
    public void ApplicationDidBecomeActive() {
        switch (Data.whichStep) {
            case SCENE.main:
            case SCENE.selectlevel:
                if (GetPlane.self == null)
                    Data.UpdateGameData();
                break;
            case SCENE.battle:
                if(!Global.isEnd)
                    StartCoroutine("Pause_Routine");
                break;
        }
    }
    /// <summary>
    /// Waits a frame at a time until the button camera's culling mask is non-zero, then presses
    /// pause.
    /// </summary>
    IEnumerator Pause_Routine() {
        while (UIButtonManager.ubm.camera.cullingMask == 0) {
            yield return null;
        }
        UIButtonManager.ubm.Pause_Press();
    }
    
    //***** 顯示訊息 *****
    public static void ShowServerInfo(string serverInfo, Action _showInfoOkAction = null) {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            showInfoOkAction = _showInfoOkAction;
            _ShowServerInfo(serverInfo);
        }
    }
    /// <summary>
    /// The action is cleared after it runs, so a repeated confirm does nothing.
    /// </summary>
    public void ShowInfoOkAction() {
        if (showInfoOkAction != null) {
            showInfoOkAction();
            showInfoOkAction = null;
        }
    }
}
