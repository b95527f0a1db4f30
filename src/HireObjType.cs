/// <summary>
/// Hire state of a friend's mech; the value indexes HireMechPLane.btnHireObjArr.
/// </summary>
public enum HireObjType
{
	NoHire,
	HireCoolDown,
	Hired
}
