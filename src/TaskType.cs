/// <summary>
/// Main protocol ids (the mid byte) used by the strengthen requests.
/// </summary>
public enum TaskType
{
	GAME_INFO = 2,
	STRENG = 3
}
