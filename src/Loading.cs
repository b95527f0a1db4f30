/*
 * Moves to a scene by way of a "Loading" scene. LoadLevelAsync makes one Loading component on an
 * object kept across scenes and resets the time scale. It then restarts that component's
 * coroutine, which loads "Loading", waits a frame, runs beforeLoad, polls isReady each frame and
 * then loads the target. CompleteOneProgress records login steps by key; progress is the share of
 * the five keys recorded while showProgress is on, and 1 otherwise.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 场景切换: 先进入 "Loading" 场景, 执行加载前的动作, 等到准备完成后再加载目标场景.
/// 登录过程中各步骤完成时调用 CompleteOneProgress, 进度按完成的步骤计算.
/// </summary>
public class Loading : MonoBehaviour
{
	private static readonly string[] PROGRESS_KEYS = { "MomoInfo", "GameCenter", "Connect", "UpdateText", "DownLoad" };

	private static Loading self;
	private static List<string> completedKeys = new List<string>();
	private static bool isShowProgress;

	public static int contentId;

	public static float progress
	{
		// E.g. two of five keys recorded gives 2 / 5 = 0.4; the float cast avoids integer
		// division, which would give 0.
		get { return isShowProgress ? (float)completedKeys.Count / PROGRESS_KEYS.Length : 1f; }
	}

	/// <param name="showProgress">显示登录进度</param>
	/// <param name="beforeLoad">进入 Loading 场景后执行</param>
	/// <param name="isReady">为 true 后才加载目标场景</param>
	/// <param name="progressDone">进度直接显示为完成 (重新连接时没有登录步骤)</param>
	public static void LoadLevelAsync(string sceneName, bool showProgress = false, Action beforeLoad = null, Func<bool> isReady = null, bool progressDone = false)
	{
		if (self == null)
		{
			GameObject go = new GameObject("Loading");
			DontDestroyOnLoad(go);
			self = go.AddComponent<Loading>();
		}
		// 暂停中离开战斗时时间停着, 新场景以正常速度开始
		StaticFunctions.ChangeTimeScale(1f);
		isShowProgress = showProgress;
		if (progressDone)
		{
			completedKeys = new List<string>(PROGRESS_KEYS);
		}
		// A call made while an earlier load is still waiting drops that load, along with its
		// beforeLoad and isReady.
		self.StopAllCoroutines();
		self.StartCoroutine(self.LoadLevel(sceneName, beforeLoad, isReady));
	}

	public static void CompleteOneProgress(string key)
	{
		// Unknown keys and repeats are ignored, so progress never passes 1.
		if (Array.IndexOf(PROGRESS_KEYS, key) >= 0 && !completedKeys.Contains(key))
		{
			completedKeys.Add(key);
		}
		DebugText.Log("Loading progress " + key + " " + progress);
	}

	public static void ShowLoadContent(int id)
	{
		contentId = id;
	}

	private IEnumerator LoadLevel(string sceneName, Action beforeLoad, Func<bool> isReady)
	{
		Application.LoadLevel("Loading");
		yield return null;
		if (beforeLoad != null)
		{
			beforeLoad();
		}
		while (isReady != null && !isReady())
		{
			yield return null;
		}
		yield return Application.LoadLevelAsync(sceneName);
		// Progress falls back to 1 only once the target scene has finished loading.
		isShowProgress = false;
	}
}
