/*
 * Reads account activity fields from a server JSON reply into shared static state, and sends and
 * completes gold purchases. ResolveActiveInfo copies each field only when its key is present,
 * passes the gold and gem bonus arrays to GetPlane, and ends with the sign-in data. BuyGold locks
 * touch and queues a network task; BuyGold_CallBack updates the currencies and then unlocks touch.
 */
using MiniJSON2;

using System.Collections;

using UnityEngine;

public class ActiveNet
{
    /// <summary>
    /// Set from the server's DrawInfo, where any nonzero value means true; InitDrawPlane reads it
    /// to choose the single gem draw button's look and cost text.
    /// </summary>
    public static bool hasFirstGemDraw;

    /// <summary>
    /// GetPlane.SetActiveInfo treats a value of 1 in a slot as a switch to the fixed gemArr amount
    /// and button animation 0; a PayState reply replaces the whole array.
    /// </summary>
    public static int[] firstPayArr = new int[5];       //购买状态集合

    /// <summary>
    /// Keys missing from the reply leave their previous values untouched, so a partial reply only
    /// changes what it carries.
    /// </summary>
    public static void ResolveActiveInfo(JSON js)
    {
		if (js.fields.ContainsKey("PayTime"))
        {
            Data.payNum = js.ToInt("PayTime");
        }
		if (js.fields.ContainsKey("MonthlyCard"))
        {
            Data.monthlyCard = js.ToInt("MonthlyCard");
        }
		if (js.fields.ContainsKey("DrawInfo"))
        {
            //第一次免费抽卡
            hasFirstGemDraw = js.ToInt("DrawInfo") == 0 ? false : true;
        }
		if (js.fields.ContainsKey("GoldBuy"))
        {
            GetPlane.SetGetActive(false, js.ToArray<int>("GoldBuy"));
            //首充信息是从网络读取，方便后续修改
        }
		if (js.fields.ContainsKey("GemBuy"))
        {
            GetPlane.SetGetActive(true, js.ToArray<int>("GemBuy"));
        }
		if (js.fields.ContainsKey("PayState"))
		{
            //购买状态
			firstPayArr = js.ToArray<int>("PayState");
		}

        Data.ResolveSignInfo(js);
    }

    //购买金币
    public static void BuyGold(int buyId)
    {
        // Touch stays locked under the "ActiveNet" key until BuyGold_CallBack runs, which blocks
        // repeat taps while the request is pending.
        PlaneManager.SetTouch("ActiveNet", false);
        Hashtable j = new Hashtable();
        j.Add("Buy_id", buyId);
        Task task = new Task((int)NetType.SendJson, (int)NetTask.buyGold, j, "v1/game_info/buy_gold&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void BuyGold_CallBack(string ret)
    {
        Debug.Log("BuyGold_CallBack:" + ret);
        JSON js = StaticFunctions.GetJsonInfo(ret);
        ResultInfo ri = (ResultInfo)(js.ToInt("Result"));
        if (!BoxPlane.HasErrorPlane(ri))
        {
            switch (ri)
            {
                case ResultInfo.Success:
                    Data.gem = js.ToInt("Crystal");
                    Data.gold = js.ToInt("Gold");
                    GetPlane.BuySuccess();
                    MissionNet.RefreshActivityMission(js.ToInt("MsgCnt"));
                    break;
            }
        }
        // Reached on both the error and success paths, so the lock taken in BuyGold is released
        // either way.
        PlaneManager.SetTouch("ActiveNet", true);
    }
}
