/*
 * Fills an infinite list with physical-power messages and handles the server results when one
 * message or all of them are claimed. While enabled, it puts its handlers into MessageNet's static
 * callback fields and clears them again in OnDisable. SetData requests the messages, and Init
 * copies MessageNet.PhysicalPowerMessageInfos into dataList before base.Init builds the rows. A
 * claim result shows a localized float message, and for several outcomes it also calls SetData so
 * the list is fetched again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PhysicalPowerInfiniteListPopulator : InfiniteListPopulator
{
	public UILabel TopTips;
	
	protected override void Start()
	{
		Global.DisableAll();
        base.Start();
		SetData();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// These hooks are static, so only the most recently enabled populator receives the
		// results.
		MessageNet.check_pp_message_callback = check_pp_message_callback;
		MessageNet.check_pp_all_message_callback = check_pp_all_message_callback;
		MessageNet.get_pp_message_callback = Init;
	}
	
	void OnDisable()
	{
		MessageNet.check_pp_message_callback = null;
		MessageNet.check_pp_all_message_callback = null;
		MessageNet.get_pp_message_callback = null;
	}
	
	public void SetData(){
		// In the editor on the uitest scene nothing is requested: the same info object is added
		// ten times and test runs one second later through Invoke. In any other case the list
		// comes from the server.
		if (Application.isEditor && Application.loadedLevelName == "uitest"){
			PhysicalPowerMessageInfo info = new PhysicalPowerMessageInfo();
			info.userid = "sample-user-0001";
			info.physicalPower = 5;
			info.timestamp = DateTime.Now;
			for (int i=0; i<10; i++){
				dataList.Add(info);
			}
			Invoke("test", 1);
		}else{
			MessageNet.cs_GetPhysicalPowerMessage(null, null);
		}
	}
	
	void check_pp_message_callback(ResultInfo resultInfo)
	{
        switch (resultInfo)
        {
            case ResultInfo.SUCCEED:
                FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("GetSuccessFully"), this.transform.root);
                SetData();
                break;
            case ResultInfo.ENERGY_FULL:
                FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), this.transform.root);
                break;
            case ResultInfo.RECEIVE_PP_TOO_MUCH:
                FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("RECEIVE_PP_TOO_MUCH"), this.transform.root);
                break;
            // Unlike the other cases, this message is played without the root transform; the list
            // is then reloaded.
            case ResultInfo.PPMSG_NOT_EXIST:
                FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("PPMSG_NOT_EXIST"));
                SetData();
                break;
            default:
                FloatMessage.Instance.PlayFloatMessage(resultInfo.ToString(), this.transform.root);
                DebugText.LogWarning(resultInfo.ToString());
                break;
        }
	}
	
	void check_pp_all_message_callback(ResultInfo resultInfo)
	{
		switch(resultInfo)
		{
        case ResultInfo.SUCCEED:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("GetSuccessFully"), this.transform.root);
			SetData();
			break;
        // For claim-all, ENERGY_FULL and RECEIVE_PP_TOO_MUCH also reload the list, while the
        // single-claim handler leaves the list as it is for these results.
        case ResultInfo.ENERGY_FULL:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), this.transform.root);
			SetData();
			break;
		case ResultInfo.RECEIVE_PP_TOO_MUCH:
			FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("RECEIVE_PP_TOO_MUCH"), this.transform.root);
			SetData();
			break;
        default:
            FloatMessage.Instance.PlayFloatMessage(resultInfo.ToString(), this.transform.root);
            DebugText.LogWarning(resultInfo.ToString());
            break;
		}
	}
	
	public override void Init()
	{
        dataList.Clear();
        dataList.AddRange(MessageNet.PhysicalPowerMessageInfos);
		// The {0} in MessagePlaneTip is filled with MessageNet.GetPhyRemainTimes.
		TopTips.text = string.Format(Localization.instance.Get("MessagePlaneTip"), MessageNet.GetPhyRemainTimes);
        base.Init();
	}
	
	/// <summary>
	/// Builds the rows from what dataList already holds, then passes a RECEIVE_PP_TOO_MUCH result
	/// to the single-claim handler.
	/// </summary>
	public void test(){
		base.Init();
		check_pp_message_callback(ResultInfo.RECEIVE_PP_TOO_MUCH);
	}
	
	void OnClickBtn_TakeAll()
	{
		// An empty list does nothing. With 100 or more physical power, only ENERGY_FULL is shown;
		// otherwise the claim-all request is sent.
		if (dataList.Count > 0)
		{
			if (PhysicalPowerNet.PhysicalPower >= 100)
			{
				FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("ENERGY_FULL"), this.transform.root);
				return;
			}
			MessageNet.cs_check_all_pp_message();
		}
	}
}
/// <summary>
/// CompareTo compares the other item's unixTimeStamp against this one, so larger stamps sort first:
/// stamps 100 and 200 order as 200, 100. The DateTime timestamp plays no part in the order.
/// </summary>
public class PhysicalPowerMessageInfo : IComparable<PhysicalPowerMessageInfo>
{
	public string userid;
	public int physicalPower = 0;
	public DateTime timestamp;
	public int unixTimeStamp = 0;
	
	public int CompareTo(PhysicalPowerMessageInfo Info) 
	{
		return Info.unixTimeStamp.CompareTo(unixTimeStamp);
	}
}
