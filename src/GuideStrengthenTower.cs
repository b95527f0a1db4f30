/*
 * A scripted tutorial that teaches equipping and strengthening tower gear. How it starts depends
 * on GuideManager.preStep: after a battle it waits for the level plane and flag-down, then runs
 * Begin_Routine; after loading it registers Begin as RolePlane.planeOverAction so the routine
 * starts later. Begin_Routine opens the tower plane, has the player equip the first slide item
 * into slot 0 of gunner 0, then strengthen it, polling static state between steps. The guide state
 * is saved once the item's level changes; tapping the final message runs End, which removes the
 * overlay, and closing the plane ends the guide.
 */
using UnityEngine;
using System.Collections;

public class GuideStrengthenTower : Guide
{
    /// <summary>
    /// Same anchor as the hero guide, but at z = 1.
    /// </summary>
    private Vector3 textMessagePosition = new Vector3(0.14f, StaticFunctions.rightBottom.y + 1.6f,1f);
    public GuideStrengthenTower(){ }

    protected override void Update()
    {
        base.Update ();
    }

    protected override IEnumerator Start ()
    {
        StartCoroutine(base.Start());

        // For any other preStep neither branch runs, and the coroutine ends without starting the
        // tutorial.
        if (GuideManager.preStep == SCENE.battle)
        {
            //必须得先有能量接着能量搜集后才行
            while (LevelPlane.self == null || !LevelPlane.self.isLevelPlaneShow)
            {
                yield return null;
            }

            // Begin adds the same collider itself on the loading path.
            AddCollider(null, 2f);

            //等待收集满能量
            while (!LevelPlane.self.isFlagDownDone)
            {
                yield return null;
            }

            //开始教程
            StartCoroutine(Begin_Routine());
        }
        else if (GuideManager.preStep == SCENE.loading)
        {
            // No waiting happens here; Begin runs whenever RolePlane invokes planeOverAction.
            RolePlane.planeOverAction = this.Begin;
            yield break;
        }
    }

    /// <summary>
    /// The entry point for the loading path; it does what the battle branch does after its waits.
    /// </summary>
    private void Begin()
    {
        AddCollider(null, 2f);
        StartCoroutine(Begin_Routine());
    }

    private IEnumerator Begin_Routine()
    {
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.trCamera = TapEffect.self.transform;
        mp.msg = "我们需要加强防御来应对越发强大的敌人";
        mp.tapAction = HideTextMessage;
        mp.position = textMessagePosition;
        StartCoroutine(ShowTextMessageRoutine(mp));
        yield return new WaitForSeconds(2f);

        Transform tr = RolePlane.self.transform.FindChild("man_BottoPlane");
        tr = tr.FindChild("btn_TowerIcon");
        MoveToFront(tr, 1f);
        StartCoroutine(FingerTap(tr.position + new Vector3(0.22f, -0.1f, -0.5f), 0f, null));

        //等待打开守塔界面
        while (StrengPlane.self == null)
        {
            yield return null;
        }

        HideTextMessage();
        MoveToBack();
        HideArrow();
        // Gives the tower plane 0.8s to appear before its children are looked up.
        yield return new WaitForSeconds(0.8f);

        tr = StrengPlane.self.transform.FindChild("GunnerPlane");
        tr = tr.FindChild("man_GunnerPlane");
        tr = tr.FindChild("tex_EquipBox");
        tr = tr.FindChild("btn_EquipObj1");
        MoveToFront(tr, 1f);
        StartCoroutine(FingerTap(tr.position + new Vector3(0.3f, -0.16f, -0.2f), 0.5f, null));

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.tapAction = DestroySimpleImage;
        mp.trParent = tr.parent;
        mp.layer = tr.gameObject.layer;
        mp.animName = "Guide/clickToSelectEquip";
        mp.position = tr.localPosition + new Vector3(0.62f, 0.6f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));

        //等待滑动器被实例化
        while (SlidePlane.self == null || SlidePlane.self.slideObjArr.Length == 0)
        {
            yield return null;
        }
        HideArrow();
 
        // Only item 0 stays clickable, and drag is disabled so it keeps its position.
        for (int i = 1; i < SlidePlane.self.slideObjArr.Length; ++i)
        {
            SlidePlane.self.slideObjArr[i].transform.collider.enabled = false;
        }
        SlidePlane.self.DisableDrag();
        SlidePlane.self.gameObject.GetComponent<BoxCollider>().center += new Vector3(0, 0, -4f);

