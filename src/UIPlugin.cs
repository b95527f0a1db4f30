using System.Runtime.InteropServices;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class UIPlugin : MonoBehaviour
{
	[DllImport("__Internal")]
	public static extern string GetUDID();
	[DllImport("__Internal")]
	public static extern string GetDevice_uuid();
    [DllImport("__Internal")]
    public static extern string GetSN();
    
    [DllImport("__Internal")]
    static extern void _IssueChallengeToFriends(int num);
    public static void IssueChallengeToFriends(int _num)
    {
    	if (Application.platform == RuntimePlatform.IPhonePlayer)
	    {
    	}
    }
    
    [DllImport("__Internal")]
    static extern void _GetFriendID(int levelID);
    public static void GetFriendID(int levelID)
    {
    	if (Application.platform == RuntimePlatform.IPhonePlayer)
	    {
    	}
    }
    
    [DllImport("__Internal")]
    static extern void _ShowAlertMessage(string s);
    public static void ShowAlertMessage(string s)
    {
    	if (Application.platform == RuntimePlatform.IPhonePlayer)
	    {
	        _ShowAlertMessage(s);
    	}
    }
}
