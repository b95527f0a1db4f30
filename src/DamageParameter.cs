using UnityEngine;

/// <summary>
/// 伤害计算类型
/// </summary>
public class DamageParameter
{
	/// <summary>
	/// 延迟时间
	/// </summary>
	public float delay;
	/// <summary>
	/// 是否为范围伤害
	/// </summary>
	public bool isRangeDamage;
	/// <summary>
	/// 伤害中心
	/// </summary>
	public Vector3 center;
	/// <summary>
	/// 伤害范围
	/// </summary>
	public float range;
	/// <summary>
	/// 是否为扇形范围伤害
	/// </summary>
	public bool isSectorRange=false;
	/// <summary>
	/// 扇形范围是向左还是向右，正对原始位置
	/// </summary>
	public Dir dir=Dir.left;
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
	/// 是否为减速伤害
	/// </summary>
	public bool isSpeedDown=false;
	/// <summary>
	/// 伤害延迟时间
	/// </summary>
	public float damageDelay=0f;
	/// <summary>
	/// 减速等待时间
	/// </summary>
	public float speedDownWaitTime;
	/// <summary>
	/// 减速时间
	/// </summary>
	public float speedDownTime;
	/// <summary>
	/// 减速比例
	/// </summary>
	public float speedDownPer;
	/// <summary>
	/// 是否减速官女
	/// </summary>
	public bool isHeroSlow=false;
	/// <summary>
	/// 是否眩晕
	/// </summary>
	public bool isDizziness=false;
	/// <summary>
	/// 眩晕时间
	/// </summary>
	public float dizzinessTime;
	/// <summary>
	/// 是否击破怪物
	/// </summary>
	public bool isSunder=false;
	/// <summary>
	/// 击破怪物时间
	/// </summary>
	public float sunderTime;
	/// <summary>
	/// 火花特效的参数
	/// </summary>
	public SparkParameter sp=null;
}
