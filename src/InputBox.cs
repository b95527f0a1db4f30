/*
 * Spawns a dialog from a prefab under Prefabs/Box/, parents it to a shared SubBox object and gives
 * it a callback. OnInput keeps the latest text. OnOK passes that text to the callback, then
 * destroys the box the same way OnClose does.
 */
using UnityEngine;

public class InputBox : MonoBehaviour
{
	public delegate void InputEvent(string input);
	
	public static string[] m_prefab;
	public InputEvent inputEvent;
	
	string inputString;
	
	static string path = "Prefabs/Box/";
	
	public static void CreateBox(string inputId, InputEvent input)
	{
		GameObject obj = Instantiate(Resources.Load(path+inputId)) as GameObject;
		
		GameObject subBox = GameObject.Find("SubBox");
		// The SubBox holder is found by name, so it is created once, at local z = -7, and later
		// boxes reuse it.
		if (subBox == null)
		{
			subBox = new GameObject("SubBox");	
			subBox.transform.localPosition = Vector3.forward * -7;
		}
		obj.transform.parent = subBox.transform;
		obj.transform.localPosition = Vector3.zero;
		
		InputBox box = obj.GetComponent<InputBox>();
		box.Box(input);
	} 
	
	public void Box(InputEvent input)
	{
		inputEvent = input;
		inputString = string.Empty;
	}
	
	void OnInput(string input)
	{
		inputString = input;
	}
	
	void OnOK()
	{
		Debug.Log("OK : "+inputString);
		if (inputEvent != null)
		{
			inputEvent(inputString);
		}
		OnClose();
	}
	
	void OnClose()
	{
		Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
