/// <summary>
/// Seven review topics, implicitly numbered 0 (GIFT) through 6 (LUCK).
/// </summary>
public enum ReviewPlane
{
	GIFT,
	PVP,
	PAY,
	GOOD,
	LAUNCH,
	SERVICE,
	LUCK
}
