/*
 * Keeps a persistent singleton that handles the Game Center sign-in result once: the first result
 * completes a loading step, and a successful one outside the macOS editor stores the player's id.
 */
using UnityEngine;

public class GameCenter : MonoBehaviour
{
	public static GameCenter self;
	public static bool gameCenterOK;
	bool isUpdate;

	void Awake()
	{
		self = this;
		DontDestroyOnLoad(this);
	}

	void Start ()
	{
		if (Application.platform != RuntimePlatform.OSXEditor)
		{
			isUpdate = true;
		}
		else
		{
			isUpdate = false;	
		}
	}

	void Update ()
	{
		if (!isUpdate)
			return;
	}

	void HandleAuthenticated(bool success)
	{
		// Only the first result counts, since the flag is set whether or not sign-in succeeded.
		if (gameCenterOK)
			return;

		Debug.Log("*** HandleAuthenticated: success = " + success);
		Loading.CompleteOneProgress("GameCenter");
		gameCenterOK = true;
		if (success)
		{
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				Debug.Log("PlayerID:" + Social.localUser.id);
				NetworkRoutine.info.User_id = Social.localUser.id;
			}
		}
	}
}
