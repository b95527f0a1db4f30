using UnityEngine;

public class MessageBoxManager : MonoBehaviour 
{

	// Use this for initialization
	void Awake()
	{
		// Put this in the first scene so the box cache exists before any dialog is shown.
		MessageBox.Initialize();
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
