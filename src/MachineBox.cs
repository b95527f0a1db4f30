/*
 * Fills one item card on the machine screen and decides whether its selection toggle shows.
 * SetObjInfo resets the toggle, draws the icon, stars and name, then asks CanBeStreng whether the
 * item may be picked on the current screen. The SetTipsInfo overloads can then override that for
 * items already held in MechNet's current machines or equip arrays, and set a tip text. The toggle
 * is marked on when the item is already in that screen's selection list, and hidden when the list
 * is full. ChangeTrigger flips it.
 */
using UnityEngine;

public class MachineBox : MonoBehaviour
{
    public GameObject[] starObjArr;
    public PackedSprite objIconPs;
    public PackedSprite triggerPs;

    public ObjInfo myObjInfo;
    public TextMesh[] propertyTmArr;
    /// <summary>
    /// On the equip screen, an item in equipInfoArr stays selectable with no tip when index 0 is
    /// chosen, while an item in equipInfo2Arr is locked and shows text 20022; when another index is
    /// chosen the roles swap.
    /// </summary>
    bool isFirstMachine {
        get {
            return MachinePlane.machineSelectIndex == 0;
        }
    }
    public TextMesh infoTipTm;
    public TextMesh nameTm;
    public TextMesh expTm;
    public bool isTrigger;
    public bool isCanTrigger;
    public bool isMaxTrigger;

    public Material nilMaxLvMat;
    public Material maxLvMat;
    public void ChangeTrigger() {
        isTrigger = !isTrigger;
        triggerPs.PlayAnim(isTrigger ? 1 : 0);
    }

    /// <summary>
    /// Changes visibility only for a selectable card that is not selected; a selected card keeps
    /// its toggle.
    /// </summary>
    public void SetMaxTrigger(bool isMax) {
        isMaxTrigger = isMax;
        if (isTrigger || !isCanTrigger)
            return;

        if (isCanTrigger) {
            triggerPs.gameObject.SetActive(!isMax);
        }
    }

    /// <summary>
    /// An id of -1 hides the tip; any other id looks up its text and shows it.
    /// </summary>
    void SetTipsInfo(int infoId) {
        bool isShow = infoId != -1;
        if (isShow) {
            infoTipTm.text = GlobalTextInfo.GetGlobalText(infoId);
        }
        MachinePlane.SetTextMechShow(isShow, infoTipTm);
    }

    void Init() {
        // Clears any toggle state left from a previous SetObjInfo call before the new item's
        // checks run.
        isMaxTrigger = false;
        isTrigger = false;
        triggerPs.gameObject.SetActive(true);
        triggerPs.PlayAnim(0);
        propertyTmArr[0].renderer.material = myObjInfo.lv >= myObjInfo.maxLevel ? maxLvMat : nilMaxLvMat;

    }

