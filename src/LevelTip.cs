/*
 * Shows a tip image fetched from an asset bundle named from Init's argument. A tap opens
 * InfoBoxPlane for the same name, turning off level buttons and touch until the box reports it is
 * done.
 */
using UnityEngine;
using System.Collections;

public class LevelTip : MonoBehaviour {
	
	public UIButton control;
	public SimpleSprite simpleSprite;
	private string bundleNameTip;
	
	private string imageName;
	
	void Start(){
		control.AddInputDelegate(MyDelegate);
	}
	
	public void Init(string name){
		imageName = name;
		// Example: Init("abc") loads the bundle "Tips/clo_abc_tip".
		bundleNameTip = "Tips/clo_" + name + "_tip";
		
		StartCoroutine(Init_Routine());
	}
	
	private IEnumerator Init_Routine(){
		string url = AssetBundleManager.GetAssetUrl(bundleNameTip);
		
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
		// Polls every 0.1s until the bundle is loaded, then treats its main asset as a texture.
		while(!AssetBundleManager.IsLoaded(bundleNameTip)){
			yield return new WaitForSeconds(0.1f);
		}
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		Texture2D image = (Texture2D)bundle.mainAsset;
		
		StaticFunctions.SetupSimpleSprite(simpleSprite, image);
	}
	
	private void MyDelegate(ref POINTER_INFO ptr)
	{
		if(!LevelPlane.self.isButtonEnable)
		{
			return;
		}
		
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Both flags stay off until CurLevelOpenDone runs; if the box never calls back, input
			// stays disabled.
			LevelPlane.self.isButtonEnable = false;
			PlaneManager.isCanTouch = false;
			GameObject objInfoBox = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
			objInfoBox.transform.position = new Vector3(0f, 10f, -7f);
			objInfoBox.GetComponent<InfoBoxPlane>().CurLevelOpen(imageName, CurLevelOpenDone);
		}
	}
	
	private void CurLevelOpenDone()
	{
		LevelPlane.self.isButtonEnable = true;
		PlaneManager.isCanTouch = true;
	}
}
