/*
 * Hero7_1 gives Hero7 its mouth bone and six effect bundles. Init looks up "bone12" before
 * awaiting Hero7's Init and downloads the bundles one at a time. It then sets the path fields that
 * Skill1, Skill2, Skill3 and Ground use.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

/// <summary>
/// 火暴1.1
/// </summary>
public class Hero7_1 : Hero7
{
    protected override IEnumerator Init()
    {
        // EnterAttackMonsterState, Skill2 and Skill3 all read this bone's world position.
        boneMouth = skeletonAnimation.skeleton.FindBone("bone12");

        yield return StartCoroutine(base.Init());

        string bundle = "Effects/FX_Hero7_1_skill1";     //裂尸斩1
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero2_3_skill1_hit";     //裂尸斩1击中特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_1_skill2";        //盖地烈焰
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_1_skill2_hit";  //盖地烈焰击中特效
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_1_huoqiu";     //火球
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        bundle = "Effects/FX_Hero7_1_skill3_hit";                  //火球爆炸
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle(bundle));

        // The paths are assigned only after every bundle has been awaited.
        strSkill1 = "Effects/FX_Hero7_1_skill1";                   //裂尸斩1
        strSkill1_hit = "Effects/FX_Hero2_3_skill1_hit";               //裂尸斩1击中特效

        strSkill2 = "Effects/FX_Hero7_1_skill2";                 //盖地烈焰
        strSkill2_hit = "Effects/FX_Hero7_1_skill2_hit";               //盖地烈焰击中特效

        strSkill3 = "Effects/FX_Hero7_1_huoqiu";                   //火球
        strSkill3_hit = "Effects/FX_Hero7_1_skill3_hit";                 //火球爆炸
    }
}
