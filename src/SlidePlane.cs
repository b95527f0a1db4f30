/*
 * Runs a vertically scrolling list. A row prefab is cloned under a drag point, and a second camera
 * is fitted to the rectangle between two corner markers. A press on the drag collider starts
 * TouchFunction, which ends as one of two things. A tap is routed to slideActionDic by the hit
 * object's name. A drag makes the drag point follow the pointer, then hands off to SlideFunction,
 * which eases it toward a flung target kept inside the drag bounds. When rows outnumber visible
 * slots and isOptimization is set, only maxShowNum + 1 clones exist, and DragNowEvent recycles
 * them while scrolling, asking showSlideObj to refill each one. dragStatus is shared by Update and
 * these coroutines, and setting it to STOP ends a running slide.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SlidePlane : PlaneManager {

    /// <summary>
    /// Set in Start to this instance, for static access.
    /// </summary>
    public static SlidePlane self;

    /// <summary>
    /// Used to hit-test dragCol and to map the corner markers to the viewport; SetSlideViewRect
    /// stores the main camera here when it is null.
    /// </summary>
    public Camera planeCam;
    /// <summary>
    /// Draws the list inside the viewport rect derived from the corner markers, and hit-tests rows
    /// on a tap.
    /// </summary>
    public Camera slideCam;
    /// <summary>
    /// Row template, kept inactive between inits; its world y gives the first row's y on first init
    /// and the lower drag bound on every init.
    /// </summary>
    public GameObject slidePrefabObj;
    public Transform topLeftTra;
    public Transform bottomRightTra;
    /// <summary>
    /// Parent of every row clone; scrolling moves this transform, so all rows move with it.
    /// </summary>
    public Transform dragPointTra;
    public BoxCollider dragCol;
    /// <summary>
    /// Total row count in the data; maxShowNum below is the visible row count, raised by one on
    /// first init for a large layout offset.
    /// </summary>
    public int instantiateNum;
    public int maxShowNum;
    public float maxPointYOffset;
    /// <summary>
    /// World-space spacing between consecutive rows; row i is laid out at startWorldPosY + yRate *
    /// i.
    /// </summary>
    public float yRate;

    /// <summary>
    /// When true and rows exceed maxShowNum, only maxShowNum + 1 clones are made and recycled.
    /// </summary>
    public bool isOptimization = true;

    /// <summary>
    /// Tap handlers keyed by a substring of the tapped object's name; cleared when the plane is
    /// closed without being destroyed.
    /// </summary>
    public Dictionary<string, Action<GameObject>> slideActionDic;

    /// <summary>
    /// Receives a row object and the data index it should now show, whenever a row is laid out or
    /// recycled.
    /// </summary>
    public Action<GameObject, int> showSlideObj;

    /// <summary>
    /// Minimum seconds between pointer samples during a drag.
    /// </summary>
    private const float TARGET_POS_SAMPLE_RATE = 0.05f;

    /// <summary>
    /// STOP ends SlideFunction at its next frame and also stops DragNowEvent calls from Update.
    /// </summary>
    private DragStatus dragStatus;

    /// <summary>
    /// When false, a press can only end as a tap, and a release never resumes a slide.
    /// </summary>
    private bool canDrag = true;

    /// <summary>
    /// Set by InitSlideObj when clones are recycled; DragNowEvent does nothing without it.
    /// </summary>
    public bool isLoopMode;

    public enum DragStatus
    {
        CLOSE,
        STOP,
        DRAG,
        SLIDE
    }

    /// <summary>
    /// Row clones in slot order; in loop mode a slot no longer matches the data index it shows.
    /// </summary>
    public GameObject[] slideObjArr;

    /// <summary>
    /// The clone most recently recycled, or the last clone after an init.
    /// </summary>
    private GameObject outScrollObj;

    /// <summary>
    /// World y bounds for dragPointTra; SlideFunction pulls the target back to them once the drag
    /// point passes either one.
    /// </summary>
    private float yDragPointMin;
    private float yDragPointMax;

    /// <summary>
    /// World y of the first row, captured from the prefab on the first init only.
    /// </summary>
    private float startWorldPosY;

    /// <summary>
    /// SAMPLE_OFFSET scales the fling, and SAMPLE_MAX_LEN caps it at one world unit either way.
    /// </summary>
    private const float SAMPLE_OFFSET = 30f;
    private const float SAMPLE_MAX_LEN = 1f;
    /// <summary>
    /// World y that TargetMove eases dragPointTra toward.
    /// </summary>
    private float targetPosY;
    /// <summary>
    /// Drag point y from the previous frame, compared in Update to tell the scroll direction.
    /// </summary>
    private float lastPosY;

    /// <summary>
    /// Data index of the first shown row; each recycle moves it up or down by one.
    /// </summary>
    private int slideIndex;

    /// <summary>
    /// False until the first InitSlidePlane; later inits reuse clones and skip the one-time
    /// collider and maxShowNum changes.
    /// </summary>
    private bool hasInit;

    private TargetPosSample targetPosSample;

	protected override void Start() {

        // Registering slideCam with UIManager here is undone by OnDestroy.
        self = this;

        RegisterCamera();

    }

    protected override void Update() {

        // Only a press that hits dragCol through planeCam starts a touch; each such press starts
        // its own TouchFunction.
        if (Input.GetButtonDown("Fire1") && planeCam != null) {
            Transform hitTra = GetHitTra(planeCam);
            if (hitTra == dragCol.transform) {
                StartCoroutine(TouchFunction());
            }
        }

        switch (dragStatus) {
            case DragStatus.DRAG:
            case DragStatus.SLIDE:
                // True means the drag point rose since the last frame, which picks the recycle
                // direction.
                DragNowEvent(dragPointTra.position.y > lastPosY);
                lastPosY = dragPointTra.position.y;
                break;
        }
    }

    public void SetDragStatus(bool _canDrag) {
        canDrag = _canDrag;
    }
    public void DisableDrag() {
        canDrag = false;
    }

    public bool HasDragNow() {
        return dragStatus == DragStatus.DRAG;
    }

    /// <summary>
    /// When the plane is kept, its callbacks are dropped and the status becomes CLOSE, so a first
    /// tap after reopening does not resume a slide.
    /// </summary>
    public void CloseSlidePlane(bool isDestroy) {
        StopAllCoroutines();
        if (isDestroy) {
            Destroy(gameObject);
        }
        else {
            slideActionDic = null;
            showSlideObj = null;
            dragStatus = DragStatus.CLOSE;
            gameObject.SetActive(false);
        }
    }

    public GameObject[] InitSlidePlane() {
        // Resets the index, status and loop mode before the rows are rebuilt or reused; returns
        // the row array, whose length is the clone count.
        DataClear();
        gameObject.SetActive(true);
        SetSlideViewRect(planeCam, topLeftTra.position, bottomRightTra.position, slideCam);
        InitSlideObj();
        hasInit = true;
        return slideObjArr;
    }

    /// <summary>
    /// InstantiateObj rewrites both bounds, so these values last only when this overload runs after
    /// InitSlidePlane.
    /// </summary>
    public void InitSlidePlane(float _yDragPointMin, float _yDragPointMax) {
        SetSlideViewRect(planeCam, topLeftTra.position, bottomRightTra.position, slideCam);
        yDragPointMin = _yDragPointMin;
        yDragPointMax = _yDragPointMax;
    }

    private void InitSlideObj() {
        // Activated so clones made from it start active; it is deactivated again once rows are
        // built.
        slidePrefabObj.SetActive(true);
        #region Error Handling
        if (!hasInit) {
            startWorldPosY = slidePrefabObj.transform.position.y;
            // Lowers the drag collider by the layout offset and grows it by twice that, so its top
            // edge stays put while its bottom reaches further; an offset of 0.5 lowers center.y by
            // 0.5 and adds 1 to size.y.
            if (PlaneLocateManager.planeLocateOffsetY != 0f) {
                Vector3 tempCenter = dragCol.center;
                Vector3 tempSize = dragCol.size;

                tempCenter.y -= PlaneLocateManager.planeLocateOffsetY;
                tempSize.y += PlaneLocateManager.planeLocateOffsetY * 2f;
                dragCol.center = tempCenter;
                dragCol.size = tempSize;
            }
        }
        // A layout offset larger than half a row can expose one more partial row, so one extra
        // visible slot is counted. It is added to the serialized maxShowNum only on the first init.
        if (!hasInit && Mathf.Abs(PlaneLocateManager.planeLocateOffsetY) > Mathf.Abs(yRate / 2f)) {
            maxShowNum += 1;
        }
        int instantiateObjNum = instantiateNum;
        // With instantiateNum 20 and maxShowNum 5, this gives 6 clones in loop mode; with
        // instantiateNum 4, all 4 are made and nothing recycles.
        if (instantiateObjNum > maxShowNum && isOptimization) {
            instantiateObjNum = maxShowNum + 1;
            isLoopMode = true;
        }
        #endregion

        InstantiateObj(instantiateObjNum);
        slidePrefabObj.SetActive(false);
    }
    private void InstantiateObj(int instantiateObjNum) {
        #region Instantiate
        // On a repeat init, existing clones are kept: extras beyond the new count are destroyed,
        // missing ones are cloned, and the first instantiateObjNum entries become the new array.
        if (hasInit) {
            GameObject[] _slideObjArr = null;
            #region Destroy
            if (slideObjArr.Length > instantiateObjNum) {
                for (int i = instantiateObjNum; i < slideObjArr.Length; i++) {
                    Destroy(slideObjArr[i]);
                }
                _slideObjArr = new GameObject[slideObjArr.Length];
                slideObjArr.CopyTo(_slideObjArr, 0);
            }
            #endregion

            #region Add
            else if (slideObjArr.Length < instantiateObjNum) {
                _slideObjArr = new GameObject[instantiateObjNum];
                slideObjArr.CopyTo(_slideObjArr, 0);
                for (int i = slideObjArr.Length; i < instantiateObjNum; i++) {
                    _slideObjArr[i] = Instantiate(slidePrefabObj, Vector3.zero, slidePrefabObj.transform.rotation) as GameObject;
                }
            }
            #endregion

            #region Not Edit Num
            else {
                _slideObjArr = slideObjArr;
            }
            #endregion

            slideObjArr = new GameObject[instantiateObjNum];
            for (int i = 0; i < slideObjArr.Length; i++) {
                slideObjArr[i] = _slideObjArr[i];
            }
        }
        else {
            // On first init the slots start empty and are filled by the loop below.
            slideObjArr = new GameObject[instantiateObjNum];
        }
        #endregion

        for (int i = 0; i < slideObjArr.Length; i++) {
            if (!hasInit) {
                slideObjArr[i] = Instantiate(slidePrefabObj, Vector3.zero, slidePrefabObj.transform.rotation) as GameObject;
            }

            // Every clone is reparented and laid out again from startWorldPosY, which also clears
            // positions left by recycling in an earlier scroll.
            slideObjArr[i].transform.parent = dragPointTra;

            Vector3 instantiatePos = new Vector3(slidePrefabObj.transform.position.x, startWorldPosY, slidePrefabObj.transform.position.z);

            // With startWorldPosY 2 and yRate -1.5, row 3 is placed at y -2.5.
            instantiatePos.y += yRate * i;
            slideObjArr[i].transform.position = instantiatePos;

            if (showSlideObj != null) {
                showSlideObj(slideObjArr[i], i);
            }
        }
        if(instantiateObjNum > 0) {
            outScrollObj = slideObjArr[slideObjArr.Length - 1];
        }

        // The lower bound is the prefab's y, and the upper bound lies tempIndex rows from the drag
        // point's current y. With instantiateNum 20 and maxShowNum 5 in loop mode, tempIndex is
        // 16, so the upper bound is the drag point y - 16 * yRate. With 3 rows and 5 visible,
        // tempIndex is clamped from -2 to 0.
        yDragPointMin = slidePrefabObj.transform.position.y;
        int tempIndex = instantiateNum - maxShowNum;
        float _maxPointYOffset = 0f;
        if(isLoopMode  || tempIndex == 0) {
            tempIndex += 1;
        }
        if(tempIndex < 0) {
            tempIndex = 0;
        }
        yDragPointMax = dragPointTra.position.y - (tempIndex * yRate) + _maxPointYOffset;
        
    }

    /// <summary>
    /// This overload fits against the main camera, not planeCam.
    /// </summary>
    public void SetSlideViewRect() {
        SetSlideViewRect(Camera.mainCamera, topLeftTra.position, bottomRightTra.position, slideCam);
    }
    public void SetSlideViewRect(Camera planeCam, Vector2 topLeftPos, Vector2 bottomRightPos, Camera slideCam) {
        if (planeCam == null) {
            this.planeCam = planeCam = Camera.mainCamera;
        }

        // Width is bottomRight x minus topLeft x, and height is topLeft y minus bottomRight y, in
        // viewport units; x centers the rect horizontally. Corners at (0.1, 0.8) and (0.9, 0.2)
        // give width 0.8, height 0.6, x 0.1 and y 0.2.
        Vector2 tempPos = planeCam.WorldToViewportPoint(topLeftPos);
        Rect tempRect = new Rect();
        tempRect.width -= tempPos.x;
        tempRect.height += tempPos.y;
        tempPos = planeCam.WorldToViewportPoint(bottomRightPos);
        tempRect.width += tempPos.x;
        tempRect.height -= tempPos.y;
        tempRect.x = (1 - tempRect.width) / 2f;
        tempRect.y = tempPos.y;
        slideCam.rect = tempRect;

        // Scaling by the height fraction keeps world units per pixel equal to planeCam's, so 5 *
        // 0.6 gives 3; the camera's local y then drops as its size grows.
        slideCam.orthographicSize = planeCam.orthographicSize * tempRect.height;
        Vector3 tempLocalPos = slideCam.transform.localPosition;
        tempLocalPos.y = (2.43f - slideCam.orthographicSize) * 1f;
        slideCam.transform.localPosition = tempLocalPos;
    }
    //Control
    private IEnumerator TouchFunction() {
        // The status before this press decides whether a tap resumes sliding. Setting STOP ends
        // any running slide on its next frame.
        DragStatus lastStatus = dragStatus;
        dragStatus = DragStatus.STOP;
        Vector3 startPoint = Input.mousePosition;
        while (true) {
            // A hold that moves the pointer 20 pixels or more (squared distance 400) becomes a
            // drag; while canDrag is false, only a release ends this loop.
            if (canDrag && Input.GetButton("Fire1") && Vector3.SqrMagnitude(Input.mousePosition - startPoint) >= 400f) {
                StartCoroutine(DragFunction());
                break;
            }
            else if (Input.GetButtonUp("Fire1")) {
                TouchEvent();
                // A tap during a slide keeps the slide going. The state before the touch is STOP
                // only when the tap began from rest, and CLOSE when the plane is closed.
                if (lastStatus != DragStatus.CLOSE && lastStatus != DragStatus.STOP && canDrag) {
                    StartCoroutine(SlideFunction());
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Holds the time and screen y of the last pointer sample; GetSampleData turns the change since
    /// then into a fling distance in world units.
    /// </summary>
    public struct TargetPosSample {
        public float lastPos;
        public float lastTime;
        public void SetSampleData(float time,float pos) {
            lastPos = pos;
            lastTime = time;
        }
        public float GetSampleData(float time, float pos) {
            // With 0.05 s elapsed, 100 pixels moved and deltaTime 0.016, this gives 0.05 * 100 *
            // 30 * 0.016 = 2.4, which is clamped to 1.
            float tempValue = (time - lastTime) * (pos - lastPos) * SAMPLE_OFFSET * Time.deltaTime;
            return Mathf.Clamp(tempValue, -SAMPLE_MAX_LEN, SAMPLE_MAX_LEN);
        }
    }

    private IEnumerator DragFunction() {
        dragStatus = DragStatus.DRAG;

        // Temporary parent placed at the pointer's world y; parenting the drag point under it
        // makes the rows follow the pointer while keeping their starting offset.
        GameObject dragControlPoint = new GameObject("SlideControlPoint");
        dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0));
        Transform dragPointParent = dragPointTra.parent;
        dragPointTra.parent = dragControlPoint.transform;

        targetPosSample.SetSampleData(Time.time, Input.mousePosition.y);
        while (true) {
            dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0));
            // At most every 0.05 s, the target becomes the current position plus a fling derived
            // from the pointer's motion since the last sample.
            if(Time.time - targetPosSample.lastTime >= TARGET_POS_SAMPLE_RATE) {
                targetPosY = dragPointTra.transform.position.y + targetPosSample.GetSampleData(Time.time, Input.mousePosition.y);
                targetPosSample.SetSampleData(Time.time, Input.mousePosition.y);
            }

            if (Input.GetButtonUp("Fire1")) {
                break;
            }
            yield return null;
        }

        // The original parent is restored and the temporary one is destroyed before the slide
        // eases toward the last target.
        dragPointTra.parent = dragPointParent;
        Destroy(dragControlPoint);

        StartCoroutine(SlideFunction());
    }

    private IEnumerator SlideFunction() {
        // Keeps easing every frame until a new press sets STOP; a target past the bounds is used
        // until the drag point crosses a bound, and then it is replaced by that bound.
        dragStatus = DragStatus.SLIDE;
        while (true) {
            if(dragStatus == DragStatus.STOP) {
                break;
            }


            if (dragPointTra.position.y < yDragPointMin) {
                targetPosY = yDragPointMin;
            }
            else if(dragPointTra.position.y > yDragPointMax) {
                targetPosY = yDragPointMax;
            }
            TargetMove();
            yield return null;
        }
    }

    private void TargetMove() {
        // At 60 fps the factor is about 0.083, so each frame covers roughly 8% of the remaining
        // distance.
        float tempPosY = Mathf.Lerp(dragPointTra.position.y, targetPosY, Time.deltaTime * 5f);
        dragPointTra.transform.position = new Vector3(dragPointTra.position.x, tempPosY, dragPointTra.position.z);
    }

    // event
    private void DragNowEvent(bool isShowDown) {

        // Scans slots with wrapping: forward from slideIndex when the drag point rose, backward
        // from slideIndex + maxShowNum otherwise. It recycles the first clone IsCanChange accepts,
        // so at most one per frame.
        if (isLoopMode) {
            for (int i = 0; i < slideObjArr.Length; i++) {
                int index = isShowDown ? GetRangeScrollIndex(slideIndex + i)
                                       : GetRangeScrollIndex(slideIndex + maxShowNum - i);

                if (IsCanChange(slideObjArr[index], isShowDown)) {
                    ChangeScrollObj(slideObjArr[index], isShowDown);
                    break;
                }
            }
        }
    }

    private bool IsCanChange(GameObject obj, bool isShowDown) {
        // With instantiateNum 20 and maxShowNum 5, forward recycling is allowed while slideIndex
        // is below 14, and backward recycling while slideIndex is above 0.
        float objPosY = obj.transform.position.y;
        //isShowDown :　往下拉、顯示繼續往下
        if (isShowDown && slideIndex < (instantiateNum - maxShowNum - 1) && objPosY > startWorldPosY - yRate) {
            return true;
        }
        //往上拉、顯示繼續往上
        else if (!isShowDown && slideIndex > 0 && objPosY < startWorldPosY + (yRate * maxShowNum)) {
            return true;
        }
        return false;
    }

    private void ChangeScrollObj(GameObject outObj, bool isUpOut) {
        outScrollObj = outObj;

        //遞增、遞減量
        Vector3 offsetPos = new Vector3(0, yRate, 0);
        int newIndex = slideIndex;

        if (isUpOut) {
            int newPosIndex = GetRangeScrollIndex(maxShowNum + slideIndex);
            outScrollObj.transform.localPosition
                = slideObjArr[newPosIndex].transform.localPosition + offsetPos;
            slideIndex += 1;
            newIndex = maxShowNum + slideIndex;
        }
        else {
            int newPosIndex = GetRangeScrollIndex(slideIndex);
            outScrollObj.transform.localPosition
               = slideObjArr[newPosIndex].transform.localPosition - offsetPos;
            slideIndex -= 1;
            newIndex = slideIndex;
        }

        if (showSlideObj != null) {
            showSlideObj(outScrollObj, newIndex);
        }
    }

    /// <summary>
    /// Indices at or beyond the clone count wrap by modulo, so 13 with 6 clones gives 1; smaller
    /// values are returned unchanged.
    /// </summary>
    private int GetRangeScrollIndex(int nowIndex) {
        int scrollIndex = nowIndex;
        if (scrollIndex >= slideObjArr.Length) {
            int tempIndex = scrollIndex % slideObjArr.Length;
            scrollIndex = tempIndex == 0 ? 0 : tempIndex;
        }
        return scrollIndex;
    }

    private void TouchEvent() {
        // Hit-tests through slideCam, plays the click clip and calls the first handler whose key
        // appears in the hit object's name, in the dictionary's enumeration order; at most one
        // handler runs per tap.
        if (slideActionDic != null) {
            Transform touchTra = GetHitTra(slideCam);
            if (touchTra != null && slideActionDic != null) {
                string goName = touchTra.transform.name;
                foreach (KeyValuePair<string, Action<GameObject>> item in slideActionDic) {
                    if (goName.Contains(item.Key) && item.Value != null) {
                        PlayAudio(clickAudioClip);
                        item.Value(touchTra.transform.gameObject);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the transform of the first collider on the pointer ray, or null when the ray hits
    /// nothing.
    /// </summary>
    private Transform GetHitTra(Camera cam) {
        Camera tempCamera = cam;
        var mouseRay = tempCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        Physics.Raycast(mouseRay, out hit);

        return hit.transform;
    }

    private void DataClear() {
        // Row positions are not reset here; InstantiateObj lays the rows out again.
        slideIndex = 0;
        dragStatus = DragStatus.STOP;
        isLoopMode = false;
    }


    private void RegisterCamera() {
        // Does nothing when no UIManager instance exists.
        if (UIManager.instance != null) {
            UIManager.instance.AddCamera(slideCam, -1, Mathf.Infinity, 1);
        }
    }

    private void OnDestroy() {
        // Removes the UI camera entry at index 1, and only when at least two are registered.
        if (UIManager.instance != null && UIManager.instance.uiCameras.Length >= 2) {
            UIManager.instance.RemoveCamera(1);
        }
    }
}
