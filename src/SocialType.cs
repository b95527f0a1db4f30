/// <summary>
/// Sub protocol ids (the aid byte) under ProtocolType.SOCIAL.
/// </summary>
public enum SocialType
{
	invite_play_game = 0,
	get_invited_info = 1
}
