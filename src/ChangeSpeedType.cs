/// <summary>
/// Speed state of a monster; every monster starts at normal.
/// </summary>
public enum ChangeSpeedType
{
	normal
}
