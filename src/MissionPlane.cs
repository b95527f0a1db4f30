/*
 * Runs the mission screen with three tabs. It reads all missions from MissionNet.missionInfoDic,
 * counts the claimable ones per tab for the badges, and builds a sorted list for the chosen tab.
 * The list goes to slidePlane, which calls ShowNewSliderObj to fill each MissionBox it creates and
 * calls GetMissionReward when a btn_GetReward is clicked. Start and the tab clicks in Update both
 * go through ShowMissionInfo, which keeps curMissionType and currentMissionArr in step with the
 * shown rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionPlane : PlaneManager 
{
	// 当前显示任务类型列表
	Mission[] currentMissionArr;
	// 可获取奖励的任务数量
	int dailyNum;
	int mainNum;
	int achievementNum;
	// 每日任务
	public PackedSprite dailyRedPointPs;
	// 主线任务
	public PackedSprite mainRedPointPs;
	// 成就任务
	public PackedSprite achievementPs;
	public TextMesh dailyTm;
	public TextMesh mainTm;
	public TextMesh achievementTm;
	public AudioClip exchangeClip;
	/// <summary>
	/// Holds the box whose reward button was clicked last. Being static, it is shared by all
	/// instances.
	/// </summary>
	public static MissionBox missionBox;
	public static MissionPlane self;
	
	public MissionType curMissionType;
		
	public PackedSprite[] missionBtnBgArr;
	
	public SlidePlane slidePlane;

	private static Dictionary<string,int> qs;
		
	protected override void Start()
	{
		base.Start();
		// Only the first instance to start becomes self; later ones leave it unchanged.
		if ( self == null )
		{
			self = this;
		}
		InitMissionPlane( MissionType.DailyMission );
	}

	protected override void Update()
	{
		base.Update();
						
		// Tab switches react only to a release that was not part of a drag, either on this plane
		// or on the mission list.
		if(	Input.GetButtonUp( "Fire1" ) == true && hasDrag == false 
		   && slidePlane.HasDragNow() == false )
		{
			switch ( hit.transform.name )
			{				
				case "btn_DailyMission":
					PlayAudio( clickAudioClip );
					ShowMissionInfo( MissionType.DailyMission );
					break;
				case "btn_MainMission":
					PlayAudio( clickAudioClip );
					ShowMissionInfo( MissionType.MainMission );
					break;
				case "btn_AchievementMission":
					PlayAudio( clickAudioClip );
					ShowMissionInfo( MissionType.Achievement );
					break;
				default:
					break;
					
			}
		}
	}
	
	// init mission plane
	private void 
	InitMissionPlane( MissionType type ) 
	{
		InitMissionUnGetRewardNum();
		ShowMissionInfo( type );
	}
	
	public void 
	InitMissionUnGetRewardNum()
	{
		dailyNum = 0;
		mainNum = 0;
		achievementNum = 0;
		
		foreach ( KeyValuePair<int , Mission> missionPair in MissionNet.missionInfoDic )
		{
			// Counts only missions whose reward is ready and that MissionNet does not mark as
			// special, matching the claimable entries GetMissionList can show.
			if ( missionPair.Value.type == MissionDoneType.GetRewardNotDone 
				&& MissionNet.IsSpecialMission( missionPair.Value ) == false)
			{
				switch ( missionPair.Value.missionType )
				{
				case MissionType.DailyMission:
					dailyNum ++;
					break;
				case MissionType.MainMission:
					mainNum ++;
					break;
				case MissionType.Achievement:
					achievementNum ++;
					break;
				}
			}
		}
					
		// set mission 
		SetMissionNum( dailyTm , dailyRedPointPs , dailyNum );
		SetMissionNum( mainTm , mainRedPointPs , mainNum );
		SetMissionNum( achievementTm , achievementPs , achievementNum );
	}
	
	// set mission num, show or hide mission sign
	private void
	SetMissionNum( TextMesh tm , PackedSprite ps , int num )
	{
		if ( num > 0 )
		{
			tm.text = num.ToString();
			ps.gameObject.SetActive( true );
		}
		else
		{
			tm.text = string.Empty;
			ps.gameObject.SetActive( false );
		}
	}
	
	public void 
	ShowMissionInfo( MissionType type )
	{
		curMissionType = type;
		int btnBgState;
		float zLoc;
		// Index i is cast to MissionType, so missionBtnBgArr must be ordered by the enum's values.
		// The selected tab plays animation 1 and moves to z -0.3, in front of the others at -0.01.
		for ( int i = 0; i < 3; i ++ )
		{
			btnBgState = ( int )( type == ( MissionType )i ? 1 : 0 );
			zLoc = (type == (MissionType)i)?-0.3f:-0.01f;
			missionBtnBgArr[i].PlayAnim( btnBgState );
			missionBtnBgArr[i].transform.localPosition = new Vector3( 
				missionBtnBgArr[i].transform.localPosition.x , 
				missionBtnBgArr[i].transform.localPosition.y , 
				zLoc );
		}
		
		List<Mission> missionList = GetMissionList( type );
		// Runs on the sorted list before InitScrollPlane, so whatever it records is in place when
		// the rows are filled.
		MissionNet.InitProgressRate( MissionNet.paramsArr, missionList );

		// init plane
		InitScrollPlane( missionList );
		
	}
	
	private void 
	ChangeBoxColSize( BoxCollider boxCol )
	{
		float planeLocateOffset = PlaneLocateManager.planeLocateOffsetY * 2;
		boxCol.size += new Vector3( 0 , planeLocateOffset , 0);
	}
	
	// initial scroll plane
	private void 
	InitScrollPlane( List<Mission> missionList )
	{
		// Kept as a field because ShowNewSliderObj indexes it with the row index that slidePlane
		// passes in.
		currentMissionArr = missionList.ToArray();
		
		slidePlane.instantiateNum = currentMissionArr.Length;
		slidePlane.maxShowNum = 6;
		slidePlane.yRate = -1.1f;
		if (PlaneLocateManager.planeLocateOffsetY != 0)
		{
			slidePlane.maxPointYOffset = -.3f;
		}
		
		// A new dictionary each time replaces any handlers left from the previous tab.
		slidePlane.slideActionDic = new Dictionary<string, System.Action<GameObject>>();

		slidePlane.slideActionDic.Add( "btn_GetReward" , GetMissionReward );
		
		slidePlane.showSlideObj = ShowNewSliderObj;
		
		slidePlane.InitSlidePlane();
	}
	
	private void
	ShowNewSliderObj( GameObject newObj , int index )
	{
		MissionBox curBox = newObj.GetComponent<MissionBox>();
		curBox.Init( currentMissionArr[index] ); 
	}
	
	// get mission reward
	private void
	GetMissionReward( GameObject obj )
	{
		PlayAudio( clickAudioClip );
		// The clicked object is the button; its parent carries the MissionBox holding the mission
		// to claim.
		missionBox = obj.transform.parent.GetComponent<MissionBox>();
		
		Mission curMission = missionBox.missionSave;
		
		MissionNet.GetTaskReward( curMission.id, PlaySound );
	}
	
	protected void
	PlaySound()
	{
		this.PlayAudio( exchangeClip );
	}

	
	// get mission list
	private List<Mission>
	GetMissionList( MissionType type )
	{
		List<Mission> missionList = new List<Mission>();
		foreach ( KeyValuePair<int , Mission> missionPair in MissionNet.missionInfoDic )
		{
			if ( missionPair.Value.missionType == type 
				&& MissionNet.IsSpecialMission( missionPair.Value) == false )
			{
				missionList.Add( missionPair.Value );
			}
		}
		
		return SortList( missionList , type );
	}
		
	/// <summary>
	/// Orders claimable missions first, then the pending missions chosen for the type, then
	/// missions already claimed.
	/// </summary>
	private List<Mission>
	SortList( List<Mission> missionList , MissionType type)
	{
		List<Mission> returnList = new List<Mission>();
		
		// insert finished, can get reward missions
		foreach( Mission mission in missionList )
		{
			if ( mission.type == MissionDoneType.GetRewardNotDone )
			{
				returnList.Add( mission );
			}
		}
		List<Mission> tempList = new List<Mission>();
		int[] rankArr;
		
		switch( type )
		{
		case MissionType.MainMission:
			rankArr = new int[]{ 260,40,50,190,160,220,90,70 };
			
			for ( int i = 0; i < 8 ; i++ )
			{
				int rankNum = rankArr[i];
				
				foreach ( Mission mission in missionList )
				{
					// Missions are grouped by id / 100. For example, id 4003 gives 40 and falls in
					// the second group; the groups are visited in rankArr order.
					if ( mission.id/100 == rankNum )
					{
						tempList.Add( mission );
					}
				}
				
				// Only the first unsatisfied mission of each group is listed. If ids 4001 and 4002
				// are both pending, only the one the dictionary yields first is shown.
				Mission mis = GetList( tempList );
				if (mis != null)
				{
					returnList.Add( mis );
				}
				tempList.Clear();
			}
			
			break;
		case MissionType.Achievement:
			rankArr = new int[]{ 10,110,170,210,100,60,150,80,20,30,180,200,140,120,130 , 240,250 };
			for ( int i = 0; i < 17 ; i++ )
			{
				int rankNum = rankArr[i];
				
				foreach ( Mission mission in missionList )
				{
					if ( mission.id/100 == rankNum )
					{
						tempList.Add( mission );
					}
				}
				
				Mission mis = GetList( tempList );
				
				if ( mis != null )
				{
					returnList.Add( mis );
				}
				tempList.Clear();
			}
			break;
		case MissionType.DailyMission:
			// Daily missions are not grouped; every unsatisfied one is listed in dictionary order.
			foreach( Mission mission in missionList )
			{
				if ( mission.type == MissionDoneType.NotSatisfied)
				{
					returnList.Add( mission );	
				}
			}
			break;
		}
		
		// over mission not sureGetReward
		foreach( Mission mission in missionList )
		{
			if ( mission.type == MissionDoneType.GetRewardDone )
			{
				returnList.Add( mission );
			}
		}
		
		return returnList;

	}
	
	/// <summary>
	/// Returns null when no mission in the group is still unsatisfied, and SortList then adds
	/// nothing for that group.
	/// </summary>
	private Mission 
	GetList( List<Mission> groupList )
	{
		Mission mis = null;
		foreach ( Mission mission in groupList )
		{				
			if ( mission.type == MissionDoneType.NotSatisfied )
			{
				mis = mission;
				break;
			}
		}
		return mis;
	}
}
