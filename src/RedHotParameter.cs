using UnityEngine;

/// <summary>
/// Plain data for a lingering damage area; it holds no logic.
/// </summary>
public class RedHotParameter {
	/// <summary>
	/// 伤害范围
	/// </summary>
	public float range;
	/// <summary>
	/// 伤害量
	/// </summary>
	public int damageValue;
	/// <summary>
	/// 伤害类型
	/// </summary>
	public DamageType damageType;
	/// <summary>
	/// 击杀类型
	/// </summary>
	public DieStyle dieStyle;
	/// <summary>
	/// 伤害间隔时间
	/// </summary>
	public float interval;
	/// <summary>
	/// 伤害存活的时间
	/// </summary>
	public float stayTime;
}
