/// <summary>
/// Sub protocol ids (the aid byte) under NetCodeType.MESSAGE.
/// </summary>
public static class Code_Message
{
	public const int SEND_PP_MESSAGE = 0;
	public const int GET_PP_MESSAGE = 1;
	public const int CHECK_PP_MESSAGE = 2;
	public const int CHECK_ALL_PP_MESSAGE = 3;
	public const int GET_SYSTEM_MESSAGE = 4;
	public const int CHECK_SYSTEM_MESSAGE = 5;
	public const int CHECK_ALL_SYSTEM_MESSAGE = 6;
}
