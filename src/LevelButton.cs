/*
 * Drives one level marker on the level map. SetIndex picks the flag animation from the level's big
 * and small index and its stored star count, drops the flag in the first time an unplayed level is
 * shown, and turns on one star object per earned star. A tap stores the level in SelectLevel.li,
 * opens the detail plane and refreshes that level's wave file from the config server; the static
 * EnterLevel later reads SelectLevel.li to start the battle. FlagDownDone and UnpassedEffect share
 * LevelPlane.self.isFlagDownDone, so the glow effect waits until the flag has landed. A second
 * head button opens the friends listed on this level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;

public class LevelButton : MonoBehaviour {
	private LevelInfo li;
	public static bool isCanTouch = true;
	
	public PackedSprite sprite;
	public UIButton control;
	public GameObject[] starObj;
	public GameObject playerPassedPlanePrefab;
	
	public GameObject levelDetailPlane;
	public UIButton btnfriendHead;
	public List<FriendCardInfo> friendsInfo;
	public PackedSprite otherFramePs;
	public GameObject otherHeadObj;
	public Texture2D guestIconTex;
	
	/// <summary>
	/// Input delegates are attached here, so the buttons react only after Start has run.
	/// </summary>
	void Start(){
		control.AddInputDelegate(MyDelegate);
		btnfriendHead.AddInputDelegate(FriendHeadDelegate);
	}
	
	/// <summary>
	/// Sets the index.
	/// </summary>
	/// <param name="_li">_li.</param>
	public void SetIndex(LevelInfo _li){
		// The suffix selects the hell-mode variant of each animation name, e.g. "passed" becomes
		// "passed_Hell".
		string addStr = LevelPlane.isHellMode ? "_Hell" : string.Empty;
		transform.localScale = new Vector3(0.8f, 0.8f, 1f);

		li = _li;
		// Big levels 7 and 8 mark small levels 4, 7 and 10 as elite; every other big level uses 4,
		// 6, 8 and 10. Elite stages play the elite animation whatever their stars; the rest play
		// "will" at zero stars and "passed" otherwise.
		if(li.bigLevel == 7 || li.bigLevel == 8)
		{
			switch(li.smallLevel)
			{
			case 4:
			case 7:
			case 10:
				sprite.PlayAnim("passed_Elite" + addStr);
				break;		
			default:
				if(Data.currentLevelStarInfo[li.id] == 0)
				{
					sprite.PlayAnim("will" + addStr); 
				}
				else
				{
					sprite.PlayAnim("passed" + addStr);
				}
				break;
			}
		}
		else
		{
			switch(li.smallLevel)
			{
			case 4:
			case 6:
			case 8:
			case 10:
				sprite.PlayAnim("passed_Elite" + addStr);
				break;		
			default:
				if(Data.currentLevelStarInfo[li.id] == 0)
				{
					sprite.PlayAnim("will" + addStr); 
				}
				else
				{
					sprite.PlayAnim("passed" + addStr);
				}
				break;
			}
		}
		
		// Zero stars means the level is unplayed. The PlayerPrefs key "<id>down" records that the
		// drop has run, so it plays once per level on this device: the button jumps 10 units up,
		// then slides back over 0.2s after a 0.5s delay, and FlagDownDone fires on completion.
		if(Data.currentLevelStarInfo[li.id] == 0)
		{
			if(PlayerPrefs.GetInt(li.id.ToString()+"down") == 0)
			{
				PlayerPrefs.SetInt(li.id.ToString()+"down", 1);
				
				Vector3 posOk = transform.position;
				transform.position = posOk + new Vector3(0f, 10f, 0f);
				
				iTween.MoveTo(gameObject, iTween.Hash("position", posOk, "time", 0.2f, "delay", 0.5f, "easetype", "linear", "oncomplete", "FlagDownDone", "oncompletetarget", gameObject));
			}
			else
			{
				// No drop this time, so the flag counts as landed at once and UnpassedEffect need
				// not wait.
				LevelPlane.self.isFlagDownDone = true;
			}
		}
		
		if(Data.currentLevelStarInfo[li.id] == 0)
		{
			StartCoroutine(UnpassedEffect());
		}
		
		//  时间限制 和星级信息
		if(Data.currentLevelStarInfo.ContainsKey(_li.id))
		{
			li.star = Data.currentLevelStarInfo[_li.id];
		}
		
		if(Data.levelTimeLimitInfo.ContainsKey(_li.id))
		{
			li.dayTimesLimit = Data.levelTimeLimitInfo[_li.id];
		}
		
		// Shows the first li.star objects; with star 2 and three objects, indices 0 and 1 are on
		// and 2 is off.
		for(int i = 0; i < starObj.Length; i++)
		{
			if(i >= li.star)
			{
				starObj[i].SetActive(false);
			}
			else
			{
				starObj[i].SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Called by iTween through the "oncomplete" name in SetIndex, so renaming it silently breaks
	/// the callback.
	/// </summary>
	private void FlagDownDone()
	{
		LevelPlane.self.isFlagDownDone = true;
	}
	
	private void HideStar()
	{
		foreach(GameObject obj in starObj)
		{
			obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Only one glow object exists, held on LevelPlane.self. It is created on first use and
	/// re-parented to whichever button runs this last, after polling every 0.2s for the flag to
	/// land.
	/// </summary>
	IEnumerator UnpassedEffect()
	{
		yield return StartCoroutine (AssetBundleManager.DownloadAssetBundle ("Effects/FX_UI_qizi_guangquan"));
	
		while(!LevelPlane.self.isFlagDownDone)
		{
			yield return new WaitForSeconds(0.2f);
		}
		if(LevelPlane.self.objFlagEffect == null)
		{
			LevelPlane.self.objFlagEffect = BaseAsset.Instantiate_mainAsset("Effects/FX_UI_qizi_guangquan") as GameObject;
		}	

		LevelPlane.self.objFlagEffect.transform.parent = this.transform;
		LevelPlane.self.objFlagEffect.transform.localPosition = new Vector3(0f,0.18f,0f);
		LevelPlane.self.objFlagEffect.SetActive(true);
	}
	
	private void MyDelegate(ref POINTER_INFO ptr)
	{
		// Input is ignored while the level plane has its buttons disabled.
		if(!LevelPlane.self.isButtonEnable)
		{
			return;
		}
		
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			
			// The flag and stars share the sprite's parent: a press shrinks them to 0.8, and a tap
			// or release restores 1.
			ChangeFlagAndStarsScale(new Vector3(0.8f, 0.8f, 1f), sprite.transform.parent);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ChangeFlagAndStarsScale(new Vector3(1f, 1f, 1f), sprite.transform.parent);

			// Must be set before the detail plane opens and before UpdateConfigFile runs, because
			// that coroutine builds its file name from SelectLevel.li.
			SelectLevel.li = li;	
		
			PlaneHandle.InstantiatePlane(levelDetailPlane, false, null);
			
			// Started by name, so the string must match the method name.
			StartCoroutine("UpdateConfigFile");
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE)
		{
			ChangeFlagAndStarsScale(new Vector3(1f, 1f, 1f), sprite.transform.parent);	
		}
	}
	
	IEnumerator UpdateConfigFile()
	{
		string fileName = LevelPlane.isHellMode ? "wavehell_" : "wave_";
		fileName += SelectLevel.li.bigLevel.ToString() + "_" + SelectLevel.li.smallLevel.ToString() + ".txt";
		print ("updatefile:"+fileName);
		// Example: hell mode, big level 3, small level 5 gives "wavehell_3_5.txt". The "p" query
		// takes the current time of day in milliseconds, so each request URL differs and is not
		// served from a cache.
		string url = StaticFunctions.configDownloadURL + fileName + "?p=" + System.DateTime.Now.TimeOfDay.TotalMilliseconds.ToString();
		WWW www = new WWW(url);
		
		yield return www;
		
		// On an error, a 404 page body or empty text, the local copy stays unchanged and nothing
		// is written.
		if (www.error != null || www.text.Contains("404 Not Found") || www.text == null || www.text == string.Empty)
		{
			Debug.Log("download file{ "+fileName+" }failture, error{ "+www.error+" }");
			yield break;
		}
		
		StaticFunctions.WriteText (fileName, www.text);
	}	
	
	/// <summary>
	/// Needs SelectLevel.li and the employ info set before the call. Hell mode sets the hell mechs,
	/// otherwise the hired friend's mech stats are applied; then either PVE starts with the two
	/// callbacks below or the challenge starts.
	/// </summary>
	public static void EnterLevel()
	{	
		if(LevelPlane.isHellMode)
		{
			MechNet.SetHellMech();
		}
		else
		{
			MechSumProperty.SetFriendProperty(SelectLevel.employMechInfo);
		}
		if(!Data.isChallengeMode)
		{
			//取出2条数据进行连接，成功的时候掉返回方法
			PveNet.BeginPve(SelectLevel.li.id, SelectLevel.employInfo, BeginPveSuccess, BeginPveFail);
		}else
		{
			ChallengePlane.StartChallenge();
		}
	}
	
	
	private static void BeginPveSuccess()
	{
		// Adds one to mission counter slot 24 whenever the level has at least one boss name,
		// before the battle opens.
		if(SelectLevel.li.bossNames != null && SelectLevel.li.bossNames.Length > 0)
			MissionNet.paramsArr[24] += 1;
		
		LevelPlane.self.Battle();
	}
	
	private static void BeginPveFail()
	{
		// The detail plane may already be gone, hence the null check.
		if(LevelDetailPlane.self != null)
			LevelDetailPlane.self.CloseThisPlane();
	}
	
	//打开朋友
	private void FriendHeadDelegate(ref POINTER_INFO ptr)
	{
		if(!LevelPlane.self.isButtonEnable)
		{
			return;
		}
		// The head button rests at 1.25 scale and drops to 1 while pressed.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			ChangeFlagAndStarsScale(new Vector3(1f, 1f, 1f), btnfriendHead.transform);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			ChangeFlagAndStarsScale(new Vector3(1.25f, 1.25f, 1.25f), btnfriendHead.transform);
			
			// More than one friend opens the list plane beside this button; exactly one opens that
			// friend's card directly.
			if(friendsInfo.Count > 1)
			{
				GameObject obj = Instantiate(playerPassedPlanePrefab) as GameObject;
				obj.transform.parent = transform.parent;
				obj.transform.localPosition = new Vector3(0,0,-5);
				obj.GetComponent<PlayerPassedPlane>().showBoxAnim.Play();
				obj.GetComponent<PlayerPassedPlane>().Init(friendsInfo);
			}else
			{
				RolePlane.self.ShowFriendCardPlane(friendsInfo[0]);
			}
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE)
		{
			ChangeFlagAndStarsScale(new Vector3(1.25f, 1.25f, 1.25f), btnfriendHead.transform);	
		}
	}
	
	public void InitPlayersOtherHead(List<FriendCardInfo> _friendsInfo)
	{
		// An empty list leaves the head button as it was.
		int i = _friendsInfo.Count;
		if( i == 0)
			return;
			
		btnfriendHead.gameObject.SetActive(true);
		
		// Copied, so later changes to the caller's list do not alter what the tap shows.
		friendsInfo = new List<FriendCardInfo>(_friendsInfo.ToArray());
		
		if(i > 1)
		{
			otherFramePs.PlayAnim(1);
			otherHeadObj.transform.localPosition = new Vector3(0f, -0.03f, 0f);
		}
		else
		{
			otherFramePs.PlayAnim(0);
			otherHeadObj.transform.localPosition = new Vector3(-0.036f, 0.005f, 0f);
		}
		// The photo is the first friend's icon, or the guest texture when that friend has no user
		// info.
		if(_friendsInfo[0].momoUserInfo != null)
		{
			FriendNet.SetPhotoTexture (otherHeadObj.renderer.material, _friendsInfo[0].momoUserInfo.iconTex);	
		}else
		{
			FriendNet.SetPhotoTexture (otherHeadObj.renderer.material, guestIconTex);	
		}
	}
	
	private GameObject InstantiatePlane(GameObject prefabObj, Vector3 pos)
	{
		return Instantiate(prefabObj, pos, Quaternion.identity) as GameObject;
	}

	/// <summary>
	/// Sets the index of the no active.
	/// </summary>
	/// <param name="_li">_li.</param>
	public void SetNoActiveIndex(LevelInfo _li){
		// Locked level: same scale as SetIndex, but the flag sprite and every star are hidden.
		transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		sprite.Hide(true);
		HideStar();
	}
	
	/// <summary>
	/// Scales whatever transform it is given, not only the flag and stars.
	/// </summary>
	private void ChangeFlagAndStarsScale(Vector3 newScale, Transform tra)
	{
		tra.localScale = newScale;
	}
}
