/*
 * Reports the screen size and aspect ratio, and in every Update, in edit mode too, sets the
 * resolution to that same size in windowed mode and logs it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenUtil : MonoBehaviour {

	public bool m_gizmosFlag = false;
	public Camera m_camera;

	// Use this for initialization
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {

        Screen.SetResolution((int)Size.x, (int)Size.y, false);

		Debug.Log("Screen : " + Screen.width + "," + Screen.height);
		
		Debug.Log("Screen : " + Size);
	}

	static public Vector2 Size
	{
        get { return new Vector2((float)Screen.width, (float)Screen.height); }
	}

	static public float Aspect
	{
		get {return Size.x/Size.y;}
	}

	static public Vector2 GetMainGameViewSize()
	{
		// Where the UnityEditor assembly can't be loaded, T is null and the next line throws.
		System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
		return (Vector2)Res;
	}
}
