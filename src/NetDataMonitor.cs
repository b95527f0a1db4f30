/// <summary>
/// Receive timer of NetTransport: whether it runs and when it started.
/// </summary>
public struct NetDataMonitor
{
	public bool isTiming;
	public float monitorStartTime;
}
