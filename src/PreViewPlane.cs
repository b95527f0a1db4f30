/*
 * Fills the preview slots in the dictionary's enumeration order. One overload takes mech ids with
 * star levels and the other takes monster names with a level; both then hide the unused slots up
 * to the fifth.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreViewPlane : MonoBehaviour {

	public PreViewBox[] previewBoxArr;
	public PreviewMonsterBox[] previewMonsterBoxArr;

	public void Init(Dictionary<int, int> mechLineDic)
	{
		// A null or empty dictionary returns at once and leaves every slot in its current state.
		if (mechLineDic == null || mechLineDic.Count == 0)
		{
			return;
		}
		int index = 0;
		foreach (KeyValuePair<int, int> item in mechLineDic)
		{
			previewBoxArr[index].gameObject.SetActive(true);
			previewBoxArr[index].Init(item.Key, item.Value);
			index++;
		}
		if (index < 5)
		{
			for (int i = index; i < 5; i++)
			{
				previewBoxArr[i].gameObject.SetActive(false);
			}
		}
	}

	public void Init(Dictionary<string, int> monsterLineDic){
		if (monsterLineDic == null || monsterLineDic.Count == 0)
		{
			return;
		}
		int index = 0;
		foreach (KeyValuePair<string, int> item in monsterLineDic)
		{
			previewMonsterBoxArr[index].gameObject.SetActive(true);
			previewMonsterBoxArr[index].Init(item.Key, item.Value);
			index++;
		}
		if (index < 5)
		{
			for (int i = index; i < 5; i++)
			{
				previewMonsterBoxArr[i].gameObject.SetActive(false);
			}
		}
	}
}
