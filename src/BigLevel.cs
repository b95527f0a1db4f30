/*
 * Runs the world-map screen for eight big levels, with a second mode that shows the ten level
 * flags of one chosen big level. Awake and Start set up the scene: textures, tap handlers, clouds,
 * ambient animations, star counters and unlock tips, and they may open a big level right away when
 * Data.slStep names one. LoadTextureAsset downloads the map bundles one at a time, and
 * ShowLevelButtons waits for its bundle before it builds the flags. Assigning curBigLevel swaps
 * the sky textures, sets a new mask colour and restarts that level's animation. A coroutine that
 * never stops reads the shared colour fields each frame to fade the mask and drive the sky
 * shader's _Progress. BackUI either returns from the flag view to the map or leaves the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigLevel : MonoBehaviour {
    /// <summary>
    /// Z depth used by both the level flags and the windmills.
    /// </summary>
    private const float FLAG_POS_Z = -2.5f;
    /// <summary>
    /// Seconds the mask fade and the sky _Progress ramp take after each ColorTransition call.
    /// </summary>
    private const float timeLimit = 0.5f;
    /// <summary>
    /// Set in Start, while instance is set in Awake; both end up holding this same component.
    /// </summary>
    public static BigLevel self;
    private	Transform 	_transform;
    public SpriteManager sm;
    public PackedSprite spriteSky;
    /// <summary>
    /// Cleared while a big level's flags are shown and set again by BackUI; being static, it keeps
    /// its value across scene loads.
    /// </summary>
    public static bool canDrag;
    /// <summary>
    /// Zero-based index of the big level on show; write it through curBigLevel so the sky, mask and
    /// animation follow.
    /// </summary>
    private int _curBigLevel;
    public UIButton[] btnBigLevels;
    public GameObject objSM;
    public GameObject objSM2;
    public GameObject objMap;
    public GameObject objBackground1;
    public GameObject objFlagEffect;
    public PackedSprite spriteAlpha;
    public PackedSprite spriteBackground1;
    public PackedSprite spriteBackground2;
    public Texture2D[] skyTex;
    public Material skyMat;
    public Material planeMainMat;
    /// <summary>
    /// Assigned in Awake, so it is already set before any Start runs.
    /// </summary>
    [HideInInspector]
    public	static 	BigLevel 	instance;
    [HideInInspector]
    public	bool	isButtonEnable;
    [HideInInspector]
    public	bool	isFlagDownDone;
    [HideInInspector]
    public	List<LevelButton>	levelButtons = new List<LevelButton>();
    [HideInInspector]
    public	Drag	dragScript;
    /// <summary>
    /// True while one big level's flags are on screen; ChangeAlpha does nothing then, and BackUI
    /// uses it to choose between closing the flags and leaving the scene.
    /// </summary>
    [HideInInspector]
    public	bool	isLeveling;
    private List<GameObject> windmills = new List<GameObject>();
    private List<PackedSprite> clouds;
    /// <summary>
    /// One entry per big level, read by ChangeAlpha as maskColor[curBigLevel]; entries 0 and 1 hold
    /// the same colour.
    /// </summary>
    private Color32[] maskColor = new Color32[] {
         new Color32(0xFF, 0xFF, 0xFF, 0x00),//白天

          new Color32(0xFF, 0xFF, 0xFF, 0x00),//白天 100
        new Color32(0xFF, 0xF0, 0xFF, 0x5D),//晚霞 100
         new Color32(0x00, 0x00, 0x00, 0x1E),//夜1 100
         new Color32(0xFF, 0xF0, 0xEB, 0x4C),//夜2
         new Color32(0xFF, 0xFF, 0xFF, 0x1E),//白天
         new Color32(0xFF, 0xF0, 0xF0, 0x4C),//晚霞
         new Color32(0xFF, 0xFF, 0xFF, 0x19)//白天
    };
    /// <summary>
    /// These four fields are written by the ColorTransition setters and read every frame by the
    /// ColorTransition coroutine.
    /// </summary>
    private float colorStartTime;
    private Color targetColor;
    private Color startColor;
    private bool isImmediate;
    public PackedSprite spriteLv1_Anim;
    public PackedSprite spriteLv2_Anim;
    public PackedSprite spriteLv3_Anim;
    public PackedSprite spriteLv4_Anim;
    public PackedSprite spriteLv5_Anim1;
    public PackedSprite spriteLv5_Anim2;
    public PackedSprite spriteLv6_Anim;
    public PackedSprite spriteLv7_Anim1;
    public PackedSprite spriteLv7_Anim2;
    public PackedSprite spriteLv7_Anim3;
    /// <summary>
    /// Precomputed 36-point paths with their current indices for the three level-7 movers; each
    /// index wraps at 36 in its Lv7_Run method.
    /// </summary>
    private Vector3[] array1;
    private int arrayIndex1;
    private Vector3[] array2;
    private int arrayIndex2;
    private Vector3[] array3;
    private int arrayIndex3;
    /// <summary>
    /// Filled by InitLevelStars with +=, so it relies on the array starting at zero.
    /// </summary>
    private int[] levelStars = new int[Drag.bigLevelNum];
    /// <summary>
    /// Two digit sprites per big level: index i*2 shows the tens, i*2+1 the ones.
    /// </summary>
    public PackedSprite[] spritDigit;
    /// <summary>
    /// Two unlock sprites per lockable big level: entries (i-1)*2 and (i-1)*2+1 belong to big level
    /// i+1.
    /// </summary>
    public PackedSprite[] spriteUnlocks;
    /// <summary>
    /// The setter writes the field first because all three calls read curBigLevel; assigning the
    /// current value again, as BackUI does, replays the sky, mask and animation change.
    /// </summary>
    public int curBigLevel {
        get {
            return _curBigLevel;
        }
        set {
            _curBigLevel = value;
            ChangeSky();
            ChangeAlpha();
            ChangeAnim();
        }
    }
    
    /// <summary>
    /// Sets the scene step, time scale, drag flag and big-level textures before any Start in the
    /// scene runs.
    /// </summary>
    void Awake() {
        //设定当前界面状态
        Data.whichStep = SCENE.selectlevel;
        StaticFunctions.ChangeTimeScale(1f);
        canDrag = true;
        _transform = transform;
        instance = this;
        isButtonEnable = true;
        isFlagDownDone = false;
        LoadResources();
        PlaneHandle.LoadTexAssetWithMat(planeMainMat);
    }
    
    void Start () {
        self = this;
        StartCoroutine(LoadTextureAsset());
        // Delegate i opens big level i+1; there are only eight, so btnBigLevels must hold no more
        // than eight buttons.
        EZInputDelegate[] d = new EZInputDelegate[]{
            MyDelegate1, MyDelegate2, MyDelegate3, MyDelegate4, MyDelegate5, 
            MyDelegate6, MyDelegate7, MyDelegate8
        };
        for (int i=0; i<btnBigLevels.Length; ++i) {
            btnBigLevels[i].AddInputDelegate(d[i]);
        }
        // Clouds are made only when arriving on the map itself; opening a big level removes them
        // anyway.
        if (Data.slStep == 0) {
            CreateCloud(8);
        }
        StartAnim();
        InitLevelStars();
        UnlockTip();
        // Coming after CreateCloud, this lets ChangeAlpha tint the new clouds, and it sets the
        // first mask target that the coroutine started below snaps to.
        curBigLevel = 0;
        if (Data.slStep != 0) {
            // HasNewMapTip may reset Data.slStep to 0, which is why InitPosition is called after
            // it.
            if(HasNewMapTip()) {
                StartCoroutine(ShowLevelButtons(Data.slStep));
            }            
        }
        InitPosition();
        StaticFunctions.PlayMusic();
        StartCoroutine(ColorTransition());
        PlaneManager.SetTouch(instance, true);
    }

    IEnumerator LoadTextureAsset(){
        // Nothing is drawn until the first bundle has downloaded; the mask is restored after that.
        Camera.mainCamera.cullingMask = 0;
        List<int> loadOrderList = new List<int>();
        int startLoadIndex = 1;
        int nowMaxBigLevel = 8;
        bool hasAllPass = true;//是否所有关卡都已通关
        // Keys read as bigLevel*1000 + level. The scan stops at the first entry with no stars,
        // skipping keys ending in 11 and key 1000; for example, key 3005 gives startLoadIndex 3
        // and nowMaxBigLevel 3. With no such entry, startLoadIndex comes from the last key visited
        // and nowMaxBigLevel stays 8.
        foreach(KeyValuePair<int, int> i in Data.levelStarInfo) {
            startLoadIndex = i.Key / 1000;
            if(i.Value <= 0 && i.Key % 100 != 11 && i.Key != 1000) {
                hasAllPass = false;
                nowMaxBigLevel = startLoadIndex; 
                break;
            }
        }
        // On the map, loading runs downward from the current big level (3, 2, 1 in the example
        // above); once everything is passed, the order is reversed to ascending.
        if(Data.slStep == 0) {
            //加载顺序
            for(int i = startLoadIndex;i > 0 ;i--) {
                loadOrderList.Add(i);
            }
            //全部都打完 递增加载
            if(hasAllPass) {
                loadOrderList.Reverse();   
            }
        }
        else {
            // When returning from a big level, that level loads first and the rest alternate
            // outward by offset. Example: slStep 2 and nowMaxBigLevel 3 give 2, 1, 3. Offsets up
            // to 7 reach every big level from 1 to 8.
            loadOrderList.Add(Data.slStep);
            for(int offset = 1;offset < 8;offset++) {
                int loadLevel = Data.slStep - offset;
                if(loadLevel > 0) {
                    loadOrderList.Add(loadLevel);   
                }
                loadLevel = Data.slStep + offset;
                if(loadLevel <= nowMaxBigLevel) {
                    loadOrderList.Add(loadLevel);     
                }
            }
        }
        bool isHideCamera = true;
        // Each download is awaited before the next starts, so bundles arrive in list order; the
        // camera and plane are set up once, after the first.
        foreach(int i in loadOrderList) {
            string assetName = "levelselect" + i;
            yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(StaticFunctions.GetTexAssetUrl(assetName))); 
            if(isHideCamera) {
                Camera.mainCamera.cullingMask = StaticFunctions.mainCameraLayer;
                RolePlane.self.InitPlane(RolePlane.planeId);
                isHideCamera = false;
            }
        }
    }
      
    /// <summary>
    /// Big level 1 opens on any tap, with no progress check.
    /// </summary>
    void MyDelegate1(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
             StartCoroutine(ShowLevelButtons(1));
        }
    }
    
    /// <summary>
    /// Big level 2 opens only when key 1010, the tenth level of big level 1, is nonzero; delegates
    /// 3 to 8 gate on the previous big level's tenth level in the same way.
    /// </summary>
    void MyDelegate2(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[1010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(2));
        }
    }
    
    void MyDelegate3(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[2010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(3));
        }
    }
    
    void MyDelegate4(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[3010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(4));
        }
    }
    
    void MyDelegate5(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[4010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(5));
        }
    }
    
    void MyDelegate6(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[5010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(6));
        }
    }
    
    void MyDelegate7(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {  
            if(Data.levelStarInfo[6010] == 0) {
                return;
            }
            StartCoroutine(ShowLevelButtons(7));
        }
    }
    
    void MyDelegate8(ref POINTER_INFO ptr) {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
            if(Data.levelStarInfo[7010] == 0) {
                return;
            }   
            StartCoroutine(ShowLevelButtons(8));
        }
    }
    
    IEnumerator ShowLevelButtons(int bigLevel) {
        if(GuideManager.self.guideFirstTimeStep == 2) {
            GuideManager.self.gft.HideArrow();
        }
        canDrag = false;
        // Position takes a zero-based index.
        dragScript.Position(bigLevel-1);
        // Moves this object 10 units down; BackUI adds the 10 back.
        _transform.position += new Vector3(0f, -10f, 0f);
        // The true flag makes the coroutine snap the mask to transparent white on its next frame.
        ColorTransition(new Color(1f, 1f, 1f, 0f), true);
        string assetName = StaticFunctions.GetTexAssetUrl("levelselect" + bigLevel);
        // This bundle may still be waiting in LoadTextureAsset's queue, so the loop polls once per
        // frame until its main asset exists.
        while(true) {
            AssetBundle mapAsset = AssetBundleManager.GetAssetBundle(assetName);
            if(mapAsset != null && mapAsset.mainAsset != null) {
                break;   
            }
            yield return null;
        }
        Texture mapTex = AssetBundleManager.GetAssetBundle(assetName).mainAsset as Texture;
        objMap.renderer.sharedMaterial.mainTexture = mapTex;
        CreateLevelFlags(bigLevel);
        // Windmills belong only to big level 1's map.
        if (bigLevel == 1) {
            CreateWindmill();
        }
        // From here on, ChangeAlpha is skipped and BackUI takes the return-to-map path.
        isLeveling = true;
        // Clouds are removed while the flags are shown; BackUI spawns new ones.
        DestroyAllCloud();
        objMap.transform.localPosition = Vector3.zero;
        dragScript.HideLeftRight(); 
        // These two textures are unloaded while the flags are shown; BackUI reloads them from
        // Resources.
        Resources.UnloadAsset(objSM2.renderer.sharedMaterial.mainTexture);
        Resources.UnloadAsset(spriteBackground2.renderer.sharedMaterial.mainTexture);
    }
    
    private void CreateLevelFlags(int bigLevel) {
        List<LevelInfo> levels = SelectLevel.GetLevelInfoByBigLevel(bigLevel, LevelPlane.isHellMode);
        // At least ten entries are needed, since levels[9] and both loops read indices 0 to 9.
        if (levels == null || levels.Count == 0) {
            Debug.Log("GetLevelInfoByBigLevel error!");
            return;
        }
        GameObject go;
        Vector3 position;
        int max = 9;
        levelButtons.Clear();
        // The flag effect is turned off once the tenth level has stars.
        if(Data.levelStarInfo[levels[9].id] > 0 && objFlagEffect != null) {
            objFlagEffect.SetActive(false);   
        }
        // Active flags run up to and including the first level with exactly 0 stars. Example:
        // levels 1 to 4 have stars and level 5 has 0, so flags 1 to 5 get colliders, max becomes
        // 4, and the second loop adds levels 6 to 10 as inactive. If no level is 0, max stays 9
        // and the second loop adds nothing.
        for(int i=0; i<10; ++i) {
            position = new Vector3(levels[i].posX, levels[i].posY, FLAG_POS_Z);
            go = PI.PoolManager.Spawn("LevelButton", position); 
            go.name = "level" + (i + 1);
            StaticFunctions.MyAddSprite(sm, go);
            go.GetComponent<BoxCollider>().enabled = true;
            LevelButton lb = go.GetComponent<LevelButton>();
            lb.SetIndex(levels[i]);
            levelButtons.Add(lb);
            
            // Collects friends whose userMaxBattleLevel is this level and whose friendType is one
            // of the two checked, and passes them to the flag's friend heads.
            List<FriendCardInfo> players = new List<FriendCardInfo>();
            foreach(KeyValuePair<string,FriendCardInfo> p in FriendNet.friendInfoDic) {
                if(p.Value.gameUserInfo != null && p.Value.gameUserInfo.userMaxBattleLevel == levels[i].id) {
                        if(p.Value.friendType == FriendType.MomoFriend || p.Value.friendType == FriendType.MomoGameFriend) {
                            players.Add(p.Value);
                        }
                }
            }
            lb.InitPlayersOtherHead(players);
            players.Clear();
            if (Data.levelStarInfo[levels[i].id] == 0) {
                max = i;
                break;
            }
        }
        // The remaining flags are spawned with colliders off and set up through SetNoActiveIndex.
        for(int i = max+1; i<10; ++i) {
            position = new Vector3(levels[i].posX, levels[i].posY, FLAG_POS_Z);
            go = PI.PoolManager.Spawn("LevelButton", position);
            go.name = "level" + (i + 1);
            StaticFunctions.MyAddSprite(sm, go);
            go.GetComponent<BoxCollider>().enabled = false;
            LevelButton lb = go.GetComponent<LevelButton>();
            lb.SetNoActiveIndex(levels[i]);
            levelButtons.Add(lb);
            List<FriendCardInfo> players = new List<FriendCardInfo>();
            foreach(KeyValuePair<string,FriendCardInfo> p in FriendNet.friendInfoDic) {
                if(p.Value.gameUserInfo != null && p.Value.gameUserInfo.userMaxBattleLevel == levels[i].id) {
                        if(p.Value.friendType == FriendType.MomoFriend || p.Value.friendType == FriendType.MomoGameFriend) {
                            players.Add(p.Value);
                        }
                }
            }
            lb.InitPlayersOtherHead(players);
            players.Clear();
        }
    }
    
    /// <summary>
    /// Three windmills go at fixed points, scaled to 0.6 and tracked in windmills so BackUI can
    /// return them to the pool.
    /// </summary>
    private void CreateWindmill() {
        windmills.Clear();
        GameObject go;
        Vector3[] position = new Vector3[] {
            new Vector3(1.57f, 3.13f, FLAG_POS_Z),
            new Vector3(0.86f, 4.04f, FLAG_POS_Z),
            new Vector3(-1.68f, 1.67f, FLAG_POS_Z)
        };
        for(int i=0; i<3; ++i) {
            go = PI.PoolManager.Spawn("Windmill", position[i]);
            StaticFunctions.MyAddSprite(sm, go);
            windmills.Add(go);
            go.transform.localScale = Vector3.one * 0.6f;
            go.GetComponent<PackedSprite>().PlayAnim(2);
        }
    }
    
    public void BackUI() {
        if (isLeveling) {
            // Reloads the two textures that ShowLevelButtons unloaded.
            spriteBackground2.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("SM/SelectBigLevel2", typeof(Texture2D));
            objSM2.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("SM/SelectBigLevel1", typeof(Texture2D));
            isLeveling = false;
            canDrag = true;
            // Reverses the offsets ShowLevelButtons applied to this object and to objMap.
            _transform.position += new Vector3(0f, 10f, 0f);
            Resources.UnloadAsset(objMap.renderer.sharedMaterial.mainTexture); 
            objMap.transform.localPosition += new Vector3(0f, -10f, 0f);
            // Each flag's friend head is hidden before the flag goes back to the pool.
            foreach(LevelButton lb in levelButtons) {
                lb.btnfriendHead.gameObject.SetActive(false);
                PI.PoolManager.Despawn(lb.gameObject);
            }
            foreach(GameObject go in windmills) {
                PI.PoolManager.Despawn(go);
            }
            CreateCloud(8);
            // Re-applies the sky, mask and animation for the current big level; isLeveling is
            // already false here, so ChangeAlpha runs this time.
            curBigLevel = curBigLevel;
            dragScript.HideLeftRight();
        } else {
            // Leaving for the "Main" scene: touch is turned off, the camera draws only layer 25,
            // and clouds and textures are freed.
            PlaneManager.SetTouch(self, false);
            StaticFunctions.AddCollider(Camera.main.gameObject);
            Camera.main.cullingMask = 1<<25;
            Loading.LoadLevelAsync("Main", false);
            DestroyAllCloud();
            UnloadResources();
        }
    }
    
    private void LoadLevel() {
    }
    
    /// <summary>
    /// Starts the "Level" scene with the same camera setup used when leaving for "Main", then frees
    /// the Resources textures.
    /// </summary>
    public void Battle() {
        StaticFunctions.AddCollider(Camera.main.gameObject);
        Camera.main.cullingMask = 1<<25;
        Loading.LoadLevelAsync("Level");
        UnloadResources();
    }
    
    private void Battle2() {
        Application.LoadLevelAsync("Level");
    }
    
    /// <summary>
    /// Each texture set here is later unloaded by UnloadResources; objSM2 and spriteBackground2 are
    /// also swapped by ShowLevelButtons and BackUI.
    /// </summary>
    private void LoadResources() {
        objSM.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("SM/SelectLevel", typeof(Texture2D));
        objSM2.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("SM/SelectBigLevel1", typeof(Texture2D));
        spriteBackground2.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("SM/SelectBigLevel2", typeof(Texture2D));
    }
    
    /// <summary>
    /// The null checks matter because OnDisable calls this too, when the referenced objects may
    /// already be destroyed.
    /// </summary>
    private void UnloadResources() {
        if (objSM != null) {
            Resources.UnloadAsset(objSM.renderer.sharedMaterial.mainTexture);
        }
        if (objSM2 != null) {
            Resources.UnloadAsset(objSM2.renderer.sharedMaterial.mainTexture);
        }
        if (objMap != null) {
            Resources.UnloadAsset(objMap.renderer.sharedMaterial.mainTexture);
        }
        if (spriteBackground2 != null) {
            Resources.UnloadAsset(spriteBackground2.renderer.sharedMaterial.mainTexture);
        }
    }
    
    /**************Cloud******************/
    private void CreateCloud(int count) {
        // Each call starts a new list, so earlier clouds must be despawned first with
        // DestroyAllCloud, or they stop being tracked.
        clouds = new List<PackedSprite>();
        float rx, ry;
        float rz = -0.8f;
        for (int i = 0; i < count; ++i) {
            // Starts anywhere across 1.2 screen widths, with y from -4 to 1.6.
            rx = Random.Range(0f, StaticFunctions.screenWidth * 1.2f);
            ry = Random.Range(-4f, 1.6f);
            Vector3 pos = new Vector3(rx, ry, rz);
            GameObject go = PI.PoolManager.Spawn("Cloud", pos);
            StaticFunctions.MyAddSprite(sm, go);
            PackedSprite ps = go.GetComponent<PackedSprite>();
            // The target x is half the cloud's width left of the screen's left edge, so the cloud
            // is fully off screen when the callback runs.
            rx = StaticFunctions.leftTop.x - ps.width * 0.5f;
            go.transform.localScale = Random.value > 0.5 ? Vector3.one : new Vector3(-1f, 1f, 1f);
            float time = Random.Range(0.15f, 0.35f);
            // With "speed", iTween moves at that rate instead of over a fixed time, so clouds that
            // start further right travel longer. On arrival, DestroyCloud runs on this component
            // with the cloud as its argument.
            iTween.MoveTo(go, iTween.Hash("x", rx, "speed", time, "easetype", "linear", "oncomplete", "DestroyCloud", "oncompleteparams", go, "oncompletetarget", gameObject));
            clouds.Add(ps);
        }
    }
    
    /// <summary>
    /// Rather than destroying the cloud, this moves it back to the right and sends it left again.
    /// </summary>
    private void DestroyCloud(GameObject obj) {
        iTween.Stop(obj);
        Vector3 nowPos = obj.transform.position;
        // nowPos.x lies left of the screen, so -nowPos.x is positive. Example: nowPos.x of -4
        // gives a new x between 4 and 1.2 screen widths.
        float rx = Random.Range(-nowPos.x, StaticFunctions.screenWidth * 1.2f);
        float ry = Random.Range(-4f, 1.6f);
        obj.transform.position = new Vector3(rx, ry, nowPos.z);
        obj.transform.localScale = Random.value > 0.5 ? Vector3.one : new Vector3(-1f, 1f, 1f);
        float time = Random.Range(0.15f, 0.35f);
        // The tween heads back to the same off-screen x and names this method as its callback, so
        // the cycle repeats until DestroyAllCloud stops it.
        iTween.MoveTo(obj, iTween.Hash("x", nowPos.x, "speed", time, "easetype", "linear", "oncomplete", "DestroyCloud", "oncompleteparams", obj, "oncompletetarget", gameObject));
    }
    
    private void DestroyAllCloud() {
        if (clouds == null) return;
        int count = clouds.Count;
        GameObject go;
        for (int i = 0; i < count; ++i) {
            go = clouds[i].gameObject;
            // Stopping the tween first keeps DestroyCloud from firing for a cloud already back in
            // the pool.
            iTween.Stop(go);
            PI.PoolManager.Despawn(go);
        }
        clouds.Clear();
    }
    
    /**************VFX_Sky******************/
    private void ChangeSky() {
        // The first call fills _NowTex directly. Later calls move the previous _NextTex into
        // _NowTex, so _NowTex holds the sky being left and _NextTex the sky of curBigLevel, while
        // the coroutine ramps _Progress.
        if(skyMat.GetTexture("_NowTex") == null) {
            skyMat.SetTexture("_NowTex", skyTex[curBigLevel]);
        }
        else {
            skyMat.SetTexture("_NowTex", skyMat.GetTexture("_NextTex"));            
        }
        skyMat.SetTexture("_NextTex", skyTex[curBigLevel]);
    }
    /// <summary>
    /// The one-argument form fades over timeLimit instead of snapping.
    /// </summary>
    private void ColorTransition(Color _targetColor) {
        ColorTransition(_targetColor, false);
    }

    /// <summary>
    /// The start colour is the sprite's current colour, so a new fade begins from wherever a
    /// running one has reached; resetting colorStartTime also restarts the sky _Progress ramp.
    /// </summary>
    private void ColorTransition(Color _targetColor, bool _isImmediate) {
        colorStartTime = Time.time;
        startColor = spriteAlpha.Color;
        targetColor = _targetColor;
        isImmediate = _isImmediate;         
    }

    /// <summary>
    /// Started once in Start and never stopped; it reads the shared colour fields every frame.
    /// </summary>
    private IEnumerator ColorTransition() {
        skyMat.SetFloat("_Progress", 1f);//只进行NowTex的贴图变换
        // Makes the first frame snap to the target that curBigLevel = 0 set in Start.
        isImmediate = true;
        while (true) {
            // Progress is measured over the window from colorStartTime to colorStartTime +
            // timeLimit.
            float progress = StaticFunctions.GetScaleValue(Time.time, colorStartTime, colorStartTime + timeLimit);
            Color nowColor = new Color(Mathf.Lerp(startColor.r, targetColor.r, progress), Mathf.Lerp(startColor.g, targetColor.g, progress), 
                Mathf.Lerp(startColor.b, targetColor.b, progress), Mathf.Lerp(startColor.a, targetColor.a, progress));
            if (isImmediate) {
                // After a snap, start equals target, so later frames lerp between two equal
                // colours and the sprite stays put.
                startColor = targetColor;
                spriteAlpha.SetColor(targetColor);
                isImmediate = false;
            } else {
                spriteAlpha.SetColor(nowColor);
            }
            skyMat.SetFloat("_Progress", progress);
            yield return null;
        }
    }
    
    private void ChangeAlpha() {
        if (isLeveling) {
            return;
        }
        // Cases are 1-based big levels, each using maskColor[curBigLevel]. Levels 4, 6 and 8 also
        // darken both backgrounds and the clouds by fixed RGB values, and the others reset them to
        // white; levels 1, 4 and 6 do not play "white". Values outside 1 to 8 change nothing.
        switch(curBigLevel + 1) {
            case 1:
                ColorTransition(maskColor[0]);
                spriteBackground1.SetColor(new Color(1f, 1f, 1f, 1f));
                spriteBackground2.SetColor(new Color(1f, 1f, 1f, 1f));
                this.SetCloudColor(new Color(1f, 1f, 1f, 1f));
                break;
            case 2:
                spriteAlpha.PlayAnim("white");
                ColorTransition(maskColor[1]);
                spriteBackground1.SetColor(new Color(1f, 1f, 1f, 1f));
                spriteBackground2.SetColor(new Color(1f, 1f, 1f, 1f));
                this.SetCloudColor(new Color(1f, 1f, 1f, 1f));
                break;
            case 3:
                spriteAlpha.PlayAnim("white");
                ColorTransition(maskColor[2]);
                spriteBackground1.SetColor(new Color(1f, 1f, 1f, 1f));
                spriteBackground2.SetColor(new Color(1f, 1f, 1f, 1f));
                this.SetCloudColor(new Color(1f, 1f, 1f, 1f));
                break;
            case 4:
                ColorTransition(maskColor[3]);
                spriteBackground1.SetColor(new Color(100f/255f, 95f/255f, 100f/255f, 1f));
                spriteBackground2.SetColor(new Color(90f/255f, 85f/255f, 90f/255f, 1f));
                this.SetCloudColor(new Color(110f/255f, 100f/255f, 110f/255f, 1f));
                break;
            case 5:
                spriteAlpha.PlayAnim("white");
                ColorTransition(maskColor[4]);
                spriteBackground1.SetColor(new Color(1f, 1f, 1f, 1f));
                spriteBackground2.SetColor(new Color(1f, 1f, 1f, 1f));
                this.SetCloudColor(new Color(1f, 1f, 1f, 1f));
                break;
            case 6:
                ColorTransition(maskColor[5]);
                spriteBackground1.SetColor(new Color(130f/255f, 125f/255f, 130f/255f, 1f));
                spriteBackground2.SetColor(new Color(120f/255f, 115f/255f, 120f/255f, 1f));
                this.SetCloudColor(new Color(150f/255f, 135f/255f, 150f/255f, 1f));
                break;
            case 7:
                spriteAlpha.PlayAnim("white");
                ColorTransition(maskColor[6]);
                spriteBackground1.SetColor(new Color(1f, 1f, 1f, 1f));
                spriteBackground2.SetColor(new Color(1f, 1f, 1f, 1f));
                this.SetCloudColor(new Color(1f, 1f, 1f, 1f));
                break;
            case 8:
                spriteAlpha.PlayAnim("white");
                ColorTransition(maskColor[7]);
                spriteBackground1.SetColor(new Color(50f/255f, 45f/255f, 50f/255f, 1f));
                spriteBackground2.SetColor(new Color(45f/255f, 40f/255f, 45f/255f, 1f));
                this.SetCloudColor(new Color(70f/255f, 60f/255f, 70f/255f, 1f));
                break;
            default:
                break;
        }
    }
    
    private void SetCloudColor(Color c) {
        // Does nothing before the first CreateCloud.
        if (clouds == null) {
            return;
        }
        foreach (PackedSprite cloud in clouds) {
            cloud.SetColor(c);
        }
    }
    
    private void ChangeAnim() {
        // Stopping and then starting by name restarts the coroutine from its first line, delay
        // included; string-based StopCoroutine only reaches coroutines started by name. Coroutines
        // of big levels shown earlier are not stopped here and keep running.
        switch (curBigLevel + 1) {
        case 2:
            StopCoroutine("Lv2_Anim");
            StartCoroutine("Lv2_Anim");
            break;
        case 3:
            StopCoroutine("Lv3_Anim");
            StartCoroutine("Lv3_Anim");
            break;
        case 6:
            StopCoroutine("Lv6_Anim");
            StartCoroutine("Lv6_Anim");
            break;
        default:
            break;
        }
    }
    
    /// <summary>
    /// After 0.5 s the loop shows the sprite and flies it from local x -1 to 1 in 0.8 s, hides it
    /// for 1.0 s, then shows it mirrored at (1.5, 1.3) and flies it to -1.2. It then hides for 3 to
    /// 7 s and repeats.
    /// </summary>
    private IEnumerator Lv2_Anim() {
        yield return new WaitForSeconds(0.5f);
        float t1 = 0.8f;
        float t2 = 0.2f;
        float t3 = 3f;
        while (true) {
            spriteLv2_Anim.Hide(false);
            spriteLv2_Anim.transform.localScale = Vector3.one;
            spriteLv2_Anim.transform.localPosition = new Vector3(-1f, 0.3f, 0f);
            iTween.MoveTo(spriteLv2_Anim.gameObject, iTween.Hash("x", 1f, "time", t1, "easetype", "linear", "islocal", true));
            yield return new WaitForSeconds(t1);
            spriteLv2_Anim.Hide(true);
            yield return new WaitForSeconds(t1+t2);
            spriteLv2_Anim.Hide(false);
            spriteLv2_Anim.transform.localScale = new Vector3(-1f, 1f, 0f);
            spriteLv2_Anim.transform.localPosition = new Vector3(1.5f, 1.3f, 0f);
            iTween.MoveTo(spriteLv2_Anim.gameObject, iTween.Hash("x", -1.2f, "time", t1, "easetype", "linear", "islocal", true));
            yield return new WaitForSeconds(t1);
            spriteLv2_Anim.Hide(true);
            float tmp = Random.Range(t3, t3+4f);
            yield return new WaitForSeconds(tmp);
        }
    }
    
    /// <summary>
    /// Plays clip 0, waits its length (measured once), hides for 3 to 7 s and replays; Lv6_Anim
    /// below does the same with a 1 to 5 s gap.
    /// </summary>
    private IEnumerator Lv3_Anim() {
        yield return new WaitForSeconds(0.5f);
        float t1 = 3f;
        spriteLv3_Anim.PlayAnim(0);
        float len = spriteLv3_Anim.GetCurAnim().GetLength();
        while (true) {
            yield return new WaitForSeconds(len);
            spriteLv3_Anim.Hide(true);
            float tmp = Random.Range(t1, t1+4f);
            yield return new WaitForSeconds(tmp);
            spriteLv3_Anim.Hide(false);
            spriteLv3_Anim.PlayAnim(0);
        }
    }
    
    private IEnumerator Lv6_Anim() {
        yield return new WaitForSeconds(0.5f);
        float t1 = 1f;
        spriteLv6_Anim.PlayAnim(0);
        float len = spriteLv6_Anim.GetCurAnim().GetLength();
        while (true) {
            yield return new WaitForSeconds(len);
            spriteLv6_Anim.Hide(true);
            float tmp = Random.Range(t1, t1+4f);
            yield return new WaitForSeconds(tmp);
            spriteLv6_Anim.Hide(false);
            spriteLv6_Anim.PlayAnim(0);
        }
    }
    
    /// <summary>
    /// Tweens to the current path point in 0.2 s and calls itself when the tween ends, so the
    /// sprite walks all 36 points in a 7.2 s lap; the % 36 must match the point count given to
    /// CalculateEllipse.
    /// </summary>
    private void Lv7_Run1() {
        float sx = array1[arrayIndex1].x;
        float sy = array1[arrayIndex1].y;
        MuTween.MoveTo(spriteLv7_Anim1.gameObject, MuTween.Hash("x", sx, "y", sy, "time", 0.2f, "oncomplete", new System.Action(Lv7_Run1), "islocal", true));
        ++arrayIndex1;
        arrayIndex1 = arrayIndex1 % 36;
    }
    
    private IEnumerator Lv7_Anim1() {
        while (true) {
            // The integer overload of Random.Range leaves out its upper bound, so the wait is 4 to
            // 9 whole seconds here and 4 to 19 in Lv7_Anim2 and Lv7_Anim3.
            yield return new WaitForSeconds(Random.Range(4, 10));
            spriteLv7_Anim1.PlayAnim(0);
        }
    }
    
    private void Lv7_Run2() {
        float sx = array2[arrayIndex2].x;
        float sy = array2[arrayIndex2].y;
        MuTween.MoveTo(spriteLv7_Anim2.gameObject, MuTween.Hash("x", sx, "y", sy, "time", 0.2f, "oncomplete", new System.Action(Lv7_Run2), "islocal", true));
        ++arrayIndex2;
        arrayIndex2 = arrayIndex2 % 36;
    }
    
    private IEnumerator Lv7_Anim2() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(4, 20));
            spriteLv7_Anim2.PlayAnim(0);
        }
    }
    
    private void Lv7_Run3() {
        float sx = array3[arrayIndex3].x;
        float sy = array3[arrayIndex3].y;
        MuTween.MoveTo(spriteLv7_Anim3.gameObject, MuTween.Hash("x", sx, "y", sy, "time", 0.2f, "oncomplete", new System.Action(Lv7_Run3), "islocal", true));
        ++arrayIndex3;
        arrayIndex3 = arrayIndex3 % 36;
    }
    
    private IEnumerator Lv7_Anim3() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(4, 20));
            spriteLv7_Anim3.PlayAnim(0);
        }
    }
    
    private void StartAnim() {
        spriteLv1_Anim.PlayAnim(0);
        spriteLv4_Anim.PlayAnim(0);
        // The two level-5 sprites ping-pong in y toward 0.5 and -0.5 with the same 1 s timing.
        iTween.MoveTo(spriteLv5_Anim1.gameObject, iTween.Hash("y", 0.5f, "time", 1f, "easetype", "linear", "islocal", true, "looptype", "pingPong"));
        iTween.MoveTo(spriteLv5_Anim2.gameObject, iTween.Hash("y", -0.5f, "time", 1f, "easetype", "linear", "islocal", true, "looptype", "pingPong"));
        
        array1 = StaticFunctions.CalculateEllipse(-1f, 2f, 1f, 1.5f, 90f, 36);
        Lv7_Run1();
        StartCoroutine("Lv7_Anim1");
        
        array2 = StaticFunctions.CalculateEllipse(0f, -1f, 1f, 1.5f, 20f, 36);
        // Start indices 0, 10 and 20 stagger the three level-7 movers along their paths.
        arrayIndex2 = 10;
        Lv7_Run2();
        StartCoroutine("Lv7_Anim2");
        
        array3 = StaticFunctions.CalculateEllipse(1f, 0f, 0.5f, 1f, 90f, 36);
        arrayIndex3 = 20;
        Lv7_Run3();
        StartCoroutine("Lv7_Anim3");
    }
    
    private void InitLevelStars() {
        for(int i=0; i<Drag.bigLevelNum; ++i) {
            List<LevelInfo> levels = SelectLevel.GetLevelInfoByBigLevel(i+1, LevelPlane.isHellMode);
            if (levels == null || levels.Count == 0) {
                levelStars[i] = 0;
            } else {
                // Adds the star values of the big level's first ten levels; the list must hold at
                // least ten.
                for(int j=0; j<10; ++j) {
                    levelStars[i] += Data.levelStarInfo[levels[j].id];
                }
            }
            string tmp = levelStars[i].ToString();
            // Two-digit totals split into tens and ones: 23 plays "2" and "3". A single digit
            // hides the tens sprite, so 7 plays "7" on the ones sprite only.
            if(levelStars[i] >= 10) {
                spritDigit[i*2].Hide(false);
                spritDigit[i*2].PlayAnim(tmp[0].ToString());
                spritDigit[i*2+1].PlayAnim(tmp[1].ToString());
            } else {
                spritDigit[i*2].Hide(true);
                spritDigit[i*2+1].PlayAnim(tmp);
            }
        }
    }
    
    private void UnlockTip() {
        for(int i=1; i<=7; ++i) {
            // Key i*1000+10 is the tenth level of big level i, which gates big level i+1. A locked
            // one has its star counter (digit pair i*2) hidden and its unlock sprites laid out; an
            // unlocked one has its unlock sprites hidden.
            if(Data.levelStarInfo[i*1000 + 10] == 0) {
                spritDigit[i*2].transform.parent.localScale = Vector3.zero;
                if(Data.languageID == 1) {
                    spriteUnlocks[(i-1)*2].transform.localPosition = new Vector3(0.09f, 0f, 0f);
                    spriteUnlocks[(i-1)*2+1].transform.localPosition = new Vector3(-0.07f, 0f, 0f);      
                } else {
                    spriteUnlocks[(i-1)*2].transform.localPosition = new Vector3(-0.4f, 0f, 0f);
                    // Places the second sprite so the two edges meet: widths 0.6 and 0.4 give nx =
                    // -0.4 + 0.5 = 0.1.
                    float nx = spriteUnlocks[(i-1)*2].transform.localPosition.x
                        + (spriteUnlocks[(i-1)*2].width + spriteUnlocks[(i-1)*2+1].width) * 0.5f;
                    spriteUnlocks[(i-1)*2+1].transform.localPosition = new Vector3(nx, 0f, 0f);  
                }
            } else {
                spriteUnlocks[(i-1)*2].transform.parent.localScale = Vector3.zero;
            }
        }
    }
    
    void OnDisable () {
        // The Lv7_Run methods restart their own tweens when each one completes, so these chains
        // have to be stopped here.
        if (spriteLv7_Anim1 != null) {
            MuTween.Stop(spriteLv7_Anim1.gameObject, MethodType.MoveTo); 
        }
        if (spriteLv7_Anim2 != null) {
            MuTween.Stop(spriteLv7_Anim2.gameObject, MethodType.MoveTo);
        }
        if (spriteLv7_Anim3 != null) {
            MuTween.Stop(spriteLv7_Anim3.gameObject, MethodType.MoveTo);
        }
        // Resetting slStep makes the next visit open on the map instead of inside a big level.
        Data.slStep = 0;
        UnloadResources();
        for (int i=0; i<skyTex.Length; ++i) {
            Resources.UnloadAsset(skyTex[i]);
        }
    }
    
    private void InitPosition() {
        // While big level 2 is locked, the drag position is left as it is.
        if(Data.levelStarInfo[1010] == 0) {
            return;
        }
        if(Data.slStep != 0) {
            dragScript.Position(Data.slStep - 1);
        } else {
            for(int i=2; i<=8; ++i) {
                // Picks the first big level whose first level value is 0 or more and whose tenth
                // level is still 0. Example: 2010 cleared, 3001 and 3010 both 0 gives Position(2),
                // which is big level 3.
                if(Data.levelStarInfo[i*1000+1] >= 0 && Data.levelStarInfo[i*1000+10] == 0) {
                    dragScript.Position(i-1);
                    break;
                }
            }
        }   
    }
    
    private bool HasNewMapTip() {
        // Big level 8 has no next map to announce, so it always opens directly.
        if(Data.slStep == 8) {
            return true;   
        }
        // Shows the new-map tip once per user and big level: the slStep's tenth level is cleared,
        // the next big level's first level is still 0, and the PlayerPrefs flag is unset. Example:
        // slStep 3, 3010 > 0, 4001 == 0 sets the flag, shows tip 20030 and stays on the map.
        if((Data.levelStarInfo[Data.slStep*1000+10] > 0) && Data.levelStarInfo[(Data.slStep + 1)*1000+1] == 0 
            && PlayerPrefs.GetInt(NetworkRoutine.info.User_id + "_MapOpen" + Data.slStep.ToString()) == 0) {
            PlayerPrefs.SetInt(NetworkRoutine.info.User_id + "_MapOpen" + Data.slStep.ToString(), 1);
            RolePlane.self.OpenTipPLane(20030);
            Data.slStep = 0;
            return false;
        }
        return true;
    }
}
