/*
 * Base behaviour for screen panels: it reads pointer clicks by raycasting from a camera, handles
 * the shared cancel and close buttons, and tears a panel down on close. Closing raises the static
 * CloseEvent, runs the caller's callbacks, hands the panel's number objects back to
 * NumControlText's pool, unloads the panel's asset bundles and destroys the object. Subclasses
 * also get pooled audio playback, material texture loading, and coroutines for fading, slider and
 * drag input and shaking. The raycast result, the touch switch and the drag flag are static, so
 * every panel reads the same values and the most recent raycast wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


public class PlaneManager : MonoBehaviour
{
    public delegate void CloseEventHandle();
    public static event CloseEventHandle CloseEvent;

    public Material[] unloadArrMat;

    protected int pageID;
    protected bool hasClick = false;
    protected bool hasPlane = false;
    /// <summary>
    /// Static and shared by every panel; each TouchControl overload overwrites it, and Update reads
    /// it right after a successful raycast.
    /// </summary>
    protected static RaycastHit hit;
    /// <summary>
    /// Camera used by the parameterless and layer TouchControl overloads; while null they fall back
    /// to Camera.mainCamera.
    /// </summary>
    protected Camera rayCamera;

    /// <summary>
    /// Bundles this panel registered, keyed by url; UnLoadAssetBundle empties it when the panel is
    /// cleared.
    /// </summary>
    protected Dictionary<string, AssetBundle> assetList = new Dictionary<string, AssetBundle>();

    protected static Action SelectTrueEvent;

    /// <summary>
    /// Forwards to the BoxPlane script held by RolePlane.self, so it needs that instance to exist
    /// when read.
    /// </summary>
    public static BoxPlane boxPlane
    {
        get
        {
            return RolePlane.self.boxPlaneScript;
        }
    }

    List<AudioSource> audioSourceList = new List<AudioSource>();
    AudioClip _clickAudioClip;
    /// <summary>
    /// Loads the click sound from Resources the first time it is read and then reuses the cached
    /// clip.
    /// </summary>
    protected AudioClip clickAudioClip
    {
        get
        {
            if (_clickAudioClip == null)
            {
                _clickAudioClip = Resources.Load("Sounds/menuHit") as AudioClip;
            }
            return _clickAudioClip;
        }
    }

    /// <summary>
    /// Global switch checked by every TouchControl overload, so turning it off blocks clicks on all
    /// panels at once.
    /// </summary>
    public static bool isCanTouch = true;

    /// <summary>
    /// Only canTouch is used; objectClass has no effect on the result.
    /// </summary>
    public static void SetTouch(object objectClass,bool canTouch)
    {
        isCanTouch = canTouch;
    }

    /// <summary>
    /// Turns the UI camera's input component back on, undoing OnEnable once this panel is hidden or
    /// destroyed.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (UICamera.currentCamera != null)
        {
            UICamera.currentCamera.GetComponent<UICamera>().enabled = true;
        }
    }

    /// <summary>
    /// Turns off the UI camera's input component while the panel is active, so pointer input comes
    /// only through the raycasts below.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (UICamera.currentCamera != null)
        {
            UICamera.currentCamera.GetComponent<UICamera>().enabled = false;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        // Cleared every frame so that hasClick only reports a button handled in this frame.
        hasClick = false;

        if (!TouchControl()){
            return;
        }

        // Reached only after a raycast hit, so hit.transform is set here.
        if (Input.GetButtonUp("Fire1"))
        {
            switch (hit.transform.name)
            {
                case "btn_Cancel":
                    PlayAudio(clickAudioClip);
                    hasClick = true;
                    hasPlane = false;
                    break;
                case "btn_Close":
                    // Close buttons of other panels share this name; comparing root names closes
                    // only the panel whose hierarchy holds the hit button.
                    if (hit.transform.root.name == transform.name)
                    {
                        CloseMainPlane();
                        hasClick = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Set by DragFunction once the pointer has moved far enough to count as a drag, and cleared in
    /// LateUpdate on release, so Update code in the same frame can still see that the release ended
    /// a drag.
    /// </summary>
    protected static bool hasDrag = false;

    private void LateUpdate()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            hasDrag = false;
        }
    }

    /// <summary>
    /// Loads the texture for the first material only, using the object's name without the "(Clone)"
    /// suffix: an object named "ShopPlane(Clone)" loads "SM/ShopPlane".
    /// </summary>
    public void LoadTexture()
    {
        if (unloadArrMat.Length > 0)
        {
            LoadTexture(unloadArrMat[0], "SM/" + transform.name.Replace("(Clone)", string.Empty));
        }
    }

    /// <summary>
    /// Unlike LoadTexture, each material is matched by its own name, so the material "Icon" loads
    /// "SM/Icon".
    /// </summary>
    public void LoadMaterial()
    {
        foreach (Material mat in unloadArrMat)
        {
            LoadTexture(mat, "SM/" + mat.name);
        }
    }

    /// <summary>
    /// The length guard looks at unloadArrMat, not at mat; if the array is empty, nothing is
    /// assigned even for a material passed in from elsewhere.
    /// </summary>
    public void LoadTexture(Material mat, string url)
    {
        if (unloadArrMat.Length > 0)
        {
            mat.mainTexture = Resources.Load(url) as Texture;
        }
    }

    /// <summary>
    /// Unloads each material's texture from memory and clears the reference, so LoadTexture or
    /// LoadMaterial must run again before the materials are shown.
    /// </summary>
    public void UnLoadTexture()
    {
        if (unloadArrMat.Length > 0)
        {
            foreach (Material mat in unloadArrMat)
            {
                Resources.UnloadAsset(mat.mainTexture);
                mat.mainTexture = null;
            }
        }
    }

    protected virtual void ClearPlane()
    {
        // Only the list is cleared; sources parented to this panel go away when DestorySelf
        // destroys the object.
        audioSourceList.Clear();
        UnLoadAssetBundle();
    }

    protected virtual void DestorySelf()
    {
        ClearPlane();
        Destroy(gameObject);
    }

    protected void LoadAssetBundle(string url)
    {
        StartCoroutine(LoadAssetBundleFunction(url));
    }

    /// <summary>
    /// A url already in assetList is skipped. Otherwise the coroutine waits for the download to
    /// finish before reading and registering the bundle.
    /// </summary>
    IEnumerator LoadAssetBundleFunction(string url)
    {
        if (!assetList.ContainsKey(url))
        {
            yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(url));
            AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
            assetList.Add(url, bundle);
        }
    }

    /// <summary>
    /// Registers a bundle loaded elsewhere so that it is unloaded with this panel; for a repeated
    /// url the first bundle is kept.
    /// </summary>
    public void SetAssetBundle(string url, AssetBundle assetBunld)
    {
        if (!assetList.ContainsKey(url))
        {
            assetList.Add(url, assetBunld);
        }
    }

    public void UnLoadAssetBundle()
    {
        foreach (var item in assetList)
        {
            // Keys containing "MachinePlane" are not passed to AssetBundleManager.Unload, but they
            // are still dropped from assetList by the Clear below.
            if (item.Key.Contains("MachinePlane"))
            {
            }
            else
            {
                AssetBundleManager.Unload(item.Key);
            }
        }
        assetList.Clear();
    }

    /// <summary>
    /// Highlights one tab. An index past the end changes nothing, and a negative index sets every
    /// tab to the unselected state. For index 1 of three tabs, tab 1 plays animation 1 at z -0.01,
    /// and tabs 0 and 2 play animation 0 at z 0.01.
    /// </summary>
    protected void SetSelectBar(int showPlaneIndex, PackedSprite[] selectBarPsArr)
    {
        if (showPlaneIndex >= selectBarPsArr.Length)
        {
            return;
        }
        for (int i = 0; i < selectBarPsArr.Length; i++)
        {
            int showInt = 0;
            Vector3 pos = selectBarPsArr[i].transform.localPosition;
            if (showPlaneIndex == i)
            {
                showInt = 1;
                pos.z = -0.01f;
            }
            else
            {
                showInt = 0;
                pos.z = 0.01f;
            }
            selectBarPsArr[i].PlayAnim(showInt);
            selectBarPsArr[i].transform.localPosition = pos;
        }
    }

    public void CloseThisPlane()
    {
        CloseMainPlane();
    }

    /// <summary>
    /// The order matters. Number objects are detached before DestorySelf, so they are not destroyed
    /// along with the panel's hierarchy. CloseEvent handlers and callbacks run while the panel
    /// still exists, and null callbacks are skipped.
    /// </summary>
    protected virtual void CloseMainPlane(params Action[] overFunction)
    {
        CollectNumobj();
        if (CloseEvent != null)
        {
            CloseEvent();
        }
        foreach (Action fun in overFunction)
        {
            if (fun != null)
            {
                fun();
            }
        }
        DestorySelf();
    }

    /// <summary>
    /// Rebuilds the array through the ref parameter: with [a, b] and addAction c, isAddFirst gives
    /// [c, a, b] and otherwise [a, b, c].
    /// </summary>
    public void AddActionArray(ref Action[] action, Action addAction, bool isAddFirst = false)
    {
        List<Action> arr = new List<Action>(action);
        if (isAddFirst)
        {
            arr.Insert(0, addAction);
        }
        else
        {
            arr.Add(addAction);
        }
        action = new Action[arr.Count];
        arr.CopyTo(action);
    }

    /// <summary>
    /// Empty hook that CollectNumobj calls before returning number objects to the pool.
    /// </summary>
    protected virtual void SetCollectNumParent()
    {

    }

    /// <summary>
    /// Does nothing if either pool list is null. The index advances only when the current entry
    /// stays, because Remove shifts later entries down. Destroyed entries are dropped. Entries
    /// under this panel's root are unparented, hidden and moved to initObjList.
    /// </summary>
    public void CollectNumobj()
    {
        if (NumControlText.usedObjList == null
            || NumControlText.initObjList == null)
        {
            return;
        }
        SetCollectNumParent();
        for (int i = 0; i < NumControlText.usedObjList.Count;)
        {
            GameObject obj = NumControlText.usedObjList[i];
            if (obj == null)
            {
                NumControlText.usedObjList.Remove(obj);
                continue;
            }
            if (obj.transform.root == transform)
            {
                obj.transform.parent = null;
                obj.renderer.enabled = false;
                NumControlText.usedObjList.Remove(obj);
                NumControlText.initObjList.Add(obj);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Returns true only when the ray hits a collider and touch is enabled. The shared hit is
    /// written even while touch is disabled.
    /// </summary>
    protected bool TouchControl()
    {
         Camera cam = (rayCamera == null ? Camera.mainCamera : rayCamera);
         Ray ray = cam.ScreenPointToRay(Input.mousePosition);
         if (Physics.Raycast(ray, out hit) && isCanTouch)
         {
             return true;
         }
         return false;
    }

    protected bool TouchControl(Camera cam)
    {
         Ray ray = cam.ScreenPointToRay(Input.mousePosition);
         if (Physics.Raycast(ray, out hit) && isCanTouch)
         {
             return true;
         }
         return false;
    }

    /// <summary>
    /// The argument is used as a layer index, not a bit mask. A value of 5 tests only layer mask 1
    /// &lt;&lt; 5 = 32, within 1000 units.
    /// </summary>
    protected bool TouchControl(int layerMask)
    {
         Camera cam = (rayCamera == null ? Camera.mainCamera : rayCamera);

         Ray ray = cam.ScreenPointToRay(Input.mousePosition);
         if (Physics.Raycast(ray, out hit, 1000f, (1 << layerMask)) && isCanTouch)
         {
             return true;
         }
         return false;
    }

    /// <summary>
    /// The first source holding the clip decides the answer, even if another source with the same
    /// clip is playing.
    /// </summary>
    protected bool IsAudioPlaying(AudioClip audioClip)
    {
        foreach (AudioSource audioSource in audioSourceList)
        {
            if (audioSource.clip == audioClip)
            {
                return audioSource.isPlaying;
            }
        }
        return false;
    }

    protected AudioSource PlayAudio(AudioClip playClip)
    {
        return PlayAudio(playClip, 1.0f);
    }

    protected AudioSource PlayAudio(AudioClip playClip, float volume)
    {
        return PlayAudio(playClip, volume, 1f);
    }

    protected AudioSource PlayAudio(AudioClip playClip, float volume, float speed)
    {
        return PlayAudio(playClip, volume, speed, 0f);
    }

    /// <summary>
    /// Returns null without playing when this component has been destroyed or the "isSoundOff"
    /// preference is 1. Entries whose objects were destroyed are pruned first, then an idle source
    /// on an active object is reused. The loop keeps the last such source in the list.
    /// </summary>
    protected AudioSource PlayAudio(AudioClip playClip, float volume, float speed, float destroyWaitTime)
    {
        if (this == null || transform == null || PlayerPrefs.GetInt("isSoundOff") == 1)
        {
            return null;
        }

        int showAudioPos = -1;
        audioSourceList.RemoveAll(s => s == null);
        for (int i = 0; i < audioSourceList.Count; i++)
        {
            if (!audioSourceList[i].isPlaying && audioSourceList[i].gameObject.activeSelf)
            {
                showAudioPos = i;
            }
        }

        AudioSource audioSource = null;
        if (showAudioPos == -1)
        {
            // Only one new source is made, when no idle one exists. The name uses the list count
            // before adding, so a third source is named "AudioSource3".
            GameObject audioObj = new GameObject("AudioSource" + (audioSourceList.Count + 1));
            audioObj.AddComponent("AudioSource");
            // A zero wait keeps the new source under this panel for reuse; otherwise it is
            // destroyed after the wait and dropped from the list by a later call.
            if (destroyWaitTime == 0.0f)
            {
                audioObj.transform.parent = transform;
            }
            else
            {
                Destroy(audioObj, destroyWaitTime);
            }
            audioSource = audioObj.audio;
            audioSourceList.Add(audioSource);
        }
        else
        {
            audioSource = audioSourceList[showAudioPos];
        }
        // Every setting is applied each time, because a reused source still carries the volume,
        // clip and pitch of its last use.
        audioSource.volume = volume;
        audioSource.clip = playClip;
        audioSource.pitch = speed;
        audioSource.playOnAwake = false;
        audioSource.Play();

        return audioSource;
    }

    /// <summary>
    /// Stops only the first source holding the clip; other sources playing the same clip keep
    /// playing.
    /// </summary>
    public void StopAudio(AudioClip stopClip)
    {
        foreach (AudioSource audioSource in audioSourceList)
        {
            if (audioSource.clip == stopClip)
            {
                audioSource.Stop();
                break;
            }
        }
    }

    protected void AlphaChange(PackedSprite changePs, float timeLimit, bool isAscending, bool isLoop, float startAlpha, float targetAlpha, bool isFinishDestroy)
    {
        StartCoroutine(AlphaChangeFunction(changePs, timeLimit, isAscending,isLoop, startAlpha, targetAlpha,isFinishDestroy));
    }

    /// <summary>
    /// Alpha moves from startAlpha toward targetAlpha in step with the progress returned by
    /// StaticFunctions.GetScaleValue. With isLoop, each elapsed period shifts the window forward
    /// and swaps the two ends, so 0 to 1 over 1 second fades back from 1 to 0 over the next second.
    /// Without it, the loop ends after the period, and the sprite is then destroyed if
    /// isFinishDestroy is set.
    /// </summary>
    IEnumerator AlphaChangeFunction(PackedSprite changePs, float timeLimit, bool isAscending, bool isLoop, float _startAlpha, float _targetAlpha, bool isFinishDestroy)
    {
        float startTime = Time.time;
        float endTime = startTime + timeLimit;
        float startAlpha = _startAlpha;
        float targetAlpha = _targetAlpha;
        Color nowColor = new Color(changePs.Color.r,changePs.Color.g,changePs.Color.b,startAlpha);
        while (true)
        {
            // Stops quietly if the sprite was destroyed while the fade was running.
            if (changePs == null)
            {
                yield break;
            }

            if (Time.time >= endTime)
            {
                if (isLoop)
                {
                    startTime += timeLimit;
                    endTime += timeLimit;
                    float temp = startAlpha;
                    startAlpha = targetAlpha;
                    targetAlpha = temp;
                }else{
                    break;
                }
            }

            float progress = StaticFunctions.GetScaleValue(Time.time, startTime, endTime);
            nowColor.a = startAlpha + (targetAlpha - startAlpha) * progress;
            changePs.Color = nowColor;
            yield return null;
        }

        if (isFinishDestroy)
        {
            Destroy(changePs.gameObject);
        }
    }

    /// <summary>
    /// Each frame the button follows the pointer's world y, clamped to [ySliderMin, ySliderMax],
    /// while keeping its starting x and z. The optional dragPoint moves the opposite way: the
    /// slider at its maximum puts dragPoint at yDragPointMin. The coroutine ends on release.
    /// </summary>
    protected IEnumerator SliderFunction(Transform sliderBtn, float ySliderMin, float ySliderMax, Transform dragPoint = null, float yDragPointMin = 0, float yDragPointMax = 0, Camera inputCamera = null)
    {
        Vector3 startPosition = sliderBtn.position;
        while (true)
        {
            Camera useCamera = inputCamera == null ? Camera.mainCamera : inputCamera;
            Vector3 inputWorldPoint = useCamera.ScreenToWorldPoint(Input.mousePosition);
            inputWorldPoint.x = startPosition.x;
            inputWorldPoint.z = startPosition.z;
            if (inputWorldPoint.y > ySliderMax)
            {
                inputWorldPoint.y = ySliderMax;
            }
            else if(inputWorldPoint.y < ySliderMin)
            {
                inputWorldPoint.y = ySliderMin;
            }
            sliderBtn.position = inputWorldPoint;

            float progress = StaticFunctions.GetScaleValue(inputWorldPoint.y, ySliderMin, ySliderMax);
            if (dragPoint != null)
            {
                dragPoint.position = new Vector3(dragPoint.position.x, Mathf.Lerp(yDragPointMax, yDragPointMin, progress), dragPoint.position.z);
            }

            if (Input.GetButtonUp("Fire1"))
            {
              break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits for the button to be held with the pointer at least 20 pixels from where it started
    /// (squared distance 400). A release before that counts as a tap, which calls TouchEvent and
    /// ends without dragging.
    /// </summary>
    protected IEnumerator DragFunction(Transform dragPoint, bool canDrag, float yDragPointMin, float yDragPointMax, Transform sliderBtn = null, float ySliderMin = 0, float ySliderMax = 0, Action TouchEvent = null, Action<bool> DragNowEvent = null)
    {
        Vector3 startPoint = Input.mousePosition;
        Vector3 startPosition = dragPoint.position;
        float lastPosY = Input.mousePosition.y;
        while (true)
        {
            if (Input.GetButton("Fire1") && Vector3.SqrMagnitude(Input.mousePosition - startPoint) >= 400f){
                break;
            }

            if (Input.GetButtonUp("Fire1")){
                if (TouchEvent != null)
                {
                    TouchEvent();
                }
                yield break;
            }
            yield return null;
        }

        hasDrag = true; 

        if (canDrag)
        {
            // A temporary parent tracks the pointer's world y, so the reparented dragPoint keeps
            // its offset from the pointer while dragged.
            GameObject dragControlPoint = new GameObject("DragControlPoint");
            dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0f, Input.mousePosition.y, 0f));
            Transform dragPointParent = dragPoint.parent;
            dragPoint.parent = dragControlPoint.transform;

            while (true)
            {
                dragControlPoint.transform.position = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0f, Input.mousePosition.y, 0f));
                // Clamping resets x and z to the starting position, while y is pinned to the
                // nearest limit.
                if (dragPoint.position.y < yDragPointMin)
                {
                    dragPoint.position = new Vector3(startPosition.x, yDragPointMin, startPosition.z);
                }else if (dragPoint.position.y > yDragPointMax)
                {
                    dragPoint.position = new Vector3(startPosition.x, yDragPointMax, startPosition.z);
                }

                float progress = StaticFunctions.GetScaleValue(dragPoint.position.y, yDragPointMin, yDragPointMax);
                if (sliderBtn != null)
                {
                    // The slider moves inversely to the content: dragPoint at its minimum puts the
                    // slider at ySliderMax.
                    sliderBtn.position = new Vector3(sliderBtn.position.x, Mathf.Lerp(ySliderMax, ySliderMin, progress), sliderBtn.position.z);
                }
                if (DragNowEvent != null)
                {
                    // Receives true when the pointer moved up on screen since the previous frame.
                    DragNowEvent(Input.mousePosition.y > lastPosY);
                }
                lastPosY = Input.mousePosition.y;
                
                if (Input.GetButtonUp("Fire1")){
                    break;
                }
                yield return null;
            }
            // The original parent is restored before the temporary object is destroyed; otherwise
            // dragPoint would be destroyed with it.
            dragPoint.parent = dragPointParent;
            dragControlPoint.transform.localPosition = Vector3.zero;
            Destroy(dragControlPoint);
        }
    }

    /// <summary>
    /// Reads the last character as a one-based digit: "btn3" gives 2. int.Parse throws if that
    /// character is not a digit.
    /// </summary>
    protected static int GetNameIndex(string name)
    {
        return int.Parse(name[name.Length - 1].ToString()) - 1;
    }

    /// <summary>
    /// Setting this to false from outside ends a running ShakeFunction on its next frame.
    /// </summary>
    protected bool isShaking = false;

    /// <summary>
    /// Each frame offsets the start position by a fresh random amount within ±xRange and ±yRange.
    /// With isDecreasing, the amount is blended toward zero by the time progress, so the shake
    /// fades out. On timeout or when isShaking is cleared, the position is restored before EndEvent
    /// runs.
    /// </summary>
    protected IEnumerator ShakeFunction(Transform shakeTra, float timeLimit, float xRange, float yRange, bool isDecreasing, Action EndEvent = null)
    {
        float startTime = Time.time;
        Vector3 shakeTraStartPos = shakeTra.position;

        isShaking = true;
        while (true)
        {
            if (!isShaking || Time.time - startTime >= timeLimit)
            {
                shakeTra.position = shakeTraStartPos;
                if (EndEvent != null)
                {
                    EndEvent();
                }
                isShaking = false;
                break;
            }

            float progress = 0f;
            if (isDecreasing)
            {
                progress = StaticFunctions.GetScaleValue(Time.time, startTime, startTime + timeLimit);
            }

            float xValue = Mathf.Lerp(UnityEngine.Random.Range(-xRange, xRange), 0f, progress);
            float yValue = Mathf.Lerp(UnityEngine.Random.Range(-yRange, yRange), 0f, progress);
            shakeTra.position = shakeTraStartPos + new Vector3(xValue, yValue, 0f);
            yield return null;
        }
    }

    /// <summary>
    /// Shakes with the same range on both axes by waiting on the two-range version.
    /// </summary>
    protected IEnumerator ShakeFunction(Transform shakeTra, float timeLimit, float range, bool isDecreasing, Action EndEvent = null)
    {
        yield return StartCoroutine(ShakeFunction(shakeTra, timeLimit, range, range, isDecreasing, EndEvent));
    }
}
