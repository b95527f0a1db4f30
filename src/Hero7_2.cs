/*
 * Hero7_2 sets up Hero7 with the same skill1 effects as Hero7_1 but its own skill2 and projectile
 * bundles. Init finds "bone12", awaits Hero7's Init and downloads six bundles in sequence. It then
 * sets the six path fields read by Hero7's skills.
 */
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 火暴2.2
/// </summary>
public class Hero7_2 : Hero7
{
    protected override IEnumerator Init()
    {
        // Skill2 centres its damage on this bone and Skill3 launches from it, so the bone name
        // must exist in the skeleton.
        boneMouth = skeletonAnimation.skeleton.FindBone("bone12");

        yield return StartCoroutine(base.Init());

        string bundle = "Effects/FX_Hero7_1_skill1";              //裂尸斩1
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero2_3_skill1_hit";             //裂尸斩击中特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_2_skill2";                      //盖地烈焰
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_2_skill2_hit";      //盖地烈焰击中特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_2_skill3_hit";         //火球爆炸
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_2_huoqiu";                   //火球
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        // The bundle order above differs from Hero7_1's, but every path is awaited before these
        // assignments.
        strSkill1 = "Effects/FX_Hero7_1_skill1";                   //裂尸斩1
        strSkill1_hit = "Effects/FX_Hero2_3_skill1_hit";               //裂尸斩1击中特效

        strSkill2 = "Effects/FX_Hero7_2_skill2";                 //盖地烈焰
        strSkill2_hit = "Effects/FX_Hero7_2_skill2_hit";               //盖地烈焰击中特效

        strSkill3 = "Effects/FX_Hero7_2_huoqiu";                   //火球
        strSkill3_hit = "Effects/FX_Hero7_2_skill3_hit";                 //火球爆炸
    }
}
