/*
 * Hero6_1 downloads its effect bundles and keeps three copies of a run effect pinned to skeleton
 * bones every frame. Init waits for Hero6's Init, then finds bones "02", "03" and "01". It
 * downloads three bundles in turn, creates three copies of the run effect under the hero's
 * transform, and sets skill1 and skill1_hit last. Update runs the base Update and then picks an
 * idle or a moving layout. Each layout places every effect at its bone's world coordinates plus a
 * fixed offset chosen by isMirroring.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

/// <summary>
/// 英雄1-1寒冰
/// </summary>
public class Hero6_1 : Hero6
{
    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());

        boneRightHand = skeletonAnimation.skeleton.FindBone("02");
        boneLeftHand = skeletonAnimation.skeleton.FindBone("03");
        boneRightFoot = skeletonAnimation.skeleton.FindBone("01");

        string bundle = "Effects/FX_Hero2_2_skill1.2";      //冰雹
        // Each download is yielded, so the bundles are fetched one at a time and the next starts
        // only after the previous one finishes.
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero6_1_skill1_hit";      //冰雹特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero6_1_run_fire";      //奔跑冰气
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        string fire = "Effects/FX_Hero6_1_run_fire";
        // The run bundle was awaited just above, so all three copies can be created from it. Each
        // copy is named and parented to the hero's transform.
        left = BaseAsset.Instantiate_mainAsset(fire) as GameObject;
        left.name = "left";
        trLeftHand = left.transform;
        trLeftHand.parent = _transform;

        right = BaseAsset.Instantiate_mainAsset(fire) as GameObject;
        right.name = "right";
        trRightHand = right.transform;
        trRightHand.parent = _transform;

        down = BaseAsset.Instantiate_mainAsset(fire) as GameObject;
        down.name = "down";
        trFoot = down.transform;
        trFoot.parent = _transform;

        // The skill paths are set last and point at the two bundles fetched at the start of Init.
        skill1 = "Effects/FX_Hero2_2_skill1.2";                   //冰雹
        skill1_hit = "Effects/FX_Hero6_1_skill1_hit";               //冰雹特效
    }

    protected override void Update()
    {
        base.Update();

        // The layout is picked again every frame, so the effects switch between the upright idle
        // pose and the tilted moving pose as soon as IsMoving changes.
        if (IsMoving())
        {
            UpdateFirePosition_Move();
        }
        else
        {
            UpdateFirePosition_Idle();
        }
    }

    private void UpdateFirePosition_Idle()
    {
        // The hand transforms stay null until Init has created them, so until then the idle layout
        // does nothing.
        if (trRightHand == null || trLeftHand == null)
        {
            return;
        }

        if (isMirroring)
        {
            trRightHand.rotation = Quaternion.identity;
            trLeftHand.rotation = Quaternion.identity;
            trFoot.rotation = Quaternion.identity;

            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(0f, -0.33f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.03f, -0.34f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.04f, -0.34f, -0.01f);
        }
        else
        {
            trRightHand.rotation = Quaternion.identity;
            trLeftHand.rotation = Quaternion.identity;
            trFoot.rotation = Quaternion.identity;

            // Example: a hero at (1, 2, 0) with boneLeftHand at (0.1, 0.5) puts the left effect at
            // (1.07, 2.17, 0.01). The left effect's z is 0.01 while the other two use -0.01.
            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.03f, -0.33f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(0f, -0.33f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.01f, -0.34f, -0.01f);
        }
    }


    private void UpdateFirePosition_Move()
    {
        if (isMirroring)
        {
            // While moving, all three effects are rotated 30 degrees about z, negative when
            // mirrored and positive otherwise, and each side shares one x/y offset.
            trRightHand.rotation = Quaternion.Euler(0, 0, -30f);
            trLeftHand.rotation = Quaternion.Euler(0, 0, -30f);
            trFoot.rotation = Quaternion.Euler(0, 0, -30f);

            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.22f, -0.28f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.22f, -0.28f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.22f, -0.28f, -0.01f);
        }
        else
        {
            trRightHand.rotation = Quaternion.Euler(0, 0, 30f);
            trLeftHand.rotation = Quaternion.Euler(0, 0, 30f);
            trFoot.rotation = Quaternion.Euler(0, 0, 30f);

            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(0.18f, -0.3f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(0.18f, -0.3f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.18f, -0.3f, -0.01f);
        }
    }
}
