/*
 * A Hero8 variant that builds its fire effects from the Hero8_1 run bundles and uses the Hero8_1
 * skill1 effects. Init finds the hand and foot bones, waits for the shared initialisation,
 * downloads its bundles, then instantiates the effects and parents them to the hero. While the
 * hero is dragged or idle, the matching state update repositions the effects every frame from the
 * bones. Offsets and rotations are chosen by isMirroring.
 */
using UnityEngine;
using System.Collections;

public class Hero8_1 : Hero8 {
	protected override IEnumerator Init(){
		// Bones are looked up before yielding to the base Init, so they are set before any effect
		// object exists.
		boneRightHand = skeletonAnimation.skeleton.FindBone("R_hand");
		boneLeftHand = skeletonAnimation.skeleton.FindBone("L_hand");
		boneRightFoot = skeletonAnimation.skeleton.FindBone("R_foot");
		yield return StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_1_run_fire1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_1_run_fire2"));
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_1_skill1"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_1_skill1_hit"));
		
		// Both hand effects come from the same bundle. Their starting local positions are replaced
		// whenever a drag or idle update places them.
		left = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_1_run_fire2") as GameObject;
		trLeftHand = left.transform;
		trLeftHand.parent = _transform;
		left.transform.localPosition = new Vector3(0.03f,0.02f,0.01f);
		left.name = "left";
		
		right = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_1_run_fire2") as GameObject;
		trRightHand = right.transform;
		trRightHand.parent = _transform;
		right.transform.localPosition = new Vector3(-0.31f,0.035f,0.01f);
		right.name = "right";

		down = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_1_run_fire1") as GameObject;
		down.transform.parent = _transform;
		trFoot = down.transform;
		trFoot.parent = _transform;
		trFoot.localPosition = new Vector3(-0.03f,-0.09f,0.01f);
		down.name = "down";
		
		strSkill1 = "Effects/FX_Hero8_1_skill1";
		strSkill1_hit = "Effects/FX_Hero8_1_skill1_hit";
		
		// Skill2 reuses the bundle that Hero8.Init already downloads.
		strSkill2 = "Effects/FX_Hero8_2_skill2";
	}
	
	public override void DragMoveState_Update ()
	{
		base.DragMoveState_Update ();
		// While dragged, the effects are placed each frame after the base state update has run.
		UpdateFirePosition_Move();
	}
	
	public override void HeroIdleState_Update ()
	{
		base.HeroIdleState_Update ();
		UpdateFirePosition_Idle();
	}
	
	/// <summary>
	/// Returns early while either hand effect has not been created yet.
	/// </summary>
	void UpdateFirePosition_Idle(){
		if(trRightHand == null || trLeftHand == null){
			return;
		}
		// Each effect is placed at the hero position plus its bone's worldX/worldY plus a fixed
		// offset. Mirroring swaps which hand is tilted -35 degrees about Z and turns the foot
		// effect 180 degrees about Y.
		if(isMirroring){
			trRightHand.rotation = Quaternion.identity;
			trLeftHand.rotation = Quaternion.Euler(0, 0, -35);
			trFoot.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.24f, -0.1f, 0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.12f, -0.2f,0.01f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0, -0.15f, 0.09f);
		}else{
			trRightHand.rotation = Quaternion.Euler(0, 0, -35);
			trLeftHand.rotation = Quaternion.identity;
			trFoot.rotation = Quaternion.identity;
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.12f, -0.22f, 0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.24f, -0.08f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.01f, -0.15f, 0.00f);
		}
	}
	
	void UpdateFirePosition_Move(){
		// While moving, both hands tilt -35 degrees only when mirrored and stay upright otherwise.
		// All three effects must already exist, since their transforms are used directly.
		if(isMirroring){
			trRightHand.rotation = Quaternion.Euler(0, 0, -35);
			trLeftHand.rotation = Quaternion.Euler(0, 0, -35);
			trFoot.rotation = Quaternion.Euler(0,180,0);
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.24f, -0.08f, 0.09f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.24f, -0.08f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0, -0.15f, 0.09f);
		}else{
			trRightHand.rotation = Quaternion.identity;
			trLeftHand.rotation = Quaternion.identity;
			trFoot.rotation = Quaternion.identity;
			trLeftHand.position = _transform.position + new Vector3(boneLeftHand.worldX, boneLeftHand.worldY, 0) + new Vector3(-0.12f, -0.2f, 0.01f);
			trRightHand.position = _transform.position + new Vector3(boneRightHand.worldX, boneRightHand.worldY, 0) + new Vector3(-0.12f, -0.2f, 0.09f);
			trFoot.position = _transform.position + new Vector3(boneRightFoot.worldX, boneRightFoot.worldY, 0) + new Vector3(0.01f, -0.15f, 0.00f);
		}
	}
}
