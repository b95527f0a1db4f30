/*
 * Fills one equipment card from a GunnerEquipInfo for the given detail plane. SetGunnerBox sets
 * the name, level, icon, suit bonus and property text, and switches to skill texts with no stars
 * for skill items. It shows a lock note when the skill's tower is locked, then per plane sets
 * either the toggle state or the cost line and resizes the name bar to match. isTrigger drives the
 * toggle sprite through its setter, and UpdateGunnerBox redraws the stored item.
 */
using UnityEngine;
public class GunnerBox : MonoBehaviour 
{
	// plane文字
	public const int PROPERTY_WORD = 500;
    private const int SKILL_NAME_WORD = 503;
    private const int SKILL_EXPLAIN_WORD = 512;

	public PackedSprite iconPs;
	public PackedSprite triggerPs;
    public PackedSprite nameBarPs;
    public PackedSprite btnWordPs;
    public PackedSprite moneyPs;
	public TextMesh nameTm;
	public TextMesh propertyTm;
	public TextMesh propertyValueTm;
    public TextMesh suitValueTm;
    public TextMesh lvTm;
    public TextMesh strengGoldTm;
    public TextMesh hasEquipNumTm;
    public TextMesh lockTm;
    
    public GunnerEquipInfo equipInfo;
    public GameObject hasEquipObj;
    public GameObject[] starObjArr;

    /// <summary>
    /// Reset to true by each SetGunnerBox; cleared only for bag items that are already equipped.
    /// </summary>
    public bool canTrigger;
    private bool _isTrigger;
    public bool isTrigger
    {
        get { return _isTrigger; }
        // Every assignment refreshes triggerPs, so SetTrigger and the plane setup update the
        // sprite at once.
        set
        {
            _isTrigger = value;
            UpdateTriggerPs();
        }
    }

    public void UpdateGunnerBox(StrengPlane.GunnerDetailPlane detailPlane)
    {
        SetGunnerBox(equipInfo, detailPlane);
    }

