/// <summary>
/// Skill of a skill equipment: the last digit of its id plus 1.
/// </summary>
public enum GunnerSkillKind
{
	SKILL1 = 1,
	SKILL2,
	SKILL3,
	SKILL4,
	SKILL5,
	SKILL6,
	SKILL7,
	SKILL8,
	SKILL9,
	SKILL10
}
