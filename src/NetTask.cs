/// <summary>
/// Sub protocol id (the aid byte) under NetType.SendJson.
/// </summary>
public enum NetTask
{
	buyGold = 21
}
