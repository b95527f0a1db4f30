/*
 * Holds shop and lucky-draw state in static fields and sends the matching server requests. Each
 * request queues a Task, and its _CallBack parses the reply. The callback updates Data,
 * shopStatus, getObj, shopObjArr or refreshSecond, then refreshes GetPlane or the base info
 * panels. While a draw or list update is pending, touch is blocked under a named key.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Read-only id/count pair taken from reward arrays.
/// </summary>
public class ShopObj
{
	private int _id;
	private int _num;

	public ShopObj(int _id, int _num)
	{
		this._id = _id;
		this._num = _num;
	}
	
	public int id
	{
		get { return this._id; }
	}
	public int num
	{
		get { return this._num; }
	}
}

public class ShopNet 
{
	public static ShopStatus shopStatus;
	public static ShopObj[] shopObjArr;
	public static ShopObj getObj;
	public static int refreshSecond;
	
	/// <summary>
	/// Kept between EndPay and its reply. Only one callback is held, so a second EndPay replaces
	/// the first.
	/// </summary>
	private static System.Action endPayCallBack;
	
	public static void EndPay(System.Action _endPayCallBack = null)
	{
		endPayCallBack = _endPayCallBack;
		
		Debug.Log("EndPay");
		
		Hashtable ht = new Hashtable();
		
		Task task = new Task(2, 19, ht, "v1/game_info/end_pay&");
		NetworkRoutine.AddOneTask(task);
	}
	public static void EndPay_CallBack(string ret)
	{
		
		Debug.Log("EndPay_CallBack:" + ret);
		
		// Parsed directly, without a Result check, so Crystal and Sysmsg are read from any reply.
		MiniJSON2.JSON info = new MiniJSON2.JSON();
		info.serialized = ret;
		
		Data.gem = info.ToInt("Crystal");
		Data.SysMsgNum = info.ToInt("Sysmsg");
		RolePlane.UpdateBaseInfo();
		
		ActiveNet.ResolveActiveInfo(info);
		
		MainPlaneManager.UpdateBaseInfo();
		
		// The callback runs at most once and the field is always cleared, even when no callback
		// was given.
		if(endPayCallBack != null)
			endPayCallBack();
			
			endPayCallBack = null;
	}
	public static void LuckDraw()
	{
		PlaneManager.SetTouch("LuckDraw",false);
		
		Task task = new Task(2, 9, null, "v1/game_info/do_lucky_draw&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void LuckDraw_CallBack(string ret)
	{
		Debug.Log("LuckDraw_CallBack");
		
		MiniJSON2.JSON info = StaticFunctions.GetJsonInfo(ret);
			
		ResultInfo result = (ResultInfo)info.ToInt("Result");
			
		if(BoxPlane.HasErrorPlane(result))
			return;
	
		switch(result)
		{
			case ResultInfo.Success:
			{
				shopStatus = ShopStatus.NIL;
				
				if(info.fields.ContainsKey("Crystal"))
					Data.gem = info.ToInt("Crystal");
					
				if(info.fields.ContainsKey("Gold"))
					Data.gold = info.ToInt("Gold");
					
				// State is read unconditionally, overwriting the NIL set above.
				shopStatus = (ShopStatus)info.ToInt("State");
					
				if(info.fields.ContainsKey("Reward"))
				{
					int[] mechs = info.ToArray<int>("Reward");
					if(mechs != null && mechs.Length > 1)
					{
						// Only the first id/count pair is kept as the drawn object.
						getObj = new ShopObj(mechs[0], mechs[1]);
					}
					
					MechNet.SetObjArrWithNum(mechs);
					
				}
				else
				{
					// Without Reward, the state value is stored as the id with a count of 0.
					getObj = new ShopObj((int)shopStatus, 0);
				}
				
				if(info.fields.ContainsKey("MsgCnt"))
				{
					MissionNet.RefreshActivityMission(info.ToInt("MsgCnt"));
				}

				GetPlane.StartLuckDraw();
			}
				break;

			default:
				// Only a non-success result re-enables touch here; on success, touch stays blocked
				// in this method.
				PlaneManager.SetTouch("LuckDraw",true);
				break;
		}
		
	}
	
	public static void UpdateLuckDrawList(int type)
	{
		PlaneManager.SetTouch("UpdateLuck",false);
		
		Hashtable ht = new Hashtable();
		ht.Add("Type", type);
		
		Task task = new Task(2, 10, ht, "v1/game_info/update_lucky_draw&");
		NetworkRoutine.AddOneTask(task);
	}
	
	public static void UpdateLuckDrawList_CallBack(string ret)
	{
		Debug.Log("UpdateLuckDrawList_CallBack");
		
		MiniJSON2.JSON info = StaticFunctions.GetJsonInfo(ret);
			
		ResultInfo result = (ResultInfo)info.ToInt("Result");
			
		if(BoxPlane.HasErrorPlane(result))
			return;
	
		switch(result)
		{
			case ResultInfo.Success:
			{
				if(info.fields.ContainsKey("Crystal"))
					Data.gem = info.ToInt("Crystal");
					
				if(info.fields.ContainsKey("Reward"))
				{
					int[] arr = info.ToArray<int>("Reward");
					
					// The array is sized from the reply, and is sized again whenever a later reply
					// carries a different number of pairs.
					if(shopObjArr == null || shopObjArr.Length != arr.Length / 2)
						shopObjArr = new ShopObj[arr.Length / 2];
						
					for(int i = 0; i < shopObjArr.Length; i++)
					{
						// Pairs map by index, so arr {5,1,7,2} gives (5,1) and (7,2); an odd
						// trailing element is ignored.
						int idx = i * 2;
						shopObjArr[i] = new ShopObj(arr[idx],arr[idx+1]);
					}
				}
				if(info.fields.ContainsKey("Time"))
				{
					refreshSecond = info.ToInt("Time");
				}
				
				if(info.fields.ContainsKey("MsgCnt"))
				{
					MissionNet.RefreshActivityMission(info.ToInt("MsgCnt"));
				}
				
				
				shopStatus = (ShopStatus)info.ToInt("State");
				
				GetPlane.UpdateCurrentPlane(GetPlane.PlaneKind.SHOP_PLANE);
			}
				break;

			default:
				break;
		}
		// Re-enabled after a success or any other result that gets past the error check.
		PlaneManager.SetTouch("UpdateLuck",true);
	}
}
