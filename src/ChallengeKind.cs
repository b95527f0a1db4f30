/// <summary>
/// Challenge mode; ChallengeBox plays bar frame value + 1 for the selected map.
/// </summary>
public enum ChallengeKind
{
	NORMAL,
	HELL
}
