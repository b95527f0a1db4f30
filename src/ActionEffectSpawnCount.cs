using UnityEngine;

public class ActionEffectSpawnCount  {
	/// <summary>
	/// 特效
	/// </summary>
	public ActionEffect ae;
	/// <summary>
	/// 生成的特效数量
	/// </summary>
	public int spawnCount;
	/// <summary>
	/// Fields stay null or zero until set by the caller.
	/// </summary>
	public ActionEffectSpawnCount()
	{}
}
