/*
 * Fills one row of the hire list from a FriendCardInfo and switches that row between the not
 * hired, hired and cooldown states. Init shows the friend's sex, photo, name and distance, then,
 * when game data exists, the hire wait time and mech. InitHireObjButton keeps the row's buttons
 * and background in step with currentObjType. ChangeHireType writes or clears the hire selection
 * held in SelectLevel and ChallengeNet statics, which LevelDetailPlane reads when it starts a
 * battle.
 */
using UnityEngine;
using System.Collections.Generic;

public class HireMechPLane : MonoBehaviour
{
	public PackedSprite friendTypePs;
	public PackedSprite sexPs;
	public PackedSprite mechPs;
	public PackedSprite scrollBgPs;
	public TextMesh nameTm;
	public TextMesh distanceTm;
	public TextMesh waitTimeTm;
	public NumControlText mechLevelNt;
	
	public GameObject headPhotoObj;
	/// <summary>
	/// Lets the not-on-cooldown branch of InitHireWaitTime run once per Init; Init sets it back to
	/// false before calling that method.
	/// </summary>
	bool changeHireType = false;


	public FriendCardInfo friendInfoSave;
	public GameObject[] btnHireObjArr;
	public HireObjType currentObjType;
	
	public void Init (FriendCardInfo info)
	{	
		friendInfoSave = info;
		SetPlayerFriendType ();
		if(info.momoUserInfo != null){
			if(info.momoUserInfo.isWoman){
				sexPs.PlayAnim ("woman");
			}else{
				sexPs.PlayAnim ("man");
			}
			FriendNet.SetPhotoTexture(headPhotoObj.renderer.material,info.momoUserInfo.iconTex);
			EmojiText.SetEmojiStr(info.momoUserInfo.emojiName,nameTm,false);
			distanceTm.text = info.momoUserInfo.distance;
		}
		if(info.gameUserInfo != null){
			changeHireType = false;
			InitHireWaitTime (info);
			InitMech (info.gameUserInfo.mechInfo);
		}
	}
	
	public void InitHireObjButton (HireObjType type)
	{
		currentObjType = type;
		for (int i = 0; i < btnHireObjArr.Length; i++) {
			// Each button's array index must equal the integer value of its HireObjType, since
			// only the button whose index matches the new state stays active.
			bool b = (type == (HireObjType)i) ? true : false;
			btnHireObjArr[i].SetActive (b);
		}
		switch (type) {
		case HireObjType.NoHire:
		case HireObjType.HireCoolDown:
			// NoHire and cooldown share background frame 0 and Hired uses frame 1; any other state
			// leaves the background as it was.
			scrollBgPs.PlayAnim(0);
			break;
		case HireObjType.Hired:
			scrollBgPs.PlayAnim(1);
			break;
		}
	}
	
	void SetPlayerFriendType ()
	{
		// The mapped type is cast to an int frame index, so MomoGameFriend shows the MomoFriend
		// frame and OldGameFriend shows the NearBy frame.
		FriendType ft = friendInfoSave.friendType;
		switch (ft) {
		case FriendType.MomoGameFriend:
			ft = FriendType.MomoFriend;
			break;
		case FriendType.Other:
			ft = FriendType.Self;//测试  修改类型
			break;
		case FriendType.OldGameFriend:
			ft = FriendType.NearBy;
			break;
		}
		friendTypePs.PlayAnim((int)ft);
	}
	
	public void ChangeHireType ()
	{
		switch (currentObjType) {
		case HireObjType.NoHire:
			// The same friend is stored in both SelectLevel.employInfo and
			// ChallengeNet.employFriendInfo, together with a flat mech and equipment array.
			SelectLevel.employMechInfo = GetEmployMechInfo (friendInfoSave);
			ChallengeNet.employFriendInfo = SelectLevel.employInfo=friendInfoSave;
			InitHireObjButton (HireObjType.Hired);
			break;
		case HireObjType.Hired:
			SelectLevel.employInfo = null;
			ChallengeNet.employFriendInfo = null;
			SelectLevel.employMechInfo =null;
			InitHireObjButton (HireObjType.NoHire);
			break;
		}
	}
	
	/// <summary>
	/// Builds (id, nowExp) pairs: the mech first, then each non-null equipment entry in order. For
	/// example, a mech with two equipment entries gives 6 ints. Returns null when there is no game
	/// data or no mech.
	/// </summary>
	int[] GetEmployMechInfo (FriendCardInfo info)
	{
		if (info.gameUserInfo != null) {
			ObjInfo miOriginal = info.gameUserInfo.mechInfo;
			ObjInfo[] eiArrOriginal = info.gameUserInfo.equipInfoArr;
			List<int> tempList = new List<int> ();
			if (miOriginal == null) {
				return null;
			}
			tempList.Add (miOriginal.id);
			tempList.Add (miOriginal.nowExp);
			if (eiArrOriginal != null) {
				for (int i = 0; i < eiArrOriginal.Length; i++) {
					if (eiArrOriginal [i] != null) {
						tempList.Add (eiArrOriginal [i].id);
						tempList.Add (eiArrOriginal [i].nowExp);
					}
				}
			}
			return tempList.ToArray ();
		}
		return null;
	}
	
	public void InitHireWaitTime (FriendCardInfo info)
	{
		// With a positive wait time the row shows the cooldown timer. Otherwise the row starts as
		// NoHire and becomes Hired if this friend's id matches the selection held by an open level
		// detail or challenge screen.
		if (info.gameUserInfo.hireWaitTime > 0) {
			InitHireObjButton (HireObjType.HireCoolDown);
			ShowTime (info.gameUserInfo.hireWaitTime);
		} else if(!changeHireType){
			changeHireType = true;
			InitHireObjButton (HireObjType.NoHire);
			if(LevelDetailPlane.self != null && SelectLevel.employInfo != null && info.momoUserInfo.id == SelectLevel.employInfo.momoUserInfo.id){
				InitHireObjButton(HireObjType.Hired);
			}
			if(ChallengePlane.self != null && ChallengeNet.employFriendInfo != null && info.momoUserInfo.id == ChallengeNet.employFriendInfo.momoUserInfo.id){
				InitHireObjButton(HireObjType.Hired);
			}
		}
	}
	
	void ShowTime (float time)
	{
		// For 5430 seconds, hour = 1 and min = 1830 / 60 = 30.5, floored to 30, giving "01:30".
		// Leftover seconds are dropped.
		int hour = Mathf.FloorToInt (time / 3600);
		int min = Mathf.FloorToInt (time % 3600 / 60);
		waitTimeTm.text = string.Format ("{0:00}", hour) + ":" + string.Format ("{0:00}", min);
	}
	
	void InitMech (ObjInfo info)
	{
		if(info != null){
			mechLevelNt.SetNum (info.lv);
			// The mech sprite animation is chosen by the mech's animIndex turned into its string
			// name.
			mechPs.PlayAnim (info.animIndex.ToString ());
		}
	}
}
