/// <summary>
/// Sub protocol ids (the aid byte) under ProtocolType.GAME_INFO.
/// </summary>
public enum GameInfoType
{
	get_player_info = 60
}
