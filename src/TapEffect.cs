/*
 * Plays a 12-particle burst where the player clicks, but not after a scene named "Level" loads;
 * the instance survives scene loads and is reachable through the static self field.
 */
using UnityEngine;
/// <summary>
/// 点击效果
/// </summary>
public class TapEffect : MonoBehaviour {

	public static TapEffect self;
	public ParticleSystem ps;
	public Transform trParticleSystem;
	public Camera cam;
	void Awake () 
	{
		self = this;
		DontDestroyOnLoad(this);
	}
	void Start () 
	{
		self = this;
		isShowEffect =true;
	}
	bool isShowEffect;
	/// <summary>
	/// 层切换调用方法
	/// </summary>
	/// <param name="level"></param>
	void OnLevelWasLoaded(int level)
	{
		switch(Application.loadedLevelName)
		{
			case "Level":
				isShowEffect=false;
				break;
			default :
				isShowEffect=true;
				break;
		}
	}
	void Update () 
	{
		if(!isShowEffect)
			return;
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 pos= cam.ScreenToWorldPoint(Input.mousePosition);
			// The click's world y is made relative to this object's y, while the particle system
			// keeps its own z.
			trParticleSystem.localPosition = new Vector3(pos.x,pos.y-transform.position.y,trParticleSystem.localPosition.z);
			ps.Emit(12);
		}
	}
}
