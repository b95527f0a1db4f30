/*
 * Runs this hero's attacks: a single-target hit, an area strike beside the hero, and a jump slam
 * aimed from the right-foot bone. Attack chooses an ID; ID 4 jumps in place, and every other ID
 * probes and walks in through Common. attackOffset is switched to 0.4 for ID 3 and restored
 * otherwise. The actual damage comes from Event, keyed on the animation name playing when a Spine
 * event fires.
 */
using UnityEngine;
using System.Collections;
using Spine;
using PI;

public class Hero4_5 : Hero4
{
	Bone r_foot;
	/// <summary>
	/// The attackOffset value captured at the end of Init, used to undo the 0.4 override that ID 3
	/// sets.
	/// </summary>
	float tmpAttackOffset;
	
	protected override IEnumerator Init()
	{
		StartCoroutine( base.Init() );

		r_foot = skeletonAnimation.skeleton.FindBone( "R_foot" );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_5_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_5_skill3" ) );

		tmpAttackOffset = attackOffset;
		maxAttackDistanceSquared = 0.55f;
	}

	protected override void Attack()
	{
		skillID = GenerateAttackID( new float[] { 0, 0.4f, 0.8f, 0.9f, 1 } );
		// Setting the offset on every call keeps the ID 3 override from leaking into later
		// attacks.
		attackOffset = skillID == 3 ? 0.4f : tmpAttackOffset;
		if( skillID == 4 )
		{
			Skill3();
			return;
		}

		Common();
	}

	void Common()
	{
		attackRange = checkRange;
		firePoint = _transform.position;
		if( ProbeAndConfirm( true ) == false )
		{
			return;
		}

		MoveBeforeAttack();
	}

	void Skill1()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_skill1" ) );

		if( StaticFunctions.IsALive( victim ) )
		{
			CreateEffect( "Effects/Hit", victim.mo._transform.position, Vector3.zero, 0.5f );
			// Skipped when the victim is no longer alive, so no hit effect is spawned on a dead
			// target.
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}

	void Skill2()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_1_skill3" ), 1 );

		Vector3 tmpPos = Vector3.zero;
		if( isMirroring )
		{

			tmpPos = _transform.position + new Vector3( 0.6f, 0.0f, 1.28f );
			CreateEffect( "Effects/FX_Hero4_5_skill2", tmpPos, Vector3.zero, 2 );			
		}
		else
		{
			tmpPos = _transform.position + new Vector3( -0.6f, 0.0f, 1.28f );
			CreateEffect( "Effects/FX_Hero4_5_skill2", tmpPos, Vector3.zero, 2 );			
		}

		// Only the damage centre drops to z 0. The effect itself keeps the 1.28 depth.
		tmpPos.z = 0;
		DamageParameter dp = new DamageParameter();
		dp.isRangeDamage = true;
		dp.center = tmpPos;
		dp.range = 0.4f;
		dp.damageValue = skill1Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		StartCoroutine( RangeDamage( dp ) );
	}

	void Skill3()
	{
		attackRange = 0.6f;
		// Adding the bone's world offset to the hero position moves the probe to the foot.
		// attackRange 0.6 matches the damage radius of the later slam.
		firePoint = _transform.position + new Vector3( r_foot.worldX, r_foot.worldY, 0 );
		if( ProbeAndConfirm( true ) == false )
		{
			return;
		}
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_jump" ), 1 );
		stateMachine.ChangeState( AttackMonsterState.Instance );
	}

	void Skill3_Effect()
	{
		CreateEffect( "Effects/FX_Hero4_5_skill3", _transform.position + new Vector3( 0, 0, 1.52f ), Vector3.zero, 3 );
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_3_skill3" ), 1 );

		Global.instance.ShakeCamera( false );

		DamageParameter dp = new DamageParameter();
		// Damage is delayed 0.3 so it lines up after the effect and camera shake. It also applies
		// a slow with no wait, speedDownTime 3 and speedDownPer 0.5.
		dp.delay = 0.3f;
		dp.isRangeDamage = true;
		dp.center = _transform.position + new Vector3( r_foot.worldX, r_foot.worldY, 0 );
		dp.range = 0.6f;
		dp.damageValue = skill2Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isSpeedDown = true;
		dp.speedDownWaitTime = 0;
		dp.speedDownTime = 3;
		dp.speedDownPer = 0.5f;
		StartCoroutine( RangeDamage( dp ) );
	}

	public override void Event( Spine.AnimationState state, int trackIndex, Spine.Event e )
	{
		base.Event( state, trackIndex, e );

		switch( state.GetCurrent( trackIndex ).ToString() )
		{
			// The animation names run one ahead of the methods: skill1 and skill2 both run Skill1,
			// skill3 runs Skill2, and skill4 runs the slam.
			case "skill1":
			case "skill2":
				Skill1();
				break;
			case "skill3":
				Skill2();
				break;
			case "skill4":
				Skill3_Effect();
				break;
		}
	}
}
