/*
 * Steps through a tutorial of three messages at bottom button 6. The first shows for two seconds
 * at start, the second when Global.curLevel becomes 2 and the third when it then returns to 1.
 * Leaving level 1 after that hides the message and ends the sequence.
 */
using UnityEngine;
using System.Collections;

public class EnergyGroove : MonoBehaviour {

	int step;
	// Use this for initialization
	IEnumerator Start () {
		step=1;
		StartCoroutine(StaticFunctions.ShowMessage_Routine("0,energyGroove1,0,0.86",2,UIButtonManager.ubm.bottomButtons[6].position));
		StartCoroutine(StaticFunctions.NoShowMessage_Routine(2.0f));
		yield return new WaitForSeconds(2.0f);
		step=2;
	}
	
	// Update is called once per frame
	void Update () {
		if(step==5)
			return ;
		if(step==2&&Global.curLevel==2)
		{
			StartCoroutine(StaticFunctions.ShowMessage_Routine("0,energyGroove2,0,0.86",2,UIButtonManager.ubm.bottomButtons[6].position));	
			step=3;
		}
		if(step==3&&Global.curLevel==1)
		{
			StartCoroutine(StaticFunctions.ShowMessage_Routine("0,energyGroove3,0,0.866",2,UIButtonManager.ubm.bottomButtons[6].position));	
			step=4;
		}
		if(step==4&&Global.curLevel!=1)
		{
			StartCoroutine(StaticFunctions.NoShowMessage_Routine(0));
			step = 5;
		}
	}
}
