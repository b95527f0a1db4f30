/// <summary>
/// Three kinds numbered 1 to 3; zero names no member.
/// </summary>
public enum SMType {

	mainSM = 1,
	uiSM = 2,
	towerSM = 3,
}
