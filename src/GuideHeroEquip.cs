/*
 * Gives the player a first mech. Start resolves and downloads the bundle URL for GuideSelectHero.
 * Text1 waits for the level panel, the flag drop and the bundle before its masked message.
 * EndText1 shows a selection popup textured from the bundle. Its OK action, SelectHeroDone,
 * unloads the bundle and shows a final message. EndGuide then hands off to the flag guide with 1
 * and saves "heroEquip".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("User Script/Guide/GuideHeroEquip")]
public class GuideHeroEquip : Guide {
	private string url = string.Empty;
	private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y+1.6f, -6);
	
	protected override IEnumerator Start()
	{
		StartCoroutine(base.Start());
		// The resolved URL is reused as the key for download, lookup and unload.
		url = AssetBundleManager.GetAssetUrl("Guide/GuideSelectHero");
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	public void Text1()
	{
		StartCoroutine(Text1_Routine());
	}
	
	private IEnumerator Text1_Routine()
	{
		while(LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
		{
			yield return new WaitForSeconds(0.2f);
		}
		AddCollider(null, 2);
		while(!LevelPlane.self.isFlagDownDone)
		{
			yield return null;
		}
		// Polls every frame until the downloaded bundle can be fetched by URL.
		while(AssetBundleManager.GetAssetBundle(url) == null)
		{
			yield return null;
		}
		
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.isMask = true;
		mp.msg = "最新研发的机甲已可投入战场使用!";
		mp.tapAction = EndText1;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void EndText1()
	{
		HideTextMessage();
		RemoveCollider(null);
		
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		GameObject go = Instantiate(Resources.Load("Guide/GuideSelectHero", typeof(GameObject))) as GameObject;
		// Assigns the texture on the shared material, so it applies to every renderer using that
		// material.
		go.renderer.sharedMaterial.mainTexture = bundle.mainAsset as Texture;
		go.transform.position = new Vector3(0, 0, -8);
		// Starts at zero width and height so iTween can grow it to full size in 0.2 seconds,
		// ignoring time scale.
		go.transform.localScale = new Vector3(0, 0, 1);
		go.GetComponent<GuideSelectHero>().SetOKAction(SelectHeroDone);
		iTween.ScaleTo(go, iTween.Hash("x", 1, "y", 1, "time", 0.2f, 
			"easetype", iTween.EaseType.spring, "ignoretimescale", true));
	}
	
	private void SelectHeroDone()
	{
		AddCollider(null, 2);
		// Unloaded only after the selection, once the popup texture has been shown.
		AssetBundleManager.Unload(url);
		MsgParameter mp = new MsgParameter();
		mp.delay = 0.5f;
		mp.isMask = true;
		mp.msg = "恭喜你得到了第一部机甲,去战斗吧!";
		mp.tapAction = EndGuide;
		mp.position = textMessagePosition;
		StartCoroutine(ShowTextMessageRoutine(mp));
	}
	
	private void EndGuide()
	{
		RemoveCollider(null);
		UnloadTextMessage();
		// Starts the flag guide with argument 1 before saving and ending this guide.
		GuideManager.self.GuideFlag_Init(1);
		
		GuideManager.self.SaveGuideState("heroEquip");
		GuideManager.self.EndGuideHeroEquip();
	}
}
