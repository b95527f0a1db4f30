/*
 * Runs the screen for a selected level: first the level details, then a scrolling list of friends'
 * mechs that can be hired before the level is entered. Start clears any earlier hire selection. If
 * a challenge screen is open, Start builds the hire list at once without nearby friends; otherwise
 * it fills LevelDetailInfo from SelectLevel.li. Update sends taps to handlers by the name of the
 * hit object. The go-on path checks the level time limit, enters the level directly for early
 * levels or hell mode, and otherwise hides the details and shows the hire list. HireMechPLane rows
 * write the chosen friend into SelectLevel and ChallengeNet statics, which BeginBattleEvent then
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDetailPlane : PlaneManager
{
	GameObject scrollSelectObj;//紀錄ScrollSelect object
	public Animation showBoxAnim; //打開detailPlane 時    boxColl的動畫
	FriendCardInfo[] friendInfoHireArr; //hire 好友陣列
	
	/// <summary>
	/// HireMechPLane checks this to tell whether this screen is open when it restores a row's hired
	/// state.
	/// </summary>
	public static LevelDetailPlane self; //全局訪問本身
	
	public SlidePlane slidePlane;
	public GameObject scrollPlane;
	public BoxCollider sliderBoxCol;
	public NumControlText hireLevel;
	public Transform wordHireMechTrn; //招募背景中間mech 底字

	public LevelDetailInfo levelDetailInfo;
	public GameObject sweepPlanePrefabObj; // the sweep dialog (UISweep)

	protected override void Start ()
	{
		base.Start ();
		self = this;
		// Clears any hire left over from before, so every row begins as not hired.
		SetEmployInfoNull ();
		if(ChallengePlane.self != null){
			showBoxAnim.enabled = false;
			InitScrollPlane (true);
		}else{
			Data.isChallengeMode = false;
			levelDetailInfo.Init(SelectLevel.li);
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		// The drag check keeps the release at the end of a list drag from counting as a button
		// tap.
		if (Input.GetButtonUp ("Fire1") && TouchControl () && !slidePlane.HasDragNow()) {
			switch (hit.transform.name) {
			case "btn_GoOn":
				GoOn ();
				break;
			case "btn_BeginBattle":
				BeginBattleEvent ();
				break;
			case "btn_Sweep":
				// The sweep dialog for this level; its start button runs this screen's go-on.
				SweepInfo.SweepLevel = SelectLevel.li;
				(Instantiate (sweepPlanePrefabObj) as GameObject).GetComponent<UISweep> ().SetEnterLevelDelegate (GoOn);
				break;
			case "LevelDetailInfo":
				MySoundManager.instance.PlaySound (AllSound.GetAudioClip ("menuHit"), 1f);
				CloseMainPlane ();
				break;
			default :
				break;
			}
		}
	}
	
	protected override void CloseMainPlane (params System.Action[] overFunction)
	{
		// Passes the hire list to RankPlane.ClearOtherPeopleData before the base close runs.
		RankPlane.ClearOtherPeopleData (friendInfoHireArr);
		
		base.CloseMainPlane ();
	}
	
	public void RefreshHireScrollPlane ()
	{
		InitScrollPlane (false);
	}
	
	void SetEmployInfoNull ()
	{
		SelectLevel.employInfo = null;
		SelectLevel.employMechInfo = null;
		ChallengeNet.employFriendInfo = null;
	}
	
	public void  InitScrollPlane (bool isExcludeNearby)
	{
		FriendNet.FreshFriendInfoHireDic ();
		List<FriendCardInfo> listTemp = new List<FriendCardInfo> ();
		foreach (KeyValuePair<string, FriendCardInfo> kvp in FriendNet.friendInfoHireDic) {
			if (isExcludeNearby) {
				if (kvp.Value.friendType != FriendType.NearBy) {
					listTemp.Add (kvp.Value);
				}
			} else {
				listTemp.Add (kvp.Value);
			}
		}
		friendInfoHireArr = listTemp.ToArray ();
		listTemp.Clear ();
		// With no friends to show, the level is entered at once and the list is never shown.
		if (friendInfoHireArr == null || friendInfoHireArr.Length == 0) {
			LevelButton.EnterLevel ();
			return;
		}
		scrollPlane.SetActive (true);

		if(!Data.isChallengeMode)
		{
			hireLevel.SetNum (SelectLevel.li.bigLevel + "-" + SelectLevel.li.smallLevel);
			// For small level 10, the level label and the word under it are moved to fixed x
			// positions.
			if(SelectLevel.li.smallLevel == 10){
				hireLevel.transform.localPosition = new Vector3 (-0.3f, hireLevel.transform.localPosition.y, hireLevel.transform.localPosition.z);
				wordHireMechTrn.localPosition = new Vector3 (0.43f, wordHireMechTrn.localPosition.y, wordHireMechTrn.localPosition.z);
			}
		}
		else
		{
			wordHireMechTrn.localPosition = new Vector3 (0, wordHireMechTrn.localPosition.y, wordHireMechTrn.localPosition.z);
		}
		// One row is made per friend, with up to five visible at a time and rows spaced 1.1 apart
		// going down. ShowNewScrollObj fills each row from friendInfoHireArr by its index.
		slidePlane.instantiateNum = friendInfoHireArr.Length;
		slidePlane.maxShowNum = 5;
		slidePlane.yRate = -1.1f;
		if(PlaneLocateManager.planeLocateOffsetY != 0){
			slidePlane.maxPointYOffset = -0.5f;
		}
		slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>> ();
		slidePlane.slideActionDic.Add ("btn_ScrollObj", HireMechClickEvent);
		slidePlane.slideActionDic.Add ("headPhoto", HeadPhotoClicEvent);
		slidePlane.showSlideObj = ShowNewScrollObj;
		slidePlane.InitSlidePlane ();
	}
	
	void BeginBattleEvent ()
	{
		MySoundManager.instance.PlaySound (AllSound.GetAudioClip ("menuHit"), 1f);
		// With nobody hired, a confirmation dialog opens and the slider collider stays off until
		// it is answered. Yes enters the level, and No turns the slider back on.
		if (SelectLevel.employInfo == null) {
			sliderBoxCol.enabled = false;
			boxPlane.OpenSelectPlane (16, SelectTrueAction, SelectFalseAction);
		} else {
			SelectTrueAction ();
		}
	}
	
	void SelectTrueAction ()
	{
		LevelButton.EnterLevel ();
		CloseMainPlane ();
	}
	
	void SelectFalseAction ()
	{
		sliderBoxCol.enabled = true;
	}
	
	void ShowNewScrollObj (GameObject newObj, int index)
	{
		HireMechPLane hmp = newObj.GetComponent<HireMechPLane> ();
		hmp.Init (friendInfoHireArr [index]);
	}
	
	/// <summary>
	/// Rows in cooldown ignore clicks. If a different row is currently Hired, it is reset to NoHire
	/// before the clicked row toggles. The clicked row's toggle rewrites the shared selection, so
	/// only one friend stays hired.
	/// </summary>
	void HireMechClickEvent (GameObject obj)
	{
		HireObjType hot = obj.GetComponent<HireMechPLane> ().currentObjType;
		if (hot == HireObjType.HireCoolDown) {
			
		} else {
			if (scrollSelectObj == null) {
				scrollSelectObj = obj;
			}
			if (scrollSelectObj != obj) {
				HireObjType shot = scrollSelectObj.GetComponent<HireMechPLane> ().currentObjType;
				if (shot == HireObjType.Hired) {
					scrollSelectObj.GetComponent<HireMechPLane> ().InitHireObjButton (HireObjType.NoHire);
				}
				scrollSelectObj = obj;
			}
			obj.GetComponent<HireMechPLane> ().ChangeHireType ();
		}
	}
	
	void HeadPhotoClicEvent (GameObject obj)
	{
		FriendCardInfo currentFriendInfo = obj.transform.parent.GetComponent<HireMechPLane> ().friendInfoSave;
		RolePlane.self.ShowFriendCardPlane (currentFriendInfo);
	}

	void GoOn ()
	{
		// A stored limit of 0 for this level opens an info dialog instead of going on; the sweep
		// dialog's start button also runs through this check.
		if(Data.levelTimeLimitInfo[SelectLevel.li.id] == 0)
		{
			boxPlane.OpenInfoPlane(9);
		}
		else
		{
			ButtonGoOnEvent ();
		}
	}

	protected void ButtonGoOnEvent ()
	{
		PlayAudio (clickAudioClip);
		if(!LevelPlane.isHellMode){
			// Levels below the guide's friend-list level skip the hire list. At exactly that
			// level, with a guide running, a test friend is added first.
			if(SelectLevel.li.id < GuideManager.showFriendListLevelID){//判斷是不是 引導圖   來 屏蔽招募機甲隊友列表
				LevelButton.EnterLevel ();
				return;
			}
			if(GuideManager.self.gfh != null && SelectLevel.li.id==GuideManager.showFriendListLevelID){
				TestAddData();
			}
			HideLevelPlane ();
			InitScrollPlane (false);
		}else{
			CloseThisPlane ();
			LevelButton.EnterLevel ();
		}
	}
	
	void HideLevelPlane ()
	{
		levelDetailInfo.gameObject.SetActive (false);
	}
	
	public static string testID = "test_account";
	static void TestAddData ()
	{
        string id = testID;
		FriendCardInfo fci = new FriendCardInfo ();
		ObjInfo mechTemp = new ObjInfo (1026, 26188);
		fci.gameUserInfo = new GameUserInfo (mechTemp, MechNet.equipInfoArr, 10, 1005, 0, 2, 200, 100000);
		fci.momoUserInfo = new MomoUserInfo (id, "地精机师", true, "0.56KM");
		fci.gameUserInfo.hireWaitTime = -1;
		fci.friendType = FriendType.MomoFriend;
		
		if (!FriendNet.friendInfoDic.ContainsKey (fci.momoUserInfo.id)) {
			FriendNet.friendInfoDic.Add (fci.momoUserInfo.id, fci);
		}
	}
}
