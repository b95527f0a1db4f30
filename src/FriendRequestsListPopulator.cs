/*
 * Shows FriendNet.lstFriendRequest in an infinite list and stays in step with FriendNet through
 * two callbacks: one rebuilds the list when the request list loads, and the other drops an
 * accepted or rejected request. The callbacks are set in Start and on later enables, and cleared
 * in OnDisable, so a hidden list gets no updates.
 */
using UnityEngine;

public class FriendRequestsListPopulator : InfiniteListPopulator 
{
	protected bool m_started;

  	protected override void Start()
	{
		base.Start();

		{
			if (FriendNet.lstFriendRequest.Count > 0)
			{
				Init();
			}
			Debug.Log("FriendNet.lstFriendRequest.Count:"+FriendNet.lstFriendRequest.Count);
			FriendNet.load_friend_request_list_callback = Init;
			FriendNet.acceptOrRejectFriendRequestCallback = AcceptOrRejectFriendRequestCallback;
		}

		m_started = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// On first activation Start registers the callbacks itself, so OnEnable does this only
		// after Start has run.
		if (m_started)
		{
			{
				FriendNet.load_friend_request_list_callback = Init;
				FriendNet.acceptOrRejectFriendRequestCallback = AcceptOrRejectFriendRequestCallback;
			}
		}
	}

	void OnDisable()
    {
        FriendNet.load_friend_request_list_callback = null;
        FriendNet.acceptOrRejectFriendRequestCallback = null;
    }

	public void SetData()
	{
		if (Application.loadedLevelName == "uitest")
		{
			var pp = new PhysicalPowerMessageInfo();
			pp.userid = "RFhOaXI5YVcyKzZZY2ZoUlY1a0R6dz09";
			pp.physicalPower = 5;
			pp.timestamp = System.DateTime.Now;
			for (int i = 0; i < 10; ++i)
			{
				dataList.Add(pp);
			}

			Invoke("test", 1.0f);
			return;
		}

		{
			FriendNet.cs_load_friend_request_list();
		}
	}

	public override void Init()
	{
		Debug.Log("FriendRequestsListPopulator Init");
		// dataList is pointed at FriendNet's own request list, so removing entries from
		// lstFriendRequest changes what the list shows.
		dataList = FriendNet.lstFriendRequest;
		base.Init();
	}

	public void AcceptOrRejectFriendRequestCallback()
    {
        // Removes the entry whose id matches the one the row stored on click, clears the stored id
        // and rebuilds the list.
        if(!string.IsNullOrEmpty(FriendNet.curFriendRequestInfoId))
        {
            Debug.Log(string.Format("FriendNet.curFriendRequestInfoId:{0}",FriendNet.curFriendRequestInfoId));
            for(int i = 0; i < FriendNet.lstFriendRequest.Count; i++)
            {
                MomoUserInfo info = (MomoUserInfo)FriendNet.lstFriendRequest[i];
                if(info.id == FriendNet.curFriendRequestInfoId)
                {
                    FriendNet.lstFriendRequest.RemoveAt(i);
					FriendNet.curFriendRequestInfoId = string.Empty;
                    Init();
                }
            }
        }
    }

}
