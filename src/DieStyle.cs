/// <summary>
/// How a monster dies; replays store the value as an int.
/// </summary>
public enum DieStyle
{
	blood,
	dogmeat,
	magic
}
