/*
 * One queued request: the JSON text plus its mid and aid bytes, which default to -1.
 */
using UnityEngine;

public class CallClass
{
    public string js;
    public int mid;
    public int aid;
    public CallClass()
    {
        js = string.Empty;
        mid = -1;
        aid = -1;
    }
    public CallClass(string _js, int _mid, int _aid)
    {
        js = _js;
        mid = _mid;
        aid = _aid;
    }
}
