/*
 * Counts frames over each second of real time and draws the latest count as large black centered
 * text at the left edge, 280 pixels above the bottom of the screen.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	float time;
	int c;
	string strFPS = "0";
	GUIStyle style1;
	Vector2 size;
	void Start () {
		style1 = new GUIStyle();
		time = Time.realtimeSinceStartup; 
	}
	
	void Update () {
		c ++;  
		// Real time keeps the counter running even when Time.timeScale is zero.
		if (Time.realtimeSinceStartup - time > 1)  
		{  
			strFPS = c.ToString();  
			time = Time.realtimeSinceStartup;  
			c=0;  
		}
	}
	
	void OnGUI () {
		style1.fontSize = 60;
		style1.normal.textColor = Color.black;
		style1.alignment = TextAnchor.MiddleCenter;
		size = style1.CalcSize (new GUIContent (strFPS));
		GUI.Label(new Rect(10,Screen.height - 280,size.x,size.y),strFPS,style1);
	}
	
}
