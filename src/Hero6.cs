/*
 * Hero that attacks from where it stands. Attack confirms a target and enters the attack state
 * without an approach move. Each skill1 or skill2 animation event runs Skill1, which spawns an
 * effect beside the hero and a delayed 0.2-radius hit at victimPosition. During skill 2, preIdx
 * moves that target through victimPositions one event at a time.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class Hero6 : Hero
{
	protected GameObject left, right, down;
	protected Transform trRightHand, trLeftHand, trFoot;
	protected Bone boneRightHand, boneLeftHand, boneRightFoot;
	protected string skill1, skill1_hit;

	private int preIdx;
	

	protected override void Start()
	{
		base.Start();
		
		id = 6;
		isFootStep = false;
		strWalkSound = "hero2_walk";
		skillCoolTime = 1.5f;
		hitPointPer = 0.5f;
		nextPositionPer = 0f;
	}

	protected override IEnumerator Init()
	{
		StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Run_smoke" ) );

		animationDurations[ "skill1" ] = 0f;
		animationDurations[ "skill2" ] = 0f;
	}
	
	protected override void Attack()
	{
		skillID = GenerateAttackID( new float[] { 0, 0.9f, 1 } );
		firePoint = _transform.position;
		if( ProbeAndConfirm( false ) == false )
		{
			return;
		}

		if( skillID == 2 )
		{
			// Resets preIdx so that the first skill 2 event, which increments it before use,
			// targets victimPositions[1].
			preIdx = 0;
		}
		
		stateMachine.ChangeState( AttackMonsterState.Instance );
	}

	void Skill1()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero2_2_skill1" ), 1 );

		Vector3 tmpPos = Vector3.zero;
		if( isMirroring )
		{			
			tmpPos = skillID == 2 ? new Vector3( 0.0f, 0.23f, -0.5f ) : new Vector3( -0.188f, 0.28f, -0.5f );
			CreateEffect( skill1, _transform.position + tmpPos, new Vector3( 0, 180, 0 ), 1 );			
		}
		else
		{
			tmpPos = skillID == 2 ? new Vector3( -0.07f, 0.23f, -0.5f ) : new Vector3( 0.188f, 0.28f, -0.5f );
			CreateEffect( skill1, _transform.position + tmpPos, new Vector3( 0, 0, 0 ), 1 );			
		}
      
		if( skillID == 2 )
		{
			// With three positions, the events hit [1], then [2], then a random point within 0.2
			// of [0] for every later event.
			if( ++preIdx < victimPositions.Count )
				victimPosition = victimPositions[ preIdx ];
			else
			{
				Vector2 dis = Random.insideUnitCircle * 0.2f;
				victimPosition = new Vector3( victimPositions[0].x + dis.x, victimPositions[0].y + dis.y, 0 );
			}
		}

		CreateEffect( skill1_hit, victimPosition + new Vector3( 0.0f, 0.0f, -0.7f ), Vector3.zero, 1 );
		
		DamageParameter dp = new DamageParameter();
		dp.delay = 0.1f;
		dp.isRangeDamage = true;
		dp.center = victimPosition;
		dp.range = 0.2f;
		// Skill 1 deals power; any other ID deals skill1Value.
		dp.damageValue = skillID == 1 ? power : skill1Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;

		StartCoroutine( RangeDamage( dp ) );
	}

	public override void Event( Spine.AnimationState state, int trackIndex, Spine.Event e )
	{
		switch( state.GetCurrent( trackIndex ).ToString() )
		{
			case "skill1":
			case "skill2":
				Skill1();
				break;
		}
	}
}
