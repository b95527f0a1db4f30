/*
 * Configures a Hero5-family melee hero. Init loads five effect bundles one after another, then
 * starts the inherited Skill3_Attack_Routine and sets the offset and squared reach. Attack picks
 * skill 1 or 2 by weight, and Common tunes the hit timing, probes from the hero's position and
 * walks up to the target. Damage is applied later, when Spine animation events reach Event, which
 * chooses a handler from the name of the current animation.
 */
using UnityEngine;
using System.Collections;
using Spine;
using PI;

public class Hero5_3 : Hero5
{
	protected override IEnumerator Init()
	{
		// Base Init is not awaited; the egg routine starts after the effect bundles load.
		StartCoroutine( base.Init() );

		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero5_1_skill2_1" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero5_2_skill3_1" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero5_2_skill3_egg" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero5_2_skill3_egg_boom" ) );

		// This starts only once every download has finished, so the egg and explosion bundles have
		// already been requested.
		StartCoroutine( Skill3_Attack_Routine() );

		// Until the downloads end, these fields hold whatever values they had before.
		attackOffset = 0.4f;
		maxAttackDistanceSquared = 0.6f;
	}
	
	protected override void Attack()
	{
		// Skill 1 90%, skill 2 10%.
		skillID = GenerateAttackID( new float[] { 0, 0.9f, 1 } );
		Common();
	}

	void Common()
	{
		// Skill 2 hits at 0.6 of its animation with nextPositionPer 0; skill 1 hits at 0.8 with
		// 0.2.
		nextPositionPer = skillID == 2 ? 0 : 0.2f;
		hitPointPer = skillID == 2 ? 0.6f : 0.8f;

		attackRange = checkRange;
		firePoint = _transform.position;
		// If the probe fails, nothing moves, yet the timing values set above remain in place.
		if( ProbeAndConfirm( true ) == false )
		{
			return;
		}

		MoveBeforeAttack();
	}

	void Skill1()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero5_3_skill1" ), 1 );

		if( StaticFunctions.IsALive( victim ) )
		{
			// The effect appears at the victim's position; base power is the damage.
			CreateEffect( "Effects/Hit", victim.mo._transform.position, Vector3.zero, 0.5f );
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}

	void Skill2_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero5_3_skill2" ), 1 );

		// A mirrored hero turns the effect 180 degrees about y; its origin is the hero's own
		// position.
		Vector3 rot = isMirroring ? new Vector3( 0, 180, 0 ) : Vector3.zero;
		CreateEffect( "Effects/FX_Hero5_1_skill2_1", _transform.position, rot, 1 );

		if( StaticFunctions.IsALive( victim ) )
		{
			// This skill uses skill1Value as its damage, not power.
			victim.mo.ApplyDamage( skill1Value, DamageType.pureDamage, DieStyle.blood );
			// A living target is stunned for 1.5 s as well as damaged.
			victim.mo.Dizziness( 1.5f );		
		}
	}
	
	public override void Event( Spine.AnimationState state, int trackIndex, Spine.Event e )
	{
		base.Event( state, trackIndex, e );
		
		// skill3 goes to the inherited Skill3_Effect; any other animation name gets only the base
		// handling.
		switch( state.GetCurrent( trackIndex ).ToString() )
		{
			case "skill1":
				Skill1();
				break;
			case "skill2":
				Skill2_Effect();
				break;
			case "skill3":
				Skill3_Effect();
				break;
		}
	}
}
