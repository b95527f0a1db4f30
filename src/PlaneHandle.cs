/*
 * A persistent singleton instantiates UI panel prefabs and loads textures from asset bundles in a
 * local folder. InstantiatePlane turns touch off and instantiates the prefab. If the texture must
 * be downloaded, it hides the panel and starts WaitAsset; when the bundle arrives, LoadPlaneOver
 * assigns the texture, shows the panel and calls RunCallBack, which runs the stored callback and
 * turns touch back on. Only one pending panel, bundle and callback are held in static fields, so
 * each new call overwrites the previous one. LoadTexAssetWithMat follows the same download path to
 * texture a given material.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlaneHandle : MonoBehaviour
{
	public static PlaneHandle self;

	private static GameObject instanPlaneObj;

	private static AssetBundle instanAssetBundle;

	private static Action<GameObject> DownloadCallBack;

	private static Action LoadTexWithMatAction;

	private static bool isInitPlane;

	private static Material loadTexMat;

	private void Awake()
	{
		self = this;
		// Static methods run their coroutines on self, so this component has to survive scene
		// loads.
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	public static void LoadTexAssetWithMat(Material mat, Action _LoadTexWithMatAction = null)
	{
		loadTexMat = mat;
		LoadTexWithMatAction = _LoadTexWithMatAction;
		// The bundle to download is named after the material.
		DownLoadSmAsset(mat.name, LoadTexAssetOverCallBack);
	}

	private static void LoadTexAssetOverCallBack(object assetObj)
	{
		if (loadTexMat != null)
		{
			// The main asset is cast to Texture, which gives null if that asset is not a texture.
			loadTexMat.mainTexture = assetObj as Texture;
			if (LoadTexWithMatAction != null)
			{
				LoadTexWithMatAction();
				// The action is cleared after it runs, so it fires only once per load.
				LoadTexWithMatAction = null;
			}
		}
	}

	public static GameObject InstantiatePlane(GameObject prefabObj)
	{
		return InstantiatePlane(prefabObj, true, null);
	}

	public static GameObject InstantiatePlane(GameObject prefabObj, bool isDownloadAsset, Action<GameObject> _DownloadCallBack = null)
	{
		// Panels default to position (0, 0, -4).
		return InstantiatePlane(prefabObj, new Vector3(0f, 0f, -4f), isDownloadAsset, _DownloadCallBack);
	}

	public static GameObject InstantiatePlane(GameObject prefabObj, Vector3 pos)
	{
		return InstantiatePlane(prefabObj, pos, true, null);
	}

	public static GameObject InstantiatePlane(GameObject prefabObj, Vector3 pos, bool isDownloadAsset, Action<GameObject> _DownloadCallBack = null)
	{
		// Setting this flag keeps WaitAsset from turning touch back on; RunCallBack does that
		// after the panel is shown.
		isInitPlane = true;
		PlaneManager.SetTouch(self, false);
		instanPlaneObj = UnityEngine.Object.Instantiate(prefabObj, pos, Quaternion.identity) as GameObject;
		if (isDownloadAsset)
		{
			// The panel stays hidden until its texture is assigned.
			instanPlaneObj.SetActive(false);
			DownloadCallBack = _DownloadCallBack;
			// The texture bundle is named after the first material in the prefab's unloadArrMat.
			string assetName = prefabObj.GetComponent<PlaneManager>().unloadArrMat[0].name;
			// The bundle is handed to the panel once the download ends.
			string bundleUrl = GetAssetUrl(prefabObj.name);
			self.StartCoroutine(WaitAsset(assetName, delegate(object assetObj)
			{
				instanPlaneObj.GetComponent<PlaneManager>().SetAssetBundle(bundleUrl, instanAssetBundle);
				LoadPlaneOver(assetObj);
			}));
		}
		else
		{
			DownloadCallBack = _DownloadCallBack;
			RunCallBack();
		}
		return instanPlaneObj;
	}

	private static void LoadPlaneOver(object assetObj)
	{
		// The texture goes onto the instance's first material before the panel is shown.
		instanPlaneObj.GetComponent<PlaneManager>().unloadArrMat[0].mainTexture = assetObj as Texture;
		instanPlaneObj.SetActive(true);
		RunCallBack();
	}

	private static void RunCallBack()
	{
		if (DownloadCallBack != null)
		{
			DownloadCallBack(instanPlaneObj);
			DownloadCallBack = null;
		}
		// Touch is turned back on even when no callback was given.
		PlaneManager.SetTouch(self, true);
	}

	public static void DownLoadSmAsset(string assetName, Action<object> CallbackAsset = null)
	{
		// Standalone downloads clear the flag so that WaitAsset turns touch back on itself.
		isInitPlane = false;
		self.StartCoroutine(WaitAsset(assetName, CallbackAsset));
	}

	private static IEnumerator WaitAsset(string assetName, Action<object> CallbackAsset = null)
	{
		PlaneManager.SetTouch(self, false);
		string url = GetAssetUrl(assetName);
		Debug.Log("url = " + url);
		// Waits for AssetBundleManager's download coroutine to finish, then fetches the loaded
		// bundle by the same URL.
		yield return self.StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		instanAssetBundle = AssetBundleManager.GetAssetBundle(url);
		if (CallbackAsset != null)
		{
			CallbackAsset(instanAssetBundle.mainAsset);
		}
		if (!isInitPlane)
		{
			PlaneManager.SetTouch(self, true);
		}
	}

	public static string GetAssetUrl(string assetName)
	{
		return "file://" + Application.dataPath + "/../ios/Sprite_Atlases/" + assetName + ".unity3d";
	}
}
