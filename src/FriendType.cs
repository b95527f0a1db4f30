/// <summary>
/// Relation of a player to the user, and the sub protocol ids (the aid byte) under ProtocolType.FRIEND.
/// GameFriend and MomoFriend are also the employ class sent to the server (3 Momo, 2 other).
/// </summary>
public enum FriendType
{
	Self = 0,
	Other = 1,
	GameFriend = 2,
	MomoFriend = 3,
	NearBy = 4,
	MomoGameFriend = 5,
	OldGameFriend = 6,

	load_friend_list = 10,
	load_friend_request_list = 11,
	request_add_friend = 12,
	accept_add_friend = 13,
	reject_add_friend = 14,
	delete_friend = 15
}
