/*
 * Hero6_2 downloads three effect bundles, spawns three copies of its run effect under the hero and
 * pins them every frame to skeleton bones "03", "02" and "01". Init awaits Hero6's Init, looks up
 * the bones, fetches the bundles in sequence, instantiates and parents the copies, then sets
 * skill1 and skill1_hit. Update calls the base Update and then one of two layout methods. The idle
 * layout keeps the effects upright; the moving layout rotates them by -30 or 30 degrees about z
 * depending on isMirroring. Both add per-bone offsets.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

/// <summary>
/// 英雄1-2雷电 
/// </summary>
public class Hero6_2 : Hero6
{
    protected override IEnumerator Init()
    {
        // The bone lookups and downloads only begin after Hero6's Init coroutine has run to
        // completion.
        yield return StartCoroutine(base.Init());

        boneRightHand = skeletonAnimation.skeleton.FindBone("02");
        boneLeftHand = skeletonAnimation.skeleton.FindBone("03");
        boneRightFoot = skeletonAnimation.skeleton.FindBone("01");

        string bundle = "Effects/FX_Hero6_2_skill1";                  //水球
        // Yielding each download keeps them strictly sequential; the run bundle is ready before
        // the instantiation below uses it.
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero6_2_skill1_hit";                  //水球特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero6_2_run_fire";      //奔跑火
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));
        string fire = "Effects/FX_Hero6_2_run_fire";
        // The three copies come from one bundle and differ only in name, parent and the bone they
        // follow in the layout methods.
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

        // The skill paths match the first two bundles downloaded in this Init.
        skill1 = "Effects/FX_Hero6_2_skill1";                   //水球
        skill1_hit = "Effects/FX_Hero6_2_skill1_hit";               //水球特效
    }

    protected override void Update()
    {
        base.Update();

        // The per-frame choice means a stop or start in movement is reflected in the effect layout
        // on the very next Update.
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
        // Both hand transforms are null before Init reaches the instantiation step, and this check
        // skips the idle layout until then.
        if (trRightHand == null || trLeftHand == null)
        {
            return;
        }

        if (isMirroring)
        {
            trRightHand.rotation = Quaternion.identity;
            trLeftHand.rotation = Quaternion.identity;
            trFoot.rotation = Quaternion.identity;

            // Example: a hero at (2, 1, 0) with boneLeftHand at (0.2, 0.6) puts the left effect at
            // (2.08, 1.11, -0.01).
            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.12f, -0.49f, -0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.12f, -0.52f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.12f, -0.48f, -0.01f);
        }
        else
        {
            trRightHand.rotation = Quaternion.identity;
            trLeftHand.rotation = Quaternion.identity;
            trFoot.rotation = Quaternion.identity;

            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.08f, -0.48f, -0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.10f, -0.52f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.09f, -0.48f, -0.01f);
        }
    }


    private void UpdateFirePosition_Move()
    {
        if (isMirroring)
        {
            trRightHand.rotation = Quaternion.Euler(0, 0, -30f);
            trLeftHand.rotation = Quaternion.Euler(0, 0, -30f);
            trFoot.rotation = Quaternion.Euler(0, 0, -30f);

            // Moving x offsets run from -0.36 to -0.40 when mirrored and from 0.18 to 0.20
            // otherwise. Only the left effect takes z 0.01 here, whereas the idle layout puts all
            // three at -0.01.
            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.36f, -0.36f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.40f, -0.38f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.38f, -0.36f, -0.01f);
        }
        else
        {
            trRightHand.rotation = Quaternion.Euler(0, 0, 30);
            trLeftHand.rotation = Quaternion.Euler(0, 0, 30f);
            trFoot.rotation = Quaternion.Euler(0, 0, 30f);

            trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(0.18f, -0.48f, 0.01f);
            trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(0.20f, -0.48f, -0.01f);
            trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.18f, -0.48f, -0.01f);
        }
    }
}
