/*
 * Runs in-game tutorial guidance: it fetches guide asset bundles, builds prefabs from Resources,
 * and paints them with each bundle's main texture to show an arrow or finger pointer, a sliding
 * message board with a character, a pulsing frame over a grid cell, and popup images. Show
 * routines poll in 0.1 s steps until their bundle is loaded, then display. At the end of a show
 * they set hasMessageBoard and tapAction and can freeze time. Update polls input: a raycast hit on
 * a registered object name fires that entry once, and a mouse release while a board is up restores
 * time and runs tapAction. Finger guidance also toggles the shared Global monster-pause and
 * tower-attack flags.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System.Collections.Generic;
using System;

public class Guide : MonoBehaviour {

    /// <summary>
    /// Downloads the Arrow, Goblin and TextMessage bundles one after another. The Arrow and
    /// TextMessage show routines wait on these through IsLoaded. Guide/Finger and Guide/Emo are not
    /// fetched here.
    /// </summary>
    protected virtual IEnumerator Start() {
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Arrow"));
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Goblin"));
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/TextMessage"));
    }

    #region IngameTutorial

    #region Initialize
    private RaycastHit hit;
    public Camera useCamera;

    /// <summary>
    /// Keys are names of the transforms hit by the tap raycast. Each entry is removed when it
    /// fires, so registrations are one-shot.
    /// </summary>
    public Dictionary<string, Action> touchEvents = new Dictionary<string, Action>();
    #endregion
    /// <summary>
    /// True while the frame is pulsing over a cell. While it stays true, ShowFrame does not move
    /// the frame to a new cell.
    /// </summary>
    protected bool frameShow = false;

    private void TouchCheck() {

        // With nothing registered, input is not read and no ray is cast.
        if (touchEvents.Count == 0) return;

        if (Input.GetButtonUp("Fire1")) {
            // Falls back to the main camera on the first tap and keeps it in the field for later
            // taps.
            useCamera = useCamera == null ? Camera.mainCamera : useCamera;
            Ray ray = useCamera.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit)) {
                string name = hit.transform.name;

                if (touchEvents.ContainsKey(name)) {
                    // The delegate is not called directly. Invoke looks up a method with the
                    // delegate's method name on this component and runs it 0.1 s later, so the
                    // entry only takes effect through a method of that name here.
                    Invoke(touchEvents[name].Method.Name, 0.1f);
                    touchEvents.Remove(name);
                }
            }
        }
    }

    protected virtual void Update() {
        TouchCheck();

        // Any release of button 0 dismisses the board, even a tap that TouchCheck handled in the
        // same frame. Time scale is restored before tapAction runs, so the callback sees normal
        // time.
        if (hasMessageBoard && Input.GetMouseButtonUp(0)) {
            hasMessageBoard = false;

            if (isTimeScale) {
                StaticFunctions.BackTimeScale();
                isTimeScale = false;
            }

            if (tapAction != null) {
                tapAction();
                tapAction = null;
            }
        }
    }

    protected GameObject objFrame = null;

    protected void InitFrame() {
        frameShow = false;
        // The pooled frame is parked at (0, 20, 0) until ShowFrame places it over a grid cell.
        objFrame = PI.PoolManager.Spawn("Tutorial_Frame", new Vector3(0, 20f, 0));
    }


    //object load to used
    protected void InitFinger() {
        // Start does not fetch Guide/Finger, so that bundle has to be loaded before this runs, or
        // bundle.mainAsset is read from a missing bundle. Setting sharedMaterial changes the
        // texture for every object sharing that material.
        objFinger = GameObject.Instantiate(Resources.Load("Guide/Finger", typeof(GameObject))) as GameObject;
        objFinger.transform.parent = UIButtonManager.ubm.transform;
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(AssetBundleManager.GetAssetUrl("Guide/Finger"));
        objFinger.renderer.sharedMaterial.mainTexture = bundle.mainAsset as Texture;
    }

    private void InitArrow() {
        // Called lazily by Arrow, FingerTap and FingerTap2 the first time they need the pointer.
        objArrow = GameObject.Instantiate(Resources.Load("Guide/Arrow", typeof(GameObject))) as GameObject;
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(AssetBundleManager.GetAssetUrl("Guide/Arrow"));
        objArrow.renderer.sharedMaterial.mainTexture = bundle.mainAsset as Texture;
    }

    public void UnloadArrow() {
        Destroy(objArrow);
        AssetBundleManager.Unload(AssetBundleManager.GetAssetUrl("Guide/Arrow"));
    }

    private void InitTextMessage() {
        objTextMessage = GameObject.Instantiate(Resources.Load("Guide/TextMessage", typeof(GameObject))) as GameObject;
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(AssetBundleManager.GetAssetUrl("Guide/TextMessage"));

        // Children are matched by name. Any of Board, Text or Mask that is absent leaves its field
        // null, and ShowTextMessageRoutine null-checks textMesh and trMask.
        foreach (Transform ch in objTextMessage.transform) {
            switch (ch.name) {
                case "Board":
                    animationBoard = ch.GetComponent<UnityEngine.Animation>();
                    ch.renderer.sharedMaterial.mainTexture = bundle.mainAsset as Texture;
                    break;
                case "Text":
                    textMesh = ch.GetComponent<TextMesh>();
                    break;
                case "Mask":
                    trMask = ch;
                    break;
            }
        }

        GameObject gobj = null;
        // The Emo character is optional and is attached only if its bundle is already loaded.
        // Otherwise saEmo stays null, and the Emo layout in ShowTextMessageRoutine cannot be used.
        if (AssetBundleManager.IsLoaded("Guide/Emo")) {
            gobj = BaseAsset.Instantiate_mainAsset("Guide/Emo") as GameObject;
            gobj.transform.parent = objTextMessage.transform;
            gobj.transform.localPosition = new Vector3(0, -0.53f, -0.2f);
            saEmo = gobj.GetComponent<SkeletonAnimation>();
        }

        // Goblin and Emo share one local position. ShowTextMessageRoutine picks between them by
        // flattening the other's x scale to zero.
        gobj = BaseAsset.Instantiate_mainAsset("Guide/Goblin") as GameObject;
        gobj.transform.parent = objTextMessage.transform;
        gobj.transform.localPosition = new Vector3(0, -0.53f, -0.2f);
        saGoblin = gobj.GetComponent<SkeletonAnimation>();
    }

    public void UnloadTextMessage() {
        HideTextMessage();

        // saGoblin is dereferenced without a check, so this expects InitTextMessage to have run.
        Destroy(saGoblin.gameObject);
        AssetBundleManager.Unload(AssetBundleManager.GetAssetUrl("Guide/Goblin"));

        if (saEmo != null) {
            Destroy(saEmo.gameObject);
            AssetBundleManager.Unload(AssetBundleManager.GetAssetUrl("Guide/Emo"));
        }

        AssetBundleManager.Unload(AssetBundleManager.GetAssetUrl("Guide/TextMessage"));

        Destroy(objTextMessage);
    }
    #endregion

    #region Action
    /// <summary>
    /// Waits for the Arrow bundle, then for dua seconds, so the caller can start this as a delayed
    /// coroutine. The arrow's children are deactivated in this mode; the FingerTap variants switch
    /// them back on.
    /// </summary>
    protected IEnumerator Arrow(Vector3 v, float dua, bool isUp) {
        while (!AssetBundleManager.IsLoaded("Guide/Arrow")) {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(dua);

        if (objArrow == null) {
            InitArrow();
        }

        if (isUp) {
            objArrow.GetComponent<PackedSprite>().PlayAnim("up");
        } else {
            objArrow.GetComponent<PackedSprite>().PlayAnim("down");
        }

        foreach (Transform tr in objArrow.transform) {
            tr.gameObject.SetActive(false);
        }

        // Moves the arrow 0.1 toward negative z from the target so it does not share the target's
        // depth.
        v.z -= 0.1f;
        objArrow.transform.position = v;
        // Bobs the arrow 0.2 up and back every 0.4 s, ping-ponging until a FingerTap variant stops
        // the tween.
        iTween.MoveTo(objArrow,
                        iTween.Hash("y", objArrow.transform.position.y + 0.2f,
                                   "time", 0.4f,
                                    "easetype", "linear",
                                    "LoopType", "pingPong",
                                    "islocal", true
                                    ));
        objArrow.transform.localScale = Vector3.one;
        isArrowing = true;
    }

    /// <summary>
    /// Same wait-then-show pattern as Arrow, but it stops the bob tween and plays the tap
    /// animation. With trCamera, v is a local position under that camera and gets no z nudge.
    /// </summary>
    protected IEnumerator FingerTap(Vector3 v, float dua = 0f, Transform trCamera = null) {
        while (!AssetBundleManager.IsLoaded("Guide/Arrow")) {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(dua);

        if (objArrow == null) {
            InitArrow();
        }

        foreach (Transform tr in objArrow.transform) {
            tr.gameObject.SetActive(true);
        }

        iTween.Stop(objArrow);
        objArrow.GetComponent<PackedSprite>().PlayAnim("fingertap");

        if (trCamera != null) {
            objArrow.transform.parent = trCamera;
            objArrow.transform.localPosition = v;
        }
        else {
            v.z -= 0.1f;
            objArrow.transform.position = v;
        }

        objArrow.transform.localScale = Vector3.one;
        isArrowing = true;
    }

    /// <summary>
    /// Differs from FingerTap in two ways. With trCamera, v is set as a world position before
    /// reparenting, so the pointer keeps that world spot. The whole hierarchy is also moved to the
    /// named layer, or to layer 0 when none is given.
    /// </summary>
    protected IEnumerator FingerTap2(Vector3 v, float dua, Transform trCamera = null, string layer = null) {
        while (!AssetBundleManager.IsLoaded("Guide/Arrow")) {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(dua);

        if (objArrow == null) {
            InitArrow();
        }

        foreach (Transform tr in objArrow.transform) {
            tr.gameObject.SetActive(true);
        }

        if (layer != null) {
            StaticFunctions.ChangeLayersRecursively(objArrow.transform, LayerMask.NameToLayer(layer));
        }
        else {
            StaticFunctions.ChangeLayersRecursively(objArrow.transform, 0);
        }

        iTween.Stop(objArrow);
        objArrow.GetComponent<PackedSprite>().PlayAnim("fingertap");

        if (trCamera != null) {
            objArrow.transform.position = v;
            objArrow.transform.parent = trCamera;
        }
        else {
            v.z -= 0.1f;
            objArrow.transform.position = v;
        }

        objArrow.transform.localScale = Vector3.one;
        isArrowing = true;
    }

    /// <summary>
    /// Visibility is switched by scale, not by activation, and isArrowing makes repeated Show or
    /// Hide calls no-ops.
    /// </summary>
    public void ShowArrow() {
        if (isArrowing || objArrow == null) return;

        objArrow.transform.localScale = Vector3.one;
        isArrowing = true;
    }

    public void HideArrow() {
        if (!isArrowing || objArrow == null) return;

        objArrow.transform.localScale = Vector3.zero;
        isArrowing = false;
    }
    #endregion

    #region MsgBoard
    private SkeletonAnimation saGoblin = null;
    private SkeletonAnimation saEmo = null;
    private UnityEngine.Animation animationBoard = null;
    private TextMesh textMesh = null;
    private Transform trMask = null;
    public bool hasMessageBoard = false;
    public bool isTimeScale = false;
    public System.Action tapAction;

    private GameObject objTextMessage = null;
    private GameObject objArrow = null;
    /// <summary>
    /// True while the arrow is at unit scale. Arrow and both FingerTap routines set it; HideArrow
    /// clears it.
    /// </summary>
    private bool isArrowing = false;

    protected Transform preTransform;
    private Vector3 orgPosition;

    /// <summary>
    /// Brings tr to a depth of camera z plus offsetZ while keeping x and y. For example, a camera
    /// at z = -10 with the default offset puts tr at z = -9. Only one transform is remembered, so a
    /// second call replaces the one that MoveToBack restores.
    /// </summary>
    protected void MoveToFront(Transform tr, float offsetZ = 1f) {
        orgPosition = tr.localPosition;
        Vector3 pos = tr.position;
        pos.z = Camera.main.transform.position.z + offsetZ;
        tr.position = pos;
        preTransform = tr;
    }

    protected void MoveToFront(Transform trCamera, Transform tr, float offsetZ = 1f) {
        orgPosition = tr.localPosition;
        Vector3 pos = tr.position;
        pos.z = trCamera.position.z + offsetZ;
        tr.position = pos;
        preTransform = tr;
    }

    /// <summary>
    /// Restores the saved local position. This returns tr to its old spot as long as its parent has
    /// not changed since MoveToFront.
    /// </summary>
    public void MoveToBack() {
        if (preTransform != null) {
            preTransform.localPosition = orgPosition;
        }
    }

    public void AddCollider(GameObject camera = null, float z = 2f) {
        StaticFunctions.AddCollider(camera, z);
    }

    public void RemoveCollider(GameObject camera = null) {
        StaticFunctions.RemoveCollider(camera);
    }
    #endregion

    #region PublicMethod
    //1, IngameTutorial
    public GameObject objFinger;
    public Vector3 vecFingerStart;
    /// <summary>
    /// Generation counter for the Vector3 FingerDrag. Each start and each NoFinger call bump it,
    /// and a running loop exits once its id no longer matches.
    /// </summary>
    private int fingerDragId = 0;

    /// <summary>
    /// Maps a code to a bottom-button index: 11 gives 0, 21 gives 1, 31 gives 2, and any other
    /// value falls back to 0. The result is that button's world position.
    /// </summary>
    public Vector3 GetFingerStartPos(int i) {
        int idx = 0;

        switch (i) {
            case 11:
                idx = 0;
                break;
            case 21:
                idx = 1;
                break;
            case 31:
                idx = 2;
                break;
            default:
                idx = 0;
                break;
        }

        return UIButtonManager.ubm.bottomButtons[idx].position;
    }

    /// <summary>
    /// Loops until stopped. Each 3.5 s cycle waits 0.5 s, highlights cell idx, and makes it the
    /// only free space. The finger then shrinks to 0.8, glides from vecFingerStart to the cell over
    /// 0.8 s after a 0.5 s delay, and regrows at 1.5 s. The loop has no exit check of its own.
    /// </summary>
    private IEnumerator FingerDrag(int idx) {
        Global.isMonsterPause = true;
        Global.isTowerCanAttack = false;

        while (true) {
            yield return new WaitForSeconds(0.5f);

            Vector3 endPos = Vector3.zero;

            ShowFrame(idx, true);
            CanOnlyPlace(idx);
            // Both ends carry the same +0.2 x offset, and z is fixed at 1.
            endPos = new Vector3(PlaneGrid.gridPos[idx].x + 0.2f, PlaneGrid.gridPos[idx].y, 1);

            objFinger.transform.localPosition = new Vector3(vecFingerStart.x + 0.2f, vecFingerStart.y + 0.2f, 1);

            iTween.ScaleTo(objFinger, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.2f, "easetype", "linear"));
            iTween.MoveTo(objFinger, iTween.Hash("position", endPos, "time", 0.8f, "delay", 0.5f, "easetype", "linear", "islocal", true));
            iTween.ScaleTo(objFinger, iTween.Hash("x", 1, "y", 1, "time", 0.2f, "delay", 1.5f, "easetype", "linear"));

            yield return new WaitForSeconds(3f);
            iTween.Stop(objFinger);
        }

    }

    public IEnumerator FingerDrag(Vector3 startPoint, Vector3 endPoint) {
        Global.isMonsterPause = true;
        Global.isTowerCanAttack = false;
        // For example, a first call gets id 1 and a second call gets id 2. The first loop then
        // sees 1 != 2 after its current wait and ends, so only the newest drag animates.
        int id = ++fingerDragId;


        while (id == fingerDragId) {
            yield return new WaitForSeconds(0.5f);
            if (id != fingerDragId) yield break;
            objFinger.transform.localPosition = startPoint + new Vector3(0.2f, 0, 0);

            iTween.ScaleTo(objFinger, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.2f, "easetype", "linear"));
            iTween.MoveTo(objFinger, iTween.Hash("position", endPoint + new Vector3(0.2f, 0, 0), "time", 1, "delay", 0.5f, "easetype", "linear", "islocal", true));

            // The regrow starts at 2.7 s, after the 0.5 s delay plus the 1 s move, leaving a pause
            // at the end point before the cycle repeats.
            iTween.ScaleTo(objFinger, iTween.Hash("x", 1, "y", 1, "time", 0.2f, "delay", 2.7f, "easetype", "linear"));

            yield return new WaitForSeconds(3f);
            if (id != fingerDragId) yield break;
            iTween.Stop(objFinger);
        }

    }

    public void NoFinger() {
        iTween.Stop(objFinger);
        // Parks the finger at (0, 10, 2) instead of destroying it, so the next finger routine can
        // reuse it.
        objFinger.transform.localPosition = new Vector3(0, 10, 2);
        // The string form of StopCoroutine only stops coroutines started by name. The fingerDragId
        // bump ends the Vector3 loop however it was started.
        StopCoroutine("FingerDrag");
        fingerDragId++;
        ShowFrame(0, false);
        Global.isMonsterPause = false;
        Global.isTowerCanAttack = true;
    }

    public void ShowFrame(int idx, bool b) {
        if (objFrame == null) return;

        if (b) {
            if (!frameShow && objFrame != null) {
                // The frame sits 1 unit toward negative z from the cell. It shrinks to 0.8 and
                // back every 0.6 s until hidden.
                objFrame.transform.position = PlaneGrid.gridPos[idx] + new Vector3(0, 0, -1);
                objFrame.transform.localScale = new Vector3(1, 1, 1);
                iTween.ScaleTo(objFrame, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.6f, "easetype", "linear", "LoopType", "pingPong"));
            }
            frameShow = true;
        }
        else {
            // Hiding parks the frame at local y = 10 and leaves its scale tween as it is.
            objFrame.transform.localPosition = new Vector3(0, 10, 0);
            frameShow = false;
        }
    }

    private void CanOnlyPlace(int _idx) {
        // Leaves idx as the only entry in PlaneGrid.freeSpace.
        PlaneGrid.freeSpace.Clear();
        PlaneGrid.freeSpace.Add(_idx);
    }

    private float fingerTapDuration = 0.1f;

    /// <summary>
    /// A repeat call cancels the pending routine and starts again. The delay goes through a field
    /// because StartCoroutine by name passes a single argument, here the cell index.
    /// </summary>
    public void FingerTap(int idx, float dua = 0.1f) {
        StopCoroutine("FingerTap_Routine");
        fingerTapDuration = dua;
        StartCoroutine("FingerTap_Routine", idx);
    }

    private IEnumerator FingerTap_Routine(int idx) {
        yield return new WaitForSeconds(fingerTapDuration);

        Global.isMonsterPause = true;
        Global.isTowerCanAttack = false;
        objFinger.transform.localScale = new Vector3(1, 1, 1);
        Vector3 endPos = new Vector3(PlaneGrid.gridPos[idx].x + 0.2f, PlaneGrid.gridPos[idx].y + 0.2f, 1);

        objFinger.transform.localPosition = endPos;

        // ignoretimescale keeps the pulse running while time scale is 0, for example while a
        // message board has frozen the game.
        iTween.ScaleTo(objFinger, iTween.Hash("x", 0.8f, "y", 0.8f, "time", 0.15f, "easetype", "linear", "LoopType", "pingPong", "ignoretimescale", true));
    }

    //2, MessageBoard
    public IEnumerator ShowTextMessageRoutine(MsgParameter mp) {
        while (!AssetBundleManager.IsLoaded("Guide/TextMessage")) {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(mp.delay);

        // Any boardAnimName other than "globin" selects the Emo layout, which needs saEmo to
        // exist. The MsgParameter default is "globin".
        bool isEMO = mp.boardAnimName == "globin" ? false : true;
        Vector3[] txtPosition = isEMO ? new Vector3[] {
                                            new Vector3(-2.2f, 0.13f, -0.1f),
                                            new Vector3(-2.2f, 0.23f, -0.1f),
                                            new Vector3(-2.2f, 0.33f, -0.1f)
                                        }
                                        : new Vector3[] {
                                            new Vector3(-0.72f, 0.18f, -0.1f),
                                            new Vector3(-0.72f, 0.24f, -0.1f),
                                            new Vector3(-0.72f, 0.34f, -0.1f)
                                        };

        int msgLen = mp.msg.Length;
        int lineLen = isEMO ? 11 : 13;

        // Wraps at 11 characters for Emo or 13 for Goblin, into at most three lines. For example,
        // a 30-character Goblin message gets breaks before original characters 13 and 26 (the
        // second insert index is 27 because the first break added one character). Anything past 39
        // characters stays on the third line.
        if (msgLen > lineLen * 2) {
            // mp is a class, so msg and position are rewritten on the caller's object. Passing the
            // same instance again wraps and shifts it a second time.
            mp.msg = mp.msg.Insert(lineLen, Environment.NewLine);
            mp.msg = mp.msg.Insert((lineLen * 2) + 1, Environment.NewLine);
        }
        else if (msgLen > lineLen) {
            mp.msg = mp.msg.Insert(lineLen, Environment.NewLine);
        }

        string[] lines = mp.msg.Split('\n');
        int lineCount = lines.Length;

        if (objTextMessage == null) {
            InitTextMessage();
        }

        if (textMesh != null) {
            // lineCount selects one of three text heights, and each added line raises the text.
            textMesh.transform.localPosition = txtPosition[lineCount - 1];
        }
        if (trMask != null) {
            trMask.localScale = mp.isMask ? Vector3.one : Vector3.zero;
        }

        // The board starts 10 units right (Emo) or left (Goblin) of its target and slides in over
        // 0.2 s. isOnlyChangeText removes the offset so the board appears in place.
        Vector3 offset = isEMO ? new Vector3(10, 0, 0) : new Vector3(-10, 0, 0);
        offset = mp.isOnlyChangeText ? Vector3.zero : offset;

        mp.position += isEMO ? new Vector3(-0.65f, 0f, 0f) : Vector3.zero;

        mp.position.z = 4;

        // The board is reparented under TapEffect at a local depth of 4.
        objTextMessage.transform.parent = TapEffect.self.transform;
        objTextMessage.transform.localPosition = mp.position + offset;

        SkeletonAnimation sa = isEMO ? saEmo : saGoblin;

        if (isEMO) {
            saEmo.transform.localScale = Vector3.one;
            saGoblin.transform.localScale = new Vector3(0f, 1f, 1f);

            // The board anchors to the side opposite its character: right edge at x = 2.29 for
            // Emo, left edge at x = -2.29 for Goblin.
            animationBoard.GetComponent<PackedSprite>().SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT);
            animationBoard.transform.localPosition = new Vector3(2.29f, 0f, 0f);
        }
        else {
            if (saEmo != null) {
                saEmo.transform.localScale = new Vector3(0f, 1f, 1f);
            }
            saGoblin.transform.localScale = Vector3.one;

            animationBoard.GetComponent<PackedSprite>().SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT);
            animationBoard.transform.localPosition = new Vector3(-2.29f, 0f, 0f);
        }

        objTextMessage.transform.localScale = Vector3.one;

        float animationLength = 0.6f;
        float interval1 = 0.5f;
        float interval2 = 0.4f;
        float interval3 = 0f;

        // For a fresh board, the board animation starts 0.5 s into the character's animation and
        // the text appears 0.4 s later. The routine then waits out the rest of the animation. For
        // example, a 1.5 s animation gives interval3 = 1.5 - 0.5 - 0.4 = 0.6. With
        // isOnlyChangeText, the text changes at once and interval3 stays 0.
        if (!mp.isOnlyChangeText) {
            iTween.MoveTo(objTextMessage,
            iTween.Hash("position", mp.position, "time", 0.2f, "easetype", "linear", "ignoretimescale", true, "islocal", true));

            sa.state.SetAnimation(0, "animation", false);
            animationLength = sa.state.GetCurrent(0).Animation.duration;

            yield return new WaitForSeconds(interval1);

            animationBoard.Play();

            yield return new WaitForSeconds(interval2);

            interval3 = animationLength - interval1 - interval2;
        }

        if (textMesh != null) {
            textMesh.text = mp.msg;
        }

        yield return new WaitForSeconds(interval3);

        // Taps are accepted only from here, after the animation has finished. Freezing time comes
        // last, because these waits use scaled time and would stall at a time scale of 0.
        hasMessageBoard = true;
        tapAction = mp.tapAction;

        if (mp.isTimeScale) {
            isTimeScale = mp.isTimeScale;
            StaticFunctions.ChangeTimeScale(0f);
        }
    }

    public void HideTextMessage() {

        if (objTextMessage != null) {
            objTextMessage.transform.localScale = Vector3.zero;
            // textMesh is used without a null check here, unlike in the show routine.
            textMesh.text = string.Empty;

            animationBoard.transform.localScale = new Vector3(0f, 1f, 1f);
        }
    }

    /// <summary>
    /// Waits on the bundle named by prefabName, which nothing here downloads. It enables tap
    /// dismissal 0.3 s after the popup starts, which is past the 0.2 s scale-in.
    /// </summary>
    public IEnumerator ShowImageRoutine(MsgParameter mp) {
        while (!AssetBundleManager.IsLoaded(mp.prefabName)) {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(mp.delay);

        ShowImage(mp);

        yield return new WaitForSeconds(0.3f);

        hasMessageBoard = true;
        tapAction = mp.tapAction;

        if (mp.isTimeScale) {
            isTimeScale = mp.isTimeScale;
            StaticFunctions.ChangeTimeScale(0f);
        }
    }

    private void ShowImage(MsgParameter mp) {
        GameObject gobj = GameObject.Instantiate(Resources.Load(mp.prefabName, typeof(GameObject))) as GameObject;
        AssetBundle bundle = AssetBundleManager.GetAssetBundle(AssetBundleManager.GetAssetUrl(mp.prefabName));
        gobj.renderer.sharedMaterial.mainTexture = bundle.mainAsset as Texture;
        PackedSprite ps = gobj.GetComponent<PackedSprite>();
        ps.PlayAnim(mp.animName);

        // There are three placement modes. isUICamera uses a local position under the UI button
        // manager. trCamera sets the world position and then reparents, keeping that world spot.
        // Otherwise the object is placed in world space with no parent change.
        if (mp.isUICamera) {
            gobj.transform.parent = UIButtonManager.ubm.transform;
            gobj.transform.localPosition = mp.position;
        }
        else if (mp.trCamera != null) {
            gobj.transform.position = mp.position;
            gobj.transform.parent = mp.trCamera;
        }
        else {
            gobj.transform.position = mp.position;
        }

        // Tracked so DestroyImage can remove every popup. The prefabName bundle is not unloaded
        // there.
        listImage.Add(gobj);

        gobj.transform.localScale = new Vector3(0f, 0f, 1f);

        iTween.ScaleTo(gobj, iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "easetype", "spring", "ignoretimescale", true));
    }

    private List<GameObject> listImage = new List<GameObject>();

    public void DestroyImage() {
        foreach (GameObject gobj in listImage) {
            Destroy(gobj);
        }

        listImage.Clear();
    }

    private List<GameObject> listSimpleImage = new List<GameObject>();
    private List<string> simpleImageURL = new List<string>();

    /// <summary>
    /// Here animName names the downloaded bundle. The routine downloads and waits on it, builds a
    /// SimpleSprite from its texture, and unlike ShowImageRoutine enables tap dismissal with no
    /// delay after the pop-in starts.
    /// </summary>
    public IEnumerator ShowSimpleImage(MsgParameter mp) {
        string url = AssetBundleManager.GetAssetUrl(mp.animName);
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
        while (!AssetBundleManager.IsLoaded(mp.animName)) {
            yield return new WaitForSeconds(0.1f);
        }

        GameObject gobj = GameObject.Instantiate(Resources.Load("Guide/SimpleSprite", typeof(GameObject))) as GameObject;
        listSimpleImage.Add(gobj);
        // listSimpleImage and simpleImageURL grow together, so index i in one matches index i in
        // the other. DestroySimpleImage relies on that pairing.
        simpleImageURL.Add(url);

        // A layer of 0, the MsgParameter default, keeps the prefab's own layer.
        if (mp.layer != 0) {
            gobj.layer = mp.layer;
        }

        if (mp.trParent != null) {
            gobj.transform.parent = mp.trParent;
            gobj.transform.localPosition = mp.position;
        }
        else {
            // Without a parent, the sprite goes under TapEffect at local depth 3, which differs
            // from the message board's 4.
            mp.position.z = 3;
            gobj.transform.parent = TapEffect.self.transform;
            gobj.transform.localPosition = mp.position;
        }

        AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
        Texture2D image = (Texture2D)bundle.mainAsset;
        StaticFunctions.SetupSimpleSprite(gobj.GetComponent<SimpleSprite>(), image);

        gobj.transform.localScale = new Vector3(0f, 0f, 1f);

        iTween.ScaleTo(gobj, iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "easetype", "spring", "ignoretimescale", true));

        hasMessageBoard = true;
        tapAction = mp.tapAction;

        if (mp.isTimeScale) {
            isTimeScale = mp.isTimeScale;
            StaticFunctions.ChangeTimeScale(0f);
        }
    }

    public void DestroySimpleImage() {
        for (int i = 0; i < listSimpleImage.Count; i++) {
            Destroy(listSimpleImage[i]);
            AssetBundleManager.Unload(simpleImageURL[i]);
        }

        listSimpleImage.Clear();
        simpleImageURL.Clear();
    }

    //3, Else etc.
    private static Dictionary<string, int> rt;
    #endregion
}
/// <summary>
/// Per-call settings for the message, image and simple-image routines. Each routine reads only the
/// fields it needs. The constructor leaves msg and prefabName null and delay and position at zero.
/// boardAnimName defaults to "globin", which selects the Goblin layout.
/// </summary>
public class MsgParameter {
    public bool isTimeScale;
    public bool isUICamera;
    public bool isMask;
    public bool isOnlyChangeText;
    public bool isSmall;
    public float delay;
    public int layer;
    public string msg;
    public string prefabName;
    public string boardAnimName;
    public string animName;
    public Vector3 position;
    public Transform trCamera;
    public Transform trParent;
    public System.Action tapAction;

    public MsgParameter() {
        this.isUICamera = false;
        this.isTimeScale = false;
        this.isMask = false;
        this.isOnlyChangeText = false;
        this.tapAction = null;
        this.trCamera = null;
        this.trParent = null;
        this.isSmall = false;
        this.layer = 0;
        boardAnimName = "globin";
    }
}
