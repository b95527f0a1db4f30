/// <summary>
/// Reply handler of a request: gets the reply JSON text.
/// </summary>
public delegate void CallBackPacket(string json);
