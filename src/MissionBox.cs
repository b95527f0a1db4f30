/*
 * Shows one mission row in the scroll list. Init copies the mission's name, content, progress,
 * icon and reward onto the row, then sets the buttons and mask for its done state. Last, it stores
 * the mission in missionSave, where the reward click reads it.
 */
using UnityEngine;

public class MissionBox : MonoBehaviour 
{
	// 任务名称
	public TextMesh nameTm;
	// 任务内容
	public TextMesh contentTm;
	// 任务奖励
	public TextMesh rewardTm;
	// 任务进度
	public TextMesh progressTm;
	public Mission missionSave;
	public PackedSprite objMaskPs;
	public PackedSprite wordGetRewardPs;
	public UIButton btnGetReward;
	public GameObject btnInProgress;
	// 任务图片
	public GameObject missionPhoto;
	// store rewardIcon2D
	public Texture2D[] rewardIconArr;
	
	public void 
	Init( Mission mission )
	{
		if ( mission == null )
		{
			return;
		}
		nameTm.text = mission.name;
		progressTm.text = mission.progressRate + "/" + mission.progressAll;
		contentTm.text = mission.content;
		// iconType indexes rewardIconArr directly, so it must lie within the array.
		missionPhoto.renderer.material.mainTexture = rewardIconArr[mission.iconType];
		rewardTm.text = mission.reward;

		ShowMissionDoneType( mission.type );
		missionSave = mission;
	}
	
	public void 
	ShowMissionDoneType( MissionDoneType type )
	{
		// Init calls this before it updates missionSave. The switch is skipped when the previously
		// stored mission already had the same state.
		if ( missionSave == null || missionSave.type != type)
		{
			switch ( type )
			{
				case MissionDoneType.NotSatisfied:
					objMaskPs.Hide( true );
					btnGetReward.transform.gameObject.SetActive(false);
					btnInProgress.SetActive( true );
					break;
				case MissionDoneType.GetRewardNotDone:
					objMaskPs.Hide( true );
					btnInProgress.SetActive( false );
					btnGetReward.transform.gameObject.SetActive(true);
					btnGetReward.gameObject.GetComponent<BoxCollider>().enabled = true;
					wordGetRewardPs.PlayAnim(0);
					break;
				// A claimed mission keeps the reward button visible but turns its collider off, so
				// the button shows animation 1 and cannot be clicked again.
				case MissionDoneType.GetRewardDone:
					btnInProgress.SetActive( false );
					objMaskPs.Hide( false );
					btnGetReward.transform.gameObject.SetActive(true);
					btnGetReward.gameObject.GetComponent<BoxCollider>().enabled = false;
					wordGetRewardPs.PlayAnim(1);
					break;
			}
		}
	}
}