    public void SetObjInfo(ObjInfo objInfo,MachinePlane.PlaneDetail planeDetail) {
        myObjInfo = objInfo;
        Init();
        // Energy items show only their icon and stars, with the property texts hidden; all other
        // kinds get the full property layout.
        bool isEnergy = myObjInfo.kind == ObjKind.ENERGY;
        MachinePlane.SetTextMechShow(!isEnergy, propertyTmArr);
        if (isEnergy) {
            MachinePlane.SetObjInfoIcon(myObjInfo, objIconPs, myObjInfo.animIndexName);
            MachinePlane.SetStar(starObjArr, false, myObjInfo.starLevel);
        } else {
            MachinePlane.SetMachinePropertyInfo(myObjInfo, objIconPs, propertyTmArr, null, starObjArr,false,false);
        }
        // nameIndexStr must parse as an int, or int.Parse throws.
        nameTm.text = GlobalTextInfo.GetGlobalText(int.Parse(myObjInfo.nameIndexStr));
        Vector3 nameOffset = nameTm.transform.position;
        // Places the star row just past the name at 0.2 units per character plus 0.15, so a
        // five-character name shifts it by 1.15.
        nameOffset.x += nameTm.text.Length * 0.2f + 0.15f;
        nameOffset.y += 0.02f;
        starObjArr[0].transform.parent.position = nameOffset;

        // Computed before the switch because the SetTipsInfo overloads below may overwrite it for
        // items already in use.
        isCanTrigger = CanBeStreng(planeDetail);
        switch (planeDetail) {
            case MachinePlane.PlaneDetail.EQUIP_SELECT:
                DisableOtherInfo();
                SetTipsInfo(isFirstMachine, !isFirstMachine, MechNet.equipInfoArr);
                SetTipsInfo(!isFirstMachine, isFirstMachine, MechNet.equipInfo2Arr);
                break;
            case MachinePlane.PlaneDetail.MACHINE_SELECT:
                DisableOtherInfo();
                // Either current machine always shows text 20022, and only the one matching the
                // selected index stays selectable.
                SetTipsInfo(isFirstMachine, true, MechNet.currentMechInfo);
                SetTipsInfo(!isFirstMachine, true, MechNet.currentMech2Info);
                break;
            case MachinePlane.PlaneDetail.STRENG_OBJ_SELECT:
            case MachinePlane.PlaneDetail.EVOLVE_OBJ_SELECT:
                DisableOtherInfo();
                // Items in use in the current machines or equip arrays keep selectable and show
                // text 20022; a card that cannot be picked shows text 20023.
                if (isCanTrigger) {
                    SetTipsInfo(true, true, MechNet.currentMechInfo);
                    SetTipsInfo(true, true, MechNet.currentMech2Info);
                    SetTipsInfo(true, true, MechNet.equipInfoArr);
                    SetTipsInfo(true, true, MechNet.equipInfo2Arr);
                } else {
                    SetTipsInfo(20023);
                }
                break;
            case MachinePlane.PlaneDetail.STRENG_SELECT:
            case MachinePlane.PlaneDetail.EVOLVE_SELECT:
            case MachinePlane.PlaneDetail.BAG_SELECT:
                DisableOtherInfo();
                if (isCanTrigger) {
                    // Exp text is refreshed only for strengthen and bag; on evolve the exp text is
                    // shown with whatever it held before.
                    if (planeDetail == MachinePlane.PlaneDetail.STRENG_SELECT || planeDetail == MachinePlane.PlaneDetail.BAG_SELECT) {
                        expTm.text = myObjInfo.getExp.ToString();
                    }
                    MachinePlane.SetTextMechShow(true, expTm);
                }
                // On evolve, a locked item below max level shows no tip, whether or not it is
                // being evolved, since DisableOtherInfo already hid it; every other locked item
                // shows text 20022, and selectable ones show none.
                if (planeDetail == MachinePlane.PlaneDetail.EVOLVE_SELECT && !isCanTrigger && myObjInfo.lv < myObjInfo.maxLevel) {
                    bool isEvolvingObj = false;
                    if (MechNet.currentMechInfo == myObjInfo) {
                        isEvolvingObj = true;
                    } else {
                        isEvolvingObj = IsExist(myObjInfo, MechNet.evolutionInfoArr);
                    }
                    if (isEvolvingObj) {
                        SetTipsInfo(-1);
                    }
                } else {
                    int infoId = isCanTrigger ? -1 : 20022;
                    SetTipsInfo(infoId);
                }
                break;
        }

        // Marks the toggle on when the item is already in this screen's selection list; otherwise
        // the equip, strengthen and evolve screens check whether that list is full.
        if (isCanTrigger) {
            switch (planeDetail) {
                case MachinePlane.PlaneDetail.MACHINE_SELECT:
                    isTrigger = IsExist(myObjInfo, MachinePlane.nowMechInfo);
                    break;
                case MachinePlane.PlaneDetail.STRENG_OBJ_SELECT:
                case MachinePlane.PlaneDetail.EVOLVE_OBJ_SELECT:
                    isTrigger = IsExist(myObjInfo, MechNet.currentStrengObjInfo);
                    break;
                case MachinePlane.PlaneDetail.EQUIP_SELECT:
                    isTrigger = IsExist(myObjInfo, MachinePlane.nowEquipInfoArr);
                    if (!isTrigger) {
                        isMaxTrigger = MachinePlane.IsMaxTrigger(MachinePlane.nowEquipInfoArr);
                    }
                    break;
                case MachinePlane.PlaneDetail.STRENG_SELECT:
                    isTrigger = IsExist(myObjInfo, MechNet.strengInfoArr);
                    if (!isTrigger) {
                        isMaxTrigger = MachinePlane.IsMaxTrigger(MechNet.strengInfoArr);
                    }
                    break;
                case MachinePlane.PlaneDetail.EVOLVE_SELECT:
                    isTrigger = IsExist(myObjInfo, MechNet.evolutionInfoArr);
                    if (!isTrigger) {
                        isMaxTrigger = MachinePlane.IsMaxTrigger(MechNet.evolutionInfoArr);
                    }
                    break;
                case MachinePlane.PlaneDetail.BAG_SELECT:
                    isTrigger = IsExist(myObjInfo, MechNet.sellInfoArr);
                    break;
            }
        }
        // The toggle is hidden when the card can't be picked, or when it is unselected and the
        // list is full; a selected card stays visible.
        triggerPs.gameObject.SetActive(isCanTrigger);
        if (isCanTrigger && !isTrigger) {
            triggerPs.gameObject.SetActive(!isMaxTrigger);
        }
        triggerPs.PlayAnim(isTrigger ? 1 : 0);
    }

