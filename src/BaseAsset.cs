/*
 * Creates game objects either from Resources or from the main or named assets of bundles cached by
 * AssetBundleManager, switching the NGUI camera state first where it is asked for.
 * isLoadFromAssetBundle picks the source: when it is false, main assets come from prefabs under
 * "Assets/Packages/" and no bundle is looked up. The bundle-based methods find their bundle
 * through GetAssetBundleByAssetName, so the bundle must already be cached under its short name.
 * Failed lookups are logged and return null, except the GameObject form of Instantiate_named,
 * which returns a new empty GameObject.
 */
using UnityEngine;

public class BaseAsset : MonoBehaviour
{
    /// <summary>
    /// Shared with AssetBundleManager, which skips downloading and reports loads as finished at
    /// once when this is false.
    /// </summary>
    public static bool isLoadFromAssetBundle = true;
    public BaseAsset()
    {
    }
    //切换窗口时都取消掉所有coroutine
    public virtual void OnDisable()
    {
        // Stops pending invokes, coroutines and both tween systems on this object, so none of them
        // keep running after the object is disabled.
        CancelInvoke();
        StopAllCoroutines();
        iTween.Stop(gameObject, true);
        MuTween.Stop(gameObject);
    }

    public static void SwitchUICameraDepthAndEvent(bool isNGUIAsset)
    {
        // Does nothing when NGUI has no current camera.
        if (UICamera.currentCamera != null)
        {
            if (isNGUIAsset)
            {
                // For NGUI content, dragging in BigLevel is turned off, the UI camera gets the
                // higher of the two depths (so it renders later) and its event handling is
                // enabled.
                BigLevel.canDrag = false;
                UICamera.currentCamera.depth = -0.9f;
                UICamera.currentCamera.GetComponent<UICamera>().enabled = true;
            }
            else
            {
                // For other content, the UI camera is moved below and stops handling input events.
                UICamera.currentCamera.depth = -1.1f;
                UICamera.currentCamera.GetComponent<UICamera>().enabled = false;
            }
        }
    }
    /// <summary>
    /// 从Resources目录下实例化预设
    /// </summary>
    public static GameObject Instantiate_AssetFromResources(string asset_name, bool isNGUIAsset = false)
    {
        SwitchUICameraDepthAndEvent(isNGUIAsset);
        GameObject obj;
        // With no UIRoot in the scene, even an NGUI prefab falls back to a plain Instantiate
        // without a parent.
        if (isNGUIAsset && UIRoot.list.Count > 0)
        {//强制放在第一个UIRoot下
            UIRoot root = UIRoot.list[0];
            obj = NGUITools.AddChild(root.gameObject, Resources.Load(asset_name) as GameObject);
            // The child is placed at x = 1000 in local space and then activated.
            obj.transform.localPosition = new Vector3(1000f, 0, 0);
            NGUITools.SetActiveSelf(obj, true);
            //强制设置DownLoad界面的widget为全屏,EventCPU界面获得的屏幕较宽，会覆盖全屏
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                // Both vertical anchors are tied to the first UI camera, then reset and updated so
                // the widget lays out at once rather than on a later frame.
                widget.topAnchor.target = UICamera.list[0].transform;
                widget.bottomAnchor.target = UICamera.list[0].transform;
                widget.bottomAnchor.Set(0, 109);
                widget.topAnchor.Set(1, -173);
                widget.ResetAnchors();
                widget.UpdateAnchors();
                // The children's anchors are refreshed as well, because they may depend on the
                // parent's new rectangle.
                UIWidget[] childWidgets = widget.GetComponentsInChildren<UIWidget>();
                foreach (var w in childWidgets)
                {
                    w.ResetAnchors();
                    w.UpdateAnchors();
                }
            }
		}
		else
		{
		    UnityEngine.Object temp = Instantiate(Resources.Load(asset_name));
            obj = temp as GameObject;
        }
        return obj;
    }

    //实例化AssetBundle包的mainAsset
    public static Object Instantiate_mainAsset(string asset_name)
    {
        return Instantiate_mainAsset(asset_name, false);
    }
    /// <summary>
    /// 实例化AssetBundle包的mainAsset
    /// </summary>
    /// <returns>It returns the instantiated object.</returns>
    /// <param name="asset_name">exp:cjs, bbo1/prefab, label/prefab, plane</param>
    /// <param name="isNGUIAsset">If set to <c>true</c> is ngui asset.</param>
    public static Object Instantiate_mainAsset(string asset_name, bool isNGUIAsset)
    {
        SwitchUICameraDepthAndEvent(isNGUIAsset);
        // Loads the prefab at "Assets/Packages/" + name + ".prefab" without touching bundles, and
        // returns null with an error log if it is missing.
        if (!isLoadFromAssetBundle)
        {
            Object pack = Resources.LoadAssetAtPath("Assets/Packages/" + asset_name + ".prefab", typeof(GameObject));
            if (pack != null)
            {
                return Instantiate(pack);
            }
            Debug.LogError("Instantiate_mainAsset " + asset_name + " failed");
            return null;
        }
        // The bundle must already be cached under basePath + name + ".unity3d"; this call does not
        // start a download.
        AssetBundle assetBundle = AssetBundleManager.GetAssetBundleByAssetName(asset_name);
        if (assetBundle == null)
        {
            Debug.Log("Instantiate_mainAsset bundle " + asset_name + " not loaded");
            return null;
        }
        if (assetBundle.mainAsset == null)
        {
            Debug.Log("create main asset " + asset_name + " failed");
            return null;
        }
        // Instantiates a copy, so the bundle's own main asset stays unchanged.
        return Instantiate(assetBundle.mainAsset);
    }
    //实例化AssetBundle包的具体对象
    public static GameObject Instantiate_named(string asset_name, string obj_name)
    {
        Object temp = Instantiate_named(asset_name, obj_name, typeof(GameObject));
        if (temp == null)
        {
            // Callers never receive null from this overload: failures yield a new empty GameObject
            // in the scene.
            return new GameObject();
        }
        else
        {
            return temp as GameObject;
        }
    }
    public static Object Instantiate_named(string asset_name, string obj_name, System.Type type)
    {
        // A null or empty object name returns null before any bundle lookup.
        if (obj_name == null || obj_name.Length == 0)
        {
            return null;
        }
        AssetBundle assetBundle = AssetBundleManager.GetAssetBundleByAssetName(asset_name);
        if (assetBundle == null)
        {
            Debug.Log("Instantiate_named from " + asset_name + " failed");
            return null;
        }
        // Checks membership before Load, so a missing name is logged apart from a load that fails.
        if (!assetBundle.Contains(obj_name))
        {
            Debug.Log("assetbundle " + asset_name + "does not contains " + obj_name);
            return null;
        }
        Object obj = assetBundle.Load(obj_name, type);
        if (obj == null)
        {
            Debug.Log("Load " + obj_name + " from " + asset_name + " failed");
            return null;
        }
        return Instantiate(obj);
    }
}
