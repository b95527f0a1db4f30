/// <summary>
/// Values of Data.languageID; FontText also reads 1 as Chinese.
/// </summary>
public enum Language
{
	Chinese = 1
}