    /// <summary>
    /// When the item is in objInfoArr, shows text 20022 if isShowTips is set (otherwise hides the
    /// tip) and replaces isCanTrigger with canTrigger; only the first match matters.
    /// </summary>
    void SetTipsInfo(bool canTrigger,bool isShowTips, params ObjInfo[] objInfoArr) {
        foreach (ObjInfo objInfo in objInfoArr) {
            if (objInfo == myObjInfo) {
                int infoId = isShowTips ? 20022 : -1;
                SetTipsInfo(infoId);
                isCanTrigger = canTrigger;
                break;
            }
        }
    }

    /// <summary>
    /// Evolve-object locks items whose star equals maxStarLevel's length, and strengthen-object
    /// locks max-level items. The list screens lock the current strengthen object, either current
    /// machine and anything in either equip array, and evolve also needs max level.
    /// </summary>
    bool CanBeStreng(MachinePlane.PlaneDetail planeDetail) {
        bool isCanTrigger = true;
        switch (planeDetail) {
            case MachinePlane.PlaneDetail.EVOLVE_OBJ_SELECT:
                if (myObjInfo.star == MechInfo.self.maxStarLevel.Length) {
                    isCanTrigger = false;
                }
                break;
            case MachinePlane.PlaneDetail.STRENG_OBJ_SELECT:
                bool isMaxLevel = myObjInfo.lv >= myObjInfo.maxLevel;
                if (isMaxLevel) {
                    isCanTrigger = false;
                }
                break;
            case MachinePlane.PlaneDetail.STRENG_SELECT:
            case MachinePlane.PlaneDetail.EVOLVE_SELECT:
            case MachinePlane.PlaneDetail.BAG_SELECT:
                if (MechNet.currentStrengObjInfo == myObjInfo || MechNet.currentMechInfo == myObjInfo || MechNet.currentMech2Info == myObjInfo) {
                    isCanTrigger = false;
                } else {
                    isCanTrigger = !IsExist(myObjInfo, MechNet.equipInfoArr);
                    if (isCanTrigger) {
                        isCanTrigger = !IsExist(myObjInfo, MechNet.equipInfo2Arr);
                    }
                }

                if (planeDetail == MachinePlane.PlaneDetail.EVOLVE_SELECT && myObjInfo.lv < myObjInfo.maxLevel) {
                    isCanTrigger = false;
                }
                break;
        }
        return isCanTrigger;
    }

    /// <summary>
    /// Matches by reference against each entry and returns false for an empty list.
    /// </summary>
    static bool IsExist(ObjInfo myObjInfo, params ObjInfo[] objInfoArr) {
        foreach (ObjInfo objInfo in objInfoArr) {
            if (objInfo == myObjInfo) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hides the tip and exp texts so each screen case starts from nothing and shows only what it
    /// needs.
    /// </summary>
    void DisableOtherInfo() {
        MachinePlane.SetTextMechShow(false, infoTipTm);
        MachinePlane.SetTextMechShow(false, expTm);
    }
}
