using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Keys currently being downloaded; a key is added just before its WWW request and removed once
    /// it is cached or its request reports an error.
    /// </summary>
    private static List<string> listLoading = new List<string>();
    /// <summary>
    /// Loaded bundles by key, where a key is basePath + name + ".unity3d" (or the fixed config
    /// key); lookups by short name rebuild this form.
    /// </summary>
    private static Dictionary<String, AssetBundle> dictAssetBundleRefs = new Dictionary<String, AssetBundle>();
    private static string basePath;
    public static AssetBundleManager Instance;
    private static bool autoInstantiate;
    void Awake()
    {
        Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        // Every key is built on this prefix, so static lookups such as IsLoaded or GetAssetUrl
        // give wrong keys if they run before this Awake.
        basePath = "file://" + Application.dataPath + "/../ios/";
    }
    /// <summary>
    /// Expects the full key URL, not the short asset name; returns null when nothing is cached
    /// under it.
    /// </summary>
    public static AssetBundle GetAssetBundle(string url)
    {
        AssetBundle bundle;
        if (dictAssetBundleRefs.TryGetValue(url, out bundle))
        {
            return bundle;
        }
        return null;
    }
    /// <summary>
    /// AssetBundle加载完成
    /// </summary>
    /// <param name="AssetName"></param>
    static void LoadFinished(string AssetName)
    {
        LoadFinished(AssetName, false);
    }
    /// <summary>
    /// Re-enables touch on PlaneManager and, when asked, instantiates the bundle's main asset
    /// without the NGUI camera setup.
    /// </summary>
    static void LoadFinished(string AssetName, bool bInstantiate)
    {
        DebugText.Log("LoadFinished " + AssetName);
        PlaneManager.isCanTouch = true;
        if (bInstantiate)
        {
            BaseAsset.Instantiate_mainAsset(AssetName);
        }
    }
    public void LoadAssetBundleCheck(string AssetName)
    {
        LoadAssetBundleCheck(AssetName, null, false);
    }
    public void LoadAssetBundleCheck(string AssetName, bool autoInstantiate)
    {
        LoadAssetBundleCheck(AssetName, null, autoInstantiate);
    }
    /// <summary>
    /// Finishes synchronously when bundles are disabled or the key is cached (LoadFinished, then
    /// callback, then optional NGUI instantiation), otherwise defers all of that to a download
    /// coroutine.
    /// </summary>
    public void LoadAssetBundleCheck(string AssetName, System.Action<string> callback, bool autoInstantiate)
    {
        string url = AssetName;
        if (!AssetName.Contains("file://"))
        {
            url = basePath + AssetName + ".unity3d";
        }
        if (! BaseAsset.isLoadFromAssetBundle || dictAssetBundleRefs.ContainsKey(url))
        {
            LoadFinished(AssetName);
            if (callback != null)
            {
                callback(AssetName);
            }
            if (autoInstantiate)
            {
                // Passes the short name with the NGUI flag set, so the UI camera is switched
                // before instantiating.
                BaseAsset.Instantiate_mainAsset(AssetName, true);
            }
            return;
        }
        StartCoroutine(DownloadAssetBundle(AssetName, callback, autoInstantiate));
    }
    /// <summary>
    /// Unlike the overload above, this one rewrites AssetName itself, so both LoadFinished and the
    /// callback receive the full URL rather than the short name.
    /// </summary>
    public void LoadAssetBundleCheck(string AssetName, System.Action<string> callback)
    {
        if (!AssetName.Contains("file://"))
        {
            AssetName = basePath + AssetName + ".unity3d";
        }
        if (! BaseAsset.isLoadFromAssetBundle || dictAssetBundleRefs.ContainsKey(AssetName))
        {
            LoadFinished(AssetName);
            if (callback != null)
            {
                callback(AssetName);
            }
            return;
        }
        StartCoroutine(DownloadAssetBundle(AssetName, callback));
    }
    //带回调方法和是否自动实例化参数
    public static IEnumerator DownloadAssetBundle(string assetName, System.Action<string> callback, bool autoInstantiate)
    {
        string url = assetName;
        if (!url.Contains("file://"))
        {
            url = basePath + assetName + ".unity3d";
        }


        // The key stays the basePath URL even though url is rewritten below, so cache and
        // listLoading entries match IsLoaded and GetAssetBundleByAssetName.
        String keyName = url;
        if (dictAssetBundleRefs.ContainsKey(keyName))
        {
            LoadFinished(url);
            DebugText.Log("contain:" + keyName);
            yield return null;
        }
        else
        {
            // Finds the third "/" from the end and keeps what follows. Example:
            // ".../../ios/bbo1/prefab.unity3d" gives "ios/bbo1/prefab.unity3d"; for "plane" it
            // gives "../ios/plane.unity3d".
            int suffixStartIndex = url.LastIndexOf("/", url.LastIndexOf("/", url.LastIndexOf("/") - 1) - 1);
            string suffix = url.Substring(suffixStartIndex + 1);
            url = Path.Combine(Application.persistentDataPath, suffix);

            bool isWriteToFile = false;
            // Drops everything up to the first "ios" in the combined path and appends the rest to
            // the packaged Android assets folder, so "ios/bbo1/prefab.unity3d" is read from
            // "!/assets/android/bbo1/prefab.unity3d".
            string newURL = "jar:file://" + Application.dataPath + "!/assets/android" + url.Substring(url.IndexOf("ios") + 3);
            url = newURL;
            DebugText.Log("from android:" + url);

            // A waiter returns once the key leaves the list; where the other download cached the
            // bundle, it runs its callback and instantiates as that download does.
            if (listLoading.Contains(keyName))
            {
                yield return new WaitForSeconds(0.05f);
                while (listLoading.Contains(keyName))
                {
                    yield return new WaitForSeconds(0.05f);
                }
                if (dictAssetBundleRefs.ContainsKey(keyName))
                {
                    if (callback != null)
                    {
                        callback(keyName);
                    }
                    if (autoInstantiate)
                    {
                        BaseAsset.Instantiate_mainAsset(assetName, true);
                    }
                }
                yield break;
            }
            // Marked before the request starts so any overlapping call for the same key takes the
            // waiting branch above instead of downloading again.
            listLoading.Add(keyName);
            using (WWW www = new WWW(url))
            {
                // Suspends the coroutine until the WWW request completes or fails.
                yield return www;
                if (www.error != null)
                {
                    DebugText.Log("error:" + www.error);
                    // Removing the key on error lets waiters stop polling and lets a later call
                    // retry.
                    listLoading.Remove(keyName);
                    yield return null;
                    yield break;
                }

                if (www.bytes.Length == 0)
                {
                    yield return null;
                    yield break;
                }

                byte[] data = www.bytes;
                if (isWriteToFile)
                {
                    WriteToFile(suffix, data);
                }

                // Bundle bytes are decrypted before Unity reads them; the config bundle below
                // skips this step.
                byte[] decryptedData = StaticFunctions.DecryptABData(data);
                var acr = AssetBundle.CreateFromMemory(decryptedData);
                yield return acr;
                // Add throws on a duplicate key; the listLoading guard keeps two downloads of one
                // key from reaching this point together.
                dictAssetBundleRefs.Add(keyName, acr.assetBundle);
                listLoading.Remove(keyName);
                if (callback != null)
                {
                    callback(keyName);
                }
                // Receives the rewritten jar URL, so its log shows the Android path rather than
                // the key.
                LoadFinished(url);

                if (autoInstantiate)
                {
                    BaseAsset.Instantiate_mainAsset(assetName, true);
                }
            }
        }
    }

    //只有带回调方法的
    public static IEnumerator DownloadAssetBundle(string url, System.Action<string> callback)
    {
        
        // Same flow as the overload above, but the callback gets the key URL and nothing is
        // instantiated after loading.
        if (!url.Contains("file://"))
        {
            url = basePath + url + ".unity3d";
        }
        
        
        String keyName = url;
        if (dictAssetBundleRefs.ContainsKey(keyName))
        {
            LoadFinished(url);
            DebugText.Log("contain:" + keyName);
            yield return null;
        }
        else
        {
            int suffixStartIndex = url.LastIndexOf("/", url.LastIndexOf("/", url.LastIndexOf("/") - 1) - 1);
            string suffix = url.Substring(suffixStartIndex + 1);
            url = Path.Combine(Application.persistentDataPath, suffix);

            bool isWriteToFile = false;
            string newURL = "jar:file://" + Application.dataPath + "!/assets/android" + url.Substring(url.IndexOf("ios") + 3);
            url = newURL;
            DebugText.Log("from android:" + url);

            if (listLoading.Contains(keyName))
            {
                yield return new WaitForSeconds(0.05f);
                while (listLoading.Contains(keyName))
                {
                    yield return new WaitForSeconds(0.05f);
                }
                // A waiter runs the callback only if the other download actually cached the
                // bundle.
                if (callback != null && dictAssetBundleRefs.ContainsKey(keyName))
                {
                    callback(keyName);
                }
                yield break;
            }
            listLoading.Add(keyName);
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error != null)
                {
                    DebugText.Log("error:" + www.error);
                    listLoading.Remove(keyName);
                    yield return null;
                    yield break;
                }

                if (www.bytes.Length == 0)
                {
                    yield return null;
                    yield break;
                }

                byte[] data = www.bytes;
                if (isWriteToFile)
                {
                    WriteToFile(suffix, data);
                }

                byte[] decryptedData = StaticFunctions.DecryptABData(data);
                var acr = AssetBundle.CreateFromMemory(decryptedData);
                yield return acr;
                dictAssetBundleRefs.Add(keyName, acr.assetBundle);
                listLoading.Remove(keyName);
                if (callback != null)
                {
                    callback(keyName);
                }
            }
        }
    }

    //没有回调方法的
    public static IEnumerator DownloadAssetBundle(string url)
    {

        // Caches the bundle without a callback or LoadFinished; a waiter returns silently once the
        // key leaves listLoading.
        if (!url.Contains("file://"))
        {
            url = basePath + url + ".unity3d";
        }


        String keyName = url;
        if (dictAssetBundleRefs.ContainsKey(keyName))
        {
            DebugText.Log("contain:" + keyName);
            yield return null;
        }
        else
        {
            int suffixStartIndex = url.LastIndexOf("/", url.LastIndexOf("/", url.LastIndexOf("/") - 1) - 1);
            string suffix = url.Substring(suffixStartIndex + 1);
            url = Path.Combine(Application.persistentDataPath, suffix);

            bool isWriteToFile = false;
            string newURL = "jar:file://" + Application.dataPath + "!/assets/android" + url.Substring(url.IndexOf("ios") + 3);
            url = newURL;
            DebugText.Log("from android:" + url);

            if (listLoading.Contains(keyName))
            {
                yield return new WaitForSeconds(0.05f);
                while (listLoading.Contains(keyName))
                {
                    yield return new WaitForSeconds(0.05f);
                }
                yield break;
            }
            listLoading.Add(keyName);
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error != null)
                {
                    DebugText.Log("error:" + www.error);
                    listLoading.Remove(keyName);
                    yield return null;
                    yield break;
                }

                if (www.bytes.Length == 0)
                {
                    yield return null;
                    yield break;
                }

                byte[] data = www.bytes;
                if (isWriteToFile)
                {
                    WriteToFile(suffix, data);
                }

                byte[] decryptedData = StaticFunctions.DecryptABData(data);
                var acr = AssetBundle.CreateFromMemory(decryptedData);
                yield return acr;
                dictAssetBundleRefs.Add(keyName, acr.assetBundle);
                listLoading.Remove(keyName);

            }
        }
    }


    //下载配置文件
    public static IEnumerator DownloadConfigAssetBundle(string filename, int newestVer)
    {
        // The config bundle uses a fixed key and is fetched from StaticFunctions.configDownloadURL
        // instead of the packaged assets.
        string keyName = "configInfo.unity3d";

        if (dictAssetBundleRefs.ContainsKey(keyName))
        {
            // An already cached config only records the version, with no new download.
            PlayerPrefs.SetInt(filename, newestVer);
            yield return null;
        }
        else
        {
            string url = Path.Combine(StaticFunctions.configDownloadURL, keyName);
            bool isWriteToFile = true;

            if (listLoading.Contains(keyName))
            {
                yield return new WaitForSeconds(0.05f);
                while (listLoading.Contains(keyName))
                {
                    yield return new WaitForSeconds(0.05f);
                }
                yield break;
            }
            listLoading.Add(keyName);
            float startTime = Time.time;
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error != null)
                {
                    // An error removes the key from listLoading before throwing, so a later call
                    // for the config can retry.
                    listLoading.Remove(keyName);
                    throw new Exception(www.url + " error:" + www.error);
                }

                byte[] data = www.bytes;

                // The config bytes go to CreateFromMemory without decryption.
                var acr = AssetBundle.CreateFromMemory(data);
                yield return acr;

                UnityEngine.Object[] txts = acr.assetBundle.LoadAll();
                foreach (UnityEngine.Object obj in txts)
                {
                    // Each asset is read as a TextAsset and its text is saved to
                    // persistentDataPath as name + ".byte", encoded as UTF-8.
                    TextAsset txt = obj as TextAsset;
                    string contents = txt.text;
                    if (isWriteToFile)
                    {
                        WriteTextFileToDataPath(txt.name + ".byte", contents);
                    }
                }

                dictAssetBundleRefs.Add(keyName, acr.assetBundle);
                listLoading.Remove(keyName);
                // The version is saved under filename only after the text files are written and
                // the bundle is cached, so an error above leaves the stored version unchanged.
                PlayerPrefs.SetInt(filename, newestVer);
                DebugText.Log("download ConfigInfo cost:" + (Time.time - startTime));

                
            }
        }
    }

    //把下载的文件存一份到persistentDataPath目录
    static void WriteToFile(string fileName, byte[] bytes)
    {
        // fileName can hold subfolders (such as "ios/bbo1/prefab.unity3d"), so the parent
        // directory is created before writing.
        string localPath = Path.Combine(Application.persistentDataPath, fileName);
        FileInfo fileInfo = new FileInfo(localPath);
        DirectoryInfo parentInfo = fileInfo.Directory;
        if (!parentInfo.Exists)
        {
            parentInfo.Create();
        }
        File.WriteAllBytes(localPath, bytes);
    }

    static void WriteTextFileToDataPath(string fileName, string text)
    {
        string localPath = Path.Combine(Application.persistentDataPath, fileName);
        FileInfo fileInfo = new FileInfo(localPath);
        DirectoryInfo parentInfo = fileInfo.Directory;
        if (!parentInfo.Exists)
        {
            parentInfo.Create();
        }
        File.WriteAllText(localPath, text, System.Text.Encoding.UTF8);
    }

    public static void Unload(string url)
    {
        DebugText.Log("Unload:" + url);
        AssetBundle abundle;
        // Takes the full key URL; Unload(true) also destroys objects loaded from the bundle, and
        // the entry is removed so a later request downloads it again.
        if (dictAssetBundleRefs.TryGetValue(url, out abundle))
        {
            DebugText.Log("unload true: " + url);
            abundle.Unload(true);
            abundle = null;
            dictAssetBundleRefs.Remove(url);
        }
    }

    //释放assetbundle及它占用的内存
    public static void UnloadAll()
    {
        // Bundles are gathered into an array first, then each is unloaded with its loaded objects,
        // and the dictionary is cleared last.
        AssetBundle[] tmps = new AssetBundle[dictAssetBundleRefs.Count];
        int index = 0;
        foreach (string key in dictAssetBundleRefs.Keys)
        {
            DebugText.Log("UnloadAll:" + key);
            dictAssetBundleRefs.TryGetValue(key, out tmps[index++]);
        }
        index = 0;
        for(; index < tmps.Length; index ++)
        {
            tmps[index].Unload(true);
        }
        dictAssetBundleRefs.Clear();
    }
    public bool isloaded(string AssetName)
    {
        // Expects the full key URL, unlike the static IsLoaded, which takes a short name.
        return dictAssetBundleRefs.ContainsKey(AssetName);
    }
    public static bool IsLoaded(string AssetName)
    {
        // Rebuilds the key from a short name, e.g. "plane" becomes basePath + "plane.unity3d".
        string url = basePath + AssetName + ".unity3d";
        return dictAssetBundleRefs.ContainsKey(url);
    }
    public static string GetAssetUrl(string assetName)
    {
        return basePath + assetName + ".unity3d";
    }
    public static AssetBundle GetAssetBundleByAssetName(string AssetName)
    {
        string url = basePath + AssetName + ".unity3d";
        AssetBundle assetBundle;
        if (dictAssetBundleRefs.TryGetValue(url, out assetBundle))
        {
            return assetBundle;
        }
        return null;
    }
    public static int GetAssetBundleCount()
    {
        // Reports 0 if the dictionary reference is null.
        return dictAssetBundleRefs == null ? 0 : dictAssetBundleRefs.Count;
    }
}
