/// <summary>
/// Main protocol id (the mid byte) of the gunner requests; their sub ids are written at the call sites.
/// </summary>
public static class MAIN_MESSAGE
{
	public const int GUNNER = 5;
}
