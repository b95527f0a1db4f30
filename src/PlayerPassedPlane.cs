/*
 * Shows a horizontal strip of player heads that can be scrolled by dragging or with arrow buttons,
 * and opens a friend card for a tapped head. Init builds the strip from a list of FriendCardInfo
 * and precomputes snap nodes four head-widths apart along with the leftmost allowed content x.
 * With more than five players, only five head objects exist, and DragNowEvent moves them from one
 * end of the strip to the other as the content scrolls. A press on the frame starts
 * DragPlayerPassedPlane, which makes tex_Content follow the pointer, tells a tap from a drag on
 * release and starts MovePlane to glide to a node. The flags isDrag and isMovePlaneOver are shared
 * by Update, both coroutines and the recycling; PlayerHead fills one head and keeps its info for
 * clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PlayerPassedPlane : PlaneManager
{
    public Camera infoCamera;
    public Transform topLeftTrn;
    public Transform bottomRightTrn;
    public Transform tex_Content;
    public GameObject playerPassedHeadPrefab;

    public Animation showBoxAnim;

    /// <summary>
    /// False while MovePlane runs; arrow buttons and new drags are ignored until it is true again.
    /// </summary>
    private bool isMovePlaneOver = true;
    private bool isDrag;
    /// <summary>
    /// Set when there are more players than head objects, which turns on recycling in DragNowEvent.
    /// </summary>
    private bool isLoopMood;

    /// <summary>
    /// Content x positions to snap to, descending from DRAG_PLANE_MAX_X.
    /// </summary>
    private float[] nodes;
    private float dragPlaneMinX;
    private float startTime;
    private float endTime;
    /// <summary>
    /// World x of the prefab head; IsCanSlide measures head positions against it.
    /// </summary>
    private float startWorldPosX;
    /// <summary>
    /// Content x of the previous frame, compared each frame to find the scroll direction.
    /// </summary>
    private float lastPosX;
    private Vector3 startPosition;
    private Vector3 endPosition;

    /// <summary>
    /// Spacing between neighbouring heads in x; one page is four of these, 3.84.
    /// </summary>
    private const float X_RATE = 0.96f;
    private const float DRAG_PLANE_MAX_X = -14.25f;
    private const int SHOW_OBJ_NUM = 5;
    private const float ITEM_START_POSITION_X = -1.45f;
    private const float MOVE_DISTANCE_ADD = 0.18f;
    private const float QUICK_MOVE_JUDGEMENT_TIME = 0.3f;
    private const float ClICK_LIMIT_RANGE = 0.0025f;
    private const float ITEM_START_POSITION_Y = 0.1f;

    private int allObjNum;
    /// <summary>
    /// Index in friendsInfoArr of the head at the left end of the recycled window, kept between 0
    /// and allObjNum - SHOW_OBJ_NUM by IsCanSlide.
    /// </summary>
    private int slideIndex;//滑动到的索引

    private FriendCardInfo[] friendsInfoArr;
    private GameObject[] slideObjArr;

    public static PlayerPassedPlane self;

    private void InitNodesPosition(int playerNum)
    {
        // Gives one node per full group of four players, plus two. For example, 10 players give 4
        // nodes at -14.25, -18.09, -21.93 and -25.77.
        nodes = new float[playerNum / 4 + 2];

        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i] = DRAG_PLANE_MAX_X - (i * X_RATE * 4);
        }
    }

    private void InitPlayerPassedHead(List<FriendCardInfo> friendsInfo)
    {
        int showObjNum = 0;

        // Above five players, only five objects are built and reused; otherwise one is built per
        // player.
        if (friendsInfo.Count > SHOW_OBJ_NUM)
        {
            showObjNum = SHOW_OBJ_NUM;
            isLoopMood = true;
        }
        else
            showObjNum = friendsInfo.Count;

        slideObjArr = new GameObject[showObjNum];

        for (int i = 0; i < showObjNum; i++)
        {
            GameObject go = Instantiate(playerPassedHeadPrefab) as GameObject;
            go.transform.parent = tex_Content;
            go.transform.localPosition = new Vector3(ITEM_START_POSITION_X + X_RATE * i, ITEM_START_POSITION_Y, 0);
            // ClickEvent matches this name to open a card.
            go.name = "btn_PlayerHead";
            go.GetComponent<PlayerHead>().InitHeadPassed(friendsInfo[i]);
            slideObjArr[i] = go;
        }

        // The template is hidden after cloning so only the clones show.
        playerPassedHeadPrefab.SetActive(false);
    }

    public void Init(List<FriendCardInfo> friendsInfo)
    {
        allObjNum = friendsInfo.Count;
        // Read from the template before InitPlayerPassedHead hides it.
        startWorldPosX = playerPassedHeadPrefab.transform.position.x;
        lastPosX = DRAG_PLANE_MAX_X;

        InitNodesPosition(allObjNum);

        friendsInfoArr = friendsInfo.ToArray();

        InitPlayerPassedHead(friendsInfo);

        //允许的最小范围
        if (allObjNum > 4)
        {
            // Example: 8 players give -14.25 - 4 × 0.96 = -18.09, and 10 players give -14.25 - 8 ×
            // 0.96 = -21.93.
            if (allObjNum % 4 == 0)
            {
                dragPlaneMinX = DRAG_PLANE_MAX_X - (allObjNum - 4) * X_RATE;
            }
            else
            {
                dragPlaneMinX = DRAG_PLANE_MAX_X - (allObjNum - (allObjNum % 4)) * X_RATE;
            }
        }
        else
        {
            // Four or fewer players leave no room to scroll.
            dragPlaneMinX = DRAG_PLANE_MAX_X;
        }
    }

    protected override void Start()
    {
        base.Start();
        self = this;
        // Limits infoCamera's viewport to the screen area between the two corner markers.
        InitScrollViewRect(Camera.mainCamera, topLeftTrn.position, bottomRightTrn.position, infoCamera);
    }

    protected override void Update()
    {
        base.Update();

        // Input is ignored while the opening animation plays.
        if (showBoxAnim.isPlaying)
            return;

        if (Input.GetButtonDown("Fire1"))
        {
            if (TouchControl())
            {
                // Start position and time are recorded for any hit. The arrow handlers compare
                // against them on release so that only quick taps count.
                startPosition = tex_Content.position;
                startTime = Time.time;

                switch (hit.transform.name)
                {
                    case "tex_FrameIn":
                        if (!isMovePlaneOver)
                            return;

                        isDrag = true;
                        PlayAudio(clickAudioClip);
                        StartCoroutine(DragPlayerPassedPlane(tex_Content));
                        break;
                }
            }
        }

        if (Input.GetButtonUp("Fire1"))
        {
            if (TouchControl())
            {
                // Buttons act only when the press did not start a drag.
                if (!isDrag)
                {
                    switch (hit.transform.name)
                    {
                        case "btn_Left":
                            if (!isMovePlaneOver)
                                return;

                            MoveLeftEvent();
                            break;
                        case "btn_Right":
                            if (!isMovePlaneOver)
                                return;

                            MoveRightEvent();
                            break;
                        case "btn_Cancel":
                            CloseThisPlane();
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        // Runs every frame; the content is moving left when its x has dropped since the last
        // frame.
        DragNowEvent((tex_Content.position.x < lastPosX));

        lastPosX = tex_Content.position.x;
    }

    private void DragNowEvent(bool isLeft)
    {
        // Recycles only while a drag or a MovePlane glide is active, and only in loop mode.
        if (isDrag || !isMovePlaneOver)
        {
            if (isLoopMood)
            {
                for (int i = 0; i < SHOW_OBJ_NUM; i++)
                {
                    // Moving left, slots are checked from the leftmost logical position onward;
                    // moving right, from the rightmost backward. This way each recycled object
                    // becomes the new neighbour for the next check.
                    int index = isLeft ? GetSlideObjArrIndex(slideIndex + i) : GetSlideObjArrIndex(slideIndex + SHOW_OBJ_NUM - 1 - i);

                    if (IsCanSlide(slideObjArr[index], isLeft))
                    {
                        ChangeSlideObj(slideObjArr[index], isLeft);
                    }
                }
            }
        }
    }

    private void ChangeSlideObj(GameObject outObj, bool isLeft)
    {
        Vector3 changeValue = new Vector3(X_RATE, 0, 0);
        int index = slideIndex;

        if (isLeft)
        {
            // Moving left, the outgoing object goes one step right of the current rightmost head
            // (logical slideIndex + 4) and shows the next player. Example: with slideIndex 0, slot
            // 0 is placed after slot 4, slideIndex becomes 1 and the object shows player 5.
            int slideArrIndex = GetSlideObjArrIndex(SHOW_OBJ_NUM - 1 + slideIndex);
            outObj.transform.localPosition = slideObjArr[slideArrIndex].transform.localPosition + changeValue;
            slideIndex++;
            index = SHOW_OBJ_NUM - 1 + slideIndex;
        }
        else
        {
            // Moving right, the object goes one step left of the current leftmost head, slideIndex
            // drops by one, and the object shows that player.
            int slideArrIndex = GetSlideObjArrIndex(slideIndex);
            outObj.transform.localPosition = slideObjArr[slideArrIndex].transform.localPosition - changeValue;
            slideIndex--;
            index = slideIndex;
        }

        PlayerHead head = outObj.GetComponent<PlayerHead>();

        if (head != null)
        {
            head.InitHeadPassed(friendsInfoArr[index]);
        }
    }

    /// <summary>
    /// 是否可以滑动
    /// </summary>
    /// <returns></returns>
    private bool IsCanSlide(GameObject slideObj, bool isLeft)
    {
        // Leftwards, an object may be recycled once it is more than one step left of the start x
        // and unseen players remain. Rightwards, it may be recycled once it is more than four
        // steps right of the start and slideIndex is above 0.
        float pos = slideObj.transform.position.x;

        //判断滑动的目标是否已经超出屏幕
        if (isLeft && pos < startWorldPosX - X_RATE && slideIndex < allObjNum - SHOW_OBJ_NUM)
            return true;
        else if (!isLeft && pos > startWorldPosX + X_RATE * 4 && slideIndex > 0)
            return true;

        return false;
    }

    private int GetSlideObjArrIndex(int nowIndex)
    {
        int value = nowIndex;

        // Wraps logical indices onto the five objects, so 7 maps to slot 2; values below 5 are
        // returned unchanged.
        if (value >= SHOW_OBJ_NUM)
        {
            value = value % SHOW_OBJ_NUM;
        }

        return value;
    }

    private void InitScrollViewRect(Camera planeCam, Vector3 topLeftPos, Vector3 bottomRightPos, Camera scrollCam)
    {
        // Both corners are mapped into planeCam's viewport. Width is right x minus left x and
        // height is top y minus bottom y; the rect is centred horizontally and starts at the
        // bottom corner's y. Example: corners (0.1, 0.8) and (0.9, 0.2) give x 0.1, y 0.2, width
        // 0.8 and height 0.6.
        Vector2 leftPos = planeCam.WorldToViewportPoint(topLeftPos);
        Rect viewportRect = new Rect();

        viewportRect.width -= leftPos.x;
        viewportRect.height += leftPos.y;

        leftPos = planeCam.WorldToViewportPoint(bottomRightPos);
        viewportRect.width += leftPos.x;
        viewportRect.height -= leftPos.y;

        viewportRect.x = (1 - viewportRect.width) / 2;
        viewportRect.y = leftPos.y;

        scrollCam.rect = viewportRect;
    }

    IEnumerator DragPlayerPassedPlane(Transform dragPoint)
    {
        // A temporary pivot at the pointer's x. Parenting tex_Content to it makes the content
        // follow horizontal pointer movement while keeping its offset.
        GameObject dragControlPoint = new GameObject("dragControlPoint");

        dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0));
        dragPoint.parent = dragControlPoint.transform;

        while (true)
        {
            dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0));

            if (Input.GetButtonUp("Fire1"))
            {
                endPosition = dragPoint.position;
                endTime = Time.time;

                // A squared movement under 0.0025 (0.05 units) in under 0.3 s counts as a tap. In
                // that case isDrag is cleared and the tap goes to ClickEvent instead of snapping.
                if ((startPosition - endPosition).sqrMagnitude < ClICK_LIMIT_RANGE && endTime - startTime < QUICK_MOVE_JUDGEMENT_TIME)
                {
                    isDrag = false;
                    ClickEvent();
                }

                break;
            }
            yield return null;
        }

        // The content is reparented to this plane before the pivot is destroyed, so it is not
        // destroyed along with the pivot.
        dragPoint.parent = transform;
        Destroy(dragControlPoint);

        if (isDrag)
        {
            endTime = Time.time;

            // A flick shorter than 0.3 s snaps one node in the drag direction. If the content
            // ended past either bound, it glides back toward that bound instead.
            bool isMoveToRight = false;
            float moveToPoint;

            //判断快速滑动
            if (endTime - startTime < QUICK_MOVE_JUDGEMENT_TIME)
            {
                //若想着左侧乱跑
                if (endPosition.x > DRAG_PLANE_MAX_X)
                {
                    isMoveToRight = false;
                }
                //若想着右侧乱跑
                else if (endPosition.x < dragPlaneMinX)
                {
                    isMoveToRight = true;
                }
                else
                {
                    isMoveToRight = startPosition.x < endPosition.x;
                }

                moveToPoint = ReturnMoveToPoint(startPosition.x, endPosition.x, true);
            }
            else
            {
                // A slow drag snaps to the nearest node and glides right when the content ended
                // left of that node.
                moveToPoint = ReturnMoveToPoint(startPosition.x, endPosition.x, false);

                if (endPosition.x < moveToPoint)
                {
                    isMoveToRight = true;
                }
            }

            StartCoroutine(MovePlane(isMoveToRight, moveToPoint));
        }
    }

    /// <summary>
    /// 返回当前最临近的点
    /// </summary>
    /// <param name="startPositionX"></param>
    /// <param name="endPositionX"></param>
    /// <returns></returns>
    private float ReturnMoveToPoint(float startPositionX, float endPositionX, bool isQuickMove)
    {
        // Positions beyond either bound clamp to that bound; otherwise the pair of nodes around
        // endPositionX is searched.
        if (endPositionX >= DRAG_PLANE_MAX_X)
            return DRAG_PLANE_MAX_X;
        else if (endPositionX <= dragPlaneMinX)
            return dragPlaneMinX;
        else
        {
            for (int i = 0; i < nodes.Length - 1; i++)
            {
                // Example with end -16 between -14.25 and -18.09: a quick rightward drag returns
                // -14.25 and a quick leftward one returns -18.09. A slow drag takes the closer
                // node, here -14.25 at 1.75 rather than 2.09 away.
                if (nodes[i] > endPositionX && nodes[i + 1] <= endPositionX)
                {
                    if (isQuickMove)
                    {
                        if (startPositionX < endPositionX)
                            return nodes[i];
                        else
                            return nodes[i + 1];
                    }
                    else
                        return Math.Abs(nodes[i] - endPositionX) < Math.Abs(endPositionX - nodes[i + 1]) ? nodes[i] : nodes[i + 1];
                }
            }
            // Reached only when no pair of nodes brackets the position.
            return 0;
        }
    }

    IEnumerator MovePlane(bool isMoveToRight, float moveToPoint)
    {
        // Clearing isMovePlaneOver blocks drags and arrow moves and keeps DragNowEvent recycling
        // during the glide.
        isMovePlaneOver = false;

        int sign = isMoveToRight ? 1 : -1;

        while (true)
        {
            float moveDistanceX = 0.17f * sign;
            // Moves 0.17 per frame until within 0.18 of the target. The catch window is 0.36 wide,
            // so when moving toward the target a step cannot pass over it. The content then snaps
            // exactly to the target and both flags are reset.
            if ((tex_Content.position.x > (moveToPoint - MOVE_DISTANCE_ADD)) && (tex_Content.position.x < (moveToPoint + MOVE_DISTANCE_ADD)))
            {
                tex_Content.position = new Vector3(moveToPoint, tex_Content.position.y, tex_Content.position.z);
                isMovePlaneOver = true;
                isDrag = false;
                break;
            }
            else
            {
                tex_Content.Translate(new Vector3(moveDistanceX, 0, 0));
            }

            yield return null;
        }
    }
    #region 按下箭头
    private void MoveLeftEvent()
    {
        // The arrow counts only as a quick tap, by the same test used for a drag release. It then
        // moves the content one page (3.84) right from its current x.
        endPosition = tex_Content.position;
        endTime = Time.time;

        if ((startPosition - endPosition).sqrMagnitude < ClICK_LIMIT_RANGE && endTime - startTime < QUICK_MOVE_JUDGEMENT_TIME)
        {
            PlayAudio(clickAudioClip);
            // Does nothing when the content is already within 0.18 of the right bound.
            if ((tex_Content.position.x + MOVE_DISTANCE_ADD) >= DRAG_PLANE_MAX_X)
            {
                return;
            }

            float endPoint = tex_Content.position.x + X_RATE * 4;
            StartCoroutine(MovePlane(true, endPoint));
        }
    }

    private void MoveRightEvent()
    {
        // Mirror of MoveLeftEvent: moves one page left and refuses near dragPlaneMinX.
        endPosition = tex_Content.position;
        endTime = Time.time;

        if ((startPosition - endPosition).sqrMagnitude < ClICK_LIMIT_RANGE && endTime - startTime < QUICK_MOVE_JUDGEMENT_TIME)
        {
            PlayAudio(clickAudioClip);
            if ((tex_Content.position.x - MOVE_DISTANCE_ADD) <= dragPlaneMinX)
            {
                return;
            }

            float endPoint = tex_Content.position.x - X_RATE * 4;
            StartCoroutine(MovePlane(false, endPoint));
        }
    }
    #endregion
    #region 拖动、点击玩家头像
    private void ClickPlayerHeadEvent()
    {
        // Opens the friend card with the info stored on the tapped head.
        PlayerHead head = hit.transform.GetComponent<PlayerHead>();
        RolePlane.self.ShowFriendCardPlane(head.friendInfoSave);
    }
    private void ClickEvent()
    {
        // Heads are hit-tested through infoCamera, the camera limited to the scroll area.
        if (TouchControl(infoCamera))
        {
            switch (hit.transform.name)
            {
                case "btn_PlayerHead":
                    ClickPlayerHeadEvent();
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}

/// <summary>
/// One head in the strip; it is filled again each time it is recycled.
/// </summary>
public class PlayerHead : MonoBehaviour 
{
    public GameObject headPhotoObj;
    public TextMesh friendNameTm;
    public FriendCardInfo friendInfoSave;
    public Texture2D guestIconTex;

    public void InitHeadPassed(FriendCardInfo info)
    {
        // Stored so ClickPlayerHeadEvent can open the card for this head.
        friendInfoSave = info;

        // Without Momo info, the head shows an empty name and guestIconTex.
        if (info.momoUserInfo != null)
        {
            SetPlayerName(info.momoUserInfo.emojiName);
            FriendNet.SetPhotoTexture(headPhotoObj.renderer.material, info.momoUserInfo.iconTex);
        }
        else
        {
            SetPlayerName(string.Empty);
            headPhotoObj.renderer.material.mainTexture = guestIconTex;
        }
    }

    private void SetPlayerName(string name)
    {
        string nameStr = string.Empty;
        // Names longer than 10 characters are cut to 10 and followed by two dots, so a
        // 12-character name shows its first 10 plus "..".
        if (name.Length > 10)
            nameStr = name.Substring(0, 10) + "..";
        else
            nameStr = name;

        EmojiText.SetEmojiStr(nameStr, friendNameTm, false);
    }
}
