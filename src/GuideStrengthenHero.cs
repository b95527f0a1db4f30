/*
 * A scripted tutorial that walks the player through strengthening their mech, run as one long
 * Start coroutine. It first waits for the level plane; if the mech already has experience or the
 * object list holds no ENERGY objects, it saves the guide as done and ends it at once. Otherwise
 * each step highlights one UI transform with MoveToFront, shows a hint image or message plus a
 * finger tap, and polls static state on MachinePlane, MechNet or SlidePlane until the player acts,
 * then clears the highlight before the next step. The slide plane's collider offset and per-item
 * colliders are changed mid-sequence, and the guide state is saved before the closing message.
 */
using UnityEngine;
using System.Collections;

public class GuideStrengthenHero : Guide
{
    /// <summary>
    /// Y sits 1.6 units above StaticFunctions.rightBottom.y; both text messages in this guide use
    /// this position.
    /// </summary>
    private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y + 1.6f, 0);
    public GuideStrengthenHero(){ }

    protected override void Update()
    {
        base.Update ();

    }
    protected override IEnumerator Start ()
    {
        // The base Start runs as a separate coroutine, so this one continues without waiting for
        // it to finish.
        StartCoroutine(base.Start());

        //必须得先有能量接着能量搜集后才行
        while (LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
        {
            yield return null;
        }
        // A nonzero nowExp is treated as the guide already being done, so it is saved and ended
        // without showing anything.
        if (MechNet.currentMechInfo.nowExp != 0)
        {
            GuideManager.self.SaveGuideState("strengthenHero");
            GuideManager.self.EndGuideStrengthenHero();
            yield break;
        }
        // Counts ENERGY objects; with zero there is nothing to collect, so the guide ends the same
        // way as above.
        int energyCount = 0;
        foreach (ObjInfo oi in MechNet.objInfoList)
        {
            if (oi.kind == ObjKind.ENERGY) energyCount++;
        }
        if (energyCount == 0)
        {
            GuideManager.self.SaveGuideState("strengthenHero");
            GuideManager.self.EndGuideStrengthenHero();
            yield break;
        }

        // Paired with RemoveCollider(null) near the end of this routine.
        AddCollider(null, 2f);

        //等待收集满能量
        while (!LevelPlane.self.isFlagDownDone)
        {
            yield return null;
        }

        
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.msg = "强化你的机甲，战斗将会更轻松";
        mp.tapAction = HideTextMessage;
        mp.position = textMessagePosition;
        StartCoroutine(ShowTextMessageRoutine(mp));
        // The message appears after its 0.5s delay; the fixed 2s wait keeps it up before the
        // button is highlighted.
        yield return new WaitForSeconds(2f);
 
        // Relies on these exact child names; if a lookup returns null, the next FindChild call
        // throws.
        Transform tr = RolePlane.self.transform.FindChild("man_BottoPlane");
        tr = tr.FindChild("btn_MechIcon");
        MoveToFront(tr, 1f);
        // The offset puts the finger slightly right of, below and in front of the button; a delay
        // of 0 taps at once.
        StartCoroutine(FingerTap(tr.position + new Vector3(0.2f, -0.04f, -0.1f), 0f, null));
        
        //等待打开机甲界面
        while (MachinePlane.self == null)
        {
            yield return null;
        }

        MoveToBack();
        HideArrow();
        HideTextMessage();
        // Gives the mech plane 0.8s to appear before its children are looked up.
        yield return new WaitForSeconds(0.8f);
        
        tr = MachinePlane.self.transform.FindChild("man_PlaneBox");
        tr = tr.FindChild("tex_Line");
        tr = tr.FindChild("btn_StrengPlane");
        MoveToFront(tr, 1f);

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.tapAction = DestroySimpleImage;
        mp.trParent = tr.parent;
        mp.layer = tr.gameObject.layer;
        mp.animName = "Guide/enterStrengthen";
        // The image is parented to the button's parent on the same layer, so this local offset
        // places it 0.5 below the button and 0.3 nearer the camera.
        mp.position = tr.localPosition + new Vector3(0, -0.5f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));
        StartCoroutine(FingerTap(tr.position + new Vector3(0.3f,-0.1f,0), 0.5f, null));

        //等待进入强化界面
        while (MachinePlane.planeDetail != MachinePlane.PlaneDetail.STRENG_OBJ_SELECT)
        {
            // Polls every 0.2s rather than every frame.
            yield return new WaitForSeconds(0.2f);
        }
        MoveToBack();
        DestroySimpleImage();
        HideArrow();


        //禁用滑动器除第一个格子外的按钮
        for (int i = 1; i < SlidePlane.self.slideObjArr.Length; ++i)
        {
            SlidePlane.self.slideObjArr[i].transform.collider.enabled = false;
        }
        SlidePlane.self.DisableDrag();
        // Moves the collider centre 4 units back on z; the matching +4 below restores it, so the
        // two must stay paired.
        SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0f,0f,-4f);
     
        tr = SlidePlane.self.slideObjArr[0].transform;
        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.animName = "Guide/selectStrengthenObj";
        mp.layer = tr.gameObject.layer;
        mp.trParent = tr.parent;
        mp.position = tr.localPosition+new Vector3(0,-0.5f,-0.3f);
        StartCoroutine(ShowSimpleImage(mp));

        StartCoroutine(FingerTap(tr.position + new Vector3(0, -0.2f, -0.2f), 0.5f, null));

        //等待选择要强化的物体
        while(MechNet.currentStrengObjInfo == null)
        {
            yield return new WaitForSeconds(0.2f);
        }
        DestroySimpleImage();
        HideArrow();
        
      

        //等待切换完成
        yield return new WaitForSeconds(0.5f);

        //让选择强化材料的界面可见
        tr = MachinePlane.self.strengBoxPsArr[0].transform;
        // The first material slot becomes the highlighted target.
        MoveToFront(tr, 1f);

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.animName = "Guide/selectStrengthenStaff";
        mp.layer = tr.gameObject.layer;
        mp.trParent = tr.parent;
        mp.position = tr.localPosition + new Vector3(0, 0.65f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));

        StartCoroutine(FingerTap(tr.position + new Vector3(0.2f, -0.1f, -0.2f), 0.5f, null));

        //等待点击
        while (MachinePlane.planeDetail != MachinePlane.PlaneDetail.STRENG_SELECT)
        {
            yield return new WaitForSeconds(0.2f);
        }

        MoveToBack();
        DestroySimpleImage();
        HideArrow();

        //禁用滑动器除第一个格子外的按钮
        for (int i = 1; i < SlidePlane.self.slideObjArr.Length; ++i)
        {
            SlidePlane.self.slideObjArr[i].transform.collider.enabled = false;
        }
        tr = SlidePlane.self.slideObjArr[0].transform;
        StartCoroutine(FingerTap(tr.position + new Vector3(0, -0.2f, -0.2f), 0.5f, null));

        //等待选择强化材料
        while (MechNet.strengInfoArr[0] == null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        DestroySimpleImage();
        HideArrow();
        // Undoes the -4 z shift applied earlier to this collider.
        SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0f, 0f, 4f);

        tr = SlidePlane.self.transform.FindChild("btn_SlideOk");
        MoveToFront(tr, 1f);

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.animName = "Guide/confirmSelect";
        mp.layer = tr.gameObject.layer;
        mp.trParent = tr.parent;
        mp.position = tr.localPosition + new Vector3(0, 0.5f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));
        StartCoroutine(FingerTap(tr.position + new Vector3(0.18f, -0.2f, -0.2f), 0.5f, null));

        //等待确定
        while (MachinePlane.showPlane != MachinePlane.ShowPlane.STRENG_PLANE)
        {
            yield return new WaitForSeconds(0.2f);
        }

        MoveToBack();
        DestroySimpleImage();
        HideArrow();
       
        //让强化界面可见
        tr = MachinePlane.self.transform.FindChild("man_Streng");
        tr = tr.FindChild("btn_Streng");
        MoveToFront(tr, 1f);
        
        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.animName = "Guide/startStrengthen";
        mp.layer = tr.gameObject.layer;
        mp.trParent = tr.parent;
        mp.position = tr.localPosition + new Vector3(0, 0.5f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));

        StartCoroutine(FingerTap(tr.position + new Vector3(0.18f, -0.2f, -0.2f), 0.5f, null));

        //等待点击
        ObjInfo preInfo = MechNet.currentStrengObjInfo;
        while (preInfo == MechNet.currentStrengObjInfo)
        {
            yield return new WaitForSeconds(0.2f);
        }

        MoveToBack();
        DestroySimpleImage();
        HideArrow();
        //end强化引导
        GuideManager.self.SaveGuideState("strengthenHero");

        mp = new MsgParameter();
        // The message waits 4s to appear, and the routine waits 5s before pointing at the back
        // button.
        mp.delay = 4f;
        mp.msg = "强化完成!去战斗吧!";
        mp.trCamera = TapEffect.self.transform;
        mp.tapAction = HideTextMessage;
        mp.position = textMessagePosition;
        StartCoroutine(ShowTextMessageRoutine(mp));
        yield return new WaitForSeconds(5f);

        tr = RolePlane.self.transform.FindChild("man_BottoPlane");
        tr = tr.FindChild("btn_BackIcon");
        MoveToFront(tr, 1f);
        StartCoroutine(FingerTap(tr.position + new Vector3(0.22f, -0.1f, -0.5f), 0f, null));
        
        //等待返回
        while (MachinePlane.self != null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        MoveToBack();
        HideArrow();
        UnloadTextMessage();
        RemoveCollider(null);

        // OnDisable also calls this, so it can run more than once for one guide.
        GuideManager.self.EndGuideStrengthenHero();

    }

    /// <summary>
    /// Ends the guide whenever this component is disabled, even partway through the sequence.
    /// </summary>
    void OnDisable()
    {
        GuideManager.self.EndGuideStrengthenHero();
    }
  
 
}
