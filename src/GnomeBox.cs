/*
 * Shows one gnome slot and handles clicks on it. Slots whose index is inside
 * StrengNet.gnomeTimeArr show a random working animation and a countdown while time remains, and a
 * click offers to accelerate. Slots past the array are greyed with a buy sprite, and a click
 * either calls SetGood or offers a purchase. SetGnomeInfo must run before a click, because
 * AccelerateStart reads the index it stores.
 */
using UnityEngine;
public class GnomeBox : MonoBehaviour 
{
    public GameObject accelerateObj;
    public PackedSprite gnomePs;
    public PackedSprite buyWayPs;
    public PackedSprite[] timePsArr;
    public NumControlText[] timeNtArr;

    private int gnomeIndex;

    private static readonly int[] buyGemArr = new int[] { 200, 200, 300, 500 };

	public void SetGnomeInfo(int index)
	{
		gnomeIndex = index;
		
		bool isLock = index < StrengNet.gnomeTimeArr.Length;
		
        int gnomeType = 0;

        accelerateObj.transform.parent.gameObject.SetActive(false);
        buyWayPs.gameObject.SetActive(!isLock);

        Color boxColor = Color.white;
        
		if (isLock)
		{
			if (StrengNet.gnomeTimeArr[index] > 0)
			{
                accelerateObj.transform.parent.gameObject.SetActive(true);

				gnomeType = Random.Range(1, 4);

				// Seconds are split into minutes and remainder: 125 gives 2 and 5, shown red
				// because min is at least 2.
				int min = StrengNet.gnomeTimeArr[index] / 60;
				int sec = StrengNet.gnomeTimeArr[index] - min * 60;

				timeNtArr[0].SetNum(min);
				timeNtArr[1].SetNum(sec);

                Color timePsColor = (min >= 2) ? Color.red : Color.white;

                foreach (NumControlText nt in timeNtArr)
                {
                    nt.SetColor(timePsColor);
                }

                foreach (PackedSprite ps in timePsArr)
                {
                    ps.SetColor(timePsColor);
                }
			}
		}
        else
        {
            int buyType = (!HasSetGood()) ? 0 : 1;

            boxColor.r = boxColor.g = boxColor.b = 0.5f;

            buyWayPs.PlayAnim(buyType);
        }

        gnomePs.SetColor(boxColor);

		// Replays only on a type change or a stopped animation, so refreshes don't restart a
		// running clip.
		if (gnomeType != gnomePs.CurAnimIndex || !gnomePs.IsAnimating())
		{
            gnomePs.PlayAnim(gnomeType);
		}
	}

    public void ClickBox(int index)
    {
        bool isLock = index < StrengNet.gnomeTimeArr.Length;
        if (isLock)
        {
		    if (StrengNet.gnomeTimeArr[index] > 0)
		    {
                // Cost is five per started 10 s: 125 s gives ceil(12.5) = 13, shown as 65.
                int maxGem = Mathf.CeilToInt(StrengNet.gnomeTimeArr[index] / 10f);
                PlaneManager.boxPlane.OpenSelectPlane(11, AccelerateStart, null, new object[] { (maxGem * 5).ToString() });
		    }
        }
        else
        {
            if (!HasSetGood())
            {
                StrengNet.SetGood();
            }
            else
            {
                // buyGnomeNum 0 to 3 selects 200, 200, 300 or 500.
                PlaneManager.boxPlane.OpenSelectPlane(18, StrengNet.BuyGnome, null, new object[] { buyGemArr[StrengNet.buyGnomeNum].ToString() });
            }
        }
    }

    private void AccelerateStart()
    {
        StrengNet.AccelerateStreng(gnomeIndex + 1);
    }

    private bool HasSetGood()
    {
        return true;
    }
}
