/// <summary>
/// Explicit values match the server's numbers; only 0 means success.
/// </summary>
public enum ServerStatus
{
	SUCCEED = 0,
	SERVER_NOTICE = 1,	//	服务器停服公告
	MUST_UPDATE = 2,    //	版本过低，必须升级
}
