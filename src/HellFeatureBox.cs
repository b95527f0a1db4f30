/*
 * Plays the icon animation named by the feature id and shows its text; a negative num picks the
 * text without a value, otherwise num is passed in.
 */
using UnityEngine;

public class HellFeatureBox : MonoBehaviour
{
    public TextMesh comtentTm;
    public PackedSprite hellFeaturePs;

    public void Init(int featureId, float num) {
        hellFeaturePs.PlayAnim(featureId.ToString());
        if (num < 0) {
            comtentTm.text = GlobalTextInfo.GetGlobalText(featureId);
        } else {
            comtentTm.text = GlobalTextInfo.GetGlobalText(featureId, num);
        }
    }

}
