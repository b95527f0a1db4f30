/*
 * Fills a drop row with the item's text, icon and count; ids 4000–4999 use the fixed 4000 icon and
 * hide the count.
 */
using UnityEngine;

public class DropItemBox : MonoBehaviour 
{
	public PackedSprite dropItemPs;
    public NumControlText dropItemNt;
    public TextMesh dropItemTm;

    public void Init(int dropId, int dropNum)
    {
        string itemInfo = GlobalTextInfo.GetGlobalText(dropId);
        dropItemTm.text = itemInfo;
        if (dropId / 1000 != 4)
        {
            dropItemPs.PlayAnim(dropId.ToString());

            dropItemNt.SetNum("X" + dropNum.ToString());
            // x = -1.5 + 0.15 per character, so 10 characters give 0.
            dropItemNt.transform.localPosition = new Vector3(-1.5f + itemInfo.Length * 0.15f, 0, -0.01f);
        }
        else
        {
            dropItemPs.PlayAnim("4000");
            dropItemNt.gameObject.SetActive(false);
        }
    }
}
