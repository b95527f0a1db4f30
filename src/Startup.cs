/*
 * Drives startup: Awake keeps this object across scenes, clears old photo and config caches and
 * initialises network info; Start waits for a connection, plays the intro movie, then starts the
 * login or loads the Cartoon scene. GetServerStatus asks the gate server for the game server
 * address and, on success, GetConfigFileUpdateInfo downloads an index of config files and fetches
 * those with an older stored version. A watchdog coroutine and isDownloadTimeOut let only one path
 * call CompleteConfigDownLoad, which connects to the game server.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

/// <summary>
/// Load scene cartoon
/// </summary>
public class Startup : MonoBehaviour
{
	private const float CONFIG_FILE_DOWNLOAD_TIME_OUT = 10f;
	private const float GET_SERVER_STATUS_TIME_OUT = 5f;
	/// <summary>
	/// Set in Awake; the static methods start their coroutines through it.
	/// </summary>
	public static Startup self;
	public static bool hasMomoLogin = false;	//Momo是否已经登录
	public static string updateURL;
	
	private bool isDownloadTimeOut;
	private string url;
	
	private void Awake ()
	{
		self = this;
		DontDestroyOnLoad (this);
		StaticFunctions.InitPhotoUrl ();
		StaticFunctions.InitCacheUrl ();
		Data.whichStep = SCENE.start;
		CheckPhotoData ();
		// Runs before any config download, so the version keys it deletes make DownloadConfigFile
		// fetch those files again.
		LastVersionDataClear ();
		
		NetworkRoutine.NetInfoInit ();
	}
	
	private void Start ()
	{
		if (StaticFunctions.CheckNetStatus()) {
			PlayCg();
		} else {
			NetworkRoutine.ShowError(20017);
			// Polls every 3 seconds with no limit until the network is back.
			StartCoroutine(CheckNetWithConnect());
		}
	}

	IEnumerator CheckNetWithConnect ()
	{
		NetTransportPlane.SetShow(true);
		while (true)
		{
			yield return new WaitForSeconds(3);
			if (StaticFunctions.CheckNetStatus()) {
				break;
			}
		}
		NetTransportPlane.SetShow(false);
		PlayCg();
	}
	
	void CheckPhotoData ()
	{
		int lastDay;
		int curDay;
		
		// PlayerPrefs gives 0 on the first run, so the cache is cleared then only from day 7 of
		// the month on; lastDay 3 and curDay 10 give 7 and clear it.
		lastDay = PlayerPrefs.GetInt("PhotoDay");
		curDay = DateTime.Now.Day;
		
		// A day of the month below the stored one means a new month has begun.
		if (curDay - lastDay >= 7 || curDay < lastDay) {
			if (System.IO.Directory.Exists(StaticFunctions.photoUrl)) {
				DirectoryInfo dinfo = new DirectoryInfo(StaticFunctions.photoUrl);
				dinfo.Delete(true);
			}
			PlayerPrefs.SetInt("PhotoDay",curDay);
		}
	}
	
	public static void PlayCg () {
		Handheld.PlayFullScreenMovie("Cg_CN.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		PlayCgOver ();
	}
	
	public static void PlayCgOver () {
		self.StartCoroutine (self.PlayCgOverFunction ());
	}
	
	private IEnumerator PlayCgOverFunction () {
		yield return StartCoroutine (EmojiText.WaitEmojiAssetBundle ());
		// Only the stored string "1" counts as logged in.
		hasMomoLogin = PlayerPrefs.GetString ("IsMomoUserLogin") == "1";
		if (hasMomoLogin) {
			StartLoginMomo (true);
		} else {
			Application.LoadLevelAsync ("Cartoon");
		}
	}
	
	public static void GetServerStatus ()
	{
		DebugText.Log("GetServerStatus");
		self.StartCoroutine("GetServerStatusIE");
	}
	
	private IEnumerator GetServerStatusIE ()
	{
		WWWForm form = new WWWForm();
		form.AddField("user_id",NetworkRoutine.info.User_id);
		form.AddField("version",NetworkRoutine.info.Client_version);
		int time = NetworkRoutine.GetTimeStamp();
		form.AddField("time",time);
		
		string devtype = string.Empty;
			devtype = "android";
		
		form.AddField("devtype",devtype);
		
		//sha1(user_id + '_' + version + '_' + salt + '_' + time + '_' + devtype)
		string sha1Str = NetworkRoutine.info.User_id + "_"
				+ NetworkRoutine.info.Client_version + "_"
				+ "SIGN_SALT_PLACEHOLDER_"
				+ time + "_"
				+ devtype;
		// sign is the lowercased SHA1Encrypt result of user id, client version, a salt, the time
		// and devtype joined by underscores, matching the posted fields.
		form.AddField("sign",NetworkRoutine.SHA1Encrypt(sha1Str).ToLower());
		
		string url = "http://gate.game.example:9090/api/get_server";
		WWW www = new WWW(url,form);
		float startTime = Time.time;
		while (!www.isDone) {
			if (Time.time - startTime >= GET_SERVER_STATUS_TIME_OUT) {
				break;
			}
			yield return null;
		}
		
		// After 5 seconds without an answer the request is disposed and GetServerStatus starts
		// again, retrying with no limit.
		if (!www.isDone) {
			www.Dispose();
			GetServerStatus();
			yield break;
		}

		Loading.CompleteOneProgress("Connect");
		if (www.error != null) {
			string serverInfoMsg = "网络出错!";
			DebugText.Log(www.error);
			XCodeMsgManager.ShowServerInfo(serverInfoMsg, null);
			yield break;
		} else {
			DebugText.Log(www.text);
			MiniJSON2.JSON serverInfoJson = new MiniJSON2.JSON();
			serverInfoJson.serialized = www.text;
			switch((ServerStatus)serverInfoJson.ToInt("Result")){
			case ServerStatus.SUCCEED:
				NetworkRoutine.info.Server_address = serverInfoJson.ToString("ServerHost");
				NetworkRoutine.info.Server_port = serverInfoJson.ToInt("ServerPort");
				// Started by name so that TimingDownLoad can stop it with StopCoroutine(string).
				StartCoroutine ("GetConfigFileUpdateInfo");
				break;
			case ServerStatus.SERVER_NOTICE:
				string serverInfoMsg = serverInfoJson.ToString("Notice");
				updateURL = serverInfoJson.ToString("UpdateURL");

				DebugText.Log(serverInfoMsg);
				XCodeMsgManager.ShowServerInfo(serverInfoMsg, OpenUpdateURL);

				break;
			case ServerStatus.MUST_UPDATE:
				UnityEngine.Application.OpenURL("https://itunes.apple.com/us/app/ta-ta-ta-fang-mo-mo-da/id898189348?l=zh&ls=1&mt=8");
				break;
			}
			
			www.Dispose();
			
		}
	}
	
	public static void OpenUpdateURL ()
	{
		if (updateURL != "") {
			Application.OpenURL (updateURL);
		}
	}
	
	private IEnumerator GetConfigFileUpdateInfo ()
	{
		Loading.ShowLoadContent (1);
		DebugText.Log("Donwload updateInfo.txt");
		// The millisecond query value changes on every call, so a cached copy is not returned.
		url = StaticFunctions.configDownloadURL + "updateInfo.txt?p=" + System.DateTime.Now.TimeOfDay.TotalMilliseconds;
		StartCoroutine("TimingDownLoad");
		WWW www = new WWW(url);
		yield return www;
		// If the watchdog fired while waiting, it has already finished the flow, so this one
		// stops.
		if (isDownloadTimeOut) {
			yield break;
		}
		Loading.CompleteOneProgress("UpdateText");
		if (www.error == null) {
			yield return StartCoroutine("DownloadConfigFile",www.text);
		} else {
			DebugText.Log(www.error);
			DebugText.Log("No UpdateInfo");
		}
		// Stopping the watchdog before completing keeps it from calling CompleteConfigDownLoad a
		// second time.
		if (!isDownloadTimeOut) {
			StopCoroutine("TimingDownLoad");
			CompleteConfigDownLoad();
		}
	}
	
	void LastVersionDataClear()
	{
		// When the stored curVersion differs, each file under fileUrl loses its version key, named
		// by its relative path with '/' separators as DownloadConfigFile stores it, and the folder
		// is deleted.
		if (PlayerPrefs.GetString ("curVersion") != "1.1.1") {
			PlayerPrefs.SetString("curVersion","1.1.1");
			
			if (System.IO.Directory.Exists(StaticFunctions.fileUrl)) {
				DirectoryInfo dinfo = new DirectoryInfo(StaticFunctions.fileUrl);
				string baseDir = dinfo.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				foreach (FileInfo f in dinfo.GetFiles("*", SearchOption.AllDirectories)) {
					PlayerPrefs.DeleteKey(f.FullName.Substring(baseDir.Length).Replace(Path.DirectorySeparatorChar, '/'));
				}
				dinfo.Delete(true);
			}
		}
	}
	
	IEnumerator TimingDownLoad()
	{
		yield return new WaitForSeconds(CONFIG_FILE_DOWNLOAD_TIME_OUT);
		DebugText.Log("Donwload ConfigFile TimeOut");
		isDownloadTimeOut = true;
		StopCoroutine("DownloadConfigFile");
		StopCoroutine("GetConfigFileUpdateInfo");
		yield return null;
		CompleteConfigDownLoad();
	}
	
	void CompleteConfigDownLoad ()
	{
		Loading.ShowLoadContent (3);
		Loading.CompleteOneProgress("DownLoad");
		
		NetworkRoutine.ConnectToServer();
	}
	
	public static void StartLoginMomo (bool isUserLogin)
	{
		Loading.ShowLoadContent (2);
		MomoMsgManager.MomoLogin (isUserLogin);
	}

	private IEnumerator DownloadConfigFile (string text)
	{
		if (StaticFunctions.isConfigEncrypt) {
			// Remove the BOM from the text of the file
			string _byteOrderMarkUtf8          = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
			if (text.StartsWith(_byteOrderMarkUtf8, StringComparison.Ordinal)) {
				text = text.Remove(0, _byteOrderMarkUtf8.Length);
			}
			text = StaticFunctions.Decrypt(text);
		}
		string[] lines = text.Replace ("\r", string.Empty).Split ('\n');
		foreach (string s in lines)
		{
			// Each line reads "version:path": "3:level.txt" is fetched when the stored version for
			// level.txt is below 3; fields after the path are ignored and a non-numeric version
			// makes int.Parse throw.
			string[] words = s.Split(':');
			if (words.Length >= 2 && !isDownloadTimeOut && IsInsideConfigFolder(words[1])) {
				int newestVer = int.Parse (words[0]);
				int curVer = PlayerPrefs.GetInt (words[1]);
				if (StaticFunctions.isDownloadConfigEveryTime || curVer < newestVer )
				{
					if (!StaticFunctions.isDownloadConfigEveryTime) {
						Debug.Log ("download:" + words[1] + "curVer:" + curVer + "newestVer:" + newestVer);
					}
					url = StaticFunctions.configDownloadURL + words[1] + "?p=" + System.DateTime.Now.TimeOfDay.TotalMilliseconds;
					WWW www = new WWW(url);
		            yield return www;
		            if(www.error != null || www.text.Contains("404 Not Found") || www.text == null ||  www.text == string.Empty)
		            {
						Debug.Log ("download file{ " + words[1] + " }failture, error{ " + www.error + " }");
		            }
		            else
		            {
                        StaticFunctions.WriteText(words[1],www.text);
						// The version is recorded only after a successful write, so a failed
						// download is tried again the next time the index is processed.
						PlayerPrefs.SetInt(words[1],newestVer);
		            }
				}
			}
		}
	}

	/// <summary>
	/// Accepts a relative name only if, resolved against fileUrl or the current directory when
	/// fileUrl is empty, it stays inside that folder; "../x" is rejected, as is any name that makes
	/// resolution throw.
	/// </summary>
	private static bool IsInsideConfigFolder (string name)
	{
		if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name)) {
			return false;
		}
		try {
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(StaticFunctions.fileUrl) ? "." : StaticFunctions.fileUrl);
			// The trailing separator stops a sibling such as "configX" from passing as inside
			// "config".
			string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
			return fullPath.StartsWith(prefix, StringComparison.Ordinal);
		} catch (Exception) {
			return false;
		}
	}
}