    public void SetGunnerBox(GunnerEquipInfo _equipInfo, StrengPlane.GunnerDetailPlane detailPlane)
    {
        equipInfo = _equipInfo;

        canTrigger = true;
        nameTm.text = GlobalTextInfo.GetGlobalText(equipInfo.id);
        
		lvTm.text = "LV" + equipInfo.lv + "/" + equipInfo.maxLv;
        iconPs.PlayAnim(equipInfo.id.ToString());

        suitValueTm.transform.parent.gameObject.SetActive(equipInfo.equipProperty.isSuit);
        if (equipInfo.equipProperty.isSuit)
        {
            suitValueTm.text = GlobalTextInfo.GetGlobalText(PROPERTY_WORD + (int)equipInfo.equipProperty.kind) + "+"
                + equipInfo.equipProperty.suitProperty + "%";
        }
        
        UpdateTriggerPs();

        float curProperty = equipInfo.equipProperty.GetProperty(equipInfo.lv);

        // Rich text: the current property at this level in brown, then the added amount in green,
        // for example 12% (+3%).
        propertyValueTm.text = "<color=#582f03>" + curProperty + "%</color>"
            + "<color=green>(+" + equipInfo.equipProperty.addProperty + "%)</color>";

        hasEquipObj.SetActive(false);

        float propertyScale = 0.08f;
        int star = equipInfo.equipProperty.star;
        if (equipInfo.equipProperty.isSkill)
        {
            propertyTm.text = GlobalTextInfo.GetGlobalText(518);
            nameBarPs.PlayAnim(1);
            // The last digit of the id picks the skill texts: id 6025 gives 5, so name text 508
            // and explain text 517, with curProperty filled into the latter.
            int skillIndex = equipInfo.id % 10;
            nameTm.text = GlobalTextInfo.GetGlobalText(SKILL_NAME_WORD + skillIndex);
            propertyValueTm.text = "<color=#582f03>" + GlobalTextInfo.GetGlobalText(SKILL_EXPLAIN_WORD + skillIndex, curProperty) + "</color>";
            propertyScale = 0.07f;
            star = 0;            
        }
        else
        {
            propertyTm.text = GlobalTextInfo.GetGlobalText(PROPERTY_WORD + (int)equipInfo.equipProperty.kind);
            nameBarPs.PlayAnim(0);
        }
        MachinePlane.SetStar(starObjArr, false, star);
        MachinePlane.SetStarPosWithName(starObjArr, nameTm, new Vector3(0.37f, 0.01f, 0));

        // Default layout; the STRENG and EXCHSNGE case narrows the bar to 2.61 and moves the level
        // to 2.54 to fit the cost line.
        float nameBarWidth = 3.65f;
        float lvX = 3.6f;

        propertyValueTm.transform.localScale = new Vector3(propertyScale, propertyScale, 1);
        // The owned-count line shows only in EXCHSNGE and is filled later by SetEquipNumTm.
        hasEquipNumTm.transform.parent.gameObject.SetActive(detailPlane == StrengPlane.GunnerDetailPlane.EXCHSNGE);
        triggerPs.gameObject.SetActive(true);
        strengGoldTm.transform.parent.gameObject.SetActive(false);
        
        SetLockInfo();

        switch (detailPlane)
        {
            case StrengPlane.GunnerDetailPlane.EQUIP:
                // In EQUIP the toggle shows whether a gunner slot holds this item.
                isTrigger = GunnerNet.IsEquip(equipInfo);
                break;
            case StrengPlane.GunnerDetailPlane.BAG:
                if (GunnerNet.IsEquip(equipInfo))
                {
                    hasEquipObj.SetActive(true);
                    triggerPs.gameObject.SetActive(false);
                    canTrigger = false;
                }
                else
                {
                    // Unequipped bag items are toggled when they are already in the sell list.
                    isTrigger = GunnerNet.IsExist(equipInfo, GunnerNet.sellEquipList);
                }
                break;
            case StrengPlane.GunnerDetailPlane.STRENG:
            case StrengPlane.GunnerDetailPlane.EXCHSNGE:
                strengGoldTm.transform.parent.gameObject.SetActive(true);
                triggerPs.gameObject.SetActive(false);
                nameBarWidth = 2.61f;
                lvX = 2.54f;

                int btnWordType = 0;
                int moneyType = 0;

                Vector3 moneyScale = Vector3.one;
                
                if (detailPlane == StrengPlane.GunnerDetailPlane.EXCHSNGE)
                {
                    btnWordType = 1;
                    // The exchange cost uses money frame star - 1 and the count from
                    // exchangeNumArr by kind, so a 3-star item shows frame 2.
                    moneyType = equipInfo.equipProperty.star - 1;
                    strengGoldTm.text = StrengInfo.self.exchangeNumArr[(int)equipInfo.equipProperty.kind].ToString();
                }
                else
                {
                    moneyScale.x = moneyScale.y = 0.68f;
                    // The strengthen cost comes from the star and the current and max level, with
                    // the coin scaled to 0.68.
                    int gold = StrengInfo.self.GetGoldWithStar(equipInfo.equipProperty.star, equipInfo.lv, equipInfo.maxLv, false);
                    strengGoldTm.text = gold.ToString();
                }
                                
                moneyPs.transform.localScale = moneyScale;
                moneyPs.PlayAnim(moneyType);
                SetEquipNumTm();
                btnWordPs.PlayAnim(btnWordType);
                break;
        }

        nameBarPs.SetSize(nameBarWidth, nameBarPs.height);
        lvTm.transform.localPosition = new Vector3(lvX, lvTm.transform.localPosition.y, lvTm.transform.localPosition.z);
    }

    private void SetLockInfo()
    {
        lockTm.transform.parent.gameObject.SetActive(equipInfo.equipProperty.isSkill);
        if (equipInfo.equipProperty.isSkill)
        {
            // Maps skillKind 0 to tower kind 1, and 1 to 0.
            int towerKind = ((int)equipInfo.equipProperty.skillKind + 1) % 2;
            bool isLockTower = StrengBox.IsTowerLock(StrengPlane.showPlane, towerKind);
            // Overrides the visibility set just above: skill cards show the lock note only when
            // that tower is locked.
            lockTm.transform.parent.gameObject.SetActive(isLockTower);
            if (isLockTower)
            {
                lockTm.text = StrengBox.GetTowerLockInfo(StrengPlane.showPlane, towerKind);
            }
        }
    }

    public void SetEquipNumTm()
    {
        // Counts every item with this id in GunnerNet.equipInfoList, equipped or not.
        hasEquipNumTm.text = GlobalTextInfo.GetGlobalText(519) +
                           GunnerNet.GetSameIdNum(equipInfo.id);
    }

    public void SetTrigger(bool isTrue)
    {
        isTrigger = isTrue;
    }

    private void UpdateTriggerPs()
    {
        triggerPs.PlayAnim(isTrigger ? 1 : 0);
    }
}
