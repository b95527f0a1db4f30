/// <summary>
/// Kind of an object, the thousands digit of its id: 1xxx mech, 2xxx body, 3xxx energy, 4000 gold.
/// </summary>
public enum ObjKind
{
	NIL = 0,
	MECH = 1,
	BODY = 2,
	ENERGY = 3,
	GOLD = 4
}
