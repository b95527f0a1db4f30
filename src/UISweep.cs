/*
 * Lets the player pick how many times to sweep a level and queues the sweep request. SweepInfo
 * keeps the chosen count and level in static fields shared by the picker and the static reply
 * handler, together with the per-sweep costs. Start fills a scroll list with the counts the player
 * can afford, and each snap updates the cost and reward text. SweepLevel_CallBack writes the
 * returned player totals into Data.
 */
using UnityEngine;
using System.Collections;

public class SweepInfo
{
    public const int hpCostPerSweep = 10;
    public const int gemCostPerSweep = 1;
    private static int sweepTime;
    private static LevelInfo sweepLevel;

    public static int SweepTime
    {
        get { return sweepTime; }
        set { sweepTime = value; }
    }

    public static LevelInfo SweepLevel
    {
        get { return sweepLevel; }
        set { sweepLevel = value; }
    }
}

public class UISweep : MonoBehaviour
{
    public UIScrollList list;
    public GameObject itemObj;
    public SpriteText txtSweepCost;
    public SpriteText txtSweepRewardTip;
    public SpriteText txtSweepRewardExp;
    public SpriteText txtSweepRewardGold;
    public UIButton btnClose;
    public UIButton btnStart;
    public UIButton btnSweep;
    public NumControlText numctl;
    public delegate void EnterLevelDelegate();
    protected static EnterLevelDelegate enterLevelDelegate;

    void Start()
    {
        btnClose.AddInputDelegate(OnClickBtnClose);
        btnStart.AddInputDelegate(OnClickBtnStart);
        btnSweep.AddInputDelegate(OnClickBtnSweep);
        list.AddItemSnappedDelegate(OnItemSnapped);

        // The count is limited by both resources: 57 power and 3 gems give min(57/10, 3/1) =
        // min(5, 3) = 3.
        int maxSweepTime = Mathf.Min(PhysicalPowerNet.PhysicalPower / SweepInfo.hpCostPerSweep, Data.gem / SweepInfo.gemCostPerSweep);

        // Adds at most ten items, with values 1 to n. Above 10, a MAX item holding the full count
        // is appended: 25 gives 1 to 10 plus MAX = 25.
        for (int i = 0; i < Mathf.Min(10, maxSweepTime); i++)
        {
            UIListItem item = (UIListItem)list.CreateItem(itemObj, i);
            item.Data = i + 1;
            item.Text = item.Data.ToString();
        }

        if (maxSweepTime > 10)
        {
            UIListItem item = (UIListItem)list.CreateItem(itemObj);
            item.Data = maxSweepTime;
            item.Text = "MAX";
            item.spriteText.SetCharacterSize(0.19f);
        }
        else if (maxSweepTime < 1)
        {
            UIListItem item = (UIListItem)list.CreateItem(itemObj, 0);
            item.Data = 0;
            item.Text = item.Data.ToString();
            btnSweep.controlIsEnabled = false;
        }

        // SweepInfo.SweepLevel has to be assigned before this panel starts, because this line and
        // the snap and sweep handlers all dereference it.
        numctl.SetNum(SweepInfo.SweepLevel.bigLevel + "-" + SweepInfo.SweepLevel.smallLevel);
        list.ScrollToItem(0, 0);
    }

    void Update()
    {
    }

    void OnItemSnapped(IUIListObject item)
    {
        // Cost text gets count × 10 power and count × 1 gem: 3 sweeps show 30 and 3. The rewards
        // are the level's per-sweep exp and gold times 3.
        SweepInfo.SweepTime = (int)item.Data;
        txtSweepCost.Text = string.Format(GlobalTextInfo.GetGlobalText(21022), SweepInfo.SweepTime * SweepInfo.hpCostPerSweep, 1 * SweepInfo.SweepTime);
        txtSweepRewardExp.Text = (SweepInfo.SweepLevel.ExpPerSweep * SweepInfo.SweepTime).ToString();
        txtSweepRewardGold.Text = (SweepInfo.SweepLevel.GoldPerSweep * SweepInfo.SweepTime).ToString();
    }

    void OnClickBtnClose(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Destroy(this.gameObject);
        }
    }

    void OnClickBtnStart(ref POINTER_INFO ptr)
    {
        // Does nothing until SetEnterLevelDelegate has supplied a delegate. Since the field is
        // static, a delegate set for one panel remains for later panels.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && enterLevelDelegate != null)
        {
            enterLevelDelegate();
            Destroy(this.gameObject);
        }
    }

    void OnClickBtnSweep(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Sends the last snapped count from SweepInfo with the level id. The panel closes
            // right away and does not wait for the reply.
            System.Collections.Hashtable data = new System.Collections.Hashtable();
            data.Add("Level", SweepInfo.SweepLevel.id);
            data.Add("Sweep_num", SweepInfo.SweepTime);
            Task task = new Task(2, 6, data, "v1/game_info/sweep_level&");
            NetworkRoutine.AddOneTask(task);
            Destroy(this.gameObject);
        }
    }

    public void SetEnterLevelDelegate(EnterLevelDelegate del)
    {
        enterLevelDelegate = del;
    }

    /// <summary>
    /// Reply of the sweep: the player's power, gems, gold and exp after it, and for a level with a
    /// daily limit its runs left. A refused sweep (too little power, too few runs) only opens its box.
    /// </summary>
    public static void SweepLevel_CallBack(string ret)
    {
        // CompleteOneTask runs on every reply, before the result is checked.
        NetworkRoutine.CompleteOneTask();
        MiniJSON2.JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)js.ToInt("Result");
        // Totals are replaced rather than added to. The player level is recomputed from the new
        // exp before the role panel refreshes.
        if (!BoxPlane.HasErrorPlane(result) && result == ResultInfo.SUCCEED)
        {
            PhysicalPowerNet.PhysicalPower = js.ToInt("Phy_power");
            Data.gem = js.ToInt("Crystal");
            Data.gold = js.ToInt("Gold");
            Data.playerTotalExp = js.ToInt("Exp");
            Data.SetPlayerLevel(Data.playerTotalExp);
            RolePlane.UpdateBaseInfo();
            if (js.fields.ContainsKey("Level_num"))
            {
                // The new remaining count is stored both on the level object and in
                // Data.levelTimeLimitInfo under the level id.
                SweepInfo.SweepLevel.dayTimesLimit = js.ToInt("Level_num");
                Data.levelTimeLimitInfo[SweepInfo.SweepLevel.id] = SweepInfo.SweepLevel.dayTimesLimit;
            }
        }
    }

}
