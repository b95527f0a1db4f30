/*
 * A static hook for an animation-finished event. `RegisterAnimationEventAction` stores a single
 * callback and replaces any earlier one. When `OnTipsShowOver` is invoked by name, it runs that
 * callback once and clears it.
 */
using UnityEngine;

/// <summary>
/// 掛在動畫上檢測動畫播放完成
/// 需要有animation組件
/// </summary>
public class AnimationEventText : MonoBehaviour 
{
    /// <summary>
    /// Static, so one slot is shared by every instance.
    /// </summary>
    private static System.Action animationEventAction;
    /// <summary>
    /// 註冊動畫播放完成方法
    /// </summary>
    /// <param name="_animationEventAction"></param>
    public static void RegisterAnimationEventAction(System.Action _animationEventAction)
    {
        animationEventAction = _animationEventAction;
    }

    void OnTipsShowOver()
    {
        RunAction();
    }

    private void RunAction()
    {
        if (animationEventAction != null)
        {
            animationEventAction();
            animationEventAction = null;
        }
    }
}
