/// <summary>
/// start is 1, so the default 0 names no scene; loading is 5.
/// </summary>
public enum SCENE
{
	start = 1,
	main,
	selectlevel,
	battle,
	loading
}
