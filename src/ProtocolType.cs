/// <summary>
/// Main protocol ids (the mid byte of a frame) of the friend, social and game info requests.
/// </summary>
public enum ProtocolType
{
	GAME_INFO = 2,
	FRIEND = 6,
	SOCIAL = 7
}
