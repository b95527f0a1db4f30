/*
 * Fixes the visible width at 5.332 world units (2 × 2.666 × height/width × aspect), then stores
 * the screen's world corners and size in StaticFunctions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenFit : MonoBehaviour {
	void Awake () {
		Camera camera = gameObject.GetComponent<Camera>();
		camera.orthographicSize = 2.666f * (float)Screen.height / (float)Screen.width;
		StaticFunctions.leftTop = Camera.main.ScreenToWorldPoint(new Vector3(0,Screen.height,0));
		StaticFunctions.rightBottom = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width,0,0));
		StaticFunctions.screenWidth = StaticFunctions.rightBottom.x - StaticFunctions.leftTop.x;
		// With an unrotated camera rightBottom.y lies below leftTop.y, so screenHeight comes out
		// negative.
		StaticFunctions.screenHeight = StaticFunctions.rightBottom.y - StaticFunctions.leftTop.y;
	}
}
