/*
 * Lists the keys of NearBy entries in FriendNet.friendInfoDic. The nearby-user success callback
 * passes the reply to Data.AddMomoInfo as a NearBy entry and rebuilds the list half a second later
 * through Invoke.
 */
using System.Collections.Generic;
using UnityEngine;

public class NearbyListPopulator : InfiniteListPopulator
{
    public GameObject BindMomoPlane;

    protected override void Start()
    {
        base.Start();

        if(!UnityEngine.Application.isEditor)
		{
			Init();
		}
    }

    public override void Init()
    {

		dataList.Clear();
		foreach (KeyValuePair<string, FriendCardInfo> item in FriendNet.friendInfoDic)
		{
			if (item.Value.friendType == FriendType.NearBy)
			{
				dataList.Add(item.Key);						//内部放入数据的key值
			}
		}

        base.Init();
    }

    public void MomoGetNearbyUserInfoSucesssCallBack(string msg)
    {
        Data.AddMomoInfo(msg, FriendType.NearBy);
        Invoke("Init",0.5f);
    }
}
