/// <summary>
/// Request side of a NetPacket: sends the request.
/// </summary>
public delegate void CallPacket();
