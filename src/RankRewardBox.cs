/*
 * Fills one rank reward row: the title shows the rank range, and the gold and crystal boxes appear
 * only when nonzero. Each missing reward shifts the later boxes and the mech group left to close
 * the gap.
 */
using UnityEngine;

public class RankRewardBox : MonoBehaviour
{
	public TextMesh goldTm;
	public TextMesh crystalTm;
	public TextMesh titleTm;

	public TextMesh[] mechTmArr;
	public PackedSprite[] mechPsArr;

	private float moveXPos;

	private void Start()
	{

	}

	private void Update()
	{

	}

	public void Init(RankRewardItem item)
	{
		if (item != null)
		{
			string rankRange = item.Range[0].ToString() + "-" + item.Range[1].ToString();
			titleTm.text = GlobalTextInfo.GetGlobalText(20037, rankRange);

			if (item.Gold != 0)
			{
				SetTextMeshText(goldTm, item.Gold, moveXPos);
			}
			else
			{
				// With no gold, crystal and mechs move left 0.78. If crystal is also missing, the
				// mechs move another 0.63, for -1.41 in all.
				moveXPos = -0.78f;
			}
			
			if (item.Crystal != 0)
			{
				SetTextMeshText(crystalTm, item.Crystal, moveXPos);
			}
			else
			{
				moveXPos += -0.63f;
			}

			// Mechs holds id, count pairs, so {6001, 2, 1003, 1} fills two slots. Ids of 6000 or
			// more play as animation names; lower ids go through ObjInfo.
			for (int i = 0; i < item.Mechs.Length; i += 2)
			{
				SetMech(mechPsArr[i / 2], mechTmArr[i / 2], item.Mechs[i], item.Mechs[i + 1]);
			}

			mechPsArr[0].transform.parent.localPosition += new Vector3(moveXPos, 0, 0);
		}
	}

	void SetTextMeshText(TextMesh tm, int num, float moveX)
	{
		tm.transform.parent.gameObject.SetActive(true);
		tm.transform.parent.localPosition += new Vector3(moveX, 0, 0);
		tm.text = num.ToString();
	}

	void SetMech(PackedSprite mechPs, TextMesh mechTm, int mechId, int num)
	{
		mechPs.gameObject.SetActive(true);
		mechTm.text = "x" + num;

		if(mechId>=6000)
		{
			mechPs.PlayAnim(mechId.ToString());	
		}else{
			ObjInfo objInfo = new ObjInfo(mechId, 0);
			mechPs.PlayAnim(objInfo.animIndex.ToString());
		}
	}
}
