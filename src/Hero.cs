/*
 * Controls one player unit in a Unity scene. It reads its stats from MechSumProperty when Init
 * runs, walks along paths it registers with MyPath, and picks, approaches and strikes MonsterOne
 * targets through a StateMachine<Hero> whose states call back into the Enter, Update and Exit
 * methods near the end. A drag gesture arrives through HitHeroDown and HitHeroUp, which turn the
 * drop point into a straight two-point path or an A* path over PlaneGrid; each frame, the movement
 * state's Update advances distance along that path. Attack_Routine ticks every fireDuration
 * seconds and calls the virtual Attack, which is empty here, while the hero is idle or walking
 * back; ProbeAndConfirm, GenerateAttackID and RangeDamage supply target lists, skill choice and
 * delayed area damage. Awake, Start and Init each check a flag so their bodies run once, and
 * isReady turns true only after Init has set ranges, timings and the path key.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class Hero : MonoBehaviour {
	#region Members
	
	/// <summary>
	/// Fetched in Awake; OnEnable hooks its animation-state events, which relies on Awake having
	/// run first.
	/// </summary>
	public SkeletonAnimation skeletonAnimation;
	/// <summary>
	/// The Spine time scale that ChangeTimeScale saved before its last change, so that ResumeAnim
	/// can restore it.
	/// </summary>
	private float lastTimeScale;
	
	/// <summary>
	/// Static, so it is shared by every Hero; while it is false, SetTartPos rejects every move
	/// target.
	/// </summary>
	public static bool isCanMove = true;
	
	/// <summary>
	/// ProbeAndConfirm fills this list and victims in parallel and in sorted order: each live
	/// monster together with its predicted position.
	/// </summary>
	protected List<Vector3> victimPositions = new List<Vector3>();
	protected List <MonsterOneSpawnCount> victims = new List<MonsterOneSpawnCount>();
	/// <summary>
	/// The first live entry that ProbeAndConfirm finds; victimPosition holds its predicted position
	/// and is used for facing and as a fallback spot in Spark.
	/// </summary>
	public MonsterOneSpawnCount victim;
	public Vector3 victimPosition;
	/// <summary>
	/// Last destination passed to SetTartPos; LineGrids and the two-point ReadyMove read it.
	/// </summary>
	protected Vector3 targetPosition;
	
	public bool isSelected = false;
	
	/// <summary>
	/// The first Hero to wake claims this; later heroes leave it unchanged.
	/// </summary>
	public static Hero instance;
	public Transform _transform;
	
	protected string heroName;
	/// <summary>
	/// Seconds between Attack_Routine ticks. Init sets it to 1 / attackSpeed, so an attackSpeed of
	/// 2 gives 0.5 s.
	/// </summary>
	protected float fireDuration = 1f;
	/// <summary>
	/// Radius of the sphere probe in the no-argument ProbeMonster, set by SetRange.
	/// </summary>
	protected float attackRange = 1.0f;
	public float checkRange = 2f;
	
	/// <summary>
	/// Centre of the overlap sphere in the no-argument ProbeMonster.
	/// </summary>
	protected Vector3 firePoint;
	
	public int curIndex;
	
	public Action dragAction;
	public int id;
	public int star;
	public int skillID;
	/// <summary>
	/// Together, hitPointPer and nextPositionPer give the look-ahead time used for prediction:
	/// skill duration * hitPointPer + nextPositionPer. With a 0.8 s skill, 1 and 0.4, that is 1.2
	/// s.
	/// </summary>
	public float hitPointPer; //攻击点倍率
	public float nextPositionPer; //倍率下个目标点系数
	public float attackOffset;
	/// <summary>
	/// A squared distance: 0.4 allows a reach of about 0.63 units in MoveBeforeAttack and
	/// IsEffectiveGoal.
	/// </summary>
	public float maxAttackDistanceSquared; 
	/// <summary>
	/// Spine time scale for the next skill animation; GenerateAttackID picks it from
	/// attackTimeScales.
	/// </summary>
	protected float attackTimeScale;
	
	protected GameObject shadow;
	
	protected bool m_started;
	protected bool m_awake;
	protected bool m_inited;
	
	#region property
	public bool isFriendHero = false;
	protected int power;
	public float attackSpeed;
	public float moveSpeed;
	protected int skill1Value;
	protected int skill2Value;
	
	/// <summary>
	/// Selects between footstep timing and plain looping in WalkSound_Routine, and stops PlayIdle
	/// from despawning the walk sound.
	/// </summary>
	protected bool isFootStep;
	protected string strWalkSound;
	
	public bool isReady = false;
	
	public bool canFly;
	#endregion
	#endregion
	
	/// <summary>
	/// Created in Awake, so Update can call it even before Init finishes.
	/// </summary>
	public StateMachine<Hero> stateMachine;
	
	/// <summary>
	/// Both tables are keyed by skill animation name, such as "skill3", and filled once by
	/// SetAttackTimeScale. Hashtable.Add throws on a duplicate key, so filling them twice would
	/// fail.
	/// </summary>
	protected Hashtable animationDurations = new Hashtable();
	protected Hashtable attackTimeScales = new Hashtable();
	
	protected Vector3 downPos;
	
	/// <summary>
	/// Spawned on the first drag and hidden and shown again after that.
	/// </summary>
	protected PackedSprite spriteDragLine;
	protected PackedSprite spriteDragTarget;
	
	#region road
	/// <summary>
	/// Path units per second. Init sets it to moveSpeed * 0.007, so a moveSpeed of 100 gives 0.7.
	/// </summary>
	protected float speed = 1;
	/// <summary>
	/// Distance walked on the current path; curPerc is distance / pathLength.
	/// </summary>
	protected float distance;
	protected float pathLength;
	/// <summary>
	/// Key under which MyPath stores this hero's path. Init appends the instance id so that heroes
	/// do not share a key.
	/// </summary>
	protected string pathname = "hero";
	
	public float curPerc;
	/// <summary>
	/// seg is the path segment MyPath last placed the hero on; preSeg is the previous one, so
	/// facing is only recomputed when the segment changes.
	/// </summary>
	protected int seg;
	protected int preSeg;
	
	/// <summary>
	/// Replaced by the walk clip's length once the clip first plays.
	/// </summary>
	private float walkSoundLength = .2f;
	#endregion
	
	/// <summary>
	/// Selection ring, spawned on first selection and parented to the hero once.
	/// </summary>
	protected PackedSprite heroSpriteSelected;
	
	/// <summary>
	/// Mirrors the FlipX value that SetLocalScale set, for other code to read.
	/// </summary>
	public bool isMirroring;
	
	/// <summary>
	/// The last AudioCheck returned by PlaySound2 for walking; PlayIdle may return it to the pool.
	/// </summary>
	private AudioCheck walkAC;
	private float walkAnimationLength;
	protected float walkTimeScale = 1;
	private float stepWalkSoundLength = 0.374f;
	
	/// <summary>
	/// Created by CreateRunSmoke. ShowRunSmoke and SetRunSmokeLocalScale dereference it, so
	/// CreateRunSmoke must run before them.
	/// </summary>
	private GameObject objRunSmoke;
	
	private bool isRunSmoking;
	private bool isRunSmokeMirroring;
	
	#region skill
	/// <summary>
	/// Maps "id_star" to the animation numbers treated as skills for that hero and star. IsSkill
	/// indexes it directly, so a missing key throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string,int[]> dicSkill = new Dictionary<string, int[]>{{"1_1",new int[] { 3 }},
																			 {"1_2",new int[] { 3 }},
																			 {"1_3",new int[] { 3 }},
																			 {"1_4",new int[] { 2,3 }},
																			 {"1_5",new int[] { 2,3 }},
																			 {"2_1",new int[] { 2 }},
																			 {"2_2",new int[] { 3 }},
																			 {"2_3",new int[] { 3,4 }},
																			 {"2_4",new int[] { 3,4 }},
																			 {"2_5",new int[] { 2,3 }},
																			 {"3_1",new int[] { 3 }},
																			 {"3_2",new int[] { 3 }},
																			 {"3_3",new int[] { 3,4 }},
																			 {"3_4",new int[] { 2,3 }},
																			 {"3_5",new int[] { 2,3 }},
																			 {"4_1",new int[] { 3 }},
																			 {"4_2",new int[] { 3 }},
																			 {"4_3",new int[] { 2,3 }},
																			 {"4_4",new int[] { 3,4 }},
																			 {"4_5",new int[] { 3,4 }},
																			 {"5_1",new int[] { 2,3 }},
																			 {"5_2",new int[] { 2,3 }},
																			 {"5_3",new int[] { 2,3 }},
																			 {"6_1",new int[] { 2 }},
																			 {"6_2",new int[] { 2 }},
																			 {"7_1",new int[] { 2,3 }},
																			 {"7_2",new int[] { 2,3 }},
																			 {"8_1",new int[] { 2,3 }},
																			 {"8_2",new int[] { 2,3 }},
																			 {"8_3",new int[] { 2,3 }},
																			   {"10_4",new int[] { 2,3,4 }},
																			   {"10_5",new int[] { 2,3,4 }}};
	/// <summary>
	/// Earliest Time.time at which another skill may be chosen; each skill pick pushes it
	/// skillCoolTime seconds ahead.
	/// </summary>
	protected float nextSkillTime;
	protected float skillCoolTime = 2f;
	/// <summary>
	/// True when the last pick was a skill, which blocks two skills in a row.
	/// </summary>
	protected bool isSkillPrev;

	#endregion

	/// <summary>
	/// Time.time after which an idle hero may walk back home.
	/// </summary>
	private float autoBackTime;
	/// <summary>
	/// Where the last drag move ended. Vector3.zero means no home has been set yet.
	/// </summary>
	private Vector3 autoBackPosition = Vector3.zero;
	
	/// <summary>
	/// Builds the state machine and puts it in idle before Start or Init, because Update and Init
	/// both call into it.
	/// </summary>
	protected virtual void Awake() {
		if (m_awake) {
			return;
		}
		m_awake = true;
		
		// Singleton instance.
		if (instance == null) {
			instance = this;	
		}
		
		// Assign a shortcut to the transform.
		_transform = transform;
		
		isReady = false;
		
		skeletonAnimation = GetComponent<SkeletonAnimation>();
		
		// The hero machine.
		stateMachine = new StateMachine<Hero>(this);
		stateMachine.SetCurrentState(HeroIdleState.Instance);
		stateMachine.SetGlobalState(null);
	}
	
	/// <summary>
	/// Init runs as a coroutine on the following frames. Attack_Routine is not started during
	/// replays, so there it never triggers Attack.
	/// </summary>
	protected virtual void Start() {
		if (m_started) {
			return;
		}
		m_started = true;
	
		StartCoroutine("Init");
		
		if (!StaticFunctions.isReplaying) {
			StartCoroutine("Attack_Routine");
		}
	}
	
	/// <summary>
	/// Pairs with OnDisable so each handler is registered once per enable cycle rather than
	/// stacking.
	/// </summary>
	protected virtual void OnEnable() {
		skeletonAnimation.state.Event += Event;
		skeletonAnimation.state.Start += StartAnimCallback;
		skeletonAnimation.state.Complete += CompleteAnimCallback;
	}
	
	protected virtual void OnDisable() {
		skeletonAnimation.state.Event-= Event;
		skeletonAnimation.state.Start-= StartAnimCallback;
		skeletonAnimation.state.Complete-= CompleteAnimCallback;
	}

	/// <summary>
	/// Must be called before Init runs, because Init, SetRange, SetShadowTransform and
	/// SetAttackTimeScale all read id and star.
	/// </summary>
	public void SetIDAndStar(int _id, int _star) {
		id = _id;
		star = _star;
	}
	
	protected virtual IEnumerator Init () {
		if (m_inited) {
			yield break;
		}
		m_inited = true;
		
		// Each hero with id 5 that initialises raises the global egg cap by 5.
		if (id == 5) {
			Global.maxEggCount +=5;
		}
		
		// Flying heroes skip the grid checks in SetTartPos and get a fixed z in SetLayer.
		if (id == 6 || id == 8) {
			canFly = true;
		} else {
			canFly = false;
		}
		
		// Friend heroes read the _f copies of the summed properties.
		if (isFriendHero == false) {
			power = MechSumProperty.power;
			attackSpeed = MechSumProperty.attackSpeed;
			moveSpeed = MechSumProperty.moveSpeed;
			skill1Value = (int)MechSumProperty.skill1Value;
			skill2Value = (int)MechSumProperty.skill2Value;
		} else {
			power = MechSumProperty.power_f;
			attackSpeed = MechSumProperty.attackSpeed_f;
			moveSpeed = MechSumProperty.moveSpeed_f;
			skill1Value = (int)MechSumProperty.skill1Value_f;
			skill2Value = (int)MechSumProperty.skill2Value_f;
		}

		skeletonAnimation.state.TimeScale = 1;
		
		heroSpriteSelected = null;
		
		SetShadowTransform();
		
		// For example, "hero" followed by the instance id, unique for each hero object.
		pathname += gameObject.GetInstanceID();
		heroName = "hero" + id.ToString();
		
		SetRange();
		// An attackSpeed of 0 makes this float division give Infinity, so Attack_Routine would
		// wait forever.
		fireDuration = 1f / attackSpeed;
		speed = moveSpeed * 0.007f;
		attackOffset = 0.3f;
		nextPositionPer = 0.4f;
		maxAttackDistanceSquared = 0.4f;
		hitPointPer = 1;
		
		stateMachine.ChangeState(HeroIdleState.Instance);
		
		isSelected = false;
		curIndex = PlaneGrid.AtWhichIndex(_transform.position);
		
		// Runs after fireDuration is set, because it compares animation lengths against it.
		SetAttackTimeScale();
		isReady = true;
	}
	
	/// <summary>
	/// Ids 2, 6 and 8 reach 0.8; every other id reaches 0.6. checkRange is reset to 2 each time.
	/// </summary>
	private void SetRange() {
		switch (id) {
			case 1:
			case 3:
			case 4:
			case 5:
			case 7:
				attackRange = 0.6f;
				break;
			case 2:
			case 6:
			case 8:
				attackRange = 0.8f;
				break;
			default:
				attackRange = 0.6f;
				break;
		}
		checkRange = 2;
	}
	
	/// <summary>
	/// Parses the text after the first five characters of each animation name containing "skill",
	/// so "skill3" gives 3; any non-digit text there makes int.Parse throw. Skills keep their
	/// natural speed. Other attack animations longer than fireDuration are sped up to fit one fire
	/// interval: a duration of 1.5 with a fireDuration of 0.5 gives scale 3 and a stored duration
	/// of 0.5.
	/// </summary>
	private void SetAttackTimeScale() {		
		attackTimeScale = 1;
		foreach (Spine.Animation a in skeletonAnimation.state.Data.SkeletonData.Animations) {
			if (a.Name.Contains("skill")) {
				string extractStrSkill = a.Name.Substring(5, a.Name.Length - 5);
				string id_star = id.ToString() + "_" + star.ToString();
				if (IsSkill(id_star,int.Parse(extractStrSkill))) {
					attackTimeScales.Add(a.Name, 1f);
					animationDurations.Add(a.Name, a.duration);
				} else if (a.duration > fireDuration) {
					attackTimeScales.Add(a.Name, a.duration / fireDuration);
					animationDurations.Add(a.Name, fireDuration);
				} else {
					attackTimeScales.Add(a.Name, 1f);
					animationDurations.Add(a.Name, a.duration);
				}
			} 
		}
	}
	
	/// <summary>
	/// Setting the end flag forces the pause state, and clearing it returns the hero to idle;
	/// either change uses up the frame. Pause or a time scale of 0 also skips the drag visuals.
	/// </summary>
	protected virtual void Update() {
		if (Global.isEnd && stateMachine.CurrentState() != HeroPauseState.Instance) {
			stateMachine.ChangeState(HeroPauseState.Instance);
			return;
		} else if (!Global.isEnd && stateMachine.CurrentState() == HeroPauseState.Instance) {
			stateMachine.ChangeState(HeroIdleState.Instance);
			return;
		} else if (Global.isPaused == true || Time.timeScale == 0) {
			return;
		}
		
		// The line sits midway between the hero and the pointer, is turned to face the pointer,
		// and is stretched along x by distance / 1.05. For a hero at (0,0) and a pointer at (3,4):
		// centre (1.5,2), about 53.13 degrees, scale about 4.76.
		if (isSelected == true) {
			var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			spriteDragLine.transform.position = new Vector3((_transform.position.x + mousePosition.x) * 0.5f,(_transform.position.y + mousePosition.y) * 0.5f,_transform.position.z - 0.1f);
			var mx = mousePosition.x - _transform.position.x;
			var my = mousePosition.y - _transform.position.y;
			var angle = Mathf.Atan2(my, mx);
			spriteDragLine.transform.rotation = Quaternion.Euler(0,0,Mathf.Rad2Deg * angle);
			
			var distance = Vector2.Distance(new Vector2(mousePosition.x,mousePosition.y),new Vector2(_transform.position.x,_transform.position.y));
			spriteDragLine.transform.localScale = new Vector3(distance / 1.05f, 1, 1);
			spriteDragTarget.transform.position = new Vector3(mousePosition.x,mousePosition.y,_transform.position.z - 0.11f);
		}
		
		// Runs before the state update so that depth is current when the state moves the hero.
		SetLayer();
			
		stateMachine.Update();
	}
	
	#region drag hero
	/// <summary>
	/// The first press spawns both drag sprites from the "ActionEffect" pool; later presses only
	/// unhide them.
	/// </summary>
	public void HitHeroDown (Vector3 _downPos) {
		downPos = _downPos;
		isSelected = true;
		SelectedStatus();
		
		if (spriteDragLine != null) {
			HideDragEffect(false);
		} else {
			var e = PI.PoolManager.Spawn("ActionEffect",Vector3.zero);
			spriteDragLine = e.GetComponent<PackedSprite>();
			spriteDragLine.PlayAnim("Dragline");
			
			e = PI.PoolManager.Spawn("ActionEffect",Vector3.zero);
			spriteDragTarget = e.GetComponent<PackedSprite>();
			spriteDragTarget.PlayAnim("Dragtarget");
		}
	}
	
	/// <summary>
	/// A hidden line means no drag is in progress, so the release is ignored.
	/// </summary>
	public void HitHeroUp (Vector3 hitPos) {
		if (spriteDragLine.IsHidden()) {
			return;
		}
		HideDragEffect(true);
		
		
		// Returns before isSelected is cleared, so this hero stays flagged as selected.
		if (id == 8 && skillID == 3 && stateMachine.CurrentState() == AttackMonsterState.Instance) {
			return;
		}
		
		// A rejected target leaves the current state unchanged. For id 5, egg states release their
		// egg through RemoveLockedEgg first.
		if (SetTartPos(hitPos) == true) {
			if (id == 5) {
				if (stateMachine.CurrentState() == MoveBeforeEggState.Instance || stateMachine.CurrentState() == EggState.Instance) {
					RemoveLockedEgg();
				}
			}
			stateMachine.ChangeState(DragMoveState.Instance);
		}
		isSelected = false;
		UnSelectedStatus();
	}
	
	/// <summary>
	/// Empty hook, reached only from HitHeroUp for id 5.
	/// </summary>
	protected virtual void RemoveLockedEgg() {
	
	}
	
	/// <summary>
	/// Angles strictly between 90 and 270 face left and clear FlipX; for example, 180 gives false
	/// and 30 gives true. Exactly vertical segments keep the current facing.
	/// </summary>
	protected void ChangeDir(int seg) {
		float withdrawAngle = MyPath.Angle(pathname, seg);
		if (withdrawAngle == 90 || withdrawAngle == 270) {
			return;
		} else if (withdrawAngle > 90 && withdrawAngle < 270) {
			SetLocalScale(false);
		} else {
			SetLocalScale(true);
		}
	}
	
	/// <summary>
	/// Does nothing if the sprites were never spawned or are already in the requested state. Hiding
	/// pops the target to 1.8 x 1.5 over 0.02 s and then shrinks it to zero over 0.07 s;
	/// CompleteScaleTarget finishes the hide.
	/// </summary>
	private void HideDragEffect(bool b) {
		if (spriteDragLine == null) {
			return;
		}
		if (spriteDragLine.IsHidden() == b) {
			return;
		}
		if (b) {
			heroSpriteSelected.Hide(b);
			
			spriteDragLine.Hide(b);
			iTween.ScaleTo(spriteDragTarget.gameObject, iTween.Hash ("x", 1.8f, "y", 1.5f, "time", 0.02f, "easetype", "linear"));
			iTween.ScaleTo(spriteDragTarget.gameObject, iTween.Hash ("x", 0, "y", 0, "time", 0.07f, "delay", 0.02f, "easetype", "linear","oncomplete","CompleteScaleTarget","oncompletetarget",this.gameObject));
		} else {
			spriteDragLine.Hide(b);
			spriteDragTarget.Hide(b);
		}
	}
	
	/// <summary>
	/// Called by name through iTween's oncomplete. The target's scale is reset so the next drag
	/// shows it at full size.
	/// </summary>
	private void CompleteScaleTarget() {
		if (spriteDragTarget != null) {
			spriteDragTarget.Hide(true);
			spriteDragTarget.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Fliers are pinned at z -0.1 every frame. Walkers get z = (y - topY) * 0.001 every 20 frames,
	/// so y = 1 with topY = 3 gives -0.002, and heroes lower on screen get smaller z.
	/// </summary>
	private void SetLayer() {
		if (canFly == true) {
			var pos = _transform.position;
			pos.z = -0.1f;
			_transform.position = pos;
			return;
		} else {
			if (Time.frameCount % 20 == 0) {
				var pos = _transform.position;
				pos.z = (pos.y - StaticFunctions.topY) * 0.001f;
				_transform.position = pos;
			}
		}
	}
	
	/// <summary>
	/// Needs shadow, which Init sets, because the ring is placed at the shadow's local x and y with
	/// z 0.1.
	/// </summary>
	private void SelectedStatus() {
		GameObject e = null;
		if (heroSpriteSelected == null) {
			e = PI.PoolManager.Spawn("ActionEffect",Vector3.zero);
			heroSpriteSelected = e.GetComponent<PackedSprite>();
		}
		if (heroSpriteSelected.transform.parent == null) {
			 heroSpriteSelected.transform.localScale = new Vector3(0.64f,1f,1f);
			heroSpriteSelected.transform.parent = _transform;
		}
		
		heroSpriteSelected.Hide(false);
		heroSpriteSelected.PlayAnim("HeroSelected");
		heroSpriteSelected.transform.localPosition = new Vector3(shadow.transform.localPosition.x,shadow.transform.localPosition.y,0.1f);
	}
	
	private void UnSelectedStatus() {
		heroSpriteSelected.Hide(true);
	}
	
	/// <summary>
	/// Keeps targets 0.8 inside the top and bottom edges and 0.1 inside the left and right edges; y
	/// grows upward.
	/// </summary>
	private bool IsOutBound(Vector3 v) {
		if (v.y > StaticFunctions.leftTop.y - 0.8f || v.y < StaticFunctions.rightBottom.y + 0.8f || 
			v.x < StaticFunctions.leftTop.x + 0.1f || v.x > StaticFunctions.rightBottom.x - 0.1f) {
			return true;
		}
		return false;
	}
	#endregion
	
	#region move
	/// <summary>
	/// 传入目标点
	/// </summary>
	public bool SetTartPos(Vector3 _targetPos) {
		
		// Checks run in order: the move lock, bounds, then the fly shortcut, then a walkable cell
		// other than 0. The same cell or a clear straight line gives a two-point path; otherwise
		// A* is tried, and a null result leaves the hero where it is. targetPosition is
		// overwritten even when the target is rejected.
		if (isCanMove == false) {
			return false; 
		}
		
		targetPosition = _targetPos;
		
		if (IsOutBound(targetPosition)) {
			return false;
		}
		
		int nowIndex = PlaneGrid.AtWhichIndex(_transform.position);
		int targetIndex = PlaneGrid.AtWhichIndex(targetPosition);
		
		if (canFly == true) {
			ReadyMove();
			return true;
		}
		
		if (!PlaneGrid.Walkable(targetIndex)) {
			return false;
		} else if (targetIndex == 0) {
			return false;
		}
		
		if (nowIndex == targetIndex) {
			ReadyMove();
			return true;
		}
		
		var ls_grid = LineGrids();
		if (!HasRoadBlock(ls_grid)) {
			ReadyMove();
			return true;
		}
		
		var grids = PlaneGrid.planeGrid.FindPathAStar(nowIndex, targetIndex);
		if (grids == null) {
			return false;
		}
		
		// Two nodes means the cells are adjacent, so a straight path is used.
		var lenNod = grids.Length;
		if (lenNod == 2) {
			ReadyMove();
			return true;
		}
		
		// Interior nodes become cell centres, while both ends stay at the exact start and drop
		// points.
		var path = new Vector3[lenNod];
		path[0] = _transform.position;
		for (int i = 1; i < lenNod - 1; i++) {
			path[i] = PlaneGrid.gridPos[grids[i]];
		}
		path[lenNod - 1] = targetPosition;
		
		ReadyMove(path);
		return true;
	}
	
	/// <summary>
	/// Samples the straight line about every 5% of the way and records each change of cell. The
	/// starting cell is left out, and a cell that is re-entered is listed again.
	/// </summary>
	private int[] LineGrids() {
		List<int> gs = new List<int>();
		Vector3 p;
		float step = 0.05f;
		int preGrid = 0;
		int curGrid = PlaneGrid.AtWhichIndex(_transform.position);
		for (float i = 0; i <= 1; i += step) {
			p = Vector3.Lerp(_transform.position, targetPosition, i);
			preGrid = PlaneGrid.AtWhichIndex(p);
			if (curGrid != preGrid) {
				gs.Add(preGrid);
				curGrid = preGrid;
			}
		}
		return gs.ToArray();
	}
	
	/// <summary>
	/// Returns true if any listed cell is in PlaneGrid.roadblocks; an empty array returns false.
	/// </summary>
	private bool HasRoadBlock(int[] arr) {
		int len = arr.Length;
		for (int i = 0; i < len; i++) {
			if (PlaneGrid.roadblocks.Contains(arr[i])) {
				return true;
			}
		}
		return false;
	}
	
	private void ReadyMove() {
		Vector3[] path = {_transform.position,targetPosition};
		ReadyMove(path);
	}
	
	/// <summary>
	/// 传入建议路径
	/// </summary>
	public void ReadyMove(Vector3[] path) {
		// Replaces this hero's path under pathname and resets progress to 0. Paths with more than
		// two points start MoveCheckLine, which switches to a straight path once the line is
		// clear.
		StopCoroutine("MoveCheckLine");
		MyPath.AddPath_Hero(pathname, path);
		pathLength = MyPath.MyPathLength(path);
		curPerc = 0;
		distance = 0;
		seg = 0;
		preSeg = 0;
		if (path.Length > 2) {
			StartCoroutine("MoveCheckLine");
		}
		// While approaching for an attack, the hero faces the victim; otherwise it faces along the
		// first segment.
		if (stateMachine.CurrentState() == MoveBeforeAttackState.Instance) {
			SetLocalScale(victimPosition.x > _transform.position.x);
		} else {
			SetLocalScale(path[0].x < path[1].x);
		}
		PlayWalk();
	}
	
	/// <summary>
	/// Facing is done with Spine's FlipX, not with the transform's scale.
	/// </summary>
	protected void SetLocalScale(bool _isMirror) {
		isMirroring = _isMirror;
		
		skeletonAnimation.skeleton.FlipX = _isMirror;
	}
	#endregion
	
	/// <summary>
	/// Every 0.6 s, tries the straight line again and stops once the hero is idle. The straight
	/// path it switches to has two points, so it does not start this routine again.
	/// </summary>
	private IEnumerator MoveCheckLine() {
		while (true) {
			yield return new WaitForSeconds (0.6f);
			if (stateMachine.CurrentState() == HeroIdleState.Instance) {
				yield break;
			}
			int[] lineGrids = LineGrids();
			if (!HasRoadBlock(lineGrids)) {
				ReadyMove();
				yield break;
			}
		}
	}
	
	/// <summary>
	/// When any skill animation completes, the hero returns to idle. This relies on the track
	/// entry's string form containing the animation name.
	/// </summary>
	private void CompleteAnimCallback(Spine.AnimationState state, int trackIndex, int loopCount) {
		if (state.GetCurrent(trackIndex).ToString().Contains("skill")) {
			stateMachine.ChangeState(HeroIdleState.Instance);
		}
	}
	/// <summary>
	/// Resets bones and slots to the setup pose whenever an animation starts, so values left by the
	/// previous animation do not carry over.
	/// </summary>
	private void StartAnimCallback(Spine.AnimationState state, int trackIndex) {
		skeletonAnimation.skeleton.SetBonesToSetupPose();
		skeletonAnimation.skeleton.SetSlotsToSetupPose();
	}
	
	private void EndAnimCallback(Spine.AnimationState state, int trackIndex) {
	}
	/// <summary>
	/// Empty virtual hook for Spine animation events, subscribed in OnEnable.
	/// </summary>
	public virtual void Event(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		
	}
	
	#region attack
	protected virtual void Attack() {
		
	}
	
	/// <summary>
	/// fireDuration is read again on every loop, so a change takes effect at the next wait. Attacks
	/// start only from idle or auto-back, not while moving or already attacking.
	/// </summary>
	private IEnumerator Attack_Routine () {
		while (true) {
			yield return new WaitForSeconds (fireDuration);
			
			if (Global.isHeroCanAttack == false) {
				continue;
			}
			if (stateMachine.CurrentState() == HeroIdleState.Instance || stateMachine.CurrentState() == AutoBackState.Instance) {
				Attack();
			}
		}
	}
	
	/// <summary>
	/// Colliders sit on a child of each monster, so the parent is inspected. Dead and isShiFa
	/// monsters are skipped, and a monster with several colliders in range can appear more than
	/// once.
	/// </summary>
	protected List<MonsterOneSpawnCount> ProbeMonster() {
		GameObject e = null;
		
		List<MonsterOneSpawnCount> list = new List<MonsterOneSpawnCount>();
		Collider[] hitColliders = Physics.OverlapSphere(firePoint,attackRange,Global.attackMonsterLayer);
		foreach (Collider c in hitColliders) {
			if (c.transform.parent == null) {
				continue;
			}
			e = c.transform.parent.gameObject;
			if (!e.activeInHierarchy) {
				continue;
			}
			
			MonsterOneSpawnCount mosc = new MonsterOneSpawnCount();
			mosc.mo = e.GetComponent<MonsterOne>();
			mosc.spawnCount = mosc.mo.spawnCount;
			
			if (mosc.mo.isDie) {
				continue;
			}
			if (mosc.mo.isShiFa) {
				continue;
			}
			list.Add(mosc);
		}
		
		return list;
	}
	
	/// <summary>
	/// Same filtering as the no-argument version, but with a caller-given centre and radius;
	/// RangeDamage uses it.
	/// </summary>
	protected List<MonsterOneSpawnCount> ProbeMonster(Vector3 center, float range) {
		GameObject e = null;
		
		List<MonsterOneSpawnCount> list = new List<MonsterOneSpawnCount>();
		Collider[] hitColliders = Physics.OverlapSphere(center,range,Global.attackMonsterLayer);
		foreach (Collider c in hitColliders) {
			if (c.transform.parent == null) {
				continue;
			}
			e = c.transform.parent.gameObject;
			if (!e.activeInHierarchy) {
				continue;
			}
			
			MonsterOneSpawnCount mosc = new MonsterOneSpawnCount();
			mosc.mo = e.GetComponent<MonsterOne>();
			mosc.spawnCount = mosc.mo.spawnCount;
			
			if (mosc.mo.isDie) {
				continue;
			}
			if (mosc.mo.isShiFa) {
				continue;
			}
			list.Add(mosc);
		}
		
		return list;
	}
	
	/// <summary>
	/// Compares the 2D squared distance from this hero to each monster's predicted position,
	/// nearest first. The table must hold "skill" + skillID, or the cast fails.
	/// </summary>
	protected int CompareByDistanceFromSelf (MonsterOneSpawnCount mosc1,MonsterOneSpawnCount mosc2) {
		var animDuration = (float)animationDurations["skill" + skillID] * hitPointPer + nextPositionPer;
		var nextPos1 = mosc1.mo.GetNextPosition(animDuration);
		var nextPos2 = mosc2.mo.GetNextPosition(animDuration);
		
		Vector2 p1 = new Vector2(nextPos1.x,nextPos1.y);
		Vector2 p2 = new Vector2(nextPos2.x,nextPos2.y);
		Vector2 pSelf = new Vector2(this._transform.position.x,this._transform.position.y);
		
		float d1 = (p1 - pSelf).sqrMagnitude;
		float d2 = (p2 - pSelf).sqrMagnitude;
		
		return d1.CompareTo(d2);
	}
	
	/// <summary>
	/// Sorts by path left to walk: a pathLength of 10 at curPerc 0.7 leaves 3, so monsters closest
	/// to their end come first.
	/// </summary>
	protected int CompareByDistanceFromEnd (MonsterOneSpawnCount mosc1,MonsterOneSpawnCount mosc2) {
		var d1 = mosc1.mo.pathLength * (1 - mosc1.mo.curPerc);
		var d2 = mosc2.mo.pathLength * (1 - mosc2.mo.curPerc);
		return d1.CompareTo(d2);
	}
	#endregion
	
	#region play animation
	/// <summary>
	/// Idle is set only when it is not already playing, so a running idle does not restart. The
	/// time scale is reset because skill animations may have used another scale.
	/// </summary>
	public void PlayIdle() {		
		if (isFootStep == false && MySoundManager.IsOrgAudio(walkAC)) {
			PI.PoolManager.Despawn(walkAC.audio.gameObject);
			walkAC = null;
		}
		if (skeletonAnimation.state.GetCurrent(0).Animation.name != "idle") {
			skeletonAnimation.state.SetAnimation(0, "idle", true);
		}
		skeletonAnimation.state.GetCurrent(0).timeScale = 1f;
	}
	
	/// <summary>
	/// Restarts the walk sound routine so that only one copy runs.
	/// </summary>
	protected void PlayWalk() {
		skeletonAnimation.state.SetAnimation(0, "run", true).timeScale = walkTimeScale;
		if (isFootStep == true) {
			walkAnimationLength = skeletonAnimation.state.GetCurrent(0).Animation.duration;
		}
		
		StopCoroutine("WalkSound_Routine");
		StartCoroutine("WalkSound_Routine");
	}
	
	/// <summary>
	/// Footsteps wait (animation length / walkTimeScale - 2 * step length) / 2: with 1.0 s, 1 and
	/// 0.374 that is 0.126 s. Id 8 starts at -0.4, which shortens each later wait. The loop plays
	/// the clip again only while IsMoving is true and keeps running until PlayWalk restarts it.
	/// </summary>
	private IEnumerator WalkSound_Routine() {
		float interval = id == 8 ? -0.4f : 0;
		if (isFootStep == true) {
			stepWalkSoundLength = id == 7 ? 0.6f : 0.374f;
			interval = walkAnimationLength / walkTimeScale - stepWalkSoundLength * 2;
			interval = interval / 2;
		}
		yield return new WaitForSeconds (interval);
		
		float volume = isFootStep ? 0.5f : 0.2f;
		volume = (id == 7) ? 1f : volume;
		walkAC = MySoundManager.instance.PlaySound2(AllSound.GetAudioClip(strWalkSound),volume);
		if(walkAC == null) {
			yield break;
		}
		walkSoundLength = walkAC.audio.clip.length;
		while (true) {
			yield return new WaitForSeconds (walkSoundLength + interval);
			if (Global.isEnd) {
				continue;
			}
			if (IsMoving()) {
				walkAC = MySoundManager.instance.PlaySound2(AllSound.GetAudioClip(strWalkSound),volume);
			}
		}
	}
	
	private void PauseAnim() {
		ChangeTimeScale(0);
	}
	
	private void ResumeAnim() {
		skeletonAnimation.state.TimeScale = lastTimeScale;
	}
	
	/// <summary>
	/// Saves the old scale only when it changes, so pausing twice does not overwrite the saved
	/// value with 0.
	/// </summary>
	private void ChangeTimeScale(float timeScale) {
		if (skeletonAnimation.state.TimeScale != timeScale) {
			lastTimeScale = skeletonAnimation.state.TimeScale;
			skeletonAnimation.state.TimeScale = timeScale;
		}
	}
	#endregion
	
	#region state
	/// <summary>
	/// Aims at a point attackOffset to the hero's side of the victim's predicted position and 0.08
	/// below it. With the hero at x 2 and the victim predicted at x 1, the target is x 1.3. A
	/// target beyond reach, in a listed cell of those maps, or out of bounds leaves the state
	/// unchanged; on map 3 the hero goes idle instead.
	/// </summary>
	protected void MoveBeforeAttack() {
		var animDuration = (float)animationDurations["skill" + skillID] * hitPointPer + nextPositionPer;
		var nextPos = victim.mo.GetNextPosition(animDuration);
		var offset = attackOffset;
		var x = this._transform.position.x > nextPos.x ? offset : -offset;
		var nextPosOffset = new Vector3(x,-0.08f,0);
		var targetPos = nextPos + nextPosOffset;
		
		var pSelf = new Vector2(transform.position.x,transform.position.y);
		var pTarget = new Vector2(targetPos.x,targetPos.y);
		
		if ((pSelf - pTarget).sqrMagnitude > this.maxAttackDistanceSquared) {
			return;
		}
		
		if (SelectLevel.li.mapID == 3) {//挖到那个不能走的位置不移动
			int curIndex = PlaneGrid.AtWhichIndex(targetPos);
			if(curIndex == 27 || curIndex == 29 || curIndex == 0){
				stateMachine.ChangeState(HeroIdleState.Instance);  
				return;
			}
		}
		
		if (SelectLevel.li.mapID == 37) {//挖到那个不能走的位置不移动
			int curIndex = PlaneGrid.AtWhichIndex(targetPos);
			if(curIndex == 26 || curIndex == 28 || curIndex == 29 || curIndex == 31 || curIndex == 0){
				return;
			}
		}
		
		if (IsOutBound(targetPos)) {
			return;
		}
		
		stateMachine.ChangeState(MoveBeforeAttackState.Instance);
		Vector3[] path = {this._transform.position,targetPos};
		ReadyMove(path);
	}
	
	protected void ImmediateAttack() {
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}
	
	/// <summary>
	/// An empty probe returns false before the victim lists are cleared, so earlier entries stay.
	/// The first live monster in sorted order becomes victim.
	/// </summary>
	protected bool ProbeAndConfirm (bool isFromSelf) {
		List<MonsterOneSpawnCount> list = new List<MonsterOneSpawnCount>();
		
		list = ProbeMonster();
		
		if (isFromSelf) {
			list.Sort(new Comparison<MonsterOneSpawnCount>(CompareByDistanceFromSelf));
		} else {
			list.Sort(new Comparison<MonsterOneSpawnCount>(CompareByDistanceFromEnd));
		}
		
		if (list.Count == 0) {
			return false;
		}
		
		victimPositions.Clear();
		victims.Clear();
		victim = null;
		foreach (MonsterOneSpawnCount mosc in list) {
			if (StaticFunctions.IsALive(mosc)) {
				var animDuration = (float)animationDurations["skill" + skillID] * hitPointPer + nextPositionPer;
				var nextPos = mosc.mo.GetNextPosition(animDuration);
				
				if (victim == null) {
					victimPosition = nextPos;
					victim = mosc;
				}
				
				victimPositions.Add(nextPos);
				victims.Add(mosc);
			}
		}
		
		if (victim != null) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Destroys the effect after aliveTime seconds. Returns null if the asset is missing or is not
	/// a GameObject.
	/// </summary>
	protected GameObject CreateEffect(string effectName,Vector3 vec,Vector3 rot,float aliveTime) {
		GameObject effect = BaseAsset.Instantiate_mainAsset(effectName) as GameObject;
		if (effect != null) {
			effect.transform.position = vec;
			effect.transform.eulerAngles = rot;	
			Destroy(effect,aliveTime);
		}
		return effect;
	}
	
	/// <summary>
	/// No timed destroy, so the caller owns the effect's lifetime.
	/// </summary>
	protected GameObject CreateEffect(string effectName,Vector3 vec,Vector3 rot = default(Vector3)) {
		GameObject effect = BaseAsset.Instantiate_mainAsset(effectName) as GameObject;
		if (effect != null) {
			effect.transform.position = vec;
			effect.transform.eulerAngles = rot;	
		}
		return effect;
	}
	
	/// <summary>
	/// Without isRangeDamage the list stays empty and nothing is hit. The damageDelay wait runs
	/// once per monster, so hits are staggered: three monsters with 0.1 are hit 0.1, 0.2 and 0.3 s
	/// after the probe. Liveness is checked again after each wait.
	/// </summary>
	public IEnumerator RangeDamage(DamageParameter dp) {
		yield return new WaitForSeconds(dp.delay);
		
		List <MonsterOneSpawnCount> list = new List<MonsterOneSpawnCount>();
		if (dp.isRangeDamage) {
			list = ProbeMonster(dp.center,dp.range);
		}
		
		foreach (MonsterOneSpawnCount mosc in list) {
			// A sector keeps only monsters strictly on the dir side of the centre's x.
			if (dp.isSectorRange) {
				switch (dp.dir) {
				case Dir.left:
					if (mosc.mo._transform.position.x >= dp.center.x) {
						continue;
					}
					break;
				case Dir.right:
					if (mosc.mo._transform.position.x <= dp.center.x) {
						continue;
					}
					break;
				default:
					break;
				}
			}
			
			if (dp.sp != null) {
				StartCoroutine(Spark(dp.sp,mosc));
			}
			
			yield return new WaitForSeconds (dp.damageDelay);
			
			if (StaticFunctions.IsALive(mosc)) {
				mosc.mo.ApplyDamage(dp.damageValue,dp.damageType,dp.dieStyle);
				if (dp.isSpeedDown) {
					mosc.mo.ChangeSpeed_Ex(dp.speedDownWaitTime,dp.speedDownPer,dp.speedDownTime);
				}
				if (dp.isDizziness) {
					mosc.mo.Dizziness(dp.dizzinessTime);
				}
				if (dp.isSunder) {
					mosc.mo.Sunder(dp.sunderTime);
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns sp.count effects at the monster's position plus sp.offset and optional jitter, with
	/// waits of interval ± 0.1 s between them. Once the monster is dead, attached sparks stop;
	/// unattached sparks fall back to victimPosition without sp.offset.
	/// </summary>
	protected IEnumerator Spark(SparkParameter sp,MonsterOneSpawnCount mosc) {
		Vector2 offset = Vector2.zero;
		for (int i = 0; i < sp.count; i++) {
			if (StaticFunctions.IsALive(mosc)) {
				if (sp.isRandomPosition) {
					offset = UnityEngine.Random.insideUnitCircle * sp.randomRange;
				}
				GameObject go = (GameObject)BaseAsset.Instantiate_mainAsset(sp.effectName);
				go.transform.position = mosc.mo._transform.position + sp.offset + new Vector3(offset.x,offset.y,0);
				if (sp.isChild) {
					go.transform.parent = mosc.mo._transform;
				}
				if (sp.isRotate) {
					go.transform.Rotate(new Vector3(0,180,0));
				}
				Destroy(go,sp.aliveTime);
			} else {
				if (sp.isChild) {
					yield break;
				}
				if (sp.isRandomPosition) {
					offset = UnityEngine.Random.insideUnitCircle * sp.randomRange;
				}
				GameObject go = (GameObject)BaseAsset.Instantiate_mainAsset(sp.effectName);
				go.transform.position = victimPosition +  new Vector3(offset.x,offset.y,0);
				if (sp.isRotate) {
					go.transform.Rotate(new Vector3(0,180,0));
				}
				Destroy(go,sp.aliveTime);
			}
			yield return new WaitForSeconds (UnityEngine.Random.Range(sp.interval - 0.1f,sp.interval + 0.1f));
		}
	}
	#endregion
	
	/// <summary>
	/// The last child visited becomes the shadow, so the hero needs at least one child. Stars not
	/// listed keep the defaults.
	/// </summary>
	private void SetShadowTransform() {
		foreach (Transform child in _transform) {
			shadow = child.gameObject;
		}
		shadow.transform.parent = _transform;
		
		Vector3 v = Vector3.one;
		Vector3 v2 = new Vector3(0,0.1f,0.23f);
		if (id == 2) {
			switch (star) {
			case 1:
				v = new Vector3(1f,1,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 2:
				v = new Vector3(1.2f,1.4f,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 3:
				v = new Vector3(1.3f,1.7f,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 4:
				v = new Vector3(1.5f,2f,1);
				v2 = new Vector3(0,0.017f,0);
				break;
			case 5:
				v = new Vector3(1.5f,2f,1);
				v2 = new Vector3(0,0.04f,0);
				break;
			}
		} else if (id == 4) {
			switch (star) {
			case 1:
				v = new Vector3(0.9f,1f,1);
				v2 = new Vector3(0,0.005f,0);
				break;
			case 2:
				v = new Vector3(1.2f,1.55f,1);
				v2 = new Vector3(0,-0.02f,0);
				break;
			case 3:
				v = new Vector3(1.4f,1.7f,1);
				v2 = new Vector3(0,-0.005f,0);
				break;
			case 4:
				v = new Vector3(1.3f,1.6f,1);
				v2 = new Vector3(0,0.01f,0);
				break;
			case 5:
				v = new Vector3(1.5f,2f,1);
				v2 = new Vector3(0,0f,0);
				break;
			}
		} else if (id == 3) {
			switch (star) {
			case 1:
				v = new Vector3(1,1,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 2:
				v = new Vector3(1,1.2f,1);
				v2 = new Vector3(0,0.01f,0);
				break;
			case 3:
				v = new Vector3(1.1f,1.45f,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 4:
				v = new Vector3(1.2f,1.5f,1);
				v2 = new Vector3(0,0.02f,0);
				break;
			case 5:
				v = new Vector3(1.3f,1.7f,1);
				v2 = new Vector3(0,0.01f,0);
				break;
			}
		} else {
			v = new Vector3(1,1,1);
			v2 = new Vector3(0,-0.012f,0);
		}
		
		// This overrides every branch's z: 0 for id 10 and 0.1 for all other ids.
		v2.z = id == 10 ? 0 : 0.1f;
		
		shadow.transform.localScale = v;
		shadow.transform.localPosition = v2;
	}
	
	#region Run Smoke
	/// <summary>
	/// Smoke starts flagged as shown at its prefab scale.
	/// </summary>
	protected void CreateRunSmoke() {
		objRunSmoke = BaseAsset.Instantiate_mainAsset("Effects/Run_smoke") as GameObject;
		if (objRunSmoke != null) {
			objRunSmoke.transform.parent = this._transform;
			objRunSmoke.transform.localPosition = Vector3.zero;
			isRunSmoking = true;
		}
	}
	
	/// <summary>
	/// Shows and hides the smoke by scaling it between one and zero, following IsMoving; nothing
	/// changes when the flag already matches.
	/// </summary>
	protected void ShowRunSmoke() {
		if (isRunSmoking && IsMoving()) {
			return;
		}
		if (!isRunSmoking && IsMoving()) {
			objRunSmoke.transform.localScale = Vector3.one;
			isRunSmoking = true;
		}
		if (!IsMoving() && isRunSmoking) {
			objRunSmoke.transform.localScale = Vector3.zero;
			isRunSmoking = false;
		}
	}
	
	/// <summary>
	/// Mirroring is a 180-degree turn about y, applied only when the wanted facing differs from the
	/// current one.
	/// </summary>
	protected void SetRunSmokeLocalScale(bool isMirroring) {
		if (isMirroring && isRunSmokeMirroring) {
			return;
		}
		if (isMirroring && !isRunSmokeMirroring){
			objRunSmoke.transform.eulerAngles = new Vector3(0,180,0);
			isRunSmokeMirroring = true;
		}
		
		if (!isMirroring && isRunSmokeMirroring) {
			objRunSmoke.transform.eulerAngles = Vector3.zero;
			isRunSmokeMirroring = false;
		}
	}
	#endregion
	
	#region skill
	private bool IsSkill(string id_star,int _skillID) {
		int[] ii = dicSkill[id_star];
		for (int i = 0; i < ii.Length; i ++) {
			if (ii[i] == _skillID) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The array holds ascending cumulative thresholds. Skill results are rolled again while the
	/// cooldown runs or the previous pick was a skill, so the loop ends only on a non-skill or an
	/// allowed skill. With {0,0.5,0.8,1}, a value of 0.6 gives 2.
	/// </summary>
	protected int GenerateAttackID (float[] array) {
		string id_star = id.ToString() + "_" + star.ToString();
		
		int index = IndexOfRandom(array);
		while (IsSkill(id_star,index)) {
			if (Time.time >= nextSkillTime && isSkillPrev == false) {
				break;
			}
			index = IndexOfRandom(array);
		}
		
		if (IsSkill(id_star,index)) {
			nextSkillTime = Time.time + skillCoolTime;
			isSkillPrev = true;
		} else {
			isSkillPrev = false;
		}
		
		if (attackTimeScales.ContainsKey("skill" + index)) {
			attackTimeScale = (float)attackTimeScales["skill" + index];
		}
		return index;
	}
	
	/// <summary>
	/// Returns i + 1 for the bracket that value falls in; a value outside every bracket gives 1.
	/// </summary>
	private int IndexOfRandom(float[] array) {
		float value = UnityEngine.Random.value;
		for (int i = 0; i < array.Length - 1; i++) {
			if (value >= array[i] && value < array[i + 1]) {
				return (i + 1);
			}
		}
		return 1;
	}
	#endregion
	#region statemachine
	/// <summary>
	/// Auto-back walking is not counted, so walk sounds and smoke treat it as not moving.
	/// </summary>
	public bool IsMoving() {
		if (stateMachine.CurrentState() == DragMoveState.Instance || stateMachine.CurrentState() == MoveBeforeAttackState.Instance) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Plays "skill" + skillID once; CompleteAnimCallback returns the hero to idle when it ends.
	/// </summary>
	public virtual void EnterAttackMonsterState() {
		SetLocalScale(victimPosition.x > _transform.position.x);
		skeletonAnimation.state.SetAnimation(0, "skill" +  skillID, false).TimeScale = attackTimeScale;
	}
	
	public void EnterMoveBeforeAttackState() {
		
	}
	
	/// <summary>
	/// Checks the victim's current position, not its predicted one, against the reach.
	/// </summary>
	private bool IsEffectiveGoal () {
		if (!StaticFunctions.IsALive(victim)) {
			return false;
		}
		var pSelf = new Vector2(this._transform.position.x,this._transform.position.y);
		var pTarget = new Vector2(victim.mo._transform.position.x,victim.mo._transform.position.y);

		if ((pSelf - pTarget).sqrMagnitude > this.maxAttackDistanceSquared) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Advances by speed * deltaTime: with a speed of 0.7 and a path of 1.4, arrival takes 2 s. On
	/// arrival the hero attacks if the victim is still live and in reach, otherwise it goes idle.
	/// </summary>
	public void MoveBeforeAttackState_Update() {
		distance += speed * Time.deltaTime;
		curPerc = distance / pathLength;
		if (curPerc >= 1) {
			if (!IsEffectiveGoal()) {
				stateMachine.ChangeState(HeroIdleState.Instance);
				return;
			}
			stateMachine.ChangeState(AttackMonsterState.Instance);
			return;
		}
		seg = MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);
		
		if (preSeg != seg) {
			ChangeDir(seg);
			preSeg = seg;
		}
	}
	
	public virtual void EnterMoveBeforeEggState() {}
	
	public virtual void MoveBeforeEggState_Update() {}
	
	public virtual void EnterEggState () {}
	
	/// <summary>
	/// Gives 1.5 s of grace before auto-back may begin.
	/// </summary>
	public virtual void EnterHeroIdleState() {
		autoBackTime = Time.time + 1.5f;
	}
	/// <summary>
	/// Walks home only when a home is set and lies more than about 0.32 units away (squared 0.1). A
	/// rejected path is retried every frame.
	/// </summary>
	public virtual void HeroIdleState_Update () {
		if (Time.time >= autoBackTime && !StaticFunctions.isReplaying) {
			if (autoBackPosition == Vector3.zero) {
				return;
			}
			var pSelf = new Vector2(this._transform.position.x,this._transform.position.y);
			var pTarget = new Vector2(autoBackPosition.x,autoBackPosition.y);
			if ((pSelf - pTarget).sqrMagnitude < 0.1f) {
				return;
			}
			if (SetTartPos(autoBackPosition)) {
				stateMachine.ChangeState(AutoBackState.Instance);
			}
		}
	}
	public virtual void ExitHeroIdleState () {
		autoBackTime = 0;
	}
	
	/// <summary>
	/// Goes idle when the end of the path is reached; ExitDragMoveState then records the spot.
	/// </summary>
	public virtual void DragMoveState_Update () {
		distance += speed * Time.deltaTime;
		curPerc = distance / pathLength;
		if (curPerc >= 1) {
			stateMachine.ChangeState(HeroIdleState.Instance);
			return;
		}
		seg = MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);
		
		if (preSeg != seg) {
			ChangeDir(seg);
			preSeg = seg;
		}
	}
	
	/// <summary>
	/// Runs on every exit from a drag move, including an interrupted one, and makes that spot the
	/// auto-back home.
	/// </summary>
	public virtual void ExitDragMoveState() {
		autoBackPosition = _transform.position;
	}
	
	/// <summary>
	/// Same stepping as the drag move; because IsMoving excludes this state, no walk sound plays
	/// after the first.
	/// </summary>
	public virtual void AutoBackState_Update () {
		distance += speed * Time.deltaTime;
		curPerc = distance / pathLength;
		if (curPerc >= 1) {
			stateMachine.ChangeState(HeroIdleState.Instance);
			return;
		}
		seg = MyPath.MyPutOnPath(this.gameObject, pathname, curPerc);
		
		if (preSeg != seg) {
			ChangeDir(seg);
			preSeg = seg;
		}
	}
	#endregion
	
	/// <summary>
	/// Logs the four attack tuning values to the console.
	/// </summary>
	public void PrintOffset() {
		MonoBehaviour.print("attackOffset:" + this.attackOffset);
		MonoBehaviour.print("hitPointPer:" + this.hitPointPer);
		MonoBehaviour.print("maxAttackDistanceSquared:" + this.maxAttackDistanceSquared);
		MonoBehaviour.print("nextPositionPer:" + nextPositionPer);
	}
}
