/// <summary>
/// Text ids of BoxPlane.OpenSelectPlane for actions started from several places.
/// </summary>
public static class SelectAction
{
	// Buy physical power, as BoxPlane and ChallengePlane open it with id 10.
	public const int PHYSICAL = 10;
}
