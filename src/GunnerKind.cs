/// <summary>
/// The three gunners, in the order of GunnerNet.gunnerInfoArr; the value indexes the suit lists.
/// </summary>
public enum GunnerKind
{
	GUNNER1,
	GUNNER2,
	GUNNER3
}
