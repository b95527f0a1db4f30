/*
 * Shows the system letter list. Start stores this instance in the static self field, gives
 * MessageNet its root transform and, outside the uitest scene, requests the letters and passes
 * Init as the handler. Init may add a local monthly-card letter, refreshes the role panel and
 * rebuilds dataList in three type groups, each sorted newest first. SystemInfoData holds one
 * letter, built either from JSON or from values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SystemInfiniteListPopulator : InfiniteListPopulator
{
	public static SystemInfiniteListPopulator self;
	
	protected override void Start()
	{
        base.Start();
		SystemInfiniteListPopulator.self = this;
		MessageNet.transformRoot = this.transform.root;
		if (Application.loadedLevelName != "uitest")
		{
			MessageNet.cs_get_system_message(Init);
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	public override void Init()
	{
		
		AddMonthlyCardSysMsg(Data.monthlyCard);
		
		RolePlane.UpdateBaseInfo();
        dataList.Clear();
        SetDataList();
        base.Init();
	}

	
	// 显示信件时，如果 0 < monthlyCard <= 5, 增加专属信件
	private void AddMonthlyCardSysMsg(int monthlyCard)
	{
		// Any existing letter with id 1 is removed first, so repeated Init calls keep exactly one
		// monthly-card letter. A server letter that also has id 1 is replaced as well.
		if (monthlyCard <= 5 && monthlyCard > 0)
		{
			int id = 1;
			string title = GlobalTextInfo.GetGlobalText(20042);
			string text = GlobalTextInfo.GetGlobalText(20043, monthlyCard);
			SystemInfoData sysInfoData = new SystemInfoData(id, 0, title, text, 0);
			SystemInfoData sysInfoOld = GetSystemInfoDataWithID(id);
			if (sysInfoOld != null)
			{
				MessageNet.SysMessageInfoList.Remove(sysInfoOld);
			}
			MessageNet.SysMessageInfoList.Add(sysInfoData);
		}
	}
	
	/// <summary>
	/// Linear search that returns the first letter with a matching id, or null.
	/// </summary>
	private SystemInfoData GetSystemInfoDataWithID(int id)
	{
		foreach (SystemInfoData info in MessageNet.SysMessageInfoList)
		{
			if (info.id == id)
			{
				return info;
			}
		}
		return null;
	}
	
	// 显示顺序：可领取; 无奖励; 已领取
	private void SetDataList()
	{
		AddDataWithType( SystemInfoType.GetRewardNotDone, dataList );
		AddDataWithType( SystemInfoType.NoReward, dataList );
		AddDataWithType( SystemInfoType.GetRewardDone, dataList );
	}
	
	/// <summary>
	/// Appends one type's letters to targetList in descending time order. A letter whose type is
	/// none of the three passed by SetDataList is never shown.
	/// </summary>
	private void AddDataWithType(SystemInfoType type, ArrayList targetList)
	{
		List<SystemInfoData> dataListTemp = new List<SystemInfoData>();
		foreach ( SystemInfoData info in MessageNet.SysMessageInfoList )
		{
			if ( info.type == type )
			{	
				dataListTemp.Add(info);
			}
		}
		dataListTemp.Sort();
		targetList.AddRange(dataListTemp);
		dataListTemp.Clear();
	}
		
	void OnClickBtn_TakeAll()
	{
		// The claim-all request is sent only when at least one letter is still GetRewardNotDone.
		if (CheckAllMsg())
		{
			MessageNet.cs_check_all_system_message(CheckAllSystemMsgSuccess);
		}
	}
	
	private bool CheckAllMsg()
	{
		bool ret = false;
		foreach (SystemInfoData info in MessageNet.SysMessageInfoList)
		{
			if (info.type == SystemInfoType.GetRewardNotDone)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}
	
	private void CheckAllSystemMsgSuccess()
	{
		FloatMessage.Instance.PlayFloatMessage(Localization.instance.Get("GetSuccessFully"), this.transform.root);
		// Goes through the static self, which is the last populator whose Start ran.
		self.Init();
	}
}

public class SystemInfoData : IComparable<SystemInfoData>
{
	private int _id;
	private int _icon;
	private string _title;
	private string _text;
	private float _time;
	private int _reward;
	public SystemInfoType type;
	/// <summary>
	/// Time is read as an int and stored as a float. type is not set here, so it keeps the enum's
	/// zero value until it is assigned elsewhere.
	/// </summary>
	public SystemInfoData(MiniJSON2.JSON js)
	{
		_id = js.ToInt("Id");
		_icon = js.ToInt("Icon");
		_title = js.ToString("Title");
		_text = js.ToString("Text");
		_time = js.ToInt("Time");
		_reward = js.ToInt("Reward");
	}
	
	/// <summary>
	/// reward stays 0, and type keeps its zero value.
	/// </summary>
	public SystemInfoData(int id, int icon, string title, string text, float time)
	{
		_id = id;
		_icon = icon;
		_title = title;
		_text = text;
		_time = time;
	}
	
	public int id
	{
		get
		{
			return _id;
		}
	}

	public int icon
	{
		get
		{
			return _icon;
		}
	}	
	
	public string title
	{
		get
		{
			return _title;
		}
	}
	
	public string text
	{
		get
		{
			return _text;
		}
	}	

	public float time
	{
		get
		{
			return _time;
		}
	}	

	public int reward
	{
		get
		{
			return _reward;
		}
	}	
	
	/// <summary>
	/// Larger time sorts first: times 5 and 9 order as 9, 5.
	/// </summary>
	public int CompareTo(SystemInfoData sysInfo) 
	{
		return sysInfo.time.CompareTo(time);
	}
}
