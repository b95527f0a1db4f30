/*
 * A Hero8 variant whose effects come from the Hero8_2 run and skill1 bundles. Init locates the
 * bones, waits for the shared initialisation and downloads, then creates the effects as children
 * of the hero. Update places them every frame according to state: movement uses the move layout,
 * the idle state the idle layout, and the attack state repositions only the foot effect. Each
 * layout sets world positions from the hero position plus bone world coordinates plus an offset,
 * changing with isMirroring.
 */
using UnityEngine;
using System.Collections;

public class Hero8_3 : Hero8 {
	protected override IEnumerator Init(){
		// Bones are found before yielding to the base Init so they are ready when the effects are
		// created.
		boneRightHand = skeletonAnimation.skeleton.FindBone("R_hand");
		boneLeftHand = skeletonAnimation.skeleton.FindBone("L_hand");
		boneRightFoot = skeletonAnimation.skeleton.FindBone("R_foot");
		yield return StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_run_fire1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_run_fire2"));
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill1_hit"));
		
		// The hands get no initial local position; they are placed only by the Update layouts.
		left = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_run_fire2") as GameObject;
		left.name = "left";
		trLeftHand = left.transform;
		trLeftHand.parent = _transform;
		
		right = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_run_fire2") as GameObject;
		right.name = "right";
		trRightHand = right.transform;
		trRightHand.parent = _transform;

		down = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_run_fire1") as GameObject;
		down.name = "down";
		trFoot = down.transform;
		trFoot.parent = _transform;
		trFoot.localPosition = new Vector3(-0.028f,0,0.01f);
		
		strSkill1 = "Effects/FX_Hero8_2_skill1";
		strSkill1_hit = "Effects/FX_Hero8_2_skill1_hit";
		
		strSkill2 = "Effects/FX_Hero8_2_skill2";
	}
	
	protected override void Update ()
	{
		base.Update ();
		// Movement is checked before the state, so a moving hero always gets the move layout.
		if(IsMoving()){
			UpdateFirePosition_Move();
		}else if(stateMachine.CurrentState() == HeroIdleState.Instance){
			UpdateFirePosition_Idle();
		}else if(stateMachine.CurrentState() == AttackMonsterState.Instance){
			if(isMirroring){
				trFoot.rotation = Quaternion.Euler(0,180,0);
				trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.02f, -0.14f, 0.09f);
			}else{
				trFoot.rotation = Quaternion.identity;
				trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.02f, -0.14f, 0.00f);
			}
		}
	}
	
	public override void DragMoveState_Update ()
	{
		// Only the base update runs here; effect placement is done in Update.
		base.DragMoveState_Update ();
	}
	
	public override void HeroIdleState_Update ()
	{
		base.HeroIdleState_Update ();
	}
	
	void UpdateFirePosition_Idle(){
		// Returns early while either hand effect has not been created yet.
		if(trRightHand == null || trLeftHand == null){
			return;
		}
		// Mirroring swaps which hand effect is turned 180 degrees about Y and also turns the foot.
		// The x offsets flip sign, so the right hand goes from 0.12 to -0.12 and the foot from
		// 0.02 to -0.02.
		if(isMirroring){
			trRightHand.rotation = Quaternion.Euler(0,0,0);
			trLeftHand.rotation = Quaternion.Euler(0,180,0);
			trFoot.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(0.12f, -0.2f,  0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.12f, -0.2f, 0.01f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.02f, -0.14f, 0.09f);
		}else{
			trRightHand.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.rotation = Quaternion.Euler(0,0,0);
			trFoot.rotation = Quaternion.identity;
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.12f, -0.22f, 0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(0.12f, -0.2f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.02f, -0.14f, 0.00f);
		}
	}
	
	void UpdateFirePosition_Move(){
		// While moving, all three effects turn 180 degrees about Y when mirrored and stay upright
		// otherwise. The effects must already exist, since their transforms are used directly.
		if(isMirroring){
			trRightHand.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.rotation = Quaternion.Euler(0,180,0);
			trFoot.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(0.08f, -0.2f, 0.09f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(0.12f, -0.2f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(-0.02f, -0.14f, 0.09f);
		}else{
			trRightHand.rotation = Quaternion.identity;
			trLeftHand.rotation = Quaternion.identity;
			trFoot.rotation = Quaternion.identity;
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.12f, -0.2f, 0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.12f, -0.2f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.02f, -0.14f, 0.00f);
		}
	}
}
