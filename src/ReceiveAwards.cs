/*
 * Drives a reward popup that runs in one of two modes, picked at Start by which parent panel
 * singleton exists: a gift-code entry form when SettingPlane.self is set, otherwise a world-rank
 * reward view when RankPlane.self is set. Button taps go through ReceiveAwardNet, which queues a
 * server task. Its matching _CallBack reads the JSON Result, updates Data and calls back into the
 * open popup through the static ReceiveAwards.self. ShowPlane lays out the reward rows by moving
 * transforms relative to where they are now. It shrinks the frame sprites by the height of each
 * row that is left empty. For a gift code the order is CheckGift, then InitGiftRewardPlane, then
 * ShowPlane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 领取礼包:礼品码|排行奖励
/// </summary>
public class ReceiveAwards : MonoBehaviour 
{
	public UIButton btnGetReward;
	public UIButton btnConfirm;
	public UIButton btnClose;
	public UITextField textField;
	public GameObject rewardPlane;
	public GameObject enterCodePlane;
	
	public NumControlText goldNt;
	public NumControlText crystalNt;
	public NumControlText energyNt;
	
	public PackedSprite energyItemPs;
	public PackedSprite frameInPs;
	public PackedSprite frameOutPs;
	public PackedSprite crystalPs;
	public PackedSprite btnWordPs;
	
	public TextMesh energyItemTm;
	public TextMesh titleTm;
	public TextMesh titleRewardTm;//奖励标题
	
	public PackedSprite[] mechObjPsArr;
	public TextMesh[] mechObjTmArr;
	public Transform mechObjParentTra;
	
	public string[] titleStrArr;
	
	/// <summary>
	/// Set in Start; the network callbacks reach the open popup only through this field, so the
	/// popup must have started before a reply arrives.
	/// </summary>
	public static  ReceiveAwards self;

	private void Start()
	{
		self = this;
		InitPlane();
	}
		
	/// <summary>
	/// 窗口初始化
	/// </summary>
	private void InitPlane()
	{
		// SettingPlane is checked first, so when both panels exist the popup opens as the
		// gift-code form. When neither exists, no button delegates are attached.
		if(SettingPlane.self != null)	
		{
			btnGetReward.AddInputDelegate(GetRewardDel);
			btnConfirm.AddInputDelegate(BtnConfirmDel);
			// Close and confirm share one handler, which destroys the popup on tap.
			btnClose.AddInputDelegate(BtnConfirmDel);
			
			InitEnterGiftCodePlane();
			
		}
		else if(RankPlane.self != null)
		{
			btnConfirm.AddInputDelegate(BtnKnowDel);
			
			InitRankRewardPlane();
		}
	}
	
	/// <summary>
	/// 选择框动画播放完关闭事件
	/// </summary>
	public void AnimationEventAction()
	{
		// Handed to OpenTipPLane as its callback after a rank reward is claimed, so the popup is
		// destroyed through the tip.
		if(self!=null) 
			Destroy(gameObject);
	}
	
	/// <summary>
	/// 初始化填写礼品码界面
	/// </summary>
	private void InitEnterGiftCodePlane()
	{
		btnClose.gameObject.SetActive(true);
		titleTm.transform.parent.gameObject.SetActive(true);
		
		enterCodePlane.SetActive(true);
		
		// Frame heights for the code-entry form; InitGiftRewardPlane later sets the taller reward
		// sizes.
		frameInPs.SetSize(frameInPs.width, 3.41f);
		frameOutPs.SetSize(frameOutPs.width, 3.47f);
	
	}
	
	/// <summary>
	/// 初始化排行奖励界面
	/// </summary>
	private void InitRankRewardPlane()
	{
		titleRewardTm.transform.parent.gameObject.SetActive(true);
		
		rewardPlane.SetActive(true);
		
		btnWordPs.PlayAnim(1);
		
		// Looks up the reward bracket for the player's stored world rank. When no bracket is
		// found, the reward plane stays shown without a title or reward rows.
		RankRewardItem item = ChallengeRankReward.GetRankRewardItem(Data.WorldRank);
		
		if(item != null)
		{
			string title = GlobalTextInfo.GetGlobalText(20038, Data.WorldRank);
			
			// Joins the two bounds of item.Range, each formatted by global text 20037, as
			// (lower-upper). The title is then coloured yellow and this range beige through
			// rich-text colour tags.
			string rangeTitle = "(" + GlobalTextInfo.GetGlobalText(20037, item.Range[0]) + "-" + GlobalTextInfo.GetGlobalText(20037, item.Range[1]) + ")";
			titleRewardTm.text = "<color=#FFF100FF>" + title + "</color>" + '\n' + "<color=#D2C290FF>" + rangeTitle + "</color>" ;
			
			ShowPlane(item,true);
			
		}
		
	}
	
	/// <summary>
	/// 初始化礼包码界面
	/// </summary>
	public void InitGiftRewardPlane()
	{
		// Called from CheckGift_CallBack on success, before ShowPlane. It swaps the form for the
		// reward plane and sets the frames to 4.08/4.14 so that ShowPlane shrinks them from there.
		btnClose.gameObject.SetActive(false);
		
		titleTm.text = titleStrArr[1];
		
		btnWordPs.PlayAnim(0);
		
		rewardPlane.SetActive(true);
		enterCodePlane.SetActive(false);
		
		frameInPs.SetSize(frameInPs.width, 4.08f);
		frameOutPs.SetSize(frameOutPs.width, 4.14f);
		
	}
	
	private void BtnKnowDel(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)	
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)	
		{
			// Claims the rank reward; the reply is handled in
			// ReceiveAwardNet.GetRankReward_CallBack.
			ReceiveAwardNet.GetRankReward();
		}	
	}
	
	/// <summary>
	/// 领取按钮事件
	/// </summary>
	private void GetRewardDel(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)	
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)	
		{
			string strCode = textField.Text;
			
			// Codes must be exactly eight characters; any other length shows tip 14 and sends
			// nothing.
			if(strCode.Length != 8)
			{
				RolePlane.self.OpenTipPLane(14);
				return;
			}
			
			ReceiveAwardNet.CheckGift(strCode);
		}
	}
	/// <summary>
	/// 确认事件
	/// </summary>
	private void BtnConfirmDel(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)	
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("menuHit"));
			
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)	
		{
			Destroy(gameObject);
		}
	}
	
	private void UITextFieldFocusDel(UITextField textField)
	{
		textField.Text = string.Empty;
	}
	
	
	/// <summary>
	/// goldOffsetX moves the crystal row left when there is no gold. goldOffsetY adds up the height
	/// of each missing row, so that later rows and the confirm button move up by it and the frames
	/// shrink by it. Example: gold only gives 0 + 0.42 (no energy) + 1.42 (no props) = 1.84.
	/// Positions change with +=, so each call shifts the current layout again.
	/// </summary>
	public void ShowPlane(RankRewardItem item, bool isWorldRank)
	{
		float goldOffsetX = 0f;
		float goldOffsetY = 0f;
		
		if(item.Gold != 0)
		{
			goldNt.transform.parent.gameObject.SetActive(true);
			goldNt.SetNum(item.Gold);
			SetLayer(goldNt.transform , "TapEffect");
		}
		else
		{
			// With no gold, the crystal takes the gold slot, 2.43 to the left.
			goldOffsetX = -2.43f;
			goldOffsetY = 0f;
		}
		
		//--------------------------------------------------
		if(item.Crystal != 0)
		{
			crystalNt.transform.parent.gameObject.SetActive(true);
			crystalNt.transform.parent.localPosition += new Vector3(goldOffsetX,0f,0f);
			if(goldOffsetX != 0)
			{
				// In the gold slot, the crystal number is left-aligned at a fixed offset instead
				// of nudging the icon.
				crystalNt.aligKind = NumControlText.AlignmentKind.Left;
				crystalNt.transform.localPosition = new Vector3(0.7f,0f,-0.01f);
				crystalNt.SetNum(item.Crystal);
			}
			else
			{
				crystalNt.SetNum(item.Crystal);
				// Shifts the crystal icon left by 0.1 for each unit of Length above one; for
				// example, Length 4 moves it by -0.3.
				if(crystalNt.Length >= 1)
					crystalPs.transform.localPosition += new Vector3((crystalNt.Length-1) * -0.1f,0f,0f);
			}
			
			SetLayer(crystalNt.transform , "TapEffect");
		}
		else if(goldOffsetX != 0)
		{
			// Neither gold nor crystal means the whole first row is empty, so the later rows move
			// up 0.42.
			goldOffsetY = 0.42f;
		}
		//-----------------------------------------------------
		
		int[] arrEnergy = GetEnergy(item);
		// Energy ids come back expanded, one element per unit, so an empty array means no energy
		// reward.
		if(arrEnergy != null && arrEnergy.Length != 0)
		{
			
			InitEnergyItem(arrEnergy);
			
			energyItemPs.transform.parent.localPosition += new Vector3(0f,goldOffsetY,0f);
		}
		else
		{
			goldOffsetY += 0.42f;
		}
		
		// Props keep their id/count pairs.
		int[] arrProps = GetProps(item.Mechs);
		if(arrProps != null && arrProps.Length != 0)
		{
			
			InitMechObj(arrProps);
			
			mechObjParentTra.parent.localPosition += new Vector3(0f,goldOffsetY,0f);
		}
		else
		{
			goldOffsetY += 1.42f;
		}
		// The button and both frames take the total; for example, 0.42 when only the first row is
		// empty and everything else is shown.
		btnConfirm.transform.localPosition += new Vector3(0f,goldOffsetY,0f);
		
		frameInPs.SetSize(frameInPs.width, frameInPs.height-goldOffsetY);
		frameOutPs.SetSize(frameOutPs.width, frameOutPs.height-goldOffsetY);
		
		// Gift-code rewards (isWorldRank false) get no rank title, so the plane moves up a further
		// 0.25 and the frames shrink by the same amount.
		if(!isWorldRank)
		{
			float offset = 0.25f;
			rewardPlane.transform.localPosition +=new Vector3(0f,offset,0f);
			frameInPs.SetSize(frameInPs.width, frameInPs.height-offset);
			frameOutPs.SetSize(frameOutPs.width, frameOutPs.height-offset);
		}
	}
	
	/// <summary>
	/// 子物体设置层级
	/// </summary>
	private void SetLayer(Transform traParent,string layerName)
	{
		// Only direct children are changed; deeper descendants keep their layer.
		foreach(Transform tra in traParent)
		{
			tra.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}
	
	/// <summary>
	/// 获取体力点数组
	/// </summary>
	private int[] GetEnergy(RankRewardItem item)
	{
		// item.Mechs is read as id/count pairs. Ids 3000–3007 are repeated count times, so
		// {3001,2,100,1} yields {3001,3001}.
		List<int> ret = new List<int>();
		
		if(item.Mechs != null && item.Mechs.Length > 0)
		{
			for(int i = 0; i < item.Mechs.Length; i += 2)
			{
				if(item.Mechs[i] >= 3000  &&  item.Mechs[i] <= 3007)
				{
					for(int j = 0; j < item.Mechs[i+1]; j++)
						ret.Add(item.Mechs[i]);
				}
			}
		}
		
		return ret.ToArray();
	}
	/// <summary>
	/// 获取除了体力点之外的奖励数组
	/// </summary>
	private int[] GetProps(int[] mechs)
	{
		List<int> ret = new List<int>();
		
		if(mechs != null && mechs.Length > 0)
		{
			for(int i = 0; i < mechs.Length; i += 2)
			{
				// Keeps pairs whose id is outside 3000–5999 as pairs, so {3001,2,100,1} yields
				// {100,1}. Ids 3008–5999 end up in neither this list nor the energy list.
				if(mechs[i] < 3000 || mechs[i] >= 6000)
				{
					ret.Add(mechs[i]);
					ret.Add(mechs[i+1]);
				}
			}
		}
		
		return ret.ToArray();
	}
	
	/// <summary>
	/// 初始化体力点
	/// </summary>
	private void InitEnergyItem(int[] energyItems)
	{
		// Only the first entry's sprite and name are shown, next to the total count; for example,
		// {3001,3001,3002} shows 3001 and X3.
		int energyNum = energyItems.Length;
		
		energyItemPs.transform.parent.gameObject.SetActive(true);
		energyItemPs.PlayAnim(energyItems[0].ToString());
		energyItemTm.text = GlobalTextInfo.GetGlobalText(energyItems[0]);
		energyNt.SetNum("X"+energyNum.ToString());
		
		SetLayer(energyNt.transform , "TapEffect");
	}
	
	/// <summary>
	/// 初始化除了体力和金币水晶的奖励，最多只会有6个
	/// </summary>
	private void InitMechObj(int[] mechArr)
	{
		mechObjParentTra.parent.gameObject.SetActive(true);
		
		int len = 0;
		
		// Capped at six elements, that is, three id/count pairs, one for each slot read from
		// mechObjPsArr and mechObjTmArr at i/2.
		if(mechArr.Length > 6)
			len = 6;
		else
			len = mechArr.Length;
		
		for(int i = 0; i < len; i+= 2)
		{
			InitObj(mechArr[i],mechArr[i+1],mechObjPsArr[i/2],mechObjTmArr[i/2]);
		}
		
		// Centres the row by element count: len 2 gives 2 × 0.525 = 1.05, len 4 gives 0.525, and
		// len 6 gives 0.
		mechObjParentTra.localPosition = new Vector3((3-len/2)*0.525f,0f,0f);
		
	}
	
	/// <summary>
	/// 初始个发奖物品
	/// </summary>
	private void InitObj(int mechId,int num,PackedSprite mechPs , TextMesh mechTm)
	{
		mechPs.gameObject.SetActive(true);
		
		int index = 0;
		// Ids from 6000 upward are used directly as the animation name; lower ids go through
		// ObjInfo.animIndex.
		if(mechId >= 6000)
			index = mechId;
		else
		{
			ObjInfo obj = new ObjInfo(mechId);
			index = obj.animIndex;
		}
		mechPs.PlayAnim(index.ToString());
		
		string strNum = string.Empty;
		
		// A count of one or less shows no number.
		if(num > 1)
			strNum = "x"+num.ToString();
		
		mechTm.text = strNum;
	}
	
}//end class


/// <summary>
/// 奖励信息接口
/// </summary>
public class ReceiveAwardNet
{
	/// <summary>
	/// 排名奖励
	/// </summary>
	public static void GetRankReward()
	{
		// Input stays blocked until GetRankReward_CallBack runs.
		PlaneManager.isCanTouch = false;
		
		Hashtable ht = new Hashtable();
		
		Task task = new Task(8, 4, ht, "v1/challenge/get_rank_reward&");
		NetworkRoutine.AddOneTask(task);
		
	}
	
	public static void GetRankReward_CallBack(string ret)
	{
		// Touch is restored before parsing, so an error reply also unblocks input.
		PlaneManager.isCanTouch = true;
		
		Debug.Log("GetRankReward_CallBack:" + ret);
		
		MiniJSON2.JSON info = StaticFunctions.GetJsonInfo(ret);
			
		ResultInfo result = (ResultInfo)info.ToInt("Result");
			
		if(BoxPlane.HasErrorPlane(result))
			return;
	
		switch(result)
		{
			case ResultInfo.Success:
				// The tip gets AnimationEventAction as its callback, which destroys the popup.
				RolePlane.self.OpenTipPLane(4, ReceiveAwards.self.AnimationEventAction);
				
				Data.gem = info.ToInt("Crystal");
				Data.gold = info.ToInt("Gold");
				// Clears the stored world rank once the reward is claimed.
				Data.WorldRank = 0;
			
				if(info.fields.ContainsKey("Props"))
				{
					// Props go to MechNet only when the reply carries that key.
					MechNet.GetObjArr(info.ToArray<int>("Props"),true,new List<ObjInfo>(), null, new List<EquipFrag>(), true, true);
				}
				
				RolePlane.UpdateBaseInfo();
				
				MissionNet.RefreshMissionInfoDic(info.ToArray<int>("Task"));
				break;
			
			default:
				
				break;
		}
	}//end func
	/// <summary>
	/// 检查礼品码
	/// </summary>
	public static void CheckGift(string code)
	{
		PlaneManager.isCanTouch = false;
		
		Hashtable ht = new Hashtable();
		ht.Add("Code",code);
		
		Task task = new Task(2, 50, ht, "v1/game_info/check_gift&");
		NetworkRoutine.AddOneTask(task);
		
	}
	
	public static void CheckGift_CallBack(string ret)
	{
		PlaneManager.isCanTouch = true;
		
		Debug.Log("CheckGift_CallBack:" + ret);
		
		MiniJSON2.JSON info = StaticFunctions.GetJsonInfo(ret);
			
		ResultInfo result = (ResultInfo)info.ToInt("Result");
			
		if(BoxPlane.HasErrorPlane(result))
			return;
	
		switch(result)
		{
			case ResultInfo.Success:
				{
					RolePlane.self.OpenTipPLane(4);
					
					// The reply fields become a RankRewardItem with isWorldRank false. The popup
					// then switches to reward mode and lays the rewards out.
					RankRewardItem item = new RankRewardItem(info , false);
					ReceiveAwards.self.InitGiftRewardPlane();
					ReceiveAwards.self.ShowPlane(item , false);
					
					RolePlane.UpdateBaseInfo();
					MissionNet.RefreshMissionInfoDic(info.ToArray<int>("Task"));
					
				}
				break;
			
			default:
				
				break;
		}
		
	}
	
	
}//end class
