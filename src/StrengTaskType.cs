/// <summary>
/// Sub protocol ids (the aid byte): CHANGE_SKILL goes under TaskType.GAME_INFO, the others under TaskType.STRENG.
/// </summary>
public enum StrengTaskType
{
	SET_INFO = 0,
	ACCELERATE_STRENG = 1,
	BUY_GOLD = 2,
	SET_GOOD = 3,
	CHANGE_SKILL = 5
}
