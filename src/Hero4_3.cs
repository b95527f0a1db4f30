/*
 * Runs this hero's attacks. Attack picks a skill ID: ID 3 starts a jump attack aimed from the
 * right-foot bone, and every other ID goes through Common to probe and approach the target. The
 * hits themselves land later, when Spine animation events reach Event, which picks a damage
 * routine by the name of the animation playing. Init resolves the foot bone and preloads the
 * effect bundles that the skill routines need.
 */
using UnityEngine;
using System.Collections;
using Spine;
using PI;

public class Hero4_3 : Hero4
{
	Bone r_foot;

	protected override IEnumerator Init()
	{
		// Base initialisation is started but not awaited, so it runs alongside the downloads. Each
		// yield waits for one bundle before the next one starts.
		StartCoroutine( base.Init() );

		r_foot = skeletonAnimation.skeleton.FindBone( "R_foot" );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_5_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_5_skill3" ) );

		maxAttackDistanceSquared = 0.55f;
	}

	protected override void Attack()
	{
		// ID 3 is the only ID that skips Common and goes straight to the jump.
		skillID = GenerateAttackID( new float[] { 0, 0.8f, 0.9f, 1 } );
		if( skillID == 3 )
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
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}
	

	void Skill2()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_1_skill3" ), 1 );

		Vector3 tmpPos = Vector3.zero;
		// The effect is placed 0.6 to the side the hero faces. For a mirrored hero at (1, 0, 0) it
		// sits at (1.6, 0, 1.28).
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

		// Clearing z puts the damage centre on the play plane, so in that example the hit covers
		// radius 0.4 around (1.6, 0, 0).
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
		// The foot bone's world coordinates are added as an offset from the hero, so the probe is
		// taken where the kick lands rather than at the hero's origin.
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

		// The switch matches the name of the animation on the firing track, not the event itself.
		// Any event inside skill1, skill2 or skill3 therefore runs that skill's routine.
		switch( state.GetCurrent( trackIndex ).ToString() )
		{
			case "skill1":
				Skill1();
				break;
			case "skill2":
				Skill2();
				break;
			case "skill3":
				Skill3_Effect();
				break;
		}
	}
}
