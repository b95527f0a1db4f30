/*
 * Drives the in-level HUD shown by its own camera: it lays out the top icons and bottom buttons
 * against the screen edges, shows wave, life and gear text, and handles pause, speed toggle,
 * restart and quit. The static instance ubm lets other code reach it, and its pause, defeat and
 * info popups set Global.isPaused, Time.timeScale and TouchManager.instance.canHit, with the popup
 * close callbacks setting them back. Tower popups reuse two lazily created buttons, each with its
 * own shield collider, placed around the chosen tower by GetButtonPos. Selling takes two taps
 * (Sell, then YesSell) and branching takes one. On defeat it either offers resurrection or goes to
 * the end plane, reporting the result to ChallengeNet first in challenge mode.
 */
using UnityEngine;
using System;

public class UIButtonManager : MonoBehaviour
{
	// ref
	public GameObject		getPlanePrefabObj;
	public GameObject		endPlanePrefabObj;
	public GameObject		pausePlaneObj;
	private Transform 		_trPause;
	private Transform 		_trVictory;
	private Transform 		_trDefeat;
	
	// ui
	public PackedSprite		pauseBackground;
	public PackedSprite spriteSpeedStatus;	
	// just for pve
	public TextMesh		txtGear;
	public Transform	trGearSprite;	
	public TextMesh		txtLife;
	public TextMesh		txtWave;	// just for challenge
	public NumControlText nctWave;
	public Transform	trChallengeReward;
	
	// uv animation manager
	public SpriteManager SM;
	
	// enable (touch / sounds)
	private bool buttonEnable;
	
	// instance
	public static UIButtonManager	ubm;
	
	// canvas
	public Transform trTop;
	public Transform trBottom;
	public Transform trLeftBoard;
	public Transform trLevelFeature;
	
	// buttons
	public Transform[] bottomButtons;
	public Transform[] topIcons;
	
	// challenge
	public NumControlText monsterPointNt;
	/// <summary>
	/// Last reward wave pushed to nctWave; it starts at 0, so the first challenge wave update
	/// always refreshes the counter.
	/// </summary>
	private int preRewardWave;
	private int rewardWave;
	
	// processing state
	public bool isProcessing;
	public bool isShowResurrection;
	public bool isSkillGemPlane;
	public static GameObject resurrectionPlane;
	
	// sell button
	public	TowerManager2	tmSell;
	public	GameObject		topPrefab;
	public	UIButton		btnTop1;		// sell
	public	UIButton		btnTop2;		// yes
	private PackedSprite	spriteTop1;
	private PackedSprite	spriteTop2;
	private BoxCollider bcSell1;
	private BoxCollider bcSell2;
	
	// branch
	public TowerManager2 tmBranch;
	
	// power btn
	public UIButton powerButton;
	public PackedSprite powerLock;
	public PackedSprite powerLevel;
	public UIProgressBar progressBar_Green;
	public UIProgressBar progressBar_Yellow;
	
	
	// 9vs9 sell, branch button position
	private Vector3[] childPositions_Middle = { new Vector3(0,  0.9f,  0),
												new Vector3(0.6f, -0.2f, 0),
												new Vector3(-0.6f, -0.2f, 0),
												new Vector3(-0.6f,  0.7f, 0),
												new Vector3( 0.6f,  0.7f, 0) };
											
	/// <summary>
	/// Each offset table holds five offsets from the tower: [0] sell, [1] and [2] yes/no, [3] and
	/// [4] the two branch buttons. Edge tables turn the offsets inward, so a top-row tower gets its
	/// sell button below it (y -0.95) instead of above it.
	/// </summary>
	private Vector3[] childPositions_Top	= { new Vector3( 0, -0.95f, 0),
												new Vector3( 0.6f, -0.2f, 0),
												new Vector3(-0.6f, -0.2f, 0),
												new Vector3(-0.6f, -0.7f, 0),
												new Vector3( 0.6f, -0.7f, 0) };
											
	private Vector3[] childPositions_Left	= { new Vector3( 0, -0.95f, 0),
												new Vector3( 0.6f,     0, 0),
												new Vector3(     0, -0.6f, 0),
												new Vector3(     0,  0.7f, 0),
												new Vector3( 0.6f,     0, 0) };
											
	private Vector3[] childPositions_LeftTop= { new Vector3( 0, -0.95f, 0),
												new Vector3( 0.6f,     0, 0),
												new Vector3(     0, -0.6f, 0),
												new Vector3( 0.6f,     0, 0),
												new Vector3(     0, -0.7f, 0) };
											
