/// <summary>
/// Connection states of NetTransport.
/// </summary>
public enum NetStatus
{
	WAIT_CONNECT,
	CLOSE_CONNECT,
	TIME_OUT,
	DISCONNECT,
	RESTART,
	CONNECTED
}
