/*
 * Reports through IsRendering whether OnWillRenderObject stamped a new time since the previous
 * Update, flagging whether the object was rendered lately.
 */
using UnityEngine;

/// <summary>
/// 该脚本必须挂在主摄像头上才有用
/// </summary>
public class RenderHelper : MonoBehaviour {
	private bool isRendering = false;
	
	public bool IsRendering {
		get {
			return isRendering;
		}
	}
	
	float lastTime = 0;
	float curTime = 0;

	public void Update()
	{
		if (curTime != lastTime) {
			isRendering = true;
		} else {
			isRendering = false;
		}
		
		lastTime = curTime;
	}
	
	public void OnWillRenderObject () {
		curTime = Time.time;
	}
}