	private Vector3[] childPositions_LeftBottom =
											  { new Vector3( 0,  0.95f, 0),
												new Vector3( 0.6f,     0, 0),
												new Vector3(     0,  0.6f, 0),
												new Vector3(     0,  0.7f, 0),
												new Vector3( 0.6f,     0, 0) };
	
	private Vector3[] childPositions_Right	= { new Vector3( 0, -0.95f, 0),
												new Vector3(     0, -0.6f, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(     0,  0.7f, 0) };
											
	private Vector3[] childPositions_RightTop =
											  { new Vector3( 0, -0.95f, 0),
												new Vector3(     0, -0.6f, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(     0, -0.7f, 0) };
											
	private Vector3[] childPositions_RightBottom =
											  { new Vector3( 0, 0.95f, 0),
												new Vector3(     0, 0.6f, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(-0.6f,     0, 0),
												new Vector3(     0, 0.7f, 0) };
											
	private Vector3[] childPositions_Bottom	= { new Vector3( 0, 0.95f, 0),
												new Vector3(  0.6f, 0.2f, 0),
												new Vector3( -0.6f, 0.2f, 0),
												new Vector3( -0.6f, 0.7f, 0),
												new Vector3(  0.6f, 0.7f, 0) };

	/// <summary>
	/// Local z given to the popup buttons parented under this object.
	/// </summary>
	private float	z = 2.0f;
	
	/// <summary>
	/// Static, so it outlives the scene; Start resets it for each level.
	/// </summary>
	public static Action	ShopExitAction = null;
	
	/// <summary>
	/// The UI camera renders nothing until SetCameraCullingMask is called. The static ubm and
	/// StaticFunctions.uiSM are registered here so that other scripts' Start can use them.
	/// </summary>
	void Awake()
	{
		this.camera.cullingMask = 0;
		ubm = this;
		
		StaticFunctions.uiSM = SM;
		
		StaticFunctions.AddCollider(this.gameObject, -2.0f);
	}
	
	/// <summary>
	/// Swaps the downloaded texture into the shared material, which changes every renderer that
	/// shares it. A non-Texture asset becomes null through the "as" cast.
	/// </summary>
	void LevelUIDownloadCallBack(object callBackAsset)
	{
		StaticFunctions.uiSM.renderer.sharedMaterial.mainTexture = callBackAsset as Texture;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Runs before any layout so that a stale callback from the last level is dropped.
		UIButtonManager.ShopExitAction = null;
		this.buttonEnable = true;
		this.pauseBackground.Hide(true);
		
		// background fit
		this.FitTop();
		this.FitBottom();
		this.InitPowerButton();
		
		this.SetMonsterPoint();
		this.SetChallengeReward();
		
		// already pass 9-9
		if(StaticFunctions.JudgeChallenge() && ChallengeNet.isSkip)
		{
			// In a challenge whose skip flag is set, the yellow bar that InitPowerButton showed is
			// replaced by a full green bar. This must therefore run after InitPowerButton.
			this.progressBar_Yellow.Hide(true);
			this.progressBar_Green.Hide(false);
			this.progressBar_Green.Value = 1.0f;
		}
	}
	
	/// <summary>
	/// The Escape (Android back) key goes through the same guards as the pause button.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) // Back
		{
			Pause_Press();
		}
	}
	
	public void SetCameraCullingMask(int _cullingMask)
	{
		this.camera.cullingMask = _cullingMask;
	}
	
	private void FitTop()
	{
		trTop.localPosition = new Vector3(
			0, 
			StaticFunctions.leftTop.y - 0.43f,
			2.0f);
		
		// Icon x positions are fractions of the screen width. Level 1000 spreads them further,
		// with the last one at 1.20.
		float[] tempPos = 
			SelectLevel.li.id == 1000 ? new float[]	{	0.18f,			// star
														0.48f,			// pause
														0.78f,			// gear status
														1.20f }
									  : new float[]	{	0.15f,			// star
														0.43f,			// pause
														0.714f,			// gear
														0.92f };		// speed
		
		// Assumes leftTop.x is negative and the view is centred on x=0, so width = -2x. With
		// leftTop.x = -3, width is 6, and the pause icon at 0.43 lands at -3 + 6*0.43 = -0.42.
		float x = StaticFunctions.leftTop.x;
		float width = -(x*2f);
		
		// tempPos has four entries, so topIcons must not hold more than four.
		for(int i = 0, count = this.topIcons.Length; i < count; ++i)
			this.topIcons[i].localPosition = new Vector3(
				x + width*tempPos[i], 
				0.0f,
				0.0f);
		
		// Outside hell mode the level feature icon is pushed 10 units up, off the visible area,
		// rather than disabled.
		if(!LevelPlane.isHellMode)
		{
			trLevelFeature.position += new Vector3(0, 10.0f, 0);
		}
	}
	
	private void FitBottom()
	{
		trBottom.localPosition = new Vector3(
			0.0f, 
			StaticFunctions.rightBottom.y,
			2.0f);
		
		float xScatter = -2.14f;
		float xInter = 0.7f;
		float xScatter2 = 0.75f;
		float xInter2 = 0.70f;
		
		float y1 = 0.437f;
		
		// Screen widths of 768 and 1536 get wider spacing and a further-left start.
		if(Screen.width == 768 || Screen.width == 1536)
		{
			xScatter = -2.33f;
			xInter = 0.75f;
			xScatter2 = 0.83F;
			xInter2 = 0.74f;
		}
		
		// Buttons 0-2 form a left group. Default spacing gives x = -2.14, -1.44 and -0.74.
		for(int i = 0; i < 3; ++i)
			this.bottomButtons[i].localPosition = new Vector3(
				xScatter + (xInter*i),
				y1,
				0.0f);
		
		// Buttons 3-5 form a right group at 0.75, 1.45 and 2.15. Button 6 is centred. The array
		// must hold at least 8 entries.
		for(int i = 0; i < 3; ++i)
			this.bottomButtons[i+3].localPosition = new Vector3(
				xScatter2 + (xInter2*i),
				y1,
				0.0f);
		
		this.bottomButtons[6].localPosition = new Vector3(
				0.0f,
				y1,
				0.0f);
		
		// stage shop button
		{
			// The stage shop button (index 7) sits 0.7 above button 0. It moves 0.32 further left
			// on the 768/1536 widths.
			if(Screen.width == 768 || Screen.width == 1536) {
				this.bottomButtons[7].localPosition = 
					this.bottomButtons[0].localPosition + new Vector3(-0.32f, 0.7f, 0.0f);
			} else {
				this.bottomButtons[7].localPosition = 
					this.bottomButtons[0].localPosition + new Vector3(0.00f, 0.7f, 0.0f);
			}
		}
		
		// On level 1000 the shop button is moved 10 units down, out of view.
		if(SelectLevel.li.id == 1000)
			this.bottomButtons[7].localPosition += new Vector3(0, -10, 0);
		
		// left board
		Vector3 temp = this.trLeftBoard.localPosition;
		// Depends on button 0 already being placed above.
		temp.x = this.bottomButtons[0].localPosition.x - 0.30f;
		this.trLeftBoard.localPosition = temp;
	}
	
	public void ShowWave(string strWave)
	{
		this.txtWave.text = strWave;
		this.ChangeChallengeRewardWave();
	}
	
	// ChangeChallengeRewardWave
	private void ChangeChallengeRewardWave()
	{
		// Only challenge mode shows a reward wave.
		if(!StaticFunctions.JudgeChallenge())
			return;
		
		this.SetRewardWave();
		
		// Only pushes a number to nctWave when the reward target changes, not on every wave.
		if(this.rewardWave != this.preRewardWave) {
			this.nctWave.SetNum(this.rewardWave);
			this.preRewardWave = this.rewardWave;
		}
	}
	
	private void SetRewardWave()
	{
		// Next multiple of ten strictly above the current wave, using integer division. Wave 7
		// gives (0+1)*10 = 10, wave 10 gives 20, and wave 19 gives 20.
		this.rewardWave = (Director.curWaveNum / 10 + 1) * 10;
	}
	
	public void ShowWave_Replay(string strWave)	// for Replay
	{
		this.txtWave.text = strWave;
	}
	
	public void ShowLife(string strLife)
	{
		this.txtLife.text = strLife;
	}
	
	public void ShowLife_Replay(string strLife)	// for Replay
	{
		this.txtLife.text = strLife;
	}
	
	public void ShowGear(string strGear)
	{
		this.txtGear.text = strGear;
	}
	
	public void ShowGear_Replay(string strGear)	// for Replay
	{
		this.txtGear.text = strGear;
	}
	
	/// <summary>
	/// buttonEnable makes only the first restart or quit tap start a scene load. Nothing here sets
	/// it back to true except Start.
	/// </summary>
	public void Restart_Press()
	{
		if(!this.buttonEnable)
			return;
		
		this.buttonEnable = false;
		Global.isPaused = false;
		Loading.LoadLevelAsync("Level");
	}
	
	public void Quit_Press(string backSceneStr)
	{
		if(!this.buttonEnable)
			return;
		
		this.buttonEnable = false;
		// The target scene goes through PlayerPrefs and is read back in Quit_Press2 before
		// loading.
		PlayerPrefs.SetString("WillLoad", backSceneStr);
		
		this.Quit_Press2();
	}
	
	private void Quit_Press2()
	{
		// for Resume in Stage Select
		Data.slStep = SelectLevel.li.bigLevel;
		
		// Hides the HUD and limits the main camera to layer 25 alone while the next scene loads.
		this.camera.cullingMask = 0;
		Camera.main.cullingMask = 1 << 25;
		// Sounds are destroyed before the sprite and map textures are unloaded, and only then does
		// the async load start.
		AllSound.DestroyAll();
		 
		// Each sprite manager and the map is null-checked separately, so any of them may be
		// absent.
		if(StaticFunctions.mainSM != null)
		{
			Texture tempTex = StaticFunctions.mainSM.renderer.material.mainTexture;
			Resources.UnloadAsset(tempTex);
		}
		
		if(StaticFunctions.uiSM != null)
		{
			Texture tempTex = StaticFunctions.uiSM.renderer.material.mainTexture;
			Resources.UnloadAsset(tempTex);
		}
		
		if(StaticFunctions.towerSM != null)
		{
			Texture tempTex = StaticFunctions.towerSM.renderer.material.mainTexture;
			Resources.UnloadAsset(tempTex);
		}
		
		// map
		if(Global.instance.goMap != null)
		{
			Texture tempTex = Global.instance.goMap.renderer.material.mainTexture;
			Resources.UnloadAsset(tempTex);
		}
		
		Loading.LoadLevelAsync(PlayerPrefs.GetString("WillLoad"), false);
	}
	
	public void Pause_Press()
	{
		// Ignored if already paused, if time is already stopped (for example by defeat or another
		// popup), or if pausing is currently not allowed.
		if(Global.isPaused)
			return;
		
		if(Time.timeScale == 0.0f)
			return;

		if(!Global.isPauseButtonCanHit)
			return;

		TouchManager.instance.canHit = false;
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip("menuHit") );
		
		// GamePause does not stop time. Time stops later, when the pause plane's animation calls
		// CompleteAnim while still paused.
		this.GamePause();
		this.AddCollider();

		PlaneHandle.InstantiatePlane(pausePlaneObj, false);
	}
	
	/// <summary>
	/// Callback for the end of the pause plane's animation. Still paused means the plane opened, so
	/// time is frozen. Otherwise the plane closed, so the background, music and touches come back.
	/// </summary>
	public void CompleteAnim()
	{
		if(Global.isPaused)
		{
			// go continue from reset plane
			StaticFunctions.ChangeTimeScale(0.0f);
		}
		else
		{
			this.pauseBackground.Hide(true);
			StaticFunctions.PlayMusic();
			TouchManager.instance.canHit = true;
		}
	}
	
	private void InitScreenShot(Transform parentTra, bool isVictory)
	{
	}
	
	public void Defeat()
	{
		Global.isEnd = true;
		
		// 함수 현재 실행된 후 UserPlaneSell에서 터치 안되게
		this.AddCollider();
		
		// pause..
		StaticFunctions.ChangeTimeScale(0.0f);
		
		// When resurrectionCount is 1, no resurrection offer is made and the defeat goes straight
		// to the end flow.
		if(Global.instance.resurrectionCount == 1)
		{
			this.ContinueDefeat();
			return;
		}

		// Guest players skip the offer as well. Otherwise the main camera is reset to the origin
		// at z -10 while the offer is shown.
		if(Data.isUseGuest)
		{
			this.ContinueDefeat();
		}
		else
		{
			this.ShowResurrection();
			
			Camera.mainCamera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
		}
	}
	
	public void ShowResurrection()
	{
		Global.isPaused = true;
		this.isShowResurrection = true;
		// Passes Global.instance.Resurrection and ContinueDefeat as the two callbacks of the
		// selection plane, so leaving the offer without resurrecting leads into the normal defeat
		// flow.
		PlaneManager.boxPlane.OpenSelectPlane(15, Global.instance.Resurrection, this.ContinueDefeat);
	}
	
	public void UnShowResurrection()
	{
		this.isShowResurrection = false;
		Global.isPaused = false;
	}
	
	public void ContinueDefeat()
	{
		if(StaticFunctions.JudgeChallenge())
		{
			EndPlane.showPlane = EndPlane.ShowEndPlane.CHALLENGE_END_PLANE;
			// The end plane only opens from ChallengeNet's callback, after the challenge result
			// (big level minus one, reached wave, monster points) has been sent.
			ChallengeNet.SetChallenge(SelectLevel.li.bigLevel - 1, Director.curWaveNum, ChallengeNet.monsterPoint,
									  ShowEndPlane);
		}
		else
		{
			EndPlane.showPlane = EndPlane.ShowEndPlane.PVE_DEFEAT_PLANE;
			this.ShowEndPlane();
		}
	}

	public void ShowEndPlane()
	{
		// Closes an open pause plane first so that the two planes never stack.
		if(Pause.self != null)
			Pause.self.CloseThisPlane();
		PlaneHandle.InstantiatePlane(this.endPlanePrefabObj);
	}
	
	// debug
	public void ShowGetPlane()
	{
		// Opens the gem-kind get plane in front (z -5) and freezes time.
		GetPlane.currentPlaneKind = GetPlane.PlaneKind.GEM_PLANE;
		
		PlaneHandle.InstantiatePlane(this.getPlanePrefabObj, new Vector3(0, 0, -5.0f));
		
		Time.timeScale = 0.0f;
		
	}
	
	public void Shop_Exit()
	{
	}
	
	// Pause, Continue, SpeedUp
	private void GamePause()
	{
		// Shows the dim background, marks the game paused and pauses the music; the time scale is
		// left as it is.
		this.pauseBackground.Hide(false);
		Global.isPaused = true;
		
		// pause music
		StaticFunctions.PauseMusic();
	}
	
	public void SpeedUp_Press()
	{
		// Speed-up stays locked while entry 1005 of levelStarInfo is 0. In that case a two-second
		// message appears just left of the shop button and the speed is not changed.
		if(Data.levelStarInfo[1005] == 0)
		{
			StartCoroutine(StaticFunctions.ShowMessage_Routine("0,openSpeedUp,0.96,0.78", 2,
															  bottomButtons[7].position + new Vector3(-0.27f, 0, 0)));
			StaticFunctions.startTime = Time.time;
			StartCoroutine(StaticFunctions.NoShowMessage_Routine(2.0f));
			return;
		}
		
		// Toggles only between 1x and 2x. Any other scale, such as 0 while frozen, is left
		// unchanged.
		if(Time.timeScale == 1.0f)
			StaticFunctions.ChangeTimeScale(2.0f);
		else if(Time.timeScale == 2.0f)
			StaticFunctions.ChangeTimeScale(1.0f);
	}

	public void SetSpeedUpStatus()
	{
		// While frozen the indicator keeps its last animation. Any scale above 1 shows "speedup".
		if(Time.timeScale == 0.0f)
			return;
		
		if(Time.timeScale > 1.0f)
			this.spriteSpeedStatus.PlayAnim("speedup");
		else
			this.spriteSpeedStatus.PlayAnim("normal");
	}
	
	/// <summary>
	/// Restores the scale saved by StaticFunctions before refreshing the indicator, so the
	/// indicator reflects the restored speed.
	/// </summary>
	private void GameContinue()
	{
		StaticFunctions.BackTimeScale();
		this.SetSpeedUpStatus();
		
		Global.isPaused = false;
	}
	
	public void AddCollider()
	{
		StaticFunctions.AddCollider(this.gameObject);
	}
	
	public void RemoveCollider()
	{
		StaticFunctions.RemoveCollider(this.gameObject);
	}
	
	// sell, branch
	private Vector3[] GetButtonPos(TowerManager2 tm2, int type)
	{
		// Cells are numbered from 1, row by row. Corners are tested before edges, and edges before
		// the middle. On a 9x9 grid: 9 is RightTop, 81 is RightBottom, 18 is Right, 1 is LeftTop,
		// 73 is LeftBottom (73/9 = 8, 73%9 = 1), 10 is Left, 5 is Top, 77 is Bottom and 41 is
		// Middle.
		Vector3[] outPositions = new Vector3[3];
		
		if(PlaneGrid.columnCount == tm2.curIndex)
			outPositions = this.childPositions_RightTop;
		else if(PlaneGrid.columnCount * PlaneGrid.rowCount == tm2.curIndex)
			outPositions = this.childPositions_RightBottom;
		else if(tm2.curIndex % PlaneGrid.columnCount == 0)
			outPositions = this.childPositions_Right;
		else if(tm2.curIndex == 1)
			outPositions = this.childPositions_LeftTop;
		else if(tm2.curIndex / PlaneGrid.columnCount == PlaneGrid.rowCount - 1 && // lower line
				tm2.curIndex % PlaneGrid.columnCount == 1)
			outPositions = this.childPositions_LeftBottom;
		else if(tm2.curIndex % PlaneGrid.columnCount == 1)
			outPositions = this.childPositions_Left;
		else if(tm2.curIndex <= PlaneGrid.columnCount)
			outPositions = this.childPositions_Top;
		else if(tm2.curIndex > PlaneGrid.columnCount * (PlaneGrid.rowCount - 1))
			outPositions = this.childPositions_Bottom;
		else
			outPositions = this.childPositions_Middle;
		
		// type 1 returns one offset, and types 2 and 3 return two. Any other type returns null,
		// and callers index the result without checking.
		switch(type)
		{
			case 1:	// Sell
				 return (new Vector3[1]{outPositions[0]});
			
			case 2:	// Yes No
				 return (new Vector3[2]{outPositions[1], outPositions[2]});
			
			case 3:	// Branch
				 return (new Vector3[2]{outPositions[3], outPositions[4]});
		}
		
		return null;
	}
	
	public void ShowSellButton()
	{
		// Parks the second (branch) button before the single sell button is shown, so only one
		// popup button is live.
		if(this.btnTop2 != null)
		{
			this.btnTop2.transform.localPosition = topPrefab.transform.localPosition;
			this.btnTop2.SetInputDelegate(null);
			this.bcSell2.size = Vector3.zero;
		}
		
		// The button is created once and reused. Its PackedSprite comes from the last child
		// visited by the foreach, because each pass overwrites spriteTop1.
		if(this.btnTop1 == null)
		{
			GameObject itemObj = GameObject.Instantiate(topPrefab) as GameObject;
			Transform childTransform = itemObj.transform;
			childTransform.parent = this.transform;
			this.btnTop1 = itemObj.GetComponent<UIButton>();
			
			foreach(Transform childTra in childTransform)	// library..
				this.spriteTop1 = childTra.GetComponent<PackedSprite>();
			
			// create shield
			itemObj = new GameObject("Shield");
			// The shield is a separate object on layer 19 whose collider has zero size until a
			// button is shown, so it only has area while the popup is visible.
			itemObj.layer = 19;
			BoxCollider bc = itemObj.AddComponent("BoxCollider") as BoxCollider;
			bc.size = Vector3.zero;
			this.bcSell1 = bc;
		}
		
		Vector3[] temp = this.GetButtonPos(this.tmSell, 1);
		// The tower's world x,y is used as a local position under this object, with local z fixed
		// by the z field.
		this.btnTop1.transform.localPosition = new Vector3(
			tmSell._transform.position.x + temp[0].x, 
			tmSell._transform.position.y + temp[0].y,
			z);
		
		this.bcSell1.transform.position = 
			this.tmSell.transform.position + new Vector3(temp[0].x, temp[0].y, 0.0f);
		// Gives the shield a 0.8 by 0.8 area at the sell offset while the sell button is shown.
		bcSell1.size = new Vector3(0.8f, 0.8f, 0.0f);
		
		this.btnTop1.controlIsEnabled = true;
		// The first tap goes to Sell, which turns this same button into the confirm step.
		this.btnTop1.SetInputDelegate(Sell);
		
		this.spriteTop1.PlayAnim("Sell");
	}
	
	public void ShowYesNoSellButton()
	{
		// Reuses the sell slot (type 1), so the confirm button appears exactly where Sell was. It
		// requires ShowSellButton to have created btnTop1 and bcSell1.
		Vector3[] temp = this.GetButtonPos(this.tmSell, 1);
		
		this.btnTop1.transform.localPosition = new Vector3(
			tmSell._transform.position.x + temp[0].x, 
			tmSell._transform.position.y + temp[0].y,
			z);
		
		this.bcSell1.transform.position = 
			this.tmSell.transform.position + temp[0]; // 가운데 고정
		bcSell1.size = new Vector3(0.8f, 0.8f, 0.0f);
		
		this.btnTop1.controlIsEnabled = true;
		this.btnTop1.SetInputDelegate(YesSell);
		
		this.spriteTop1.PlayAnim("YesSell");
	}
	
	// hide sell, branch button
	public void HideSellButton()
	{
		// Hiding moves the buttons back to the prefab's own local position, clears their handlers
		// and zeroes the shields. tmSell keeps its value.
		if(this.btnTop1 != null)
		{
			this.btnTop1.transform.localPosition = topPrefab.transform.localPosition;
			this.btnTop1.SetInputDelegate(null);
			this.bcSell1.size = Vector3.zero;
		}
		
		if(this.btnTop2 != null)
		{
			this.btnTop2.transform.localPosition = topPrefab.transform.localPosition;
			this.btnTop2.SetInputDelegate(null);
			this.bcSell2.size = Vector3.zero;
		}
		
		// Clearing tmBranch means a later ShowBranchButton needs a new tower assigned first.
		if(this.tmBranch != null)
			this.tmBranch = null;
	}
	
	void Sell(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.ShowYesNoSellButton();
		}
	}
	
