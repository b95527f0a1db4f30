/*
 * Monster preview gallery. It reads the PreviewMonsterInfo text once into a static
 * name-to-show-level map, splits the map into pages of five, and feeds them to SlidePlane. Tapping
 * a monster loads its tip image from an asset bundle, downloading the bundle first if it is not
 * cached, then opens an InfoBoxPlane under SettingPlane. Closing that box unloads the bundle. The
 * static isShow flag blocks another load until the box is closed or the load fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterPreviewPlane : PlaneManager {
	
	public SlidePlane slidePlane;
	public GameObject slidePrefabObj;
	public PackedSprite titleWordPs;
	
	Transform clickDownTra;

	Texture2D monsterImage;
	string url;

	private static bool isShow = false;

	Dictionary<int, Dictionary<string, int>> monsterDic = new Dictionary<int, Dictionary<string, int>>();

	private static Dictionary<string, int> _previewMonsterInfoDic = new Dictionary<string, int>();

	protected override void Start () {
		base.Start();

		titleWordPs.PlayAnim(0);
		InitMonsterDic();
		InitScrollPlane();
	}

	protected override void Update () {
		base.Update();
		// The press records the hit object and the release acts only if it lands on the same
		// object.
		if(Input.GetButtonDown("Fire1")) {
			clickDownTra = hit.transform;
		}
		if(Input.GetButtonUp("Fire1") && clickDownTra == hit.transform) {
			switch(hit.transform.name) {
			case "btn_RetunToSetting":
                    MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
				SettingPlane.self.ShowSettingPlane(true);
				CloseThisPlane();
				break;	
			}
		}
	}
	
	/// <summary>
	/// Same paging as the mech gallery but keyed by monster name: full pages of five are copied
	/// into monsterDic, and any remainder becomes the last page.
	/// </summary>
	void InitMonsterDic() {
		int dicIndex = 0;
		
		Dictionary<string, int> itemDic = new Dictionary<string, int>();
		Dictionary<string, int> dic = new Dictionary<string, int>();
		
		foreach(KeyValuePair<string, int> kvp in PreviewMonsterInfoDic) {
			itemDic.Add(kvp.Key, kvp.Value);
			
			if(itemDic.Count == 5) {
				dic = new Dictionary<string, int>(itemDic);
				
				monsterDic.Add(dicIndex, dic);
				
				itemDic.Clear();
				
				dicIndex++;
			}
		}
		
		if(itemDic.Count != 0) {
			dic = new Dictionary<string, int>(itemDic);
			
			monsterDic.Add(dicIndex, dic);
			
			itemDic.Clear();
		}
	}

	void InitScrollPlane() {
		slidePlane.instantiateNum = monsterDic.Count;
		slidePlane.slidePrefabObj = slidePrefabObj;
		
        if(PlaneLocateManager.planeLocateOffsetY != 0f) {
            slidePlane.maxPointYOffset = -0.3f;
            slidePlane.maxShowNum = 6;
            slidePlane.yRate = -0.95f;
        } else {
        	slidePlane.maxShowNum = 5;
			slidePlane.yRate = -1f;
        }

		slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>>();
		slidePlane.slideActionDic.Add("item", ShowMonster);
		slidePlane.showSlideObj = ShowNewSliderObj;

		slidePlane.InitSlidePlane();
	}

	void ShowMonster(GameObject obj) {
		// isShow is static, so it holds across instances; it is reset in Close or when no bundle
		// can be obtained.
		if(!isShow) {
			PlayAudio(clickAudioClip);
			isShow = true;
			string objName = obj.GetComponent<PreviewMonsterBox>().monsterName;
			StartCoroutine("LoadMonsterImages", objName);
		}
	}
	
	IEnumerator LoadMonsterImages(string prefix) {
		// Stored in a field so Close can unload the same bundle later.
		url = "file://" + Application.dataPath + "/../ios/Tips/" + prefix + "_Tip.unity3d";

		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		
		// Tries the cached bundle first; if absent, waits for the download coroutine to finish and
		// then looks it up again.
		if (bundle == null)
		{
			Debug.Log("asset bundle not in the Dictionary");
			yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
			bundle = AssetBundleManager.GetAssetBundle(url);
		}
		
		if (bundle != null)
		{
			monsterImage = (Texture2D)bundle.Load(prefix + "_Image_Down", typeof(Texture2D));
			DoneLoadMonsterImages(prefix);
		}
		else 
		{
			// No bundle means no panel opens, so the flag is cleared here to allow another tap.
			isShow = false;
		}
	}
	
	void DoneLoadMonsterImages(string monsterName) {
		GameObject panel = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		
        // The panel is parented to SettingPlane, moved to the TapEffect layer, placed at y = 10, z
        // = -3, and lowered by the plane offset when that offset is non-zero.
        panel.transform.parent = SettingPlane.self.transform;

        StaticFunctions.ChangeLayersRecursively(panel.transform, LayerMask.NameToLayer("TapEffect"));
        panel.transform.localPosition = new Vector3(0f, 10f, -3f);
        if(PlaneLocateManager.planeLocateOffsetY != 0f) {
            panel.transform.localPosition -= new Vector3(0f, PlaneLocateManager.planeLocateOffsetY, 0f);
        }

		InfoBoxPlane infoBoxPlane = panel.GetComponent<InfoBoxPlane>();	
		infoBoxPlane.bg3.Hide(false);
		// Close is passed as the panel's callback, so dismissing it resets isShow and unloads the
		// bundle.
		infoBoxPlane.MonsterInfo(monsterName, monsterImage, Close);
	}
	
	void Close() {
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
		isShow = false;
		if(url != null) {
			AssetBundleManager.Unload(url);
		}
	}
	
	void ShowNewSliderObj(GameObject obj, int index) {
		PreViewPlane pp = obj.GetComponent<PreViewPlane>();
		pp.Init(monsterDic[index]);
	}

	private static Dictionary<string, int> PreviewMonsterInfoDic {
		get {
			if (_previewMonsterInfoDic == null || _previewMonsterInfoDic.Count == 0) {
				_previewMonsterInfoDic = GetPreviewMonsterInfo();
			}
			return _previewMonsterInfoDic;
		}
	}

	private static Dictionary<string, int> GetPreviewMonsterInfo() {
		Dictionary<string, int> dic = new Dictionary<string, int>();
		
		MiniJSON2.JSON json = new MiniJSON2.JSON();
		json.serialized = StaticFunctions.ReadText("PreviewMonsterInfo", true);
		MiniJSON2.JSON[] previewMonster = json.ToArray<MiniJSON2.JSON>("PreviewMonsterInfo");
		foreach(MiniJSON2.JSON itemJson in previewMonster) {
			string name = itemJson.ToString("Name");
			int showLevel = itemJson.ToInt("ShowLevel");
			// Dictionary.Add throws if a name repeats.
			dic.Add(name, showLevel);
		}
		
		return dic;
	}
}
