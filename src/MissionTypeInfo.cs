/// <summary>
/// Indexes into MissionNet.paramsArr, the same counters ChallengeNet bumps by number: 16 power
/// spent, 13 battles with a hired friend, 14 battles started.
/// </summary>
public enum MissionTypeInfo
{
	USE_FRIEND_NUM = 13,
	USE_FPOINT = 14,
	POINT_ELITE_NUM = 16
}
