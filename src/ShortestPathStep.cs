/// <summary>
/// 移动路径类
/// </summary>
public class ShortestPathStep
{	
	public int				idx;		// 点索引
	public float			gScore;		// 起点到该点的距离
	public float			hScore;		// 该店到终点的距离
	public float			fScore;		// 总距离
	public ShortestPathStep	parent;		// 父节点

	/// <summary>
	/// The empty constructor leaves all scores 0 and parent null.
	/// </summary>
	public ShortestPathStep() { }

	/// <summary>
	/// fScore is set only here, so later changes to gScore or hScore leave it unchanged unless the
	/// caller recomputes it.
	/// </summary>
	public ShortestPathStep(int _idx, float _gScore, float _hScore, ShortestPathStep _parent)
	{
		idx		= _idx;
		gScore	= _gScore;
		hScore	= _hScore;
		fScore	= gScore + hScore;
		parent	= _parent;
	}
}
