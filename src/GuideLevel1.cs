/*
 * Shows the level-1 hint for the pre-wave start button. Start downloads the Arrow bundle, then
 * waits frame by frame until no unlock tips are pending, a pre-button exists and the main camera's
 * culling mask is non-zero. It places the start image and a finger tap on the first pre-button and
 * waits for curWaveNum to change. It then removes the hints, saves the "level1" guide state and
 * ends the guide.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;




/// <summary>
/// Level1关卡指引
/// 开始按钮说明指引
/// </summary>
public class GuideLevel1 : Guide
{
    
    #region   ----=======---- Level01 开始按钮说明 ----=======----

    protected override IEnumerator Start()
    {
        //预告按钮
        yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Guide/Arrow"));

        while (TipManager.instance.unlockTipList.Count > 0)
        {
            yield return null;
        }

        while(Director.instance.preButtons.Count == 0)
        {
            yield return null;
        }

        while (Camera.main.cullingMask == 0)
        {
            yield return null;
        }

        Vector3 vec = Director.instance.preButtons[0].transform.position ;
        Vector3 pos1 = vec + new Vector3(0.48f, -0.6f, 0);
        pos1.z = 1;
        
        MsgParameter mp = new MsgParameter();
        mp.delay = 0.1f;
        mp.animName = "Guide/start";
        mp.tapAction = DestroySimpleImage;
        mp.isTimeScale = false;
        mp.position = pos1;

        StartCoroutine(ShowSimpleImage(mp));

        Vector3 posa = Director.instance.preButtons[0].transform.position + new Vector3(0.19f, -0.19f, -0.8f);
        StartCoroutine(FingerTap2(posa, 0.1f, UIButtonManager.ubm.transform, "GUI"));


        // 等待下一波开始后结束指引
        int preWave = Director.curWaveNum;

        // Any change of wave number ends the hint.
        while(preWave == Director.curWaveNum)
        {
            yield return null;
        }

        DestroySimpleImage();
        HideArrow();
        UnloadArrow();
                
        GuideManager.self.SaveGuideState("level1");
        GuideManager.self.EndLevel1();

    }

    void OnDisable()
    {
        // EndLevel1 is reached here as well, so it can run both after Start finishes and when the
        // component is disabled.
        GuideManager.self.EndLevel1();
    }
    #endregion
}
