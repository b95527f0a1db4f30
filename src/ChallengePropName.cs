/// <summary>
/// Challenge stones; the value is the challenge map index and picks prop1 to prop8 of
/// ChallengeInfo.
/// </summary>
public enum ChallengePropName
{
	LIFE_STONE,
	SUN_STONE,
	FROST_STONE,
	SOUL_STONE,
	LORD_STONE,
	FIRE_STONE,
	SAVAGE_STONE,
	DIE_STONE
}
