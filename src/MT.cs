/// <summary>
/// Value kind of a replay field: int, float, string, a Vector3 in three cells, or the rest of the
/// line as Vector3s.
/// </summary>
public enum MT
{
	I,
	F,
	S,
	V3,
	V3A
}
