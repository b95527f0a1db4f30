/*
 * Bundles a request with the handler that should receive its reply.
 */
using UnityEngine;

// NetworkRoutine的网络包
public class NetPacket
{
    public CallPacket callPacket;
    public CallBackPacket callBackPacket;
    public NetPacket(CallPacket _callPacket, CallBackPacket _callBackPacket)
    {
        callPacket = _callPacket;
        callBackPacket = _callBackPacket;
    }
}
