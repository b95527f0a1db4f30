using UnityEngine;

/// <summary>
/// The overlay shown while the game waits on the network. It is made on first show and kept
/// across scenes; SetShow turns it on and off.
/// </summary>
public class NetTransportPlane : MonoBehaviour
{
	private static NetTransportPlane self;

	public static void SetShow(bool isShow)
	{
		if (self == null)
		{
			if (!isShow)
			{
				return;
			}
			GameObject obj = new GameObject("NetTransportPlane");
			self = obj.AddComponent<NetTransportPlane>();
			DontDestroyOnLoad(obj);
		}
		self.gameObject.SetActive(isShow);
	}
}
