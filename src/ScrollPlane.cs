/*
 * Drives a vertical scroll list. SetScrollPrefab or SetLocalScrollPrefab takes a ScrollInfo, fixes
 * the drag limits for dragPointTra and clones the row prefab under it. Update starts the inherited
 * DragFunction coroutine when the plane's collider is pressed, passing TouchAction for taps and
 * DragNowEvent for movement. On a release that was not a drag, Update handles the close and
 * confirm buttons instead. With isOptimization on, only scrollNum+1 rows exist, and DragNowEvent
 * moves one row to the far end at a time while scrollIndex tracks the first data index shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScrollPlane : PlaneManager {

	private const float SCROLL_BAR_MAX_Y = 13.1f;
	private const float SCROLL_BAR_MIN_Y = 7.33f;

	public static ScrollPlane self = null;
	public Transform topPointTra = null;
	public Transform bottomPointTra = null;
	public Transform dragPointTra = null;

	public Transform sliderBtnTrn = null;
	public float ySliderMin = 0;
	public float ySliderMax = 0;

	public Camera planeCam = null;
	public Camera scrollCam = null;
	public GameObject[] scrollObjArr = null;

	/// <summary>
	/// Recomputed every frame in Update: false when there are more visible slots than items, so a
	/// short list does not scroll or recycle.
	/// </summary>
	private bool canDrag = false;

	/// <summary>
	/// Set by InitScrollCutRect; while false, TouchAction accepts taps anywhere on scrollCam.
	/// </summary>
	private bool isCutRect = false;
	private ScrollInfo scrollInfo = null;
	private float yDragPointMin = 0;
	private float yDragPointMax = 0;
	private Rect cutRect = default(Rect);
	/// <summary>
	/// Data index held by the first row; ChangeScrollObj moves it by one and GetRangeScrollIndex
	/// maps it onto scrollObjArr.
	/// </summary>
	private int scrollIndex = 0;
	private GameObject outScrollObj = null;
	private BoxCollider dragCollider;

	public PackedSprite texOkPs = null;

	protected override void Start() {
		dragCollider = GetComponent<BoxCollider>();
	}

	void RegisterCamera() {
		if (UIManager.instance != null) {
			UIManager.instance.AddCamera(planeCam, ~0, float.PositiveInfinity, 1);
		}
	}

	/// <summary>
	/// Drops UIManager's second UI camera when there is one; RegisterCamera adds planeCam to that
	/// list during SetScrollPrefab.
	/// </summary>
	void OnDestroy() {
		if (UIManager.instance != null
				&& UIManager.instance.uiCameras.Length >= 2) {
			UIManager.instance.RemoveCamera(1);
		}
	}

	protected override void Update() {
		base.Update();
		if (scrollInfo == null) {
			return;
		}
		if (!isCanTouch) {
			return;
		}

		if (scrollInfo.scrollNum > scrollInfo.instantiateNum) {
			canDrag = false;
		} else {
			canDrag = true;
		}
		if (Input.GetButtonDown("Fire1")) {
			if (TouchControl(planeCam)) {
				string touchRayName = hit.transform.name;
				switch (touchRayName) {
					case "ScrollPlane(Clone)":
						// While the guide is active and a level detail plane is open, the drag
						// runs with scrolling switched off.
						if (GuideManager.self.gfh != null && LevelDetailPlane.self!=null) {
							StartCoroutine(DragFunction(dragPointTra, false, yDragPointMin, yDragPointMax, sliderBtnTrn, ySliderMin, ySliderMax, TouchAction, DragNowEvent));
						} else {
							StartCoroutine(DragFunction(dragPointTra, canDrag, yDragPointMin, yDragPointMax, sliderBtnTrn, ySliderMin, ySliderMax, TouchAction, DragNowEvent));
						}
						break;
					default:
						break;
				}
			}
		}

		if (Input.GetButtonUp("Fire1") && (!hasDrag)) {
			if (TouchControl(planeCam)) {
				string touchRayName = hit.transform.name;
				switch (touchRayName) {
					case "btn_Close":
						if (LevelDetailPlane.self!=null) {
							LevelDetailPlane.self.CloseThisPlane();
						}
						CloseMainPlane();
						break;
					case "btn_Confirm":
						if (scrollInfo.closeAction!=null) {
							scrollInfo.closeAction();
						}
					// With a level detail plane open, confirm only runs the callback and leaves
					// this plane open.
					if(LevelDetailPlane.self==null)
						CloseMainPlane();
						break;
				}
			}
		}

	}

	void DragNowEvent(bool isShowDown) {
		if (!canDrag) {
			return;
		}
		if (!scrollInfo.isOptimization) {
			return;
		}
		// Only the first row that passes IsCanChange is moved, so each drag callback recycles at
		// most one row.
		for (int i = 0; i < scrollObjArr.Length; i++) {
			int changeIndex;
			if (isShowDown) {
				changeIndex = GetRangeScrollIndex(scrollIndex + i);
			} else {
				// Scrolling back checks rows from the far end first: scrollIndex+scrollNum, then
				// one less, and so on.
				changeIndex = GetRangeScrollIndex(scrollIndex + scrollInfo.scrollNum - i);
			}
			if (IsCanChange(scrollObjArr[changeIndex], isShowDown)) {
				ChangeScrollObj(scrollObjArr[changeIndex], isShowDown);
				break;
			}
		}
	}

	bool IsCanChange(GameObject obj, bool isShowDown) {
		float nowY = obj.transform.position.y;
		if (isShowDown) {
			// Stops recycling forward once the last data item is reached; e.g. 10 items and 4
			// visible allow scrollIndex to grow to 5.
			if (scrollIndex < scrollInfo.instantiateNum - scrollInfo.scrollNum - 1) {
				if (nowY > scrollInfo.startWorldPosY - scrollInfo.yRate) {
					return true;
				}
			}
		} else {
			if (scrollIndex > 0) {
				if (nowY < scrollInfo.startWorldPosY + scrollInfo.yRate * scrollInfo.scrollNum) {
					return true;
				}
			}
		}
		return false;
	}

	void ChangeScrollObj(GameObject outObj, bool isUpOut) {
		outScrollObj = outObj;
		Vector3 scrollOffset = new Vector3(0, scrollInfo.yRate, 0);
		//change obj position yRate,,,,,and change index num ,use the action. Pass parameters outobj and index
		int passIndex = scrollIndex;
		// Example with scrollNum 4 and scrollIndex 0: the row is placed one yRate past the row at
		// index 4, scrollIndex becomes 1, and it is filled with data index 5.
		if (isUpOut) {
			int passIndexI = GetRangeScrollIndex(scrollInfo.scrollNum + scrollIndex);
			outScrollObj.transform.localPosition = scrollObjArr[passIndexI].transform.localPosition + scrollOffset;
			scrollIndex++;
			passIndex = scrollInfo.scrollNum + scrollIndex;
		} else {
			// Going back, the row is placed one yRate before the current first row, and after
			// scrollIndex drops it receives that new first data index.
			int passIndexI = GetRangeScrollIndex(scrollIndex);
			outScrollObj.transform.localPosition = scrollObjArr[passIndexI].transform.localPosition - scrollOffset;
			scrollIndex--;
			passIndex = scrollIndex;
		}
		scrollInfo.showScrollObj(outScrollObj, passIndex);
	}

	/// <summary>
	/// Indices at or above the array length are reduced modulo the length, e.g. length 5 and index
	/// 7 give 2; smaller values pass through unchanged.
	/// </summary>
	int GetRangeScrollIndex(int nowIndex) {
		int rangeIndex = nowIndex;
		if (rangeIndex >= scrollObjArr.Length) {
			int modPassIndex = rangeIndex % scrollObjArr.Length;
			rangeIndex = (modPassIndex == 0) ? 0 : modPassIndex;
		}
		return rangeIndex;
	}

	void TouchAction() {
		// The plane's own collider is switched off for the raycast so that it cannot be the hit;
		// it is switched on again before returning.
		dragCollider.enabled = false;
		if (scrollInfo.scrollActionDic != null) {
			if (TouchControl(scrollCam)) {
				if ((isCutRect && cutRect.Contains(Input.mousePosition)) || (!isCutRect)) {
					string touchRayName = hit.transform.name;
					// The first key found inside the hit object's name wins, so keys that are
					// fragments of one another depend on dictionary order.
					foreach (KeyValuePair<string, Action<GameObject>> item in scrollInfo.scrollActionDic) {
						if (touchRayName.Contains(item.Key)) {
							item.Value(hit.transform.gameObject);
							break;
						}
					}
				}
			}
		}
		dragCollider.enabled = true;
	}

	public GameObject[] SetScrollPrefab(ScrollInfo _scrollInfo) {
		self = this;
		scrollInfo = _scrollInfo;
		if (planeCam == null && scrollInfo.planeCam != null) {
			planeCam = scrollInfo.planeCam;
		}
		RegisterCamera();
		InitScrollViewRect(planeCam, topPointTra.position, bottomPointTra.position, scrollCam);
		scrollInfo.startLocalPos.z = 1;
		dragPointTra.localPosition = scrollInfo.startLocalPos;
		yDragPointMin = dragPointTra.position.y;
		// The lower limit of the drag moves by one yRate per hidden item, plus one; e.g. 10 items,
		// 4 visible, yRate -2 and offset 0 give the start y plus 14.
		yDragPointMax = dragPointTra.position.y - ((scrollInfo.instantiateNum - scrollInfo.scrollNum + 1) * scrollInfo.yRate) + scrollInfo.dragOffsetY;
		InstantiateScrollObj();
		return scrollObjArr;
	}

	public GameObject[] SetLocalScrollPrefab(ScrollInfo _scrollInfo) {
		self = this;
		// Unlike SetScrollPrefab, this takes both cameras from the info and neither registers a
		// camera nor sizes the view.
		scrollIndex = 0;
		scrollInfo = _scrollInfo;
		planeCam = scrollInfo.planeCam;
		scrollCam = scrollInfo.scrollCam;
		dragPointTra.localPosition = scrollInfo.startLocalPos;
		yDragPointMin = dragPointTra.position.y;
		yDragPointMax = dragPointTra.position.y - ((scrollInfo.instantiateNum - scrollInfo.scrollNum + 1) * scrollInfo.yRate) + scrollInfo.dragOffsetY;
		InstantiateScrollObj();
		return scrollObjArr;
	}

	void InstantiateScrollObj() {
		// The prefab is activated only while cloning so the clones start active, then it is hidden
		// again.
		scrollInfo.scrollPrefabObj.SetActive(true);
		int createNum = scrollInfo.instantiateNum;
		if (scrollInfo.isOptimization) {
			// Optimization creates one row more than the visible count, but only when there are at
			// least that many items.
			if (scrollInfo.instantiateNum >= scrollInfo.scrollNum + 1) {
				createNum = scrollInfo.scrollNum + 1;
			}
		}
		scrollObjArr = new GameObject[createNum];
		for (int i = 0; i < createNum; i++) {
			GameObject go = Instantiate(scrollInfo.scrollPrefabObj, Vector3.zero, scrollInfo.scrollPrefabObj.transform.rotation) as GameObject;
			scrollObjArr[i] = go;
			go.transform.parent = dragPointTra;
			go.transform.localPosition = new Vector3(0, scrollInfo.yRate * i, 0);
			if (scrollInfo.isOptimization) {
				scrollInfo.showScrollObj(go, i);
			}
		}
		if (createNum > 0) {
			outScrollObj = scrollObjArr[scrollObjArr.Length - 1];
		}
		scrollInfo.scrollPrefabObj.SetActive(false);
	}

	public static void InitScrollViewRect(Camera planeCam, Vector2 topLeftPos, Vector2 bottomRightPos, Camera scrollCam) {
		Vector2 scViewPoint = planeCam.WorldToViewportPoint(topLeftPos);
		print(scViewPoint.y);
		Rect s;
		s = new Rect();
		// Width and height collect the viewport span between the two corners; e.g. top-left (0.1,
		// 0.8) and bottom-right (0.9, 0.3) give width 0.8 and height 0.5.
		s.width -= scViewPoint.x;
		s.height += scViewPoint.y;


		scViewPoint = planeCam.WorldToViewportPoint(bottomRightPos);
		print(scViewPoint.y);
		s.width += scViewPoint.x;
		s.height -= scViewPoint.y;

		// The view is centered horizontally rather than placed at the top-left x, and starts at
		// the bottom corner's y.
		s.x = (1-s.width)/2;
		s.y = scViewPoint.y;
		scrollCam.rect = s;
		scrollCam.orthographicSize = planeCam.orthographicSize * s.height;

		//计算需要大致上按比例显示scrollcam.不然像完成页面.内容就全拉大了.所以希望按比例重新划分camera的orthographicSize
		if (self != null) {
			self.InitScrollCutRect(planeCam, topLeftPos, bottomRightPos);
		}
	}

	public void InitScrollCutRect(Camera planeCam, Vector2 topLeftPos, Vector2 bottomRightPos) {
		// Screen-space rect for taps, spanning the box between the two points.
		Vector2 cutTopLeftPoint = planeCam.WorldToScreenPoint(topLeftPos);
		cutRect = new Rect();
		cutRect.x = cutTopLeftPoint.x;
		cutRect.height = cutTopLeftPoint.y;
		Vector2 cutBottomRightPoint = planeCam.WorldToScreenPoint(bottomRightPos);
		cutRect.y = cutBottomRightPoint.y;
		cutRect.height -= cutRect.y;
		float width = cutBottomRightPoint.x - cutRect.x;
		cutRect.width = width;

		isCutRect = true;
	}

	/// <summary>
	/// Resets to the top and recomputes the drag limit from the stored start y; the rows are
	/// repositioned but not refilled.
	/// </summary>
	public void SetInstantiateNum(int num) {
		scrollIndex = 0;
		scrollInfo.instantiateNum = num;
		yDragPointMax = yDragPointMin - ((scrollInfo.instantiateNum - scrollInfo.scrollNum + 1) * scrollInfo.yRate) + scrollInfo.dragOffsetY;
		ResetScrollPlane();
	}

	public void ResetScrollPlane() {
		for (int i = 0; i < scrollObjArr.Length; i++) {
			scrollObjArr[i].transform.localPosition = new Vector3(0, scrollInfo.yRate * i, 0);
		}
		if (scrollObjArr.Length > 0) {
			outScrollObj = scrollObjArr[scrollObjArr.Length - 1];
		}
	}
}
