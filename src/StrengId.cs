/// <summary>
/// Upgrade slots numbered 0 (gunner bag) through 4 (skill).
/// </summary>
public enum StrengId
{
	STRENG_GUNNER_BAG = 0,
	STRENG_ARCHER_TOWER,
	STRENG_CANNON_TOWER,
	STRENG_ELECTRIC_TOWER,
	STRENG_SKILL,
}
