/// <summary>
/// Handles one hero's attack choice and the skill effects timed to its animations. Init waits for
/// the base setup and three effect bundles, then zeroes nextPositionPer. Attack picks a skillID.
/// For 2 it probes a fixed 0.4 reach and switches straight to AttackMonsterState; for any other
/// value it probes checkRange and moves in first. Damage is not dealt in Attack. It lands later,
/// when Spine raises an event during the skill1 or skill2 animation and Event sends it to the
/// matching effect method.
/// </summary>
public class Hero3_1 : Hero3
{
	protected override System.Collections.IEnumerator Init ()
	{
		yield return StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_1_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_1_skill2_hit" ) );
		nextPositionPer = 0f;
	}
	protected override void Attack ()
	{
		// Only a result of 2 takes the Skill2 path; every other skillID goes through Common.
		skillID = GenerateAttackID( new float[] { 0f, 0.9f, 1f } );
		if( skillID == 2 )
		{
			Skill2();
		}
		else
		{
			Common();
		}
	}
	void Common()
	{
		attackRange = checkRange;
		firePoint = _transform.position;
		// Common passes true and Skill2 passes false. A false return ends the attack before any
		// movement or state change.
		if( !ProbeAndConfirm( true ) )
		{
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill1" ) );
		if( StaticFunctions.IsALive( victim ) )
		{
			SparkParameter sparkParameter = new SparkParameter ();
			sparkParameter.effectName = "Effects/Hit";
			sparkParameter.count = 3;
			sparkParameter.interval = 0.1f;
			sparkParameter.isRandomPosition = true;
			sparkParameter.randomRange = 0.1f;
			StartCoroutine( Spark( sparkParameter, victim ) );
			// Single-target hit of power, applied at once. The three sparks run as a separate
			// coroutine 0.1 s apart.
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}
	void Skill2()
	{
		attackRange = 0.4f;
		firePoint = _transform.position;
		// Skill2 does not call MoveBeforeAttack. After a successful probe it changes state
		// directly.
		if( !ProbeAndConfirm( false ) )
		{
			return;
		}
		stateMachine.ChangeState( AttackMonsterState.Instance );
	}
	void Skill2_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill2" ) );
		if( isMirroring )
		{
			CreateEffect( "Effects/FX_Hero3_1_skill2", _transform.position + new UnityEngine.Vector3( 0, 0, -1 ), new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_1_skill2", _transform.position );
		}
		SparkParameter sp = new SparkParameter ();
		sp.effectName = "Effects/FX_Hero3_1_skill2_hit";
		sp.count = 1;
		sp.offset = new UnityEngine.Vector3( 0, 0.2f, -0.1f );
		sp.isRotate = isMirroring;
		DamageParameter damageParameter = new DamageParameter ();
		damageParameter.delay = 0.5f;
		damageParameter.isRangeDamage = true;
		// Area damage is centered on victimPosition with range 0.5, not on the hero, and deals
		// skill1Value after the 0.5 delay plus the 0.3 damageDelay.
		damageParameter.center = victimPosition;
		damageParameter.range = 0.5f;
		damageParameter.damageValue = skill1Value;
		damageParameter.damageType = DamageType.pureDamage;
		damageParameter.damageDelay = 0.3f;
		damageParameter.dieStyle = DieStyle.blood;
		damageParameter.sp = sp;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		// Runs on every Spine event, so an animation carrying several events repeats its effect
		// once per event. The current track entry's string form is matched against the names
		// skill1 and skill2.
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		case "skill1":
			Skill1_Effect();
			break;
		case "skill2":
			Skill2_Effect();
			break;
		}
	}
}
