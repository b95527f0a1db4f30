/*
 * Runs the end-of-level screen for three results: a challenge result, a normal-level victory and a
 * normal-level defeat. The static showPlane picks the result, and it must be set before the scene
 * starts. Start stops gameplay, InitEndPlane activates and prepares the matching panel, and the
 * effect coroutine starts only after the info material's texture has loaded. Each coroutine
 * reveals numbers and rewards on timed waits. A final tap ends it: on the challenge screen the
 * coroutine sets endStatus, which Update clears and LateUpdate acts on each frame; on the victory
 * screen WaitClickOver reacts to the tap directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndPlane : GamePlaneManager
{
	#region ***** 挑战关卡最终界面

	/// <summary>
	///挑战关卡最终界面
	/// </summary>
	private enum EndStatus : int
	{
		/// <summary>
		/// Update resets endStatus to this every frame. It stays here unless a button handler or
		/// the challenge coroutine changes it during that frame.
		/// </summary>
		NIL,
		/// <summary>
		///所有触屏事件, 此状态下无法关闭界面 
		/// </summary>
		CLICK_EVENT,
		/// <summary>
		///此状态下可以关闭界面
		/// </summary>
		RETURN
	}

	/// <summary>
	///要显示的结束界面
	/// </summary>
	public enum ShowEndPlane : int
	{
		/// <summary>
		/// The screen is selected through the static showPlane, and InitBox activates only the root
		/// object matching it.
		/// </summary>
		CHALLENGE_END_PLANE,
		PVE_VICTORY_PLANE,
		PVE_DEFEAT_PLANE
	}

	#endregion

	#region ***** 全局变量

	/// <summary>
	/// Set in Awake, so other code can reach the live instance only after this object has woken.
	/// </summary>
	public static EndPlane self;

	public GameObject challengePlaneObj;
	public GameObject victoryPlaneObj;
	public GameObject defeatPlaneObj;

	public GameObject openInfoObj;
	public GameObject threeStarObj;
	public GameObject maskObj;
	public Transform openIconPosTra;

	public Transform barHeadTra;

	public NumControlText propLvNt;
	public NumControlText goldNt;
	public NumControlText friendPointNt;

	public NumControlText monsterPointNt;

	public NumControlText expNt;
	public NumControlText pveGoldNt;
	public NumControlText pveFriendPointNt;

	public PackedSprite propPs;
	public PackedSprite propWordPs;
	public PackedSprite defeatTitlePs;
	public PackedSprite expBarPs;
	public PackedSprite openIconPs;
	public PackedSprite victoryTitlePs;
	public PackedSprite maskPs;
	public PackedSprite maxHighPs;
	public PackedSprite levelUpPs;

	public UIButton shareBtn;

	public PackedSprite[] getObjPsArr;
	public PackedSprite[] showStarArr;

	public PackedSprite[] challengeGetObjArr;

	public ParticleSystem defeatTitlePar;
	public ParticleSystem openIconEffectPar;
	public ParticleSystem threeStarEffectPar;

	public ParticleSystem[] starEffectParArr;
	public ParticleSystem[] objEffectParArr;

	public ParticleSystem[] challengeObjEffectParArr;

	public TextMesh lvTm;
	public TextMesh expTm;

	public TextMesh openTitleTm;
	public TextMesh openExplainTm;

	public AudioClip victoryClip;
	public AudioClip numClip;
	public AudioClip openClip;
	public AudioClip starClip;
	public AudioClip defeatClip;

	public Material endPlaneInfoMat;

	/// <summary>
	/// One-shot callback run at the start of InitEndPlane and then cleared, so a registration
	/// applies to a single end screen.
	/// </summary>
	static System.Action showEndPlaneAction;

	bool canEnd = false;

	int nowWave;

	/// <summary>
	/// Per-frame click state. Update writes it, the challenge coroutine reads it after Update, and
	/// LateUpdate acts on RETURN.
	/// </summary>
	EndStatus endStatus = EndStatus.NIL;

	/// <summary>
	/// Must be assigned before this scene's Start runs, because InitEndPlane reads it there to pick
	/// the panel and its effect.
	/// </summary>
	public static ShowEndPlane showPlane;

	#endregion

	#region ***** 方法

	private void Awake()
	{
		self = this;
	}

	/// <summary>
	/// Fills the static result fields that the chosen screen reads with fixed sample values.
	/// Victory gets 2 items plus 1 fragment for 3 stars, and challenge gets a high score with 5
	/// items and 2 fragments.
	/// </summary>
	private void Test(ShowEndPlane showEndPlane)
	{
		SelectLevel.li = new LevelInfo();
		SelectLevel.li.bigLevel = 1;


		switch (showEndPlane)
		{
			case ShowEndPlane.PVE_VICTORY_PLANE:

				VictoryNet.isFrist3Star = true;

				SelectLevel.li.smallLevel = 10;
				Data.PlayerTotalExp = 500;

				Data.SetPlayerLevel(Data.PlayerTotalExp);

				VictoryNet.getObjInfoArr = new ObjInfo[2];
				VictoryNet.getObjInfoArr[0] = new ObjInfo(1001, 2000);
				VictoryNet.getObjInfoArr[1] = new ObjInfo(2003, 2000);

				VictoryNet.getFragArr = new EquipFrag[1];
				VictoryNet.getFragArr[0] = new EquipFrag(6911);

				VictoryNet.lastExp = 100;
				VictoryNet.getExp = 50;
				VictoryNet.getGold = 2345;
				VictoryNet.getFriendPoint = 10;
				VictoryNet.starNum = 3;

				break;

			case ShowEndPlane.CHALLENGE_END_PLANE:

				SelectLevel.li.smallLevel = 11;

				ChallengeNet.addGear = 1000;
				ChallengeNet.friendPoint = 20;

				ChallengeNet.receiveHighWave = 60;
				ChallengeNet.receiveHighPoint = 90274;

				ChallengeNet.highPoint = new int[8] { 14500, 0, 0, 0, 0, 0, 0, 0 };
				ChallengeNet.highWave = new int[8] { 30, 3, 1, 3, 4, 5, 1, 5 };

				ChallengeNet.objInfoList = new List<ObjInfo>()
				{
					new ObjInfo(1001,2000),
					new ObjInfo(1002,2000),
					new ObjInfo(1003,2000),
					new ObjInfo(3003,0),
					new ObjInfo(2023,2000),
				};

				ChallengeNet.equipFragList = new List<EquipFrag>()
				{
					new EquipFrag(6912),
					new EquipFrag(6912),
				};

				break;
		}
	}

	protected override void Start()
	{
		victoryPlaneObj.SetActive(false);
		defeatPlaneObj.SetActive(false);
		challengePlaneObj.SetActive(false);

		base.Start();

		// A culling mask of 0 makes the main camera render nothing, and the ray camera renders
		// only layer 30, so only the end screen on that layer is drawn.
		Camera.mainCamera.cullingMask = 0;
		rayCamera.cullingMask = 1 << 30;

		// Marks the game as ended and paused before the panel effects begin.
		Global.isEnd = true;
		Global.isPaused = true;

		InitEndPlane();
	}

	/// <summary>
	/// Stores a single action, and a later registration replaces an earlier one that has not run
	/// yet.
	/// </summary>
	public static void RegisterShowEndPlaneAction(System.Action _showEndPlaneAction)
	{
		showEndPlaneAction = _showEndPlaneAction;
	}

	/// <summary>
	///用透明度赋值
	/// </summary>
	/// <param name="ps"></param>
	private void SetColorWithAlpha(SpriteRoot ps)
	{
		// While the sprite is active in the hierarchy, its current color value is pushed back
		// through SetColor every frame, so changes to the color field between frames reach the
		// drawn sprite.
		if (ps.gameObject.activeInHierarchy)
		{
			ps.SetColor(ps.color);
		}
	}

	protected override void Update()
	{
		base.Update();

		// Every delay in the coroutines uses WaitForSeconds, which runs on scaled time, so the
		// time scale is held at 1 to keep their pacing.
		if (Time.timeScale != 1)
		{
			Time.timeScale = 1;
		}

		// Update runs before coroutines resume in a frame. A Share tap therefore marks CLICK_EVENT
		// before ChallengeEffect checks for a tap, and that same tap does not close the screen.
		endStatus = EndStatus.NIL;

		SetColorWithAlpha(defeatTitlePs);
		SetColorWithAlpha(victoryTitlePs);
		SetColorWithAlpha(maskPs);
		SetColorWithAlpha(maxHighPs);
		SetColorWithAlpha(shareBtn);
		SetColorWithAlpha(levelUpPs);

		if (!PlaneManager.isCanTouch)
		{
			return;
		}

		if (Input.GetButtonUp("Fire1") && PlaneManager.hit.transform != null)
		{
			switch (PlaneManager.hit.transform.name)
			{
				//加为好友
				case "btn_AddFriend":

					// Sends a friend request for the hired player's user id, with
					// AddFriendCallBack and ReturnSelectLevelScene as the two callbacks.
					FriendNet.RequestAddFriend(SelectLevel.employInfo.momoUserInfo.id, AddFriendCallBack,
						ReturnSelectLevelScene);

					break;

				//返回选当关界面
				case "btn_AddFriendClose":

					ReturnSelectLevelScene();

					break;

				case "btn_Ok":

					ReturnAction();

					break;

				//返回铸造界面
				case "btn_GotoMachine":

					// Records which panel to open after a defeat, then leaves. The two buttons
					// below do the same for their own panels.
					RolePlane.RegisterPlaneWithDefeat(RolePlane.PlaneId.MACHINE_PLANE);
					ReturnSelectLevelScene();

					break;

				//返回异界界面
				case "btn_GotoTower":

					RolePlane.RegisterPlaneWithDefeat(RolePlane.PlaneId.TOWER_PLANE);
					ReturnSelectLevelScene();

					break;

				//返回技能界面
				case "btn_GotoSkill":

					RolePlane.RegisterPlaneWithDefeat(RolePlane.PlaneId.SKILL_PLANE);
					ReturnSelectLevelScene();

					break;

				case "btn_Share":

					endStatus = EndStatus.CLICK_EVENT;

					// Builds the share text from a mode text keyed on bigLevel + 320, adds text
					// 348 in hell mode, and formats text 329 with the challenge high score.
					string getModeText = GlobalTextInfo.GetGlobalText(SelectLevel.li.bigLevel + 320);

					if (LevelPlane.isHellMode)
					{
						getModeText += GlobalTextInfo.GetGlobalText(348);
					}

					string globalText = GlobalTextInfo.GetGlobalText(329, getModeText, ChallengeNet.receiveHighPoint);

					MomoMsgManager.MomoShare(
						globalText,
						null,
						null);

					break;
			}
		}
	}

	private void LateUpdate()
	{
		// LateUpdate runs after the challenge coroutine has resumed in the same frame, so RETURN
		// set on a tap triggers the exit in that frame.
		if (endStatus == EndStatus.RETURN)
		{
			ReturnSelectLevelScene();
		}
	}

	#endregion

	#region ***** 挑战结束界面

	/// <summary>
	///每个界面的效果开始
	/// </summary>
	private void InitEndPlane()
	{
		// Runs and clears the registered action before the panels are built.
		if (showEndPlaneAction != null)
		{
			showEndPlaneAction();
			showEndPlaneAction = null;
		}

		StaticFunctions.StopMusic();

		InitBox(showPlane);

		switch (showPlane)
		{
			case ShowEndPlane.CHALLENGE_END_PLANE:
				InitChallengePlane();
				break;
			case ShowEndPlane.PVE_VICTORY_PLANE:
				InitVictoryPlane();
				break;
			case ShowEndPlane.PVE_DEFEAT_PLANE:
				InitDefeatPlane();
				break;
		}

		// The effect coroutines start only from this load callback, so nothing animates until the
		// material's texture is ready.
		PlaneHandle.LoadTexAssetWithMat(endPlaneInfoMat, ShowNowPlaneEffect);
	}

	private void ShowNowPlaneEffect()
	{
		switch (showPlane)
		{
			case ShowEndPlane.CHALLENGE_END_PLANE:
				StartCoroutine(ChallengeEffect());
				break;

			case ShowEndPlane.PVE_VICTORY_PLANE:
				StartCoroutine(PlayStarEffect(0.8f));
				break;

			case ShowEndPlane.PVE_DEFEAT_PLANE:
				StartCoroutine(DefeatEffect());
				break;
		}
	}

	#endregion

	#region ***** 挑战界面

	/// <summary>
	///初始化挑战界面
	/// </summary>
	private void InitChallengePlane()
	{
		// When there are no items and no fragments, the whole reward row is hidden through the
		// parent of the first slot, so challengeGetObjArr must not be empty.
		if (ChallengeNet.objInfoList.Count <= 0 && ChallengeNet.equipFragList.Count <= 0)
		{
			challengeGetObjArr[0].transform.parent.gameObject.SetActive(false);
		}

		maxHighPs.SetColor(new Color(1, 1, 1, 0));
		shareBtn.SetColor(new Color(1, 1, 1, 0));

		maxHighPs.gameObject.SetActive(false);
		shareBtn.gameObject.SetActive(false);

		foreach (PackedSprite item in challengeGetObjArr)
		{
			item.gameObject.SetActive(false);
		}

		// Challenge levels are 1-based and animation indices are 0-based. For example, bigLevel 1
		// plays frame 0 on the prop icon and its label.
		int animIndex = SelectLevel.li.bigLevel - 1;

		propPs.PlayAnim(animIndex);
		propWordPs.PlayAnim(animIndex);
		propLvNt.SetStaticNum("?");
		goldNt.SetStaticNum("?");
		friendPointNt.SetStaticNum("?");
	}

	private IEnumerator ChallengeEffect()
	{
		int animIndex = SelectLevel.li.bigLevel - 1;

		nowWave = ChallengeNet.receiveHighWave;

		// The prop level is the number of whole tens of waves, capped at 10. For example, 60 waves
		// gives level 6, and 125 waves gives 12, which is capped to 10.
		int nowPropLv = nowWave / 10;

		//最高LV为10
		if (nowPropLv > 10)
		{
			nowPropLv = 10;
		}

		if (ChallengeNet.receiveHighPoint > 0)
		{
			PlayAudio(numClip);
		}

		monsterPointNt.SetDynamicNum(ChallengeNet.receiveHighPoint.ToString());
		yield return new WaitForSeconds(2f);
		StopAudio(numClip);
		yield return new WaitForSeconds(0.1f);

		// The new-record badge shows when the received score equals or beats the stored high score
		// for this level.
		if (ChallengeNet.highPoint[animIndex] <= ChallengeNet.receiveHighPoint)
		{
			maxHighPs.gameObject.SetActive(true);
			maxHighPs.animation.Play();
			yield return new WaitForSeconds(1.5f);
		}

		int goldBase = LevelPlane.isHellMode ? 800 : 500;

		// Gold is tens of waves times the base. For example, 60 waves gives 6 × 500 = 3000, or 6 ×
		// 800 = 4800 in hell mode.
		goldNt.SetDynamicNum("+" + nowWave / 10 * goldBase);
		PlayAudio(numClip);
		yield return new WaitForSeconds(0.8f);
		StopAudio(numClip);
		yield return new WaitForSeconds(0.1f);

		friendPointNt.SetNum("+" + ChallengeNet.friendPoint);

		if (ChallengeNet.friendPoint > 0)
		{
			PlayAudio(numClip);
		}

		yield return new WaitForSeconds(0.8f);
		StopAudio(numClip);

		propLvNt.SetNum(nowPropLv);

		yield return new WaitForSeconds(1f);

		//不滚动
		for (int i = 0; i < ChallengeNet.objInfoList.Count; i++)
		{
			if (i < challengeGetObjArr.Length)
			{
				ShowChllengeGetObj(i, ChallengeNet.objInfoList[i].animIndexName);
				yield return new WaitForSeconds(0.3f);
			}
		}

		for (int i = ChallengeNet.objInfoList.Count; i < ChallengeNet.objInfoList.Count + ChallengeNet.equipFragList.Count; i++)
		{
			if (i < challengeGetObjArr.Length)
			{
				ShowChllengeGetObj(i, ChallengeNet.equipFragList[i - ChallengeNet.objInfoList.Count].id.ToString());
				yield return new WaitForSeconds(0.3f);
			}
		}

		shareBtn.gameObject.SetActive(true);
		shareBtn.animation.Play();
		yield return new WaitForSeconds(1.5f);

		while (true)
		{
			// Only a tap that no button handler claimed this frame ends the screen, because Update
			// sets CLICK_EVENT for Share first.
			if (Input.GetButtonUp("Fire1") && endStatus == EndStatus.NIL)
			{
				endStatus = EndStatus.RETURN;
				break;
			}
			yield return null;
		}
	}

	private void ShowChllengeGetObj(int index, string animName)
	{
		challengeGetObjArr[index].gameObject.SetActive(true);
		challengeGetObjArr[index].PlayAnim(animName);
		challengeGetObjArr[index].animation.Play();
		// The particle array is indexed like challengeGetObjArr, so it needs at least as many
		// entries.
		challengeObjEffectParArr[index].Play(true);
		PlayAudio(starClip);
	}

	#endregion

	#region ***** 胜利界面

	/// <summary>
	///初始胜利界面
	/// </summary>
	private void InitVictoryPlane()
	{
		threeStarObj.SetActive(false);
		levelUpPs.transform.parent.gameObject.SetActive(false);
		victoryTitlePs.SetColor(new Color(1, 1, 1, 0));

		// Lays out slots for starNum rewards. Slots are filled in order: placeholders, then items,
		// then fragments.
		StaticFunctions.SetArrayPos(getObjPsArr, VictoryNet.starNum, 1.5f);

		//获得新关卡的个数
		int newObjNum = VictoryNet.starNum - VictoryNet.getObjInfoArr.Length - VictoryNet.getFragArr.Length;

		//将新关卡置为"?"
		for (int i = 0; i < newObjNum; i++)
		{
			getObjPsArr[i].PlayAnim(4000.ToString());
		}

		//反转顺序
		List<ObjInfo> tempList = new List<ObjInfo>(VictoryNet.getObjInfoArr);
		// The reversed array is written back to VictoryNet.getObjInfoArr, so the shared static
		// data keeps this reversed order afterwards.
		tempList.Reverse();
		VictoryNet.getObjInfoArr = tempList.ToArray();

		//设置开始界面信息
		for (int i = newObjNum; i < VictoryNet.getObjInfoArr.Length + newObjNum; i++)
		{
			getObjPsArr[i].PlayAnim(VictoryNet.getObjInfoArr[i - newObjNum].animIndexName);
		}

		for (int i = VictoryNet.getObjInfoArr.Length + newObjNum; i < VictoryNet.starNum; i++)
		{
			getObjPsArr[i].PlayAnim(VictoryNet.getFragArr[i - newObjNum - VictoryNet.getObjInfoArr.Length].id.ToString());
		}

		// Hides the stars and the first showStarArr.Length reward slots until their effects reveal
		// them, so getObjPsArr must be at least that long.
		for (int i = 0; i < showStarArr.Length; i++)
		{
			showStarArr[i].gameObject.SetActive(false);
			getObjPsArr[i].gameObject.SetActive(false);
		}

		pveGoldNt.SetStaticNum("?");
		pveFriendPointNt.SetStaticNum("?");
		expNt.SetStaticNum("?");
		openInfoObj.SetActive(false);

		// Starts the bar at the experience held before this win's gain.
		SetExpBar(Data.PlayerTotalExp - VictoryNet.getExp);
	}

	/// <summary>
	///播放星星的效果
	/// </summary>
	/// <param name="effectRate">effect播完再停留的时间</param>
	/// <returns></returns>
	private IEnumerator PlayStarEffect(float effectRate)
	{
		//播放经验bar的时候展示 "新关卡/物品/碎片" 重新赋值
		int startLv = SetExpBar(Data.PlayerTotalExp - VictoryNet.getExp);

		yield return new WaitForSeconds(1f);

		PlayAudio(victoryClip);
		victoryTitlePs.animation.Play();

		yield return new WaitForSeconds(1f);

		List<PackedSprite> showStarList = new List<PackedSprite>();

		// One star uses the middle slot. Two stars use the outer slots moved to ±0.5. Three stars
		// use every slot, and any other count shows none.
		switch (VictoryNet.starNum)
		{
			case 1:

				showStarList.Add(showStarArr[1]);

				break;

			case 2:

				showStarList.Add(showStarArr[0]);
				showStarList.Add(showStarArr[2]);
				showStarArr[0].transform.parent.localPosition = new Vector3(-0.5f, 0, -0.01f);
				showStarArr[2].transform.parent.localPosition = new Vector3(0.5f, 0, -0.01f);

				break;

			case 3:

				for (int i = 0; i < showStarArr.Length; i++)
				{
					showStarList.Add(showStarArr[i]);
				}

				break;
		}

		for (int i = 0; i < showStarList.Count; i++)
		{
			showStarList[i].gameObject.SetActive(true);
			showStarList[i].animation.Play();

			PlayAudio(starClip);

			yield return new WaitForSeconds(0.1f);

			// Star particles are matched by reveal order, not by star slot, and are placed one
			// unit toward the camera.
			starEffectParArr[i].transform.position = showStarList[i].transform.position + Vector3.back;
			starEffectParArr[i].Play(true);

			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds(0.2f);

		PlayAudio(numClip);

		pveGoldNt.SetDynamicNum("+" + VictoryNet.getGold);

		yield return new WaitForSeconds(effectRate);

		StopAudio(numClip);
		yield return new WaitForSeconds(0.1f);

		pveFriendPointNt.SetDynamicNum("+" + VictoryNet.getFriendPoint);

		if (VictoryNet.getFriendPoint > 0)
		{
			PlayAudio(numClip);
		}

		yield return new WaitForSeconds(effectRate);
		StopAudio(numClip);
		yield return new WaitForSeconds(0.1f);

		PlayAudio(numClip);

		expNt.SetDynamicNum("+" + VictoryNet.getExp);

		// numClip keeps playing into PlayExpBarEffect, which stops it once the bar is full.
		StartCoroutine(PlayExpBarEffect(effectRate, startLv));
	}

	/// <summary>
	///播放经验bar效果
	/// </summary>
	/// <param name="effectRate">播完再停留的时间</param>
	/// <param name="startLv">开始结束时的等级</param>
	/// <returns></returns>
	private IEnumerator PlayExpBarEffect(float effectRate, int startLv)
	{
		// The bar fills from the pre-win total to the current total over one second.
		int startExp = Data.PlayerTotalExp - VictoryNet.getExp;
		int lastExp = startExp;

		float startTime = Time.time;
		float endTime = startTime + 1f;

		do
		{
			int nowLv = SetExpBar(lastExp);

			// Each level crossed while filling plays the level-up animation again and raises
			// startLv so the same level does not trigger it twice.
			if (nowLv > startLv)
			{
				levelUpPs.transform.parent.gameObject.SetActive(true);
				levelUpPs.animation.Play();
				startLv = nowLv;
			}

			float progress = StaticFunctions.GetScaleValue(Time.time, startTime, endTime);

			// Mathf.Lerp clamps progress to 0–1, and the int cast rounds down. Once a second has
			// passed, lastExp equals the total and the loop ends.
			lastExp = (int)Mathf.Lerp(startExp, Data.PlayerTotalExp, progress);

			yield return null;
		} while (lastExp < Data.PlayerTotalExp);

		//经验值有时会多几个
		SetExpBar(Data.PlayerTotalExp);

		StopAudio(numClip);

		yield return new WaitForSeconds(effectRate);

		// Every slot index still waits 0.3 seconds, but only the first starNum slots are revealed
		// with a single particle burst.
		for (int i = 0; i < getObjPsArr.Length; i++)
		{
			if (i < VictoryNet.starNum)
			{
				objEffectParArr[i].transform.position = getObjPsArr[i].transform.position + Vector3.back;
				objEffectParArr[i].Emit(1);
				getObjPsArr[i].gameObject.SetActive(true);
				getObjPsArr[i].animation.Play();

				PlayAudio(starClip);
			}
			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds(0.3f);

		StartCoroutine(SetOpenInfo());
	}

	/// <summary>
	///设置经验bar
	/// </summary>
	/// <param name="exp">经验</param>
	/// <returns>现在等级</returns>
	private int SetExpBar(int exp)
	{
		int nowLv = Data.GetPlayerLevel(exp);

		lvTm.text = "LV:" + nowLv.ToString();

		// Data.exps is indexed by level - 1 and gives the experience needed to finish the current
		// level.
		int finshiExp = Data.exps[nowLv - 1];
		int nowExp = Data.GetPlayerCurExp(exp);

		expTm.text = nowExp + "/" + finshiExp;

		float progress = StaticFunctions.GetScaleValue(nowExp, 0, finshiExp);

		// Width and head position follow the same progress. For example, progress 0.5 gives a
		// width of 2.715 and a head x of 0.075.
		float barWidth = Mathf.Lerp(0.18f, 5.25f, progress);

		expBarPs.SetSize(barWidth, expBarPs.height);

		//最初的位置为-1.7f
		float barX = Mathf.Lerp(-1.7f, 1.85f, progress);

		barHeadTra.localPosition = new Vector3(barX, 0.02f, -0.02f);

		return nowLv;
	}

	private IEnumerator SetOpenInfo()
	{
		//显示新关卡开启开启信息
		int currentLevel = SelectLevel.li.bigLevel;
		int smallLevel = SelectLevel.li.smallLevel;
		int openIndex = -1;

		// Looks up which feature panel unlocks at this exact big level and small level. Tower,
		// machine and skill map to icon indices 0, 1 and 3.
		foreach (KeyValuePair<RolePlane.PlaneId, Vector2> item in RolePlane.openInfoDic)
		{
			if (item.Value.x == currentLevel && item.Value.y == smallLevel)
			{
				switch (item.Key)
				{
					case RolePlane.PlaneId.TOWER_PLANE:
						openIndex = 0;
						break;
					case RolePlane.PlaneId.MACHINE_PLANE:
						openIndex = 1;
						break;
					case RolePlane.PlaneId.SKILL_PLANE:
						openIndex = 3;
						break;
				}

				break;
			}
		}

		// Speed and hell map to indices 2 and 4. This loop does not stop at a match, so a later
		// match overrides both an earlier one and the panel match above.
		foreach (KeyValuePair<string, Vector2> item in RolePlane.openOtherDic)
		{
			if (item.Value.x == currentLevel && item.Value.y == smallLevel)
			{
				switch (item.Key)
				{
					case "Speed":
						openIndex = 2;
						break;
					case "Hell":
						openIndex = 4;
						break;
				}
			}
		}

		string openKey = "Open" + openIndex;

		//show open plane
		bool isOpen = (openIndex != -1 && PlayerPrefs.GetInt(openKey) == 0) ? true : false;

		openInfoObj.SetActive(isOpen);

		if (isOpen)
		{
			PlayAudio(openClip);

			PlayerPrefs.SetInt(openKey, 1);
			openIconPs.PlayAnim(openIndex);
			openIconPs.animation.Play();

			openIconEffectPar.Play(true);

			// Each unlock has two consecutive text ids. For example, index 3 uses 606 for the
			// title and 607 for the explanation.
			int animIndex = openIndex * 2;

			openTitleTm.text = GlobalTextInfo.GetGlobalText(600 + animIndex);
			openExplainTm.text = GlobalTextInfo.GetGlobalText(600 + animIndex + 1);

			yield return new WaitForSeconds(1.5f);

			openIconEffectPar.gameObject.SetActive(false);

			// After the burst, the icon slides in a straight line to openIconPosTra over half a
			// second.
			iTween.MoveTo(openIconPs.gameObject,
							iTween.Hash("position", openIconPosTra.position,
											"time", 0.5f,
											"easetype", "linear"));

			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(0.5f);

		//显示3星通过效果
		if (VictoryNet.isFrist3Star)
		{
			// The first-time three-star banner is shown over a mask and stays up while
			// WaitClickOver waits for a tap.
			maskObj.SetActive(true);
			threeStarObj.SetActive(true);
			threeStarObj.animation.Play();
			threeStarEffectPar.Play(true);
		}

		StartCoroutine(WaitClickOver());
	}

	/// <summary>
	///等待点击
	/// </summary>
	private IEnumerator WaitClickOver()
	{
		while (true)
		{
			if (Input.GetButtonUp("Fire1"))
			{
				break;
			}

			yield return null;
		}

		// The first tap released after the reveals finish moves on to the friend check.
		CheckEmployFriend();
	}

	/// <summary>
	///检查雇佣仇人
	/// </summary>
	private void CheckEmployFriend()
	{
		//如果战斗的是雇佣仇人
		if (SelectLevel.employInfo != null && SelectLevel.employInfo.friendType == FriendType.NearBy)
		{
			victoryPlaneObj.gameObject.SetActive(false);
			PlaneManager.boxPlane.OpenAddFriendPlane();
		}
		else
		{
			ReturnSelectLevelScene();
		}
	}

	#endregion

	#region ***** 失败界面

	private void InitDefeatPlane()
	{
		defeatTitlePs.SetColor(new Color(1, 1, 1, 0));
	}

	private IEnumerator DefeatEffect()
	{
		// The title is hidden for half a second, then plays frame 0 with its animation, and after
		// another half second switches to frame 1 with particles.
		defeatTitlePs.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		PlayAudio(defeatClip);
		defeatTitlePs.gameObject.SetActive(true);
		defeatTitlePs.PlayAnim(0);
		defeatTitlePs.animation.Play();

		yield return new WaitForSeconds(0.5f);

		defeatTitlePar.Play(true);
		defeatTitlePs.PlayAnim(1);
	}

	#endregion

	#region ***** 初始化共同的界面和方法

	/// <summary>
	///初始化共同的界面
	/// </summary>
	private void InitBox(ShowEndPlane showEndPlane)
	{
		// Exactly one of the three roots ends up active, matching showEndPlane.
		challengePlaneObj.SetActive(showEndPlane == ShowEndPlane.CHALLENGE_END_PLANE);
		victoryPlaneObj.SetActive(showEndPlane == ShowEndPlane.PVE_VICTORY_PLANE);
		defeatPlaneObj.SetActive(showEndPlane == ShowEndPlane.PVE_DEFEAT_PLANE);
	}

	private void AddFriendCallBack()
	{
		PlaneManager.boxPlane.CloseBoxPlane();
		// After a successful add, the box closes, tip 2 shows, and the scene exits 1.5 seconds
		// later.
		RolePlane.self.OpenTipPLane(2);
		StartCoroutine(AddFriendReturn());
	}

	private void ReturnSelectLevelScene()
	{
		//防止玩家添加后按下返回提前退出挑战界面
		PlaneManager.boxPlane.CloseBoxPlane();
		// Every exit path ends here, so the box plane is always closed before the base class's
		// return.
		ReturnAction();
	}

	private IEnumerator AddFriendReturn()
	{
		yield return new WaitForSeconds(1.5f);
		ReturnSelectLevelScene();
	}

	#endregion
}