	void YesSell(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The tower's DestroySkill runs before the popup is hidden.
			this.tmSell.DestroySkill();
			this.HideSellButton();
		}
	}
	
	void NoSell(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.HideSellButton();
		}
	}
	
	/// <summary>
	/// tmBranch must be set before this call. Both unlock keys are looked up directly in
	/// FunctionOpen.dicUnlockState.
	/// </summary>
	public void ShowBranchButton(string firstBranch, string secondBranch)
	{
		// first button
		if(this.btnTop1 == null)
		{
			GameObject itemObj = GameObject.Instantiate(topPrefab) as GameObject;
			Transform childTransform = itemObj.transform;
			childTransform.parent = this.transform;
			this.btnTop1 = itemObj.GetComponent<UIButton>();
			
			foreach(Transform childTra in childTransform)	// library..
				this.spriteTop1 = childTra.GetComponent<PackedSprite>();
			
			// create shield
			itemObj = new GameObject("Shield");
			itemObj.layer = 19;
			BoxCollider bc = itemObj.AddComponent("BoxCollider") as BoxCollider;
			bc.size = Vector3.zero;
			this.bcSell1 = bc;
		}
		
		// second button
		if(this.btnTop2 == null)
		{
			GameObject itemObj = GameObject.Instantiate(topPrefab) as GameObject;
			Transform childTransform = itemObj.transform;
			childTransform.parent = this.transform;
			this.btnTop2 = itemObj.GetComponent<UIButton>();
			
			foreach(Transform childTra in childTransform)	// library..
				this.spriteTop2 = childTra.GetComponent<PackedSprite>();
			
			// create shield
			itemObj = new GameObject("Shield");
			itemObj.layer = 19;
			BoxCollider bc = itemObj.AddComponent("BoxCollider") as BoxCollider;
			bc.size = Vector3.zero;
			this.bcSell2 = bc;
		}
		
		// Branch offsets are entries 3 and 4 of the tower's position table.
		Vector3[] temp = this.GetButtonPos(this.tmBranch, 3);
		
		this.btnTop1.transform.localPosition = new Vector3(
			tmBranch._transform.position.x + temp[0].x, 
			tmBranch._transform.position.y + temp[0].y,
			z);
		
		// Branch shields are 0.7 by 0.7, shifted 0.13 up.
		this.bcSell1.center = new Vector3(0.0f, 0.13f, 0.0f);
		this.bcSell1.size = new Vector3(0.7f, 0.7f, 0);
		
		this.bcSell1.transform.position = 
			this.tmBranch.transform.position + temp[0];
		
		// A locked branch keeps its button visible with the "Locked" animation but disables its
		// control. An unlocked branch plays the animation named after the branch string.
		if(!FunctionOpen.dicUnlockState[firstBranch])
		{
			this.btnTop1.controlIsEnabled = false;
			this.spriteTop1.PlayAnim("Locked");
		}
		else
		{
			this.btnTop1.controlIsEnabled = true;
			this.btnTop1.SetInputDelegate(FirstBranch);
			
			this.spriteTop1.PlayAnim(firstBranch);
		}
		
		this.btnTop2.transform.localPosition = new Vector3(
			tmBranch._transform.position.x + temp[1].x, 
			tmBranch._transform.position.y + temp[1].y,
			z);
		
		this.bcSell2.center = new Vector3(0.0f, 0.13f, 0.0f);
		this.bcSell2.size = new Vector3(0.7f, 0.7f, 0);
		this.bcSell2.transform.position = 
			this.tmBranch.transform.position + temp[1];
		
		if(!FunctionOpen.dicUnlockState[secondBranch])
		{
			this.btnTop2.controlIsEnabled = false;
			this.spriteTop2.PlayAnim("Locked");
		}
		else
		{
			this.btnTop2.controlIsEnabled = true;
			this.btnTop2.SetInputDelegate(SecondBranch);
			
			this.spriteTop2.PlayAnim(secondBranch);
		}
	}

	void FirstBranch(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The branch number is set before NewCombine2_Routine, which combines using that
			// choice.
			this.tmBranch.branch = 1;
			this.tmBranch.NewCombine2_Routine();
			
			// Must come after the combine call, because HideSellButton clears tmBranch.
			this.HideSellButton();
		}
	}
	
	void SecondBranch(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.tmBranch.branch = 2;
			this.tmBranch.NewCombine2_Routine();
			
			this.HideSellButton();
		}
	}

	/// <summary>
	/// Raises the global level and then applies it to the towers.
	/// </summary>
	public void ChangeTowerLevels()
	{
		++Global.curLevel;
		Global.ChangeTowerLevels();
	}
	
	/// <summary>
	/// The monster point counter exists only in challenge mode. Outside it the object is
	/// deactivated and no number is set.
	/// </summary>
	public void SetMonsterPoint()
	{
		bool isChallenge = StaticFunctions.JudgeChallenge();
		
		this.monsterPointNt.gameObject.SetActive(isChallenge);
		if(isChallenge)
			this.monsterPointNt.SetNum(ChallengeNet.monsterPoint);
	}
	
	void SetChallengeReward()
	{
		// Hides the reward marker outside challenge mode by scaling it to zero instead of
		// deactivating it.
		Vector3 scale = StaticFunctions.JudgeChallenge() ? Vector3.one : Vector3.zero;
		this.trChallengeReward.transform.localScale = scale;
	}
	
	void InitPowerButton()
	{
		// Default state shows the yellow bar and the green one hidden. Start may swap them
		// afterwards.
		this.progressBar_Yellow.Hide(false);
		this.progressBar_Green.Hide(true);
		
		this.powerLock.Hide(true);
		if(!FunctionOpen.dicUnlockState["power"])
			LockPower();
	}
	
	/// <summary>
	/// Shows the lock, hides the level sprite and disables the power button.
	/// </summary>
	void LockPower()
	{
		this.powerLock.Hide(false);
		this.powerLevel.Hide(true);
		
		this.powerButton.controlIsEnabled = false;
	}
	
	/// <summary>
	/// Freezes the game while the reward info box is open. Each step here is undone in reverse by
	/// CloseChallengeReward.
	/// </summary>
	private void Reward_Press()
	{
		if(Global.isPaused || Time.timeScale == 0.0f)
			return;
		
		TouchManager.instance.canHit = false;
		ubm.AddCollider();
		Global.isPaused = true;;
		StaticFunctions.ChangeTimeScale(0);
		
		GameObject obj = GameObject.Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		obj.transform.parent = ubm.transform;
		// The box is moved to the GUI layer so that this camera renders it, and is then placed at
		// y 10 local.
		StaticFunctions.ChangeLayersRecursively(obj.transform, LayerMask.NameToLayer("GUI"));
		obj.transform.localPosition = new Vector3(0, 10, 0);
		
		// Shows the reward wave computed by SetRewardWave.
		obj.GetComponent<InfoBoxPlane>().ChallengeReward(this.rewardWave.ToString(), CloseChallengeReward);
	}
	
	private void CloseChallengeReward()
	{
		StaticFunctions.BackTimeScale();
		Global.isPaused = false;
		ubm.RemoveCollider();
		TouchManager.instance.canHit = true;
	}
	
	/// <summary>
	/// Same freeze-and-popup flow as Reward_Press, but it does nothing when the level has no
	/// hellInfo.
	/// </summary>
	private void LevelFeature_Press()
	{
		if(Global.isPaused || 
		   Time.timeScale == 0.0f ||
		   SelectLevel.li.hellInfo == null)
			return;
		
		TouchManager.instance.canHit = false;
		ubm.AddCollider();
		Global.isPaused = true;;
		StaticFunctions.ChangeTimeScale(0);
		
		GameObject obj = GameObject.Instantiate(Resources.Load("InfoBoxPlane", typeof(GameObject))) as GameObject;
		obj.transform.parent = ubm.transform;
		StaticFunctions.ChangeLayersRecursively(obj.transform, LayerMask.NameToLayer("GUI"));
		obj.transform.localPosition = new Vector3(0, 10, 0);
		
		// CloseLevelFeature restores the time scale, the pause flag, the collider and touches.
		obj.GetComponent<InfoBoxPlane>().LevelFeature(SelectLevel.li.hellInfo, CloseLevelFeature);
	}
	
	private void CloseLevelFeature()
	{
		StaticFunctions.BackTimeScale();
		Global.isPaused = false;
		ubm.RemoveCollider();
		TouchManager.instance.canHit = true;
	}
}
