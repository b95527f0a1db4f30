/*
 * Lists the keys of MomoFriend and MomoGameFriend entries in FriendNet.friendInfoDic. In the
 * editor, Start calls the empty test method instead, so the list keeps what the base Start left in
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MomoFriendListPopulator : InfiniteListPopulator
{

	protected override void Start()
	{
		base.Start();

		if (!Application.isEditor)
		{
			Init();
		}
		else
		{
			test();
		}
	}

	public override void Init()
	{
		dataList.Clear();
		foreach (KeyValuePair<string, FriendCardInfo> item in FriendNet.friendInfoDic)
		{
			if(item.Value.momoUserInfo != null)
				DebugText.LogWarning(item.Key + " "+ item.Value.momoUserInfo.name + item.Value.friendType);
			if (item.Value.friendType == FriendType.MomoFriend || item.Value.friendType == FriendType.MomoGameFriend)
			{
				dataList.Add(item.Key);
			}
		}

		base.Init();

	}

	void test()
	{
	}
}
