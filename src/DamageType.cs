/// <summary>
/// Kind of a hit. Towers set Physics or Magic, the same values as the physical and magic kinds
/// that Monster.ApplyDamage reduces by defence. Replays store the value as an int.
/// </summary>
public enum DamageType
{
	pureDamage,
	physicalDamage,
	magicDamage,
	pureDamage_Poison,
	magicDamage_Fire,
	Physics = physicalDamage,
	Magic = magicDamage
}
