/// <summary>
/// start is 1; nothing is the default 0, no scene; loading is 5.
/// </summary>
public enum SCENE
{
	start = 1,
	main,
	selectlevel,
	battle,
	loading,
	nothing = 0
}
