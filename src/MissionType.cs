/// <summary>
/// Mission tab; the value is the tab index and the "Type" of a mission row.
/// </summary>
public enum MissionType
{
	DailyMission,
	MainMission,
	Achievement
}
