/// <summary>
/// Handbook page opened from the settings list.
/// </summary>
public enum HandbookType
{
	Monster,
	Mech
}
