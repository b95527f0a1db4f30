/// <summary>
/// Claim state of a mission.
/// </summary>
public enum MissionDoneType
{
	NotSatisfied,
	GetRewardNotDone,
	GetRewardDone
}
