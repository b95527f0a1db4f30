/*
 * Fills one upgrade card for a skill or tower plane. SetStrengBox works out the icon frame, the
 * text ids and an index into the unlock table from the plane and the card index. It decides
 * locking from the current stage, then fills level, cost and property values from StrengInfo and
 * Data. Two static helpers give a tower slot's lock state and lock message without needing a card.
 */
using UnityEngine;

public class StrengBox : MonoBehaviour
{
    public PackedSprite iconPs;
    public GameObject skillAddObj;
    public TextMesh nameTm;
    public TextMesh explainTm;
    public TextMesh goldTm;
    public TextMesh lockTm;

    public NumControlText propertySumNt;
    public NumControlText propertyAddNt;

    private int boxIndex;

    public void SetStrengBox(int index, StrengPlane.ShowPlane showPlane)
    {
        boxIndex = index;
        // The plane's enum value is used three ways: as the row into Data.strengLevelInfo, as the
        // row into the property list, and as the icon frame base.
        int skillIndex = (int)showPlane;
        int iconIndex = skillIndex;
        int nameId = (int)showPlane == 0 ? 400 : 500;
        int explainId = (int)showPlane == 0 ? 405 : 509;
        bool isLock = false;

        int towerIndex = -1;
        // towerIndex stays -1 for cards that never lock. For example, TOWER2_PLANE card 3 plays
        // icon (plane value + 18), shifts its name and text ids by 2, and checks towerOpenArr[2].
        switch (showPlane)
        {
        case StrengPlane.ShowPlane.SKILL_PLANE:
            iconIndex += index + 1;
            towerIndex = index;
            break;
        case StrengPlane.ShowPlane.TOWER1_PLANE:
            iconIndex += index + 11;
            if (index == 3 || index == 4)
            {
                towerIndex = index - 3;
            }
            break;
        case StrengPlane.ShowPlane.TOWER2_PLANE:
            iconIndex += index + 15;
            if (index == 3 || index == 4)
            {
                explainId += 2;
                nameId += 2;
                towerIndex = index - 1;
            }
            break;
        case StrengPlane.ShowPlane.TOWER3_PLANE:
            iconIndex += index + 19;
            if (index == 3 || index == 4)
            {
                explainId += 4;
                nameId += 4;
                towerIndex = index + 1;
            }
            break;
        }

        Vector2[] openLvArr = ((int)showPlane == 0) ? (StrengInfo.self.skillOpenArr) : (StrengInfo.self.towerOpenArr);
        // A card is locked while its required stage x is above the current big level, or equal to
        // it with the required sub-level y still ahead. A need of (2,3) is locked at 2-1 and open
        // at 2-3.
        if (towerIndex != -1)
        {
            if (openLvArr[towerIndex].x > StrengPlane.nowBigLevel)
            {
                isLock = true;
            }
            else if (openLvArr[towerIndex].x == StrengPlane.nowBigLevel && openLvArr[towerIndex].y >
                     StrengPlane.nowSmallLevel)
            {
                isLock = true;
            }
        }
        lockTm.transform.parent.gameObject.SetActive(isLock);

        // The plus marker shows only on unlocked skill cards. It hides again if this skill, stored
        // as boxIndex+1, already sits in an equip slot.
        skillAddObj.SetActive((int)showPlane == 0 && !isLock ? true : false);
        if (skillAddObj.activeInHierarchy)
        {
            int skillEquipId = boxIndex + 1;
            for (int i = 0; i < Data.skillEquipInfo.Length; i++)
            {
                if (Data.skillEquipInfo[i] == skillEquipId)
                {
                    SetSkillAddTex(false);
                    break;
                }
            }
        }

        if (isLock)
        {
            lockTm.text = GlobalTextInfo.GetGlobalText(20024, openLvArr[towerIndex].x, openLvArr[towerIndex].y);
        }

        iconPs.PlayAnim(iconIndex);

        int literName = Data.strengLevelInfo[skillIndex][index];
        nameTm.text = GlobalTextInfo.GetGlobalText(nameId + index) + " LV" + literName;
        explainTm.text = GlobalTextInfo.GetGlobalText(explainId + index);

        // Cost uses star 1 with a cap of 80, so level 80 or above reports 0 gold.
        goldTm.text = StrengInfo.self.GetGoldWithStar(1, literName, 80, false).ToString();

        StrengProperty[] tmpPropertyArr = StrengInfo.self.propertyList[skillIndex];

        propertySumNt.transform.localPosition = StrengPlane.GetPropertyPos(skillIndex, index, true);
        propertyAddNt.transform.localPosition = StrengPlane.GetPropertyPos(skillIndex, index, false);

        propertySumNt.SetNum(tmpPropertyArr[index].GetSumProperty(literName).ToString());
        propertyAddNt.SetNum("+" + tmpPropertyArr[index].addProperty);
    }

    public static bool IsTowerLock(StrengPlane.ShowPlane showPlane, int skillIndex)
    {
        // Two slots per plane: the index is (plane value - 1) * 2 + slot, so plane value 2, slot 1
        // gives index 3.
        int towerIndex = ((int)showPlane - 1) * 2 + skillIndex;
        Vector2[] openLvArr = StrengInfo.self.towerOpenArr;
        if (towerIndex != -1)
        {
            if (openLvArr[towerIndex].x > StrengPlane.nowBigLevel)
            {
                return true;
            }
            if (openLvArr[towerIndex].x == StrengPlane.nowBigLevel && openLvArr[towerIndex].y >
                StrengPlane.nowSmallLevel)
            {
                return true;
            }
        }
        return false;
    }

    public static string GetTowerLockInfo(StrengPlane.ShowPlane showPlane, int skillIndex)
    {
        int towerIndex = ((int)showPlane - 1) * 2 + skillIndex;
        Vector2[] openLvArr = (int)showPlane == 0 ? StrengInfo.self.skillOpenArr : StrengInfo.self.towerOpenArr;
        return GlobalTextInfo.GetGlobalText(20024, openLvArr[towerIndex].x, openLvArr[towerIndex].y);
    }

    public void SetSkillAddTex(bool isShow)
    {
        skillAddObj.SetActive(isShow);
    }

    public int GetIndex()
    {
        return boxIndex;
    }
}
