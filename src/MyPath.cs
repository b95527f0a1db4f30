/*
 * Three MonoBehaviours and two data classes share this file. MyPath keeps named point paths in
 * static dictionaries and builds a segment table from each one, giving every segment a slice of 0
 * to 1 based on its share of the total 2D length, so callers can place objects at a fraction of
 * the way along. MySoundManager plays clips on objects spawned from the "Audio" pool and, for
 * non-looping sounds, despawns them after a timer; AudioCheck records the pool serial number so a
 * later check can tell whether the object has since been reused. NumControlText shows a number
 * string as a row of PackedSprite children, picking each frame from a per-character value plus the
 * ColorKind base, and can count from a start value to a target over real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PI;

/// <summary>
/// 路徑貼齊
/// </summary>

public class MyPath : MonoBehaviour {

    /// <summary>
    /// Segment tables built by InitPath from the matching entry in paths2, under the same name.
    /// Only the x and y of each point are used.
    /// </summary>
    public static Dictionary<string, List<SplineSegment>> paths = new Dictionary<string, List<SplineSegment>>();
    /// <summary>
    /// Raw point arrays. InitPath reads a path back by name through GetPath, so a name must be
    /// stored here before its segments are built.
    /// </summary>
    public static Dictionary<string, Vector3[]> paths2 = new Dictionary<string, Vector3[]>();
    public static Dictionary<string, Vector3> preButtonGrids = new Dictionary<string, Vector3>();
    public static List<Vector3> monsterEndPosition = new List<Vector3>();
    public static bool hasAddReversePath = false;

    /// <summary>
    /// Empties every shared path and position collection and resets the flag. The segment lists are
    /// cleared in place as well, so any caller still holding one of those lists sees it empty.
    /// </summary>
    public static void Clear() {
        foreach (List<SplineSegment> sList in paths.Values) {
            sList.Clear();
        }
        paths.Clear();
        paths2.Clear();
        preButtonGrids.Clear();
        monsterEndPosition.Clear();

        hasAddReversePath = false;
    }

    /// <summary>
    /// The array is stored first because InitPath looks it up again by name. The segment table is
    /// then rebuilt and replaced, so re-adding a name never leaves the old segments behind.
    /// </summary>
    public static void AddPath(string pathName, Vector3[] _list) {
        if (paths2.ContainsKey(pathName)) {
            paths2[pathName] = _list;
        } else {
            paths2.Add(pathName, _list);
        }
        List<SplineSegment> L = InitPath(pathName);
        if (paths.ContainsKey(pathName))
            paths[pathName] = L;
        else
            paths.Add(pathName, L);
    }
    /// <summary>
    /// Stores the array and rebuilds the segment table exactly as AddPath does.
    /// </summary>
    public static void AddPath_Hero(string pathName, Vector3[] _list) {
        if (paths2.ContainsKey(pathName)) {
            paths2[pathName] = _list;
        } else {
            paths2.Add(pathName, _list);
        }
        List<SplineSegment> L = InitPath(pathName);
        if (paths.ContainsKey(pathName))
            paths[pathName] = L;
        else
            paths.Add(pathName, L);
    }
    /// <summary>
    /// Stores the array and rebuilds the segment table exactly as AddPath does.
    /// </summary>
    public static void AddPath_Replay(string pathName, Vector3[] _list) {
        if (paths2.ContainsKey(pathName)) {
            paths2[pathName] = _list;
        } else {
            paths2.Add(pathName, _list);
        }
        List<SplineSegment> L = InitPath(pathName);
        if (paths.ContainsKey(pathName))
            paths[pathName] = L;
        else
            paths.Add(pathName, L);
    }
    /// <summary>
    /// Returns null for an unknown name.
    /// </summary>
    public static Vector3[] GetPath(string pathName) {
        if (paths2.ContainsKey(pathName)) {
            return paths2[pathName];
        }
        return null;
    }

    /// <summary>
    /// Returns Vector3.zero for an unknown name. For a known name whose array is empty, the index
    /// throws.
    /// </summary>
    public static Vector3 GetBeginNode(string pathName) {
        if (paths2.ContainsKey(pathName)) {
            return paths2[pathName][0];
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Builds one segment per consecutive pair of points, so n points give n-1 segments. Example:
    /// (0,0),(3,0),(3,4) gives lengths 3 and 4 and a total of 7, so the ranges are 0 to 0.4286 and
    /// 0.4286 to 1. The name must already be in paths2, or path is null here.
    /// </summary>
    static List<SplineSegment> InitPath(string pathName) {
        var LSeg = new List<SplineSegment>();
        Vector2 startpoint, endpoint;
        var path = GetPath(pathName);
        var iLen = path.Length;
        var fPLen = MyPathLength(path);
        var ftmpPathSum = 0.0f;
        for (int i = 1; i < iLen; i++) {
            startpoint = new Vector2(path[i - 1].x, path[i - 1].y);
            endpoint = new Vector2(path[i].x, path[i].y);
            float f = Vector2.Distance(startpoint, endpoint);
            ftmpPathSum += f;
            LSeg.Add(new SplineSegment {
                Length = f,
                StartPercentage = (i == 1) ? 0 : LSeg[i - 2].EndPercentage,
                EndPercentage = (i == iLen - 1) ? 1 : ftmpPathSum / fPLen,
                StartPoint = startpoint,
                EndPoint = endpoint,
                Angle = Angle(startpoint, endpoint)
            });
        }
        return LSeg;
    }
    
   /// <summary>
   /// Sums the distances in the xy plane, ignoring z. Returns 0 for zero or one point.
   /// </summary>
   public static float MyPathLength(Vector3[] path) {
        float fullLength = 0f;
        Vector2 startpoint, endpoint;
        var iLen = path.Length;
        for (int i = 0; i < iLen - 1; i++) {
            startpoint = new Vector2(path[i].x, path[i].y);
            endpoint = new Vector2(path[i + 1].x, path[i + 1].y);
            fullLength += Vector2.Distance(startpoint, endpoint);
        }
        return fullLength;
    }
    
    /// <summary>
    /// Returns the cached segments. If a name is only in paths2, for example because the public
    /// dictionary was filled directly, it builds and caches them here.
    /// </summary>
    static List<SplineSegment> Ready(string pathName) {
        List<SplineSegment> S;
        if (!paths.ContainsKey(pathName)) {
            S = InitPath(pathName);
            paths.Add(pathName, S);
        } else {
            S = paths[pathName];
        }
        return S;
    }
    /// <summary>
    /// Scans for the first segment whose range holds per and interpolates inside it. With the
    /// example path and per 0.7, the second segment matches: p = (0.7-0.4286)/0.5714 ≈ 0.475,
    /// giving (3, 1.9), which is 4.9 of the 7 units. A per that sits exactly on a shared boundary
    /// matches the earlier segment. A per outside 0 to 1 returns the last end point, even when it
    /// is below 0.
    /// </summary>
    public static Vector2 PointOnPath(string pathName, float per) {
        List<SplineSegment> S = Ready(pathName);
        int iCount = S.Count;
        for (int i = 0; i < iCount; i++) {
            if (per >= S[i].StartPercentage && per <= S[i].EndPercentage) {
                float p = (per - S[i].StartPercentage) / (S[i].EndPercentage - S[i].StartPercentage);
                var ret = Vector2.Lerp(S[i].StartPoint, S[i].EndPoint, p);
                return ret;
            }
        }
        return S[iCount - 1].EndPoint;
    }
    /// <summary>
    /// Uses the same lookup as PointOnPath but moves obj in x and y and keeps its own z. It returns
    /// the segment index for Angle(pathName, seg), or -1 with the object left unmoved when per is
    /// outside every range.
    /// </summary>
    public static int MyPutOnPath(GameObject obj, string pathName, float per) {
        List<SplineSegment> S = Ready(pathName);
        int iCount = S.Count;
        for (int i = 0; i < iCount; i++) {
            if (per >= S[i].StartPercentage && per <= S[i].EndPercentage) {
                float p = (per - S[i].StartPercentage) / (S[i].EndPercentage - S[i].StartPercentage);
                
                var ret = Vector2.Lerp(S[i].StartPoint, S[i].EndPoint, p);
                var vzPos = obj.transform.position;
                obj.transform.position = new Vector3(ret.x, ret.y, vzPos.z);
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the angle precomputed for that segment. Passing the -1 from MyPutOnPath would index
    /// out of range.
    /// </summary>
    public static float Angle(string pathName, int seg) {
        List<SplineSegment> S = Ready(pathName);
        return S[seg].Angle;
    }
    // 算兩點之間的角度
    static float Angle(Vector2 pos1, Vector2 pos2) {
        // The result is measured counterclockwise from +x in the range 0 to 360. Vector2.Angle is
        // unsigned (0 to 180), and the cross-product z equals -dir.y, so any downward direction is
        // flipped. Example: (0,1) gives 90, and (0,-1) gives 360-90 = 270.
        Vector2 dir = pos2 - pos1;
        Vector2 forward = new Vector2(1, 0);  // 假設讀進來的spr、、它本體“正”前方是去右邊的

        float angle = Vector2.Angle(dir, forward);

        if (Vector3.Cross(dir, forward).z > 0.0f) {
            angle = 360f - angle;
        }
        return angle;
    }
}

/// <summary>
/// Data for one straight piece of a path. The start and end values are fractions from 0 to 1 of the
/// whole path length, not values times 100.
/// </summary>
public class SplineSegment {
    public float StartPercentage;   //這個線段在走完整條路徑上占的起始%
    public float EndPercentage;     //這個線段在走完整條路徑上占的結束%
    public Vector2 StartPoint;      //這個線段的起始點座標
    public Vector2 EndPoint;        //這個線段的結束點座標
    public float Length;            //這個線段的長度(大小)
    public float Angle;             //這個線段起點和結束點之間的角度
}

/// <summary>
/// 聲音管理
/// </summary>
public class MySoundManager : MonoBehaviour {
    // 靜態訪問實列
    public static MySoundManager instance;
    /// <summary>
    /// Only the first instance becomes the static instance. Each copy still marks its own object to
    /// survive scene loads.
    /// </summary>
    void Awake() {
        // 靜態實列初始化
        if (instance == null)
            instance = this;
        DontDestroyOnLoad(gameObject);

    }

    /// <summary>
    /// The shorter overloads default to volume 0.8, duration 0 (meaning the clip's own length) and
    /// no loop.
    /// </summary>
    public AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 0.8f); }
    public AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 0f, false); }
    public AudioSource PlaySound(AudioClip clip, float volume, float duration) { return PlaySound(clip, volume, duration, false); }
    public AudioSource PlaySound(AudioClip clip, bool loop) { return PlaySound(clip, 0.8f, 0f, loop); }
    public AudioSource PlaySound(AudioClip clip, float volume, bool loop) { return PlaySound(clip, volume, 0f, loop); }
    /// <summary>
    /// Returns null when the isSoundOff preference is 1, when the clip is null, or when the pool
    /// gives no object. A missing key reads as 0, so sound is on by default. A looping source is
    /// never despawned here and stays until the caller returns it.
    /// </summary>
    public AudioSource PlaySound(AudioClip clip, float volume, float duration, bool loop) {
        if (PlayerPrefs.GetInt("isSoundOff") == 1)
            return null;
        if (clip == null)
            return null;

        GameObject soundObj = PoolManager.Spawn("Audio", Vector3.zero);
        // Returns null when the pool cannot supply an object.
        if (soundObj == null)
            return null;

        soundObj.name = "Audio_" + clip.name;

        // The pooled "Audio" object must carry an AudioSource, since it is used without a null
        // check.
        var audioSource = soundObj.GetComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.loop = loop;
        audioSource.Play();

        // Example: a 2.5 s clip with duration 0 is despawned after 2.5 s. With duration 1, it is
        // despawned after 1 s, cutting the clip off.
        if (!loop) {
            if (duration == 0)
                StartCoroutine(Destroy_Routine(clip.length, soundObj));
            else
                StartCoroutine(Destroy_Routine(duration, soundObj));
        }

        return audioSource;
    }

    public AudioCheck PlaySound2(AudioClip clip) { return PlaySound2(clip, 0.8f); }
    public AudioCheck PlaySound2(AudioClip clip, float volume) { return PlaySound2(clip, volume, 0f, false); }
    public AudioCheck PlaySound2(AudioClip clip, float volume, float duration) { return PlaySound2(clip, volume, duration, false); }
    public AudioCheck PlaySound2(AudioClip clip, bool loop) { return PlaySound2(clip, 0.8f, 0f, loop); }
    public AudioCheck PlaySound2(AudioClip clip, float volume, bool loop) { return PlaySound2(clip, volume, 0f, loop); }
    /// <summary>
    /// Works like PlaySound but returns an AudioCheck that pairs the source with the pool serial
    /// number read at spawn time. Callers holding it can later use IsOrgAudio to learn whether the
    /// object still belongs to this playback.
    /// </summary>
    public AudioCheck PlaySound2(AudioClip clip, float volume, float duration, bool loop) {
        if (PlayerPrefs.GetInt("isSoundOff") == 1)
            return null;
        if (clip == null)
            return null;

        GameObject soundObj = PoolManager.Spawn("Audio", Vector3.zero);
        if (soundObj == null)
            return null;

        soundObj.name = "Audio_" + clip.name;

        var audioSource = soundObj.GetComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.loop = loop;
        audioSource.Play();

        // The spawned object must also carry a PoolObject. The number is read right after Spawn,
        // so it identifies this use of the object.
        var sNumber = soundObj.GetComponent<PoolObject>().serialNumber;
        var ac = new AudioCheck();
        ac.audio = audioSource;
        ac.checkcode = sNumber;

        // The timer uses the AudioCheck overload, so it despawns only if the object has not been
        // handed to another sound in the meantime.
        if (!loop) {
            if (duration == 0)
                StartCoroutine(Destroy_Routine(clip.length, ac));
            else
                StartCoroutine(Destroy_Routine(duration, ac));
        }
        return ac;
    }

    /// <summary>
    /// 放BGM
    /// </summary>
    public AudioSource PlayMusic(AudioClip clip, float volume, bool loop, bool play = true) {
        // Unlike PlaySound, this does not check the isSoundOff preference. With play false, the
        // source is set up but not started. A non-looping clip is still despawned after its length
        // even if it never played.
        if (clip == null)
            return null;

        GameObject soundObj = PoolManager.Spawn("Audio", Vector3.zero);
        if (soundObj == null)
            return null;
        soundObj.name = "Audio_" + clip.name;

        var audioSource = soundObj.GetComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.loop = loop;
        if (play)
            audioSource.Play();

        if (!loop) {
            StartCoroutine(Destroy_Routine(clip.length, soundObj));
        }
        return audioSource;
    }
    /// <summary>
    /// Checks only that the object still exists and is active. It does not compare serial numbers.
    /// </summary>
    IEnumerator Destroy_Routine(float dua, GameObject obj) {
        yield return new WaitForSeconds(dua);
        if (obj != null && obj.activeInHierarchy)
            PoolManager.Despawn(obj);
    }
    /// <summary>
    /// Despawns only when IsOrgAudio confirms the object is still the one this AudioCheck was made
    /// for.
    /// </summary>
    IEnumerator Destroy_Routine(float dua, AudioCheck ac) {
        yield return new WaitForSeconds(dua);
        if (IsOrgAudio(ac))
            PoolManager.Despawn(ac.audio.gameObject);
    }
    /// <summary>
    /// Returns true only when the source still exists, its object is active and its current
    /// serialNumber equals the number recorded at spawn. If the pool has reused the object with a
    /// new serial number, this returns false.
    /// </summary>
    public static bool IsOrgAudio(AudioCheck ac) {
        if (ac != null && ac.audio != null && ac.audio.gameObject.activeInHierarchy) {
            var sNumber = ac.audio.gameObject.GetComponent<PoolObject>().serialNumber;
            if (sNumber == ac.checkcode) {
                return true;
            }
        }
        return false;
    }
}
/// <summary>
/// Returned by PlaySound2. checkcode is the PoolObject serial number captured at spawn.
/// </summary>
public class AudioCheck {
    public int checkcode;
    public AudioSource audio;
}

/// <summary>
/// 數字產生
/// </summary>
public class NumControlText : MonoBehaviour {
    /// <summary>
    /// Each digit is placed 0.01 units toward -z from the holder's position.
    /// </summary>
    private const float ZOFFSET = -0.01f;

    /// <summary>
    /// Read only in Awake. Hide builds no digits there.
    /// </summary>
    public enum StartStatus {
        Hide = 0,
        Static,
        Dynamic
    }

    /// <summary>
    /// Each value is a base index that SetStaticNum adds to a per-character value to choose the
    /// frame to play.
    /// </summary>
    public enum ColorKind {
        Green_Over = 0,
        Yellow_Over = 10,
        Silver = 20,
        Lv = 31,
        White = 41,
        Green_Samll = 51,
        Yellow_Samll = 63,
        White_Normal = 74,

        Yellow_Big = 84,
        Yellow_Money = 94,
        Floor = 108,
        White_Gem = 118,
        Yellow_Normal = 128,
        Yellow_Gem = 138,
        Blue_Over = 148,
        Silver_Over = 161,

        White_Consume = 172,
        Brown_CardNum = 182,
        White_Samll_Consume = 193,
        Silver_PVE = 206,
        Yellow_GetPlane_Small = 219,
        Yellow_FriendInfo_Small = 230,

        White_Tata2 = 241,
        GradientPink_Tata2 = 251,
        Green_Tata2 = 262,
        Yellow_Tata2 = 277,
        LightYellow_Tata2 = 292,
    }

    /// <summary>
    /// Chooses the placement formula in SetNumPosition.
    /// </summary>
    public enum AlignmentKind {
        Right = 0,
        Center,
        Left
    }

    //圖層裡對應數字位置的列表
    private const int NILTEX = 138;

    /// <summary>
    /// The value last shown while counting. SetDynamicNum(string) uses it as the next start value.
    /// </summary>
    private int nowNum = 0;
    /// <summary>
    /// This list and numListObj run in parallel. Index 0 holds the last character of the string,
    /// because SetStaticNum writes character i to index Count-i-1.
    /// </summary>
    private List<PackedSprite> numListSpr = new List<PackedSprite>();
    private List<GameObject> numListObj = new List<GameObject>();
    private int numStart;
    /// <summary>
    /// Ensures only one counting coroutine runs. While it is set, SetDynamicNum only retargets the
    /// running count.
    /// </summary>
    private bool isRunningDynamic = false;
    private float startTime;
    private float endTime;
    public float numSpace = 0.2f;       //數字間隔
    public GameObject numPlane;         //數字的GameObj
    public StartStatus startStatus;     //開始時的狀態
    public int numTarget = -1;          //目標數字
    public float timeLimit = 0f;        //數字跳到目標數字的時間
    public int layerValue;              //數字平面的圖層設定
    /// <summary>
    /// Extra frame offsets indexed by character position. Null means none.
    /// </summary>
    private List<int> numOffsetList;
    public ColorKind colKind;
    public AlignmentKind aligKind;
    public bool isScaleWithParent = false;

    public float animTime = 0f;
    public AnimationCurve animAlpha;

    public int Length {
        get { return numListObj.Count; }
    }

    /// <summary>
    /// Shared by every NumControlText. initObjList holds free digit objects found by tag, and
    /// usedObjList holds those in use. InitSceneObj must run before InitNumObj takes the pooled
    /// branches, or these lists are null.
    /// </summary>
    public static List<GameObject> initObjList;
    public static List<GameObject> usedObjList;

    // 所以static 在上面的 List 資料庫只會建立一次。之後就接著用。
    // 初始化就是把 OBJ 嵌入 XXXX.DontDestroyOnLoad(obj); 中拉進來給 LIST 用，就是專門用來 全InPlay次 的全體數字用。
    private static bool isFind = false;
    /// <summary>
    /// Runs its body once per process, guarded by isFind. The objects found, and the parent of the
    /// first one, are kept across scene loads so the shared list stays valid.
    /// </summary>
    public static void InitSceneObj() {
        if (!isFind) {
            initObjList = new List<GameObject>(GameObject.FindGameObjectsWithTag("NumObj"));
            foreach (var obj in initObjList) {
                DontDestroyOnLoad(obj); // 因為  FindGameObjectsWithTag 
            }
            // 再把用來連接他們的第一項的 操作移動。
            if (initObjList.Count > 0)
                DontDestroyOnLoad(initObjList[0].transform.parent);
            usedObjList = new List<GameObject>();
            isFind = true;
        }
    }


    /// <summary>
    /// Stays true in the code shown, so InitNumObj always takes the pooled branches.
    /// </summary>
    private bool isOptimization = true;
    /// <summary>
    /// Builds the display from the inspector's numTarget. Dynamic counts up from nowNum, which is
    /// still 0 here.
    /// </summary>
    void Awake() {
        switch (startStatus) {
            case StartStatus.Dynamic:
                SetDynamicNum(numTarget.ToString());
                break;

            case StartStatus.Static:
                SetStaticNum(numTarget.ToString());
                break;
        }
    }

    /// <summary>
    /// Clears the flag so the next SetDynamicNum starts a new coroutine rather than only
    /// retargeting one that may no longer be running.
    /// </summary>
    void OnDisable() {
        isRunningDynamic = false;
    }

    /// <summary>
    /// Grows or shrinks the digit objects to match objNum, then places them again. Growing takes
    /// the first non-null free object, or instantiates one when none is left. Shrinking returns
    /// objects from index 0 to the shared free list, unparented and hidden. Example: going from
    /// "123" to "7" gives sub = -2, so two objects are returned and one remains.
    /// </summary>
    void InitNumObj(int objNum = 1) {
        int sub = objNum - numListObj.Count;
        if (sub > 0) {
            for (int i = 0; i < sub; i++) {
                GameObject numObj = null;
                if (!isOptimization) {
                    numObj = Instantiate(numPlane) as GameObject;
                } else if (initObjList.Count <= 0) {
                    numObj = Instantiate(numPlane) as GameObject;
                    usedObjList.Add(numObj);
                } else {
                    // Destroyed entries compare equal to null and are skipped, but they stay in
                    // the list.
                    for (int j = 0; j < initObjList.Count; j++) {
                        if (initObjList[j] != null) {
                            numObj = initObjList[j];
                            initObjList.RemoveAt(j);
                            break;
                        }
                    }
                    if (numObj == null)
                        numObj = Instantiate(numPlane) as GameObject;
                    numObj.renderer.enabled = true;
                    usedObjList.Add(numObj);
                }
                DontDestroyOnLoad(numObj);
                numListObj.Add(numObj);

                var numSpr = numObj.GetComponent<PackedSprite>();
                numListSpr.Add(numSpr);
                numSpr.Color = Color.white;
                // The scale is reset before parenting. Assigning transform.parent keeps the world
                // transform, so each digit keeps this scale in world terms instead of taking on
                // the holder's scale.
                numObj.transform.localScale = Vector3.one;
                numObj.transform.parent = transform;
                numObj.layer = layerValue;
            }
        } else if (sub < 0) {
            // Runs -sub times. Because index 0 is removed each pass, the objects for the rightmost
            // characters go first.
            for (int k = sub; k < 0; k++) {
                var numObj = numListObj[0];

                numObj.transform.parent = null;
                numListObj.RemoveAt(0);
                numListSpr.RemoveAt(0);
                usedObjList.Remove(numObj);
                initObjList.Add(numObj);
                numObj.renderer.enabled = false;
            }
        }
        SetNumPosition();
        SetNumScale();
    }

    /// <summary>
    /// 依照對齊模式來設定每個數字的位置
    /// </summary>
    private void SetNumPosition() {
        // Offsets are added to the world position, so the holder's rotation and scale do not
        // affect the spacing. Example with numSpace 0.2 and three digits: Right puts indices 0, 1,
        // 2 at x offsets 0, -0.2, -0.4. Left puts them at 0.4, 0.2, 0. Center puts them at 0.2, 0,
        // -0.2.
        switch (aligKind) {
            // 左對齊
            case AlignmentKind.Left:
                for (int i = 0; i < numListObj.Count; i++) {
                    numListObj[i].transform.position = transform.position + new Vector3((numListObj.Count - i - 1) * numSpace, 0, ZOFFSET);
                }
                break;
            // 右對齊
            case AlignmentKind.Right:
                for (int i = 0; i < numListObj.Count; i++) {
                    numListObj[i].transform.position = transform.position + new Vector3(-i * numSpace, 0, ZOFFSET);
                }
                break;
            // 置中
            case AlignmentKind.Center:
                for (int i = 0; i < numListObj.Count; i++) {
                    numListObj[i].transform.position = transform.position +
                        new Vector3((numListObj.Count - i - 1 - (numListObj.Count - 1) * 0.5f) * numSpace, 0, ZOFFSET);
                }
                break;
        }
    }

    /// <summary>
    /// 設定大小，會依據設定改變gameObject的尺寸
    /// </summary>
    void SetNumScale() {
        // With isScaleWithParent set, the holder's local scale is reset to one. Otherwise it is
        // assigned back unchanged.
        var curScl = transform.localScale;
        if (isScaleWithParent) {
            curScl = Vector3.one;
        }
        transform.localScale = curScl;
    }

    /// <summary>
    /// 讓數字無跳動式跳出目標數字
    /// </summary>
    /// <param name="_numTarget">目標數字</param>
    public void SetStaticNum(string _numTarget) {
        // The number of digit objects follows the string length. Example with Green_Over (base 0)
        // and "42": index 1 plays frame 4 and index 0 plays frame 2.
        InitNumObj(_numTarget.Length);

        for (int i = 0; i < _numTarget.Length; i++) {
            int _numValue = 0;
            // Non-digit characters get a value that depends on the colour kind. Where no branch
            // matches, the value stays 0, as for 'M' with any kind other than Yellow_Tata2.
            switch (_numTarget[i]) {
                case 'M':
                    if (colKind == ColorKind.Yellow_Tata2)
                        _numValue = 32;
                    break;
                case '%':
                    if (colKind == ColorKind.Yellow_GetPlane_Small)
                        _numValue = 10;
                    else if (colKind == ColorKind.Green_Tata2 || colKind == ColorKind.LightYellow_Tata2)
                        _numValue = 11;
                    else if (colKind == ColorKind.Yellow_Tata2)
                        _numValue = 13;
                    break;
                case '?':
                    if (colKind == ColorKind.Green_Samll)
                        _numValue = 167;
                    else if (colKind == ColorKind.GradientPink_Tata2)
                        _numValue = 57;
                    break;
                case '/':
                    if (colKind == ColorKind.Green_Samll)
                        _numValue = 165;
                    else if (colKind == ColorKind.White)
                        _numValue = 176;
                    else if (colKind == ColorKind.Yellow_FriendInfo_Small)
                        _numValue = 10;
                    else if (colKind == ColorKind.Green_Tata2 || colKind == ColorKind.LightYellow_Tata2)
                        _numValue = 13;
                    else if (colKind == ColorKind.Yellow_Tata2)
                        _numValue = 11;

                    break;
                case '-':
                    if (colKind == ColorKind.Silver)
                        _numValue = 184;
                    else if (colKind == ColorKind.GradientPink_Tata2)
                        _numValue = 10;
                    else
                        _numValue = 10;
                    break;
                case '.':
                    if (colKind == ColorKind.Green_Tata2 || colKind == ColorKind.LightYellow_Tata2)
                        _numValue = 10;
                    else if (colKind == ColorKind.Yellow_Tata2)
                        _numValue = 12;
                    break;
                case 'X':
                    if (colKind == ColorKind.Yellow_Big)
                        _numValue = 121;
                    else if (colKind == ColorKind.Green_Tata2 || colKind == ColorKind.Yellow_Tata2 || colKind == ColorKind.LightYellow_Tata2)
                        _numValue = 14;
                    else
                        _numValue = 10;
                    break;
                case '+':
                    if (colKind == ColorKind.Green_Over)
                        _numValue = 159;
                    else if (colKind == ColorKind.Yellow_Over)
                        _numValue = 150;
                    else if (colKind == ColorKind.Blue_Over || colKind == ColorKind.Yellow_Tata2)
                        _numValue = 10;
                    else if (colKind == ColorKind.Yellow_Gem)
                        _numValue = 21;
                    else if (colKind == ColorKind.Green_Tata2 || colKind == ColorKind.LightYellow_Tata2)
                        _numValue = 12;
                    else if (colKind == ColorKind.GradientPink_Tata2)
                        _numValue = 56;
                    else
                        _numValue = 11;
                    break;
                case '€':
                case '￠':
                    _numValue = 13;
                    break;
                case '¥':
                case '￥':
                    _numValue = 11;
                    break;
                case '$':
                    _numValue = 10;
                    break;
                default:
                    // Any character not handled above that is not a digit throws and is logged.
                    // The value is then set so that, once colKind is added, the frame played is
                    // NILTEX whatever the colour, unless an offset is also added.
                    try {
                        _numValue = int.Parse(_numTarget[i].ToString());
                    } catch (System.Exception) {
                        print("FormatException " + _numTarget);
                        _numValue = NILTEX - (int)colKind;
                    }
                    break;
            }
            // The offset list is indexed by character position, so it needs at least as many
            // entries as the string has characters.
            if (numOffsetList != null) {
                _numValue += numOffsetList[i];
            }
            numListSpr[numListSpr.Count - i - 1].PlayAnim(_numValue + (int)colKind);
        }
    }

    /// <summary>
    /// 讓數字從起始數字跳動式跳到目標數字
    /// </summary>
    /// <param name="_num">目標數字</param>
    public void SetDynamicNum(string _num) {
        // Counts from whatever value was last shown.
        SetDynamicNum(_num, nowNum);
    }
    public void SetDynamicNum(string _num, int _numStart) {
        SetDynamicNum(_num, _numStart, timeLimit);
    }
    /// <summary>
    /// When a count is already running, this only moves the target and restarts the clock. numStart
    /// is also updated, so the next frame interpolates from the new start. The '+' sign captured
    /// when the run began is kept.
    /// </summary>
    public void SetDynamicNum(string _num, int _numStart, float _timeLimit) {
        numStart = _numStart;
        timeLimit = _timeLimit;
        if (!isRunningDynamic) {
            StartCoroutine(RunDynamicNum(_num));
        } else {
            startTime = Time.realtimeSinceStartup;
            endTime = startTime + timeLimit;
            numTarget = int.Parse(_num);
        }
    }

    /// <summary>
    /// A leading '+' is kept for display because int.Parse accepts it but ToString drops it. Time
    /// is read from realtimeSinceStartup, so the count ignores Time.timeScale. Example: from 0 to
    /// 100 with timeLimit 2, after 0.5 s the value shown is 25.
    /// </summary>
    IEnumerator RunDynamicNum(string numTargetStr) {
        string sign = string.Empty;
        isRunningDynamic = true;

        if (numTargetStr[0] == '+') {
            sign = "+";
        }

        numTarget = int.Parse(numTargetStr);
        startTime = Time.realtimeSinceStartup;
        endTime = Time.realtimeSinceStartup + timeLimit;
        nowNum = numStart;

        while (true) {
            // The direction is worked out again on each pass, because a retarget can change both
            // the start and the target.
            bool isAscending = numTarget >= numStart ? true : false;

            // With timeLimit 0, endTime equals startTime, so this exits on the first pass, before
            // the division below can run.
            if (Time.realtimeSinceStartup >= endTime ||
                (nowNum >= numTarget && isAscending) ||
                (nowNum <= numTarget && !isAscending)) {

                nowNum = numTarget;
                numStart = numTarget;
                SetStaticNum(sign + nowNum.ToString());
                break;
            }

            float timePercentage = (Time.realtimeSinceStartup - startTime) / (endTime - startTime);
            // The int cast truncates toward zero, so the value shown lags slightly behind the
            // exact fraction.
            nowNum = (int)(timePercentage * (numTarget - numStart)) + numStart;
            SetStaticNum(sign + nowNum.ToString());

            yield return null;
        }
        isRunningDynamic = false;
    }
    /// <summary>
    /// 使用時開啟的數字產生方法
    /// </summary>
    public void SetNum(int _num) {
        // Sends the integer's string form through the string overloads.
        SetNum(_num.ToString());
    }
    public void SetNum(string _num) {
        // A null or empty string destroys the whole number object instead of showing nothing.
        if (_num == null || _num == string.Empty) {
            Destroy(gameObject);
            return;
        }
        SetNum(_num, timeLimit);
    }
    public void SetNum(string _num, float _timeLimit) {
        SetNum(_num, _timeLimit, null);
    }
    public void SetNum(string _num, int[] numOffsetArr) {
        SetNum(_num, timeLimit, numOffsetArr);
    }
    /// <summary>
    /// Passing null offsets clears any offsets set earlier. A timeLimit of 0 shows the number at
    /// once. Any other value counts from the last shown value over that many seconds.
    /// </summary>
    public void SetNum(string _num, float _timeLimit, int[] numOffsetArr) {
        if (numOffsetArr != null) {
            numOffsetList = new List<int>(numOffsetArr);
        } else {
            numOffsetList = null;
        }
        timeLimit = _timeLimit;
        if (timeLimit == 0) {
            if (startStatus == StartStatus.Dynamic) {
                numStart = int.Parse(_num);
            }
            SetStaticNum(_num);
        } else {
            SetDynamicNum(_num);
        }
    }

    /// <summary>
    /// Recolours only the digits that exist now. Digits added later start white again in
    /// InitNumObj.
    /// </summary>
    public void SetColor(Color col) {
        foreach (var num in numListSpr) {
            num.SetColor(col);
        }
    }

    /// <summary>
    /// Sets the layer on every direct child, not only the digits. The value is stored so digits
    /// created later get it too.
    /// </summary>
    public void SetLayer(int layerNum) {
        layerValue = layerNum;
        for (int i = 0; i < transform.GetChildCount(); i++) {
            transform.GetChild(i).gameObject.layer = layerValue;
        }
    }

    /// <summary>
    /// Only starts when the object is active, since a coroutine cannot start on an inactive object.
    /// </summary>
    public void PlayAnim() {
        if (gameObject.activeInHierarchy) {
            StartCoroutine(AnimationProcess());
        }
    }

    /// <summary>
    /// When the curve has keys, it copies the first digit's material into one new material shared
    /// by all digits, so there must be at least one digit. It then feeds _AlphaValue from the
    /// curve, using unscaled seconds elapsed, until animTime has passed. With animTime 0, the loop
    /// ends at once after the material swap.
    /// </summary>
    IEnumerator AnimationProcess() {
        var startTime = Time.realtimeSinceStartup;
        var endTime = startTime + animTime;
        Material mat = null;

        if (animAlpha.length > 0) {
            mat = new Material(numListObj[0].renderer.material);
            foreach (var str in numListObj) {
                str.renderer.material = mat;
            }
        }

        while (true) {
            if (Time.realtimeSinceStartup >= endTime) {
                break;
            }
            if (animAlpha.length > 0) {
                mat.SetFloat("_AlphaValue", animAlpha.Evaluate(Time.realtimeSinceStartup - startTime));
            }
            yield return null;
        }
    }
}
