using UnityEngine;

public class RenderSet : MonoBehaviour {

	public int m_renderQueueRelative;
	static int renderQueue = 3000;
	// Use this for initialization

	void Awake()
	{
		// The offset is from 3000, e.g. 5 gives 3005. Reading renderer.material makes a per-object
		// material copy.
		renderer.material.renderQueue = renderQueue + m_renderQueueRelative;
	}

	void Start () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