        tr = SlidePlane.self.slideObjArr[0].transform;
        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.tapAction = DestroySimpleImage;
        mp.trParent = TapEffect.self.transform;
        mp.animName = "Guide/equipWeapon";
        // The world position minus the slide camera's position gives a camera-relative offset; for
        // example, an item at (1,0,5) with the camera at (0,0,0) yields (2.74,-0.5,4.7).
        mp.position = tr.position - SlidePlane.self.slideCam.transform.position + new Vector3(1.74f, -0.5f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));
        StartCoroutine(FingerTap(tr.position + new Vector3(2.2f, -0.3f, -0.2f), 0.5f, null));

        //等待玩家把物体添加到守塔上
        while (GunnerNet.gunnerInfoArr[0].equipInfoArr[0] == null)
        {
            yield return null;
        }

        tr = StrengPlane.self.transform.FindChild("GunnerPlane");
        tr = tr.FindChild("man_PlaneBox");
        tr = tr.FindChild("tex_Line");
        tr = tr.FindChild("btn_StrengBar");
        MoveToFront(tr, 1f);

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.tapAction = DestroySimpleImage;
        mp.trParent = tr.parent;
        mp.layer = tr.gameObject.layer;
        mp.animName = "Guide/toStrengthen";
        mp.position = tr.localPosition + new Vector3(0.3f, 0.5f, -0.3f);
        StartCoroutine(ShowSimpleImage(mp));
        StartCoroutine(FingerTap(tr.position + new Vector3(0.3f, -0.1f, 0), 0.5f, null));

        //等待进入强化界面 
        while (StrengPlane.detailPlane != StrengPlane.GunnerDetailPlane.STRENG)
        {
            yield return null;
        }

        MoveToBack();
        DestroySimpleImage();
        HideArrow();

        // Only the btn_SlideBtn child of items 1 and up is disabled; the loop after the level-up
        // turns them back on.
        for (int i = 1; i < SlidePlane.self.slideObjArr.Length; ++i)
        {
            DisableScrollButton(SlidePlane.self.slideObjArr[i].transform);
        }

        tr = SlidePlane.self.slideObjArr[0].transform.FindChild("btn_SlideBtn");
        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.tapAction = DestroySimpleImage;
        mp.trParent = TapEffect.self.transform;
        mp.animName = "Guide/strengthenWeapon";
        mp.position = tr.position - SlidePlane.self.slideCam.transform.position + new Vector3(-0.4f, 0f, 4f);
        StartCoroutine(ShowSimpleImage(mp));

        StartCoroutine(FingerTap(tr.position + new Vector3(0.18f, -0.2f, -0.2f), 0.5f, null));

        //等待强化
        int preLevel = GunnerNet.gunnerInfoArr[0].equipInfoArr[0].lv;
        while (preLevel == GunnerNet.gunnerInfoArr[0].equipInfoArr[0].lv)
        {
            yield return null;
        }

        HideArrow();
        for (int i = 1; i < SlidePlane.self.slideObjArr.Length; ++i)
        {
            EnableScrollButton(SlidePlane.self.slideObjArr[i].transform);
        }

        GuideManager.self.SaveGuideState("strengthenTower");

        mp = new MsgParameter();
        mp.delay = 0.5f;
        mp.msg = "干得好!去战斗吧!";
        mp.trCamera = TapEffect.self.transform;
        // Tapping the message runs End, which does the overlay cleanup that this routine does not
        // do itself.
        mp.tapAction = this.End;
        mp.position = textMessagePosition;
        StartCoroutine(ShowTextMessageRoutine(mp));
        yield return new WaitForSeconds(2f);

        tr = RolePlane.self.transform.FindChild("man_BottoPlane");
        tr = tr.FindChild("btn_BackIcon");
        MoveToFront(tr, 1f);
        StartCoroutine(FingerTap(tr.position + new Vector3(0.22f, -0.1f, -0.5f), 0f, null));

        //等待返回
        while (StrengPlane.self != null)
        {
            yield return null;
        }

        HideArrow();
        GuideManager.self.EndGuideStrengthenTower();
    }

    private void End()
    {
        MoveToBack();
        UnloadTextMessage();
        RemoveCollider(null);
    }

    /// <summary>
    /// Polls every 0.2s until the slide plane is gone, then ends the guide the same way
    /// Begin_Routine does.
    /// </summary>
    private IEnumerator Back()
    {
        while (SlidePlane.self != null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        HideArrow();
        GuideManager.self.EndGuideStrengthenTower();
    }

    void OnDisable()
    {
        GuideManager.self.EndGuideStrengthenTower();
    }

    /// <summary>
    /// Expects every slide item to have a btn_SlideBtn child.
    /// </summary>
    void DisableScrollButton(Transform tr)
    {
        tr.FindChild("btn_SlideBtn").collider.enabled = false;
    }

    void EnableScrollButton(Transform tr)
    {
        tr.FindChild("btn_SlideBtn").collider.enabled = true;
    }


}
