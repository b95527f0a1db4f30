/*
 * Lists the dictionary keys of GameFriend and MomoGameFriend entries from FriendNet.friendInfoDic
 * and rebuilds the list after a friend is deleted. Outside the editor, Start blocks input with
 * Global.DisableAll, and Init re-enables it when it finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFriendInfiniteListPopulator : InfiniteListPopulator
{
	protected override void Start()
	{
		base.Start();

		{
			if (!UnityEngine.Application.isEditor)
			{
				FriendNet.onDeleteFrirendSuccess = Init;
				Global.DisableAll();
				Init();
			}
		}
	}

	void OnDestroy()
	{
		FriendNet.onDeleteFrirendSuccess = null;
	}

	public override void Init()
	{
		dataList.Clear();
		foreach (KeyValuePair<string, FriendCardInfo> item in FriendNet.friendInfoDic)
		{
			if (item.Value.friendType == FriendType.GameFriend || item.Value.friendType == FriendType.MomoGameFriend)
			{
				dataList.Add(item.Key);			//内部放入数据的key值
			}
		}
		base.Init();
		Global.EnableAll();
	}
}
