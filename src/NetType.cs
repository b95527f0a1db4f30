/// <summary>
/// Main protocol id (the mid byte) of the game info request sent by ActiveNet.
/// </summary>
public enum NetType
{
	SendJson = 2
}
