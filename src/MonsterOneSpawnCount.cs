using UnityEngine;

/// <summary>
/// 某小怪是否生成小怪
/// </summary>
public class MonsterOneSpawnCount{
	/// <summary>
	/// 小怪
	/// </summary>
	public MonsterOne mo;
	/// <summary>
	/// 生成的小怪数量
	/// </summary>
	public int spawnCount;
	/// <summary>
	/// 距离终点的距离
	/// </summary>
	public float distanceFromEnd;
	/// <summary>
	/// Fields stay null or zero until set by the caller.
	/// </summary>
	public MonsterOneSpawnCount()
	{}
}
