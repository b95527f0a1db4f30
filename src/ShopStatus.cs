/// <summary>
/// NIL is 0, the default. The other codes start at 4002, with no 4001.
/// </summary>
public enum ShopStatus
{
	NIL = 0,//没有打折
	
	FREE = 4002,//免费
	HALF = 4003,
	FOUR = 4004,//四折
	X2 = 4005,//双倍
	NORMAL = NIL,
}
