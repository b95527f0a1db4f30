/*
 * Fills one mech preview slot. Init keeps the id and plays the sprite animation that ObjInfo picks
 * for that id. It then lights the first starLevel stars through SetStar and shows a badge chosen
 * from the id's fourth digit next to the name.
 */
using UnityEngine;

public class PreViewBox : MonoBehaviour
{
	public PackedSprite texMechPs;
	public GameObject[] starObjArr;
	public int mechIdSave;

	public NumControlText levelNt;//名称右上角的 4/7时+1 5/8时+2 9时M

	public void Init(int mechId, int starLevel)
	{
		mechIdSave = mechId;
		ObjInfo objInfo = new ObjInfo(mechId, 0);
		texMechPs.PlayAnim(objInfo.animIndex.ToString());
		SetStar(starObjArr, starLevel);

		// Substring needs an id of at least four digits; a shorter id throws
		// ArgumentOutOfRangeException. For example, id 1234 gives "4", so the badge reads +1.
		string unitNumber = mechId.ToString().Substring(3, 1);//第四位数字
		float numberTmPosX = 0f;
		levelNt.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);

		switch (unitNumber)
		{
		case "4":
		case "7":
			levelNt.gameObject.SetActive(true);
			levelNt.SetNum("+1");
			numberTmPosX = 0.36f;
			break;
		case "5":
		case "8":
			levelNt.gameObject.SetActive(true);
			levelNt.SetNum("+2");
			numberTmPosX = 0.36f;
			break;
		case "9":
			levelNt.gameObject.SetActive(true);
			levelNt.SetNum("M");
			numberTmPosX = 0.27f;
			break;
		default:
			levelNt.gameObject.SetActive(false);
			break;
		}
		
		// Only a visible badge is moved, and "M" sits further left (x 0.27) than the +1/+2 text (x
		// 0.36).
		if (levelNt.gameObject.activeSelf)
		{
			levelNt.transform.localPosition = new Vector3(numberTmPosX, 0.32f, -0.01f);
		}
	}
	
	void SetStar(GameObject[] starObjArr, int showNum)
	{
		for (int i = 0; i < starObjArr.Length; i++)
		{
			starObjArr[i].SetActive((i < showNum));
		}
		// x is reset to 0 before the offset is added, so repeated calls don't stack. Each hidden
		// star shifts the row right by 0.085, so 5 stars with 3 shown puts it at x 0.17.
		Vector3 pos = starObjArr[0].transform.parent.localPosition;
		pos.x = 0;
		pos.x += (starObjArr.Length - showNum) * 0.085f;
		starObjArr[0].transform.parent.localPosition = pos;
	}
}
