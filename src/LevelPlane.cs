/*
 * Drives a paged level-select screen that shows one big level at a time on one of two map objects,
 * pages by swipe or arrow buttons, and switches between normal and hell mode. Showing a page first
 * loads that page's map texture from an asset bundle. It then either fades this plane in over
 * StepPlane on first appearance or slides the two maps, and only when that tween completes are the
 * ten level flags spawned from a pool, the arrows set and the windmills placed. The static
 * isHellMode setter rebuilds Data.currentLevelStarInfo, which every progress check here reads.
 * isMoving, isLoadResource and isLevelPlaneShow gate input while a transition runs, and closing
 * slides the plane away, despawns flags and releases bundles and textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelPlane : MonoBehaviour {
	
	/// <summary>
	/// Z depth shared by every level flag and windmill placed on a map.
	/// </summary>
	private const float FLAG_POS_Z = -2.2f;
	public const int SO_FAR_HELL_MODE_LEVEL = 4;
	public SpriteManager sm;
	public Transform trHell;
	public UIButton modeButton;
	public PackedSprite modeSprite;
	public GameObject objSM;
	public GameObject objFlagEffect;
	public GameObject objMap1;
	public GameObject objMap2;
	public GameObject curMap;
	
	public List<LevelButton> levelButtons = new List<LevelButton>();
	public List<LevelButton> preLevelButtons = new List<LevelButton>();
	
	public static LevelPlane self;
	public bool isButtonEnable;
	public bool isFlagDownDone;
	public bool isLevelPlaneShow = false;
	public UIButton buttonLeft;
	public UIButton buttonRight;
	
	public bool isMoving;
	public bool isLoadResource;
	public int curLevel;
	/// <summary>
	/// Direction of the pending page change; SwitchMap reads it to decide which map slides.
	/// </summary>
	Dir dir;
	
	/// <summary>
	/// Bundle of the page now shown; preMapURL holds the one it replaced until SwitchMapDone
	/// unloads it.
	/// </summary>
	string curMapURL;
	string preMapURL;
	
	/// <summary>
	/// Start replaces this default with 1.2 times the map width, so a parked map sits fully clear
	/// of the shown one.
	/// </summary>
	float moveDistance = 10;
	
	List<PackedSprite> windmills = new List<PackedSprite>();
	
    /// <summary>
    /// Assigning isHellMode, even to its current value, recopies the matching star table into
    /// Data.currentLevelStarInfo, so the assignment doubles as a refresh of progress data.
    /// </summary>
    static bool _isHellMode;
    public static bool isHellMode
    {
        get
        {
            return _isHellMode;
        }
        set
        {
            _isHellMode = value;
            SetLevelStarInfo();
        }
    }
	
	Vector3 startTouchPos;
	Vector3 endTouchPos;
	bool isStartTouch;
	
	int soFarLevel;
	
	/// <summary>
	/// The saved mode is keyed per user id and goes through the setter, so the star table is ready
	/// before Start calls SetSoFarLevel.
	/// </summary>
	void Awake ()
    {
        self = this;
        isButtonEnable = true;
        isHellMode = PlayerPrefs.GetInt(NetworkRoutine.info.User_id + "mode") == 1 ? true : false;
	}
	
	void Start () {
		modeButton.AddInputDelegate(MyDelegate);
		curMap = objMap1;
		moveDistance = curMap.GetComponent<SimpleSprite>().width * 1.2f;
		// Null URLs tell SwitchMapDone and DisAppearDone that there is no bundle to unload yet.
		preMapURL = curMapURL = null;
		SetSoFarLevel();
		SetMapCollider();
	}
	
	void SetMapCollider ()
	{
		// Collider size is twice the absolute leftTop coordinates, with 1.6 units taken off the
		// height.
		float x = Mathf.Abs(StaticFunctions.leftTop.x) * 2;
		float y = Mathf.Abs(StaticFunctions.leftTop.y) * 2 - 1.6f;
		objMap1.GetComponent<BoxCollider>().size = new Vector3(x, y, 0);
		objMap2.GetComponent<BoxCollider>().size = new Vector3(x, y, 0);
	}
	
	/// <summary>
	/// Detects a horizontal swipe that began on a collider in physics layer 13. On release, a move
	/// of more than 0.8 world units to the right goes back a page and more than 0.8 to the left
	/// goes forward; for example a start x of 1.0 and an end x of 2.0 gives +1.0, so Left_Press
	/// runs.
	/// </summary>
	void Update () {
		
		// Clearing the flag drops a swipe that started before the plane was hidden or input was
		// disabled.
		if (!isLevelPlaneShow || !isButtonEnable) {
			isStartTouch = false;
			return;
		}
		
		if (Input.GetMouseButtonDown (0)) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 100, (1 << 13))) {			
				isStartTouch = true;
				startTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		if (Input.GetMouseButtonUp(0) && isStartTouch) {
			isStartTouch = false;
			endTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (endTouchPos.x - startTouchPos.x > 0.8f) {
				Left_Press();
			} else if (endTouchPos.x - startTouchPos.x < -0.8f) {
				Right_Press();
			}
		}
		
	}
	
	/// <summary>
	/// Puts trHell 0.07 left of and 0.8 below the player icon on RolePlane, at 0.8 scale;
	/// HellModeOpenTip shows its message at this point.
	/// </summary>
	void SetStarPosition ()
	{
		Transform tr = RolePlane.self.transform.FindChild("man_TopPlane");
		tr = tr.FindChild("man_Info");
		tr = tr.FindChild("tex_PlayerIcon");
		Vector3 pos = trHell.position;
		trHell.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		pos.x = tr.position.x - 0.07f;
		pos.y = tr.position.y - 0.8f;
		trHell.position = pos;
	}
	
	/// <summary>
	/// Keys are bigLevel * 1000 + index, scanned in order from 1001 to 8010; if 3001 to 3006 have
	/// stars and 3007 is 0, soFarLevel becomes 3. It stays 8 when every entry is nonzero, and each
	/// key must exist because the dictionary indexer throws on a missing key.
	/// </summary>
	void SetSoFarLevel()
	{
		soFarLevel = 8;
		for(int j = 1; j <= 8; j++)
		{
			for (int i = 1; i <= 10; i++)
			{
				if(Data.currentLevelStarInfo[j * 1000 + i] == 0)
				{
					soFarLevel = j;
					return;
				}
			}
		}
	}
	
	bool isFirstAppear;
	public void ShowLevelButtons_FirstTime (int bigLevel)
	{
		// Falls back to normal mode, through the setter, while entry 4010 of the normal table has
		// no stars.
		isHellMode = Data.levelStarInfo[4010] == 0 ? false : isHellMode;
		LoadResources();
		// Must be set before ShowLevelButtons starts the coroutine, so loading ends in the fade-in
		// rather than a slide.
		isFirstAppear = true;
		
		bool b = false;
		// Moves on a page when bigLevel's tenth level has stars and the next page's first has
		// none. For example bigLevel 2 with 2010 > 0 and 3001 == 0 opens page 3.
		if (bigLevel != Drag.bigLevelNum && Data.currentLevelStarInfo[bigLevel * 1000 + 10] > 0 && Data.currentLevelStarInfo[(bigLevel + 1) * 1000 + 1] == 0) {
			b = true;
		}
		
		bigLevel = b ? bigLevel + 1 : bigLevel;
		if (isHellMode && bigLevel > 4) {
			bigLevel = 4;
		}
		ShowLevelButtons (bigLevel);
	}
	
	public void ShowLevelButtons_FirstTime ()
	{
		isHellMode = Data.levelStarInfo[4010] == 0 ? false : isHellMode;	
		LoadResources();
		isFirstAppear = true;
		// The cap overwrites soFarLevel itself, not only the page shown this time.
		if (isHellMode && soFarLevel > 4) {
			soFarLevel = 4;
		}
		ShowLevelButtons(soFarLevel);
	}
	
	
	/// <summary>
	/// The current flags are queued in preLevelButtons and despawned 0.2 seconds after the new map
	/// appears; curLevel is set before the coroutine starts because the coroutine reads it.
	/// </summary>
	void ShowLevelButtons (int bigLevel)
	{	
		string anim = isHellMode ? "normal_select" : "hell_select";
		modeSprite.PlayAnim(anim);
		foreach (LevelButton lb in levelButtons) {
			preLevelButtons.Add(lb);
		}
		curLevel = bigLevel;
		StartCoroutine (ShowLevelButtons_Routine ());
	}
	
	IEnumerator ShowLevelButtons_Routine ()
	{
		isLoadResource = true;
		string assetName = StaticFunctions.GetTexAssetUrl("levelselect" + curLevel);
		// URLs shift before the download, so the bundle being replaced is the one SwitchMapDone
		// later unloads.
		preMapURL = curMapURL;
		curMapURL = assetName;
		yield return StartCoroutine (AssetBundleManager.DownloadAssetBundle(assetName));
		// Polls once per frame until both the bundle and its main asset are available.
		while (true)
		{
			AssetBundle mapAsset = AssetBundleManager.GetAssetBundle(assetName);
			if (mapAsset != null && mapAsset.mainAsset != null)
				break;
			yield return null;
		}
		isLoadResource = false;
		Texture mapTex = AssetBundleManager.GetAssetBundle(assetName).mainAsset as Texture;
		
		// The texture goes onto the map that is not shown, except on first appearance, which
		// always uses objMap1.
		GameObject tmpMap = curMap == objMap1 ? objMap2 : objMap1;
		if (isFirstAppear) {
			tmpMap = objMap1;
		}
		tmpMap.renderer.sharedMaterial.mainTexture = mapTex;
		if (isFirstAppear) {
			isFirstAppear = false;
			FirstAppearAnimation();
		} else {
			SwitchMap();
		}	
		yield return new WaitForSeconds (0.2f);
		UnloadButtons(preLevelButtons);
	}
	
	/// <summary>
	/// A page counts as unlocked when it is page 1 or the previous page's tenth level has stars,
	/// and it is not a hell page above 4. unfinishCount counts starless levels in order, and flags
	/// stay active up to and including the first starless one. For example, with levels 1 to 4
	/// starred, level 5 becomes active at count 1 and level 6 inactive at count 2. A locked page
	/// starts the count at 2, so all of its flags are inactive.
	/// </summary>
	void CreateLevelFlags (int bigLevel)
	{
		if (!isHellMode || curLevel <= 4) {
			CloseMoreHellModeTip();
		} else {
			// Started by name so CloseMoreHellModeTip and UnloadMoreHellModeTip can stop it with
			// StopCoroutine.
			StartCoroutine("MoreHellModeTip");
		}
		
		bool b = true;
		if (bigLevel != 1 && Data.currentLevelStarInfo[(bigLevel - 1) * 1000 + 10] == 0) {
			b = false;
		}
		if (isHellMode && bigLevel > 4) {
			b = false;
		}
		
		GameObject obj;
		Vector3 poition;
		List<LevelInfo> infos = SelectLevel.GetLevelInfoByBigLevel (bigLevel, isHellMode);
		// Infos needs at least ten entries because infos[9] and indices 0 to 9 are read. On null
		// or empty input the method returns before levelButtons is cleared.
		if (infos == null || infos.Count == 0) {
			Debug.Log ("GetLevelInfoByBigLevel error!");
			return;
		}
		int unfinishCount = 0;
		if (!b) {
			unfinishCount = 2;
		}
		
		levelButtons.Clear();
		if (Data.currentLevelStarInfo[infos[9].id] > 0 || !b) {
			if (objFlagEffect != null) {
				objFlagEffect.SetActive(false);
			}
		}
		// Only active flags are offset by the plane's current x.
		float cameraX = transform.position.x;
		for (int index = 0; index < 10; ++index) {
			obj = PI.PoolManager.Spawn ("LevelButton", Vector3.zero);
			LevelButton lb = obj.GetComponent<LevelButton>();
			StaticFunctions.MyAddSprite(sm, obj);
			if (Data.currentLevelStarInfo[infos[index].id] == 0) {
				unfinishCount++;		
			}
			if (unfinishCount <= 1) {
				poition = new Vector3 (infos[index].posX + cameraX, infos[index].posY, FLAG_POS_Z);
				obj.GetComponent<BoxCollider>().enabled = true;
				obj.transform.position = poition;
				lb.SetIndex(infos[index]);
			} else {
				poition = new Vector3 (infos[index].posX, infos[index].posY, FLAG_POS_Z);
				obj.GetComponent<BoxCollider>().enabled = false;
				obj.transform.position = poition;
				lb.SetNoActiveIndex(infos[index]);			
			}
			obj.name = "level" + (index + 1).ToString();
			levelButtons.Add (lb);
			obj.transform.parent = curMap.transform;
			List<FriendCardInfo> friends = new List<FriendCardInfo>();
			// Friends of the two listed friend types are attached to a flag when their highest
			// level in the current mode equals that flag's level id.
			foreach(KeyValuePair<string, FriendCardInfo> pair in FriendNet.friendInfoDic)
			{
				if (pair.Value.gameUserInfo != null) {
					int userLevel = isHellMode ? pair.Value.gameUserInfo.userMaxHellLevel : pair.Value.gameUserInfo.userMaxBattleLevel;
					if (userLevel == infos[index].id) {
						if (pair.Value.friendType == FriendType.MomoFriend || pair.Value.friendType == FriendType.MomoGameFriend) {
							friends.Add(pair.Value);
						}
					}
				}
			}
			lb.InitPlayersOtherHead(friends);
			MoveLevelFlagPos(poition, lb);
			friends.Clear();
		}
		if (Data.currentLevelStarInfo[infos[9].id] > 0) {
			isFlagDownDone = true;
			
		}
	}
	
	/// <summary>
	/// Flags inside the band x &lt; -1.6 and -0.5 &lt; y &lt; 0.37 get the friend head moved to the
	/// right and the frame mirrored.
	/// </summary>
	void MoveLevelFlagPos (Vector3 pos, LevelButton lb)
	{
		if (pos.x < -1.6f && pos.y > -0.5f && pos.y < 0.37f) {
			lb.btnfriendHead.transform.localPosition = new Vector3(0.6f, 0, 0);
			lb.otherFramePs.transform.localScale = new Vector3(-1, 1, 1);
			if (lb.friendsInfo != null && lb.friendsInfo.Count == 1) {
				lb.otherFramePs.transform.localPosition = new Vector3(-0.06f, 0, -0.02f);
			}
		}
	}
	
	/// <summary>
	/// Pooled buttons are reused, so this returns them to the default head and frame layout before
	/// despawn.
	/// </summary>
	void RevertLevelButton (LevelButton lb)
	{
		lb.btnfriendHead.gameObject.SetActive(false);
		lb.btnfriendHead.transform.localPosition = new Vector3(-0.6f, 0, 0);
		lb.otherFramePs.transform.localScale = new Vector3(1, 1, 1);
		lb.otherFramePs.transform.localPosition = new Vector3(0, 0, -0.02f);
	}
	
	/// <summary>
	/// Leaves only layer 25 visible to the main camera while the "Level" scene loads
	/// asynchronously, then frees this screen's texture and tip bundle.
	/// </summary>
	public void Battle ()
	{
		Camera.main.cullingMask = 1 << 25;
		Loading.LoadLevelAsync ("Level");
		UnloadResources();
	}
	
	void LoadResources()
	{
		objSM.renderer.sharedMaterial.mainTexture = Resources.Load("SM/SelectLevel", typeof(Texture2D)) as Texture2D;
	}
	
	void UnloadResources()
	{
		if (objSM != null) {
			Resources.UnloadAsset(objSM.renderer.sharedMaterial.mainTexture);
		}
		UnloadMoreHellModeTip();
	}
	
	/// <summary>
	/// isMoving stays true until SwitchMapDone, which blocks further paging during the slide.
	/// </summary>
	void Left_Press()
    {
		if (curLevel == 1) {
			return;
		}
		if (!isButtonEnable) {
			return;
		}		
		if (isMoving) {
			return;
		}
		if (!isLevelPlaneShow) {
			return;
		}
		ShowLevelButtons (curLevel - 1);
		dir = Dir.left;
		isMoving = true;
    }
	
	void Right_Press()
    {
		if (curLevel == Drag.bigLevelNum) {
			return;
		}
		if (!isButtonEnable) {
			return;
		}		
		if (isMoving) {
			return;
		}
		if (!isLevelPlaneShow) {
			return;
		}
		ShowLevelButtons (curLevel + 1);
		dir = Dir.right;
		isMoving = true;
    }
	
	/// <summary>
	/// Hides whichever arrow has no page beyond it.
	/// </summary>
	void ShowLeftRight()
	{
		if (curLevel == 1) {
			buttonLeft.Hide(true);
			buttonRight.Hide(false);
		} else if (curLevel == Drag.bigLevelNum) {
			buttonLeft.Hide(false);
			buttonRight.Hide(true);
		} else {
			buttonLeft.Hide(false);
			buttonRight.Hide(false);
			
			buttonLeft.transform.localScale = Vector3.one;
			buttonRight.transform.localScale = Vector3.one;
		}
	}
	
	void SetWindmill ()
	{
		if (curLevel == 1) {
			CreateWindmill ();
		} else {
			HideWindmill (true);
		}
	}
	
	/// <summary>
	/// Windmills are spawned only on the first visit to page 1 and parented to the map current
	/// then; later visits unhide them.
	/// </summary>
	void CreateWindmill ()
	{	
		if (windmills.Count > 0) {
			HideWindmill (false);
			return;
		}
		GameObject obj;
		PackedSprite ps;
		Vector3 [] poses = {
								new Vector3(1.57f, 3.13f, FLAG_POS_Z),
								new Vector3(0.86f, 4.04f, FLAG_POS_Z),
								new Vector3(-1.68f, 1.67f, FLAG_POS_Z),
		};
		for (int i = 0; i < 3; i++) {
			obj = PI.PoolManager.Spawn("Windmill", poses[i]);
			StaticFunctions.MyAddSprite(sm, obj);
			ps = obj.GetComponent<PackedSprite>();
			windmills.Add (ps);
			ps.PlayAnim (2);
			obj.transform.localScale = Vector3.one * 0.6f;
			obj.transform.parent = curMap.transform;
		}
	}
	
	void HideWindmill(bool b)
	{
		foreach (PackedSprite ps in windmills) {
			ps.Hide(b);
			ps.PlayAnim(2);
		}
	}
	    
    /// <summary>
    /// Clears the list after despawning, so the same buttons are never despawned twice.
    /// </summary>
    void UnloadButtons(List<LevelButton> buttons)
	{
		foreach (LevelButton lb in buttons) {
			RevertLevelButton(lb);
			PI.PoolManager.Despawn(lb.gameObject);
		}
		buttons.Clear();
	}
	
	List<SimpleSprite> ssList = new List<SimpleSprite>();
	List<PackedSprite> psList = new List<PackedSprite>();
	SimpleSprite stepBackground;
	/// <summary>
	/// A child that has children recurses, and the recursive call adds that child's own sprites at
	/// its top, while leaf children are checked in place, so each node is visited once.
	/// </summary>
	void FindSpriteAndAddToList (Transform trParent)
	{
		SimpleSprite ss;
		if ((ss = trParent.GetComponent<SimpleSprite>()) != null) {
			ssList.Add (ss);
		}
		
		PackedSprite ps;
		if ((ps = trParent.GetComponent<PackedSprite>()) != null) {
			psList.Add (ps);
		}
	
		foreach (Transform tr in trParent) {
			if (tr.childCount > 0) {
				FindSpriteAndAddToList (tr);
			} else {
				if ((ss = tr.GetComponent<SimpleSprite>()) != null) {
					ssList.Add (ss);
				}
				if ((ps = tr.GetComponent<PackedSprite>()) != null) {
					psList.Add (ps);
				}
			}
		}
	}
	
	void SetSpriteListAlpha (float alpha)
	{
		foreach (SimpleSprite ss in ssList) {
			ss.SetColor (new Color(1, 1, 1, alpha));
		}
		
		foreach (PackedSprite ps in psList) {
			ps.SetColor (new Color(1, 1, 1, alpha));
		}
	}
	
	/// <summary>
	/// Tweens a value from 1 to 0 over 0.5 seconds; Transition fades StepPlane with it and this
	/// plane with 1 - val, so at val 0.25 the step sprites sit at alpha 0.25 and the level sprites
	/// at 0.75.
	/// </summary>
	void FirstAppearAnimation ()
	{
		if (!isLevelPlaneShow) {
			Transform tr = StepPlane.self.transform.FindChild("tex_PlaneBg");
			stepBackground = tr.GetComponent<SimpleSprite>();
			
			FindSpriteAndAddToList(transform);
			SetSpriteListAlpha(0);
			transform.position = new Vector3(0, 0, transform.position.z);
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "easetype", "linear", "onupdate", "Transition", "oncomplete", "TransitionDone"));
		}
	}
	
	/// <summary>
	/// Going right, the shown map slides to -moveDistance to uncover the other map behind it. Going
	/// left, the other map is parked at -moveDistance in front (z -0.1) and slides in to x 0.
	/// </summary>
	void SwitchMap ()
	{
		if (dir == Dir.right) {
			iTween.MoveTo(curMap, iTween.Hash("x", -moveDistance, "time", 0.3f, "easetype", "linear", "oncomplete", "SwitchMapDone", "oncompletetarget", gameObject));
		} else {
			GameObject nextMap = curMap == objMap1 ? objMap2 : objMap1;
			curMap.transform.localPosition += new Vector3(0, 0, 0.1f);
			nextMap.transform.localPosition += new Vector3(-moveDistance, 0, -0.1f);
			iTween.MoveTo(nextMap, iTween.Hash("x", 0, "time", 0.3f, "easetype", "linear", "oncomplete", "SwitchMapDone", "oncompletetarget", gameObject));
		}
	}
	
	/// <summary>
	/// Restores the layout where the shown map sits at z -0.1 and the other at the origin behind
	/// it. Only after that are the old bundle released, input unblocked and the new page's flags,
	/// arrows and windmills built.
	/// </summary>
	void SwitchMapDone ()
	{
		GameObject ggo = curMap;
		curMap = curMap == objMap1 ? objMap2 : objMap1;
		curMap.transform.localPosition = new Vector3(0, 0, -0.1f);
		ggo.transform.localPosition = Vector3.zero;
		if (preMapURL != null) {
			AssetBundleManager.Unload(preMapURL);
			preMapURL = null;
		}
		isMoving = false;
		CreateLevelFlags(curLevel);
		ShowLeftRight();
		SetWindmill();
	}
	
	void Transition (float val)
	{
		foreach (PackedSprite ps in StepPlane.self.stepPsArr) {
			ps.SetColor (new Color(1, 1, 1, val));
		}
		
		foreach (PackedSprite ps in StepPlane.self.goblinPsArr) {
			ps.SetColor (new Color(1, 1, 1, val));
		}
		
		stepBackground.SetColor(new Color(1, 1, 1, val));
		SetSpriteListAlpha(1 - val);
	}
	
	/// <summary>
	/// Opens input and restores StepPlane sprites to full alpha, then builds the page, the same way
	/// SwitchMapDone does after a slide.
	/// </summary>
	void TransitionDone()
	{
		isLevelPlaneShow = true;
		PlaneManager.isCanTouch = true;
		StepPlane.self.goblinPsArr[0].PlayAnim("Idle");
		foreach (PackedSprite ps in StepPlane.self.stepPsArr) {
			ps.SetColor (new Color(1, 1, 1, 1));
		}
		
		foreach (PackedSprite ps in StepPlane.self.goblinPsArr) {
			ps.SetColor (new Color(1, 1, 1, 1));
		}
		
		stepBackground.SetColor(new Color(1, 1, 1, 1));
		
		SetStarPosition();
		CreateLevelFlags(curLevel);
		SetWindmill();
		ShowLeftRight();
	}
	
	public void CloseThisPlane()
	{
		DisAppearAnimation();
	}
    
    /// <summary>
    /// Does nothing unless the plane is shown, so DisAppearDone cleanup only follows a completed
    /// appearance.
    /// </summary>
    void DisAppearAnimation()
	{
		if (isLevelPlaneShow) {
			iTween.MoveTo(gameObject, iTween.Hash("x", moveDistance, "time", 0.2f, "easetype", "linear", "oncomplete", "DisAppearDone"));
		}
	}
	
	void DisAppearDone()
	{
		UnloadButtons(levelButtons);
		
		if (curMapURL != null) {
			AssetBundleManager.Unload(curMapURL);
		}
		
		if (preMapURL != null) {
			AssetBundleManager.Unload(preMapURL);
		}
		
		isLevelPlaneShow = false;
		// Resets both maps to the layout Start expects, so the next first appearance begins from
		// objMap1.
		objMap1.transform.localPosition = new Vector3(0, 0, -0.1f);
		objMap2.transform.localPosition = Vector3.zero;
		curMap = objMap1;
		
		UnloadResources();
	}
	
	void MyDelegate (ref POINTER_INFO ptr)
    {
		if (!isButtonEnable) {
			return;
		}
        // A press shows the pressed look of the current mode, but only once entry 4010 has stars.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) 
		{
			if (Data.levelStarInfo[4010] == 0) {
				return;
			}
			string anim = isHellMode ? "hell_select" : "normal_select";
			modeSprite.PlayAnim(anim);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (Data.levelStarInfo[4010] == 0) {
				HellModeOpenTip();
				return;
			}
			isHellMode = !isHellMode;
			string anim = isHellMode ? "normal_normal" : "hell_normal";
			modeSprite.PlayAnim(anim);
			
			
			// The choice is saved, then the flags for the current page are rebuilt right away in
			// the new mode without changing the map. While a page change or the first appearance
			// is still under way, the flags are built when it completes.
			PlayerPrefs.SetInt(NetworkRoutine.info.User_id + "mode", isHellMode ? 1 : 0);
			if (!isMoving && !isLoadResource && isLevelPlaneShow) {
				foreach (LevelButton lb in levelButtons) {
					preLevelButtons.Add(lb);
				}
				UnloadButtons(preLevelButtons);
				CreateLevelFlags(curLevel);
			}
		}
    }
    
    void HellModeOpenTip ()
    {	
    	StartCoroutine(StaticFunctions.ShowMessage_Routine("0,openHellMode,1.2,0", 1, trHell.position));
		StaticFunctions.startTime = Time.time;
		StartCoroutine(StaticFunctions.NoShowMessage_Routine(2));
    }
    
    /// <summary>
    /// Waits 0.3 seconds, then returns if a tip already exists. Otherwise it takes the bundle from
    /// the cache or downloads it from a path beside the data folder, and instantiates the tip at z
    /// -2.4.
    /// </summary>
    IEnumerator MoreHellModeTip ()
    {
    	yield return new WaitForSeconds(0.3f);
    	if (objMoreHellModeTip != null) {
    		yield break;
    	}
    	moreHellModeURL = "file://" + Application.dataPath + "/../ios/Prefabs/MoreHellMode.unity3d";
		AssetBundle bundle = AssetBundleManager.GetAssetBundle(moreHellModeURL);
		if (bundle == null) {
			yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(moreHellModeURL));
			bundle = AssetBundleManager.GetAssetBundle(moreHellModeURL);
		}
		objMoreHellModeTip = GameObject.Instantiate(bundle.Load("MoreHellMode", typeof(GameObject)), new Vector3(0, 0, -2.4f), Quaternion.identity) as GameObject;		
    }
    
    GameObject objMoreHellModeTip;
    string moreHellModeURL = string.Empty;
    /// <summary>
    /// Destroys the tip instance but keeps its bundle loaded for reuse; UnloadMoreHellModeTip also
    /// releases the bundle.
    /// </summary>
    void CloseMoreHellModeTip()
    {
		StopCoroutine("MoreHellModeTip");
		Destroy(objMoreHellModeTip);
		objMoreHellModeTip = null;
    }
    
    void UnloadMoreHellModeTip()
    {
    	StopCoroutine("MoreHellModeTip");
		Destroy(objMoreHellModeTip);
		objMoreHellModeTip = null;
		AssetBundleManager.Unload(moreHellModeURL);
    }
    
    /// <summary>
    /// The chosen table is copied, so edits to currentLevelStarInfo leave hellLevelStarInfo and
    /// levelStarInfo unchanged.
    /// </summary>
    static void SetLevelStarInfo ()
	{
		if (isHellMode) {
			Data.currentLevelStarInfo = new Dictionary<int, int>(Data.hellLevelStarInfo);
		} else {
			Data.currentLevelStarInfo = new Dictionary<int, int>(Data.levelStarInfo);
		}
	}
	
}
