/*
 * Drives a screen whose step layout is turned by scrubbing the anim_Move animation with horizontal
 * drags, with goblin sprites that open other planes when tapped. Awake hides the main camera and
 * disables touch. When the level0 guide flag is set, it chains two texture downloads into
 * LoadAssetOverFunction, which restores the camera and touch once the main material has a texture.
 * While touch is enabled, a press that starts on a goblin is tracked: a short release is a tap,
 * and a longer drag plays the animation toward the next node in the drag's direction. With touch
 * off, MoveToNode follows that playback and StepLocate snaps it to the node and turns touch back
 * on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StepPlane : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; UpdateMusicVolume does nothing while it is null.
    /// </summary>
    public static StepPlane self;

    public GameObject challengePrefabObj;
    public AudioSource animEndSou, clickBattleSou, clickChallengeSou, moveStepSou;

    public Material mat;
    public Material planeMainMat;
    public PackedSprite[] goblinPsArr, stepPsArr, pvpEffectPsArr;
    public Animation moveStepAnim;

    public Material stepPlaneBgMat;

    /// <summary>
    /// Normalized time per pixel of horizontal drag, so 100 pixels changes the time by 0.04.
    /// </summary>
    private const float MOVE_SPEED = 0.0004f;
    private const string ANIM_NAME = "anim_Move";
    private const float QUICK_MOVE_TIME = 0.2f;
    /// <summary>
    /// SetTargetNode searches nodes between -2 and 2, spaced by NODE_STEP.
    /// </summary>
    private const float MAX_NORMALIZED_RANGE = 2f;
    /// <summary>
    /// A snapped time at or beyond plus or minus 0.9 is reset to 0.
    /// </summary>
    private const float RESTART_OFFSET = 0.9f;
    /// <summary>
    /// Pointer travel under 15 pixels between press and release counts as a tap.
    /// </summary>
    private const float CHECK_RANGE = 15f;
    /// <summary>
    /// How close playback must come to the target node before it is snapped.
    /// </summary>
    private const float LOCATE_TIME_OFFSET = 0.013f;
    private const float NODE_STEP = 0.333334f;

    /// <summary>
    /// True once a press lands on a goblin; only then are the drag and the release handled.
    /// </summary>
    private bool startButton;
    public Vector3 startPos;
    /// <summary>
    /// Playback speed sign, 1 to raise normalized time and -1 to lower it; 0 until the first
    /// SetTargetNode.
    /// </summary>
    private int moveDir;
    public float animNormalizedTime;
    private float lastX;
    public float targetNormalizedNode;

    /// <summary>
    /// Keeps MoveToNode from starting a second StepLocate while one is running.
    /// </summary>
    private bool isLocating;

    const string COLOR_NAME = "_ColorAdd";

    /// <summary>
    /// When set, only releases are handled, as taps on a goblin; drags and node movement are
    /// skipped.
    /// </summary>
    public bool isLimitDrag;

    void Awake() {
        Data.whichStep = SCENE.main;
        self = this;
        NumControlText.InitSceneObj();

        // The mask is saved and zeroed, so the main camera draws nothing until
        // LoadAssetOverFunction restores it.
        StaticFunctions.mainCameraLayer = Camera.mainCamera.cullingMask;
        Camera.mainCamera.cullingMask = 0;

        PlaneManager.SetTouch(self, false);

        // Without the level0 guide state, Awake returns here and no download starts, so the mask
        // stays zero and touch stays off.
        if (GuideManager.dicGuideState["level0"]) {
            audio.Play();
        }
        else {
            return;
        }
        // The first download fills mat, then LoadAssetOver requests StepPlaneBg, whose callback
        // starts LoadAssetOverFunction.
        PlaneHandle.DownLoadSmAsset("StepPlane", LoadAssetOver);
    }

    void LoadAssetOver(object callbackAsset) {
        if (Data.slStep != 0) {
            LevelPlane.self.ShowLevelButtons_FirstTime(Data.slStep);
        }

        mat.mainTexture = callbackAsset as Texture;
        PlaneHandle.DownLoadSmAsset("StepPlaneBg", LoadStepPlaneBg);
    }

    void LoadStepPlaneBg(object callbackAsset) {
        stepPlaneBgMat.mainTexture = callbackAsset as Texture;
        StartCoroutine(LoadAssetOverFunction());
    }

    IEnumerator LoadAssetOverFunction() {
        PlaneHandle.LoadTexAssetWithMat(planeMainMat, null);

        // Plays anim_Move for a single frame, then stops it.
        moveStepAnim.Play();
        yield return null;
        moveStepAnim.Stop();

        // Waits until planeMainMat has a texture before showing the camera again.
        while (true) {
            if (planeMainMat.mainTexture != null) {
                break;
            }
            yield return null;
        }
        Camera.mainCamera.cullingMask = StaticFunctions.mainCameraLayer;

        // If the announcement is active, touch stays off until its coroutine finishes.
        if (Announcement.self.gameObject.activeInHierarchy) {
            yield return StartCoroutine(Announcement.SetAnnouncement());
        }
        PlaneManager.SetTouch(self, true);
    }

    IEnumerator Start() {
        UpdateMusicVolume();
        foreach (var goblinPs in goblinPsArr) {
            goblinPs.PlayAnim("Idle");
        }

        yield return null;
        // Runs one frame after Start begins.
        RolePlane.UpdateBaseInfo();
    }

    void Update() {
        if (mat.mainTexture != null) {
            SetColor();
        }

        if (isLimitDrag) {
            if (Input.GetButtonUp("Fire1")) {
                TouchEvent(false);
            }
            return;
        }

        if (PlaneManager.isCanTouch) {
            TouchCheck();
        }
        else {
            MoveToNode();
        }
    }

    void SetColor() {
        for (int i = 0; i < stepPsArr.Length; i++) {
            // Pairs by index, so goblinPsArr must be at least as long as stepPsArr.
            goblinPsArr[i].renderer.material.SetColor(COLOR_NAME, stepPsArr[i].renderer.material.GetColor(COLOR_NAME));
        }
    }

    private void TouchCheck() {
        if (Input.GetButtonDown("Fire1")) {
            TouchEvent(true);
            startPos = Input.mousePosition;
            lastX = startPos.x;
        }
        if (startButton) {
            if (Input.GetButtonUp("Fire1")) {
                // A release disables touch; StepLocate or ChallangeGoblinEvent turn it back on.
                PlaneManager.SetTouch(self, false);
                if ((Input.mousePosition - startPos).magnitude < CHECK_RANGE) {
                    TouchEvent(false);
                }
                else {
                    if (PlayerPrefs.GetInt("isSoundOff") == 0) {
                    }
                    // For a drag, picks the next node in the drag's direction and plays toward it;
                    // from the next frame, MoveToNode follows the playback because touch is off.
                    SetTargetNode();
                    MoveAnimPlay();
                }
                startButton = false;
            }
            if (Input.GetButton("Fire1")) {
                moveStepAnim.Stop();
                // Dragging right lowers the time, so 50 pixels subtracts 0.02. Playing and then
                // stopping on the next frame shows the pose at the new time.
                float dis = Input.mousePosition.x - lastX;
                animNormalizedTime -= dis * MOVE_SPEED;
                MoveAnimPlay();
                SetLight();
                lastX = Input.mousePosition.x;
            }
        }
    }

    void TouchEvent(bool isTouchDown) {
        Camera tempCamera = Camera.main;
        var mouseRay = tempCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Only the three goblin names react: a press marks the gesture and a release runs
        // GoblinEvent.
        if (Physics.Raycast(mouseRay, out hit)) {

            switch (hit.transform.name) {
                case "tex_BattleGoblin":
                case "tex_ChallengeGoblin":
                case "tex_PvpGoblin":
                    if (isTouchDown == true) {
                        startButton = true;
                    }
                    else {
                        GoblinEvent(hit.transform);
                    }
                    break;
            }
        }
    }

    void GoblinEvent(Transform goblinTra) {
        // Challenge and Pvp goblins need an unlocked plane; the Battle goblin is always allowed,
        // and a locked goblin does nothing.
        bool canClick = true;
        switch (goblinTra.name) {
            case "tex_ChallengeGoblin":
                canClick = RolePlane.IsUnlockPlane(RolePlane.PlaneId.CHALLENGE_PLANE); 
                break;
            case "tex_PvpGoblin":
                canClick = RolePlane.IsUnlockPlane(RolePlane.PlaneId.PVP_PLANE);
                break;
        }

        if (canClick) {
            moveStepAnim.Stop();
            goblinTra.GetComponent<PackedSprite>().PlayAnim("Go");
            switch (goblinTra.name) {
                case "tex_BattleGoblin":
                    // While LevelPlane is loading or moving, the tap ends after the Go animation
                    // starts.
                    if (LevelPlane.self.isLoadResource || LevelPlane.self.isMoving) {
                        return;
                    }
                    StartCoroutine(BattleGoblinEvent());
                    break;
                case "tex_ChallengeGoblin":
                    StartCoroutine(ChallangeGoblinEvent());
                    break;
                case "tex_PvpGoblin":
                    // The Pvp goblin returns to Idle at once and runs the same routine as the
                    // Challenge goblin.
                    goblinTra.GetComponent<PackedSprite>().PlayAnim("Idle");
                    StartCoroutine(ChallangeGoblinEvent());
                    break;
            }
        }
    }

    IEnumerator BattleGoblinEvent() {
        if (PlayerPrefs.GetInt("isSoundOff") == 0) {
            clickBattleSou.Play();
        }

        yield return new WaitForSeconds(1.5f);
        LevelPlane.self.ShowLevelButtons_FirstTime();
    }

    IEnumerator PvpGoblinEvent() {
        yield return new WaitForSeconds(.8f);
        foreach (var pvpEffectPs in pvpEffectPsArr) {
            pvpEffectPs.PlayAnim(0);
        }
    }

    IEnumerator ChallangeGoblinEvent() {
        if (PlayerPrefs.GetInt("isSoundOff") == 0) {
            clickChallengeSou.Play();
        }

        yield return new WaitForSeconds(1f);

        // Touch is re-enabled half a second after the plane is created, and goblin 1 goes back to
        // Idle.
        PlaneHandle.InstantiatePlane(challengePrefabObj, false, null);

        yield return new WaitForSeconds(.5f);
        PlaneManager.SetTouch(self, true);
        goblinPsArr[1].PlayAnim("Idle");
    }

    public void SetTargetNode() {
        // A drag to the right gives -1; any other movement, including none, gives 1.
        moveDir = (Input.mousePosition.x - startPos.x > 0) ? -1 : 1;//往左轉
        if (moveDir == 1) {
            // Starting from -2, with the time at 0.1, the first node above it is about 0.3333. If
            // no node qualifies, the previous target is kept.
            for (float node = -MAX_NORMALIZED_RANGE; node < MAX_NORMALIZED_RANGE; node += NODE_STEP) {
                if (node > animNormalizedTime) {
                    targetNormalizedNode = node;
                    break;
                }
            }
        }
        else {
            for (float node = MAX_NORMALIZED_RANGE; node > -MAX_NORMALIZED_RANGE; node -= NODE_STEP) {
                if (node < animNormalizedTime) {
                    targetNormalizedNode = node;
                    break;
                }
            }
        }
    }

    public void MoveAnimPlay() {
        // Starts playback at the current time, moving toward the target at speed plus or minus 1.
        moveStepAnim[ANIM_NAME].normalizedTime = animNormalizedTime;
        moveStepAnim[ANIM_NAME].speed = moveDir;
        moveStepAnim.Play();
    }

    private void MoveToNode() {
        if (isLocating) {
            return;
        }
        if (moveStepAnim.isPlaying) {
            SetLight();

            animNormalizedTime = moveStepAnim[ANIM_NAME].normalizedTime;
            // Moving up toward a node at about 0.6667, a time past 0.6537 snaps to that node; a
            // node at about 1 lies past 0.9, so the time resets to 0.
            if ((moveDir == 1 && animNormalizedTime > targetNormalizedNode - LOCATE_TIME_OFFSET) ||
                (moveDir == -1 && animNormalizedTime < targetNormalizedNode + LOCATE_TIME_OFFSET)) {

                if (animNormalizedTime >= RESTART_OFFSET || animNormalizedTime <= -RESTART_OFFSET) {
                    animNormalizedTime = 0;
                }
                else {
                    animNormalizedTime = targetNormalizedNode;
                }
                StartCoroutine(StepLocate());
            }
        }
    }

    IEnumerator StepLocate() {
        isLocating = true;
        // Holds the snapped pose for one frame at speed 0, then stops and re-enables touch.
        moveStepAnim[ANIM_NAME].normalizedTime = animNormalizedTime;
        moveStepAnim[ANIM_NAME].speed = 0;
        moveStepAnim.Play();

        yield return null;

        if (PlayerPrefs.GetInt("isSoundOff") == 0) {
        }
        moveStepAnim.Stop();

        PlaneManager.SetTouch(self, true);
        isLocating = false;
    }

    void SetLight() {
        foreach (var stepPs in stepPsArr) {
            // Assigns each sprite's color back through its Color property.
            stepPs.Color = stepPs.color;
        }
        foreach (var goblinPs in goblinPsArr) {
            goblinPs.Color = goblinPs.color;
        }
    }

    public static void UpdateMusicVolume() {
        if (self == null) {
            return;
        }
        // Volume is 1 unless isMusicOff is nonzero.
        self.audio.volume = (PlayerPrefs.GetInt("isMusicOff") == 0) ? 1 : 0;
    }
}
