/*
 * A friend request row that keeps the MomoListItem display and adds accept and reject handlers.
 * Each handler stores the request id in FriendNet.curFriendRequestInfoId before calling FriendNet,
 * so the populator's callback can find that request and remove it.
 */
using UnityEngine;

public class FriendRequestLIstItem : MomoListItem
{
    public NGUIButton btn_accept;
    public NGUIButton btn_reject;

    public override void Init(object obj)
    {
        base.Init(obj);
    }

    void OnClickAccept()
    {
        if (UICamera.currentTouch.pressed == UICamera.currentTouch.last)
        {
       		FriendNet.curFriendRequestInfoId = sc.id;
            FriendNet.AcceptAddFriend(sc.id, null, null);
        }
    }


    void OnClickReject()
    {
        if (UICamera.currentTouch.pressed == UICamera.currentTouch.last)
        {
			FriendNet.curFriendRequestInfoId = sc.id;
            FriendNet.cs_RejectAddFriend(sc.id);
        }
    }
}
