/*
 * Shows one monster hint icon on screen and opens its info box when it is tapped. TipManager
 * spawns it and calls MonsterTip, which picks the boss or small animation and starts a coroutine.
 * That coroutine fetches the monster's asset bundle, loads two textures and puts the first on a
 * pooled child sprite scaled to fit. The first press pauses the game, removes the tip from
 * TipManager and opens an InfoBoxPlane with the second texture. That box calls Close, which
 * restores time and input, unloads the bundle and returns the tip to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PI;


public class Tip : MonoBehaviour
{
	public BoxCollider bc;
	public PackedSprite sprite;
	/// <summary>
	/// Index 0 holds the "_Image_Right" texture shown on the icon itself; index 1 holds
	/// "_Image_Down", which is handed to the info box when the tip opens.
	/// </summary>
	Texture2D[] images = new Texture2D[2];
	
	GameObject right;
	
	string url;
	int tapCount;
	
	TipType tipType;
	enum TipType
	{
		Monster,
		OpenTower,
	}
	
	private bool isBoss;
	private string monsterName;
	
	public void MonsterTip(string name, int _isBoss)
	{
		monsterName = name;
		
		if (_isBoss == 1)
		{
			isBoss = true;
			sprite.PlayAnim("boss");
		}
		else
		{
			isBoss = false;
			sprite.PlayAnim("small");
		}
		
		tipType = TipType.Monster;
		tapCount = 0;
		StartCoroutine("LoadMonsterImages", name);
	}
	
	void Press()
	{
		// Cancels any slide started by TipManager.RePosition and resets the scale, so the tip is
		// not left mid-tween.
		iTween.Stop(this.gameObject);
		transform.localScale = Vector3.one;
		tapCount++;

		switch (tipType)
		{
			case TipType.Monster:
				// Only the first press since MonsterTip opens the box; later presses only count
				// up.
				if (tapCount == 1)
				{
					ShowTip();
				}
				
				break;
			
			default:
				break;
		}
	}
	
	void ShowTip()
	{
		// When the game is already paused the press is discarded and the counter reset, so a later
		// press can still open the tip.
		if (Global.isPaused || (Time.timeScale == 0))
		{
			tapCount = 0;
			return;
		}
		
		TouchManager.instance.canHit = false;
		UIButtonManager.ubm.AddCollider();
		Global.isPaused = true;
		
		StaticFunctions.ChangeTimeScale(0);
		TipManager.instance.RemoveTip(this);
		sprite.Hide(true);
		
		PoolManager.Despawn(right);
		
		GameObject go = Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		go.transform.parent = UIButtonManager.ubm.transform;
		StaticFunctions.ChangeLayersRecursively(go.transform, LayerMask.NameToLayer("GUI"));
		go.transform.localPosition = new Vector3(0, 10, 0);
		go.GetComponent<InfoBoxPlane>().MonsterInfo(monsterName, images[1], new System.Action(Close));
	}
	
	void Close()
	{
		StaticFunctions.BackTimeScale();
		Global.isPaused = false;
		UIButtonManager.ubm.RemoveCollider();
		TouchManager.instance.canHit = true;
		
		if (url!=null)
		{
			AssetBundleManager.Unload(url);
		}
		PoolManager.Despawn(gameObject);
	}
	
	IEnumerator LoadMonsterImages(string prefix)
	{
		// The bundle path is built from the monster name as "<name>_Tip.unity3d"; the url is kept
		// so Close can unload the same bundle.
		url = "file://" + Application.dataPath + "/../ios/Tips/" + prefix + "_Tip.unity3d";
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
		if (bundle==null)
		{
			Debug.Log("asset bundle not in the Dictionary");
			yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
			bundle = AssetBundleManager.GetAssetBundle(url);
		}

		images[0] = (Texture2D) bundle.Load(prefix + "_Image_Right", typeof(Texture2D));
		images[1] = (Texture2D) bundle.Load(prefix + "_Image_Down", typeof(Texture2D));
		
		DoneLoadMonsterImages(prefix);
	}
	
	void DoneLoadMonsterImages(string name)
	{
		right = PoolManager.Spawn("SimpleSprite", Vector3.zero);
		right.transform.parent = transform;

		right.transform.localPosition = isBoss ? new Vector3(-0.06f,0.1f,-0.4f) : new Vector3(0,0.07f,-0.4f);
		SetupImage(right, images[0]);
	}
	
	void SetupImage(GameObject obj, Texture2D image)
	{
		obj.transform.localScale = Vector3.one;
		SimpleSprite ss = obj.GetComponent<SimpleSprite>();
		StaticFunctions.SetupSimpleSprite(ss, image);
		
		// Takes the smaller of the height and width ratios and only ever shrinks. A 1x1 tip with a
		// 2x4 image gives 0.5 and 0.25, so the scale is 0.25; an image smaller than the tip keeps
		// scale 1.
		float scale1 = sprite.height / ss.height;
		float scale2 = sprite.width / ss.width;
		scale1 = scale1 < scale2 ? scale1 : scale2;
		if (scale1 < 1)
		{
			obj.transform.localScale = new Vector3(scale1, scale1, 1);
		}
	}	
}
