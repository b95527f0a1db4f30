/*
 * Wraps a reply handler with its message so it can be queued and run later, skipping a null
 * handler.
 */
using UnityEngine;

public class CallBackClass
{
    string msg;
    CallBackPacket CallBackFunction;
    public CallBackClass(CallBackPacket _CallBackFunction, string _msg)
    {
        CallBackFunction = _CallBackFunction;
        msg = _msg;
    }
    public void RunCallBackFunction()
    {
        if (CallBackFunction != null)
        {
            CallBackFunction(msg);
        }
    }
}
