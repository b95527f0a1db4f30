/*
 * On start, maps the player's current level, or stage 1-3 when the level is not listed, to one
 * feature-unlock index. The first time that index's PlayerPrefs key is absent, it writes the key
 * and spawns the unlock panel just in front of the main camera. DownloadOver then hands the index
 * to the spawned OpenBox.
 */
using UnityEngine;

public class OpenPlane : MonoBehaviour {
	
	public GameObject openPlanePrefabObj;
	
	int openIndex;

	readonly string[] openInfoStr = new string[] { "speed", "skill1", "skill2", "skill3", "skill4", "skill5" };

	void Start () {
	    openIndex = -1;
	    switch(Data.playerCurLevel)
	    {
	    case 3:
	        openIndex = 0;
	        break;
	    case 5:
	        openIndex = 2;
	        break;
	    case 10:
	        openIndex = 3;
	        break;
	    case 15:
	        openIndex = 4;
	        break;
	    case 20:
	        openIndex = 5;
	        break;
	    default:
	        // Only reached for levels not listed above, and only when a selected level exists.
	        if(SelectLevel.li != null && SelectLevel.li.bigLevel == 1 && SelectLevel.li.smallLevel == 3) {
	            openIndex = 1;
	        }
	        break;
	    }
	    // The key is written before the panel is spawned, so each unlock panel is requested once
	    // per key.
	    if(openIndex != -1 && !PlayerPrefs.HasKey(openInfoStr[openIndex])) {
	        PlayerPrefs.SetInt(openInfoStr[openIndex], 1);
	        PlaneHandle.InstantiatePlane(openPlanePrefabObj, new Vector3(0f, 0f, Camera.main.transform.position.z + 0.1f), true, DownloadOver);
	    }
	}

	void DownloadOver(GameObject obj) {
		obj.GetComponent<OpenBox>().SetOpenPlane(openIndex);
	}
}
