/// <summary>
/// Main protocol id (the mid byte) of the message requests.
/// </summary>
public static class NetCodeType
{
	public const int MESSAGE = 9;
}
