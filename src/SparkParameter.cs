using UnityEngine;

/// <summary>
/// By default three effects are made with no delay, each alive 0.5 seconds, offset -0.1 on z from
/// the target.
/// </summary>
public class SparkParameter{
	/// <summary>
	/// 特效名称
	/// </summary>
	public string effectName;
	/// <summary>
	/// 生成个数
	/// </summary>
	public int count= 3;
	/// <summary>
	/// 生成间隔
	/// </summary>
	public float interval;
	/// <summary>
	/// 存活时间
	/// </summary>
	public float aliveTime = 0.5f;
	/// <summary>
	/// 延时生成时间
	/// </summary>
	public float delay = 0f;
	/// <summary>
	/// 特效相对与目标位置的偏移
	/// </summary>
	public Vector3 offset = new Vector3(0f,0f,-0.1f);
	/// <summary>
	/// 是否随机位置，在一定范围内
	/// </summary>
	public bool isRandomPosition=false;
	/// <summary>
	/// 位置随机范围
	/// </summary>
	public float randomRange=0f;
	/// <summary>
	/// 角度是否旋转
	/// </summary>
	public bool isRotate;
	/// <summary>
	/// 是否是子对象
	/// </summary>
	public bool isChild=false;
}
