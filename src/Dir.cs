/// <summary>
/// Direction on the grid; none is the default 0. Left and Right are the same values as left and
/// right.
/// </summary>
public enum Dir
{
	none,
	up,
	down,
	left,
	right,
	Left = left,
	Right = right
}
