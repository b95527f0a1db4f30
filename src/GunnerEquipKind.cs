/// <summary>
/// Equipment kind, the tens digit of its id, and the index into a gunner's property sums. Skill
/// equipment gives 3 and up, which have no name.
/// </summary>
public enum GunnerEquipKind
{
	ATK,
	ATK_SPEED,
	ATK_RANGE
}
