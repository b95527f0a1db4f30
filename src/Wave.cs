using UnityEngine;

/// <summary>
/// 每波怪物的数据
/// </summary>
public class Wave{
	/// <summary>
	/// 波数
	/// </summary>
	public int wave;
	/// <summary>
	/// 怪物名称
	/// </summary>
	public string monsterName;
	/// <summary>
	/// 怪物数量
	/// </summary>
	public int monsterNum;
	/// <summary>
	/// 路径号
	/// </summary>
	public int pathNum;
	/// <summary>
	/// 怪物出现时刻
	/// </summary>
	public float appearTime;
	/// <summary>
	/// 出现男主角的是路线中的第几个点
	/// </summary>
	public int pathPoint;
	/// <summary>
	/// 男主角此波完成后下一波出现的时刻
	/// </summary>
	public float nextPTime;
    public Wave()
	{
		
	}
    /// <summary>
    /// 是否是怪物
    /// </summary>
    /// <returns></returns>
    public bool IsMonster()
    {
        // Any name other than P, PE or WE counts as a monster, including null or an empty string.
        return monsterName!="P"&&monsterName!="PE"&&monsterName!="WE";
    }
	/// <summary>
	/// Copies every field one by one; a field added to Wave must be added here too, or copies keep
	/// its default.
	/// </summary>
	public void Copy(Wave w)
	{
		wave=w.wave;
		monsterName=w.monsterName;
		monsterNum=w.monsterNum;
		pathNum=w.pathNum;
		appearTime=w.appearTime;
		pathPoint=w.pathPoint;
		nextPTime=w.nextPTime;
	}
}
