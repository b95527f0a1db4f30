/// <summary>
/// How often others hired the player's mech, by kind of hirer, and the friend points it earned;
/// held in Data.employInfo and shown once by the employ report plane.
/// </summary>
public class EmployInfo
{
	public int otherPeopleSum;
	public int gameFriendSum;
	public int momoFriendSum;
	public int GetFriendPoint;

	public int sum
	{
		get { return otherPeopleSum + gameFriendSum + momoFriendSum; }
	}
}
