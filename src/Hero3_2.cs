/// <summary>
/// Handles one hero's attack choice and animation-timed skill effects. The flow matches its Hero3_1
/// sibling, but the regular strike also spawns a visual. Init waits for the base setup and four
/// effect bundles. Attack sends skillID 2 to Skill2, which probes a 0.4 reach and enters
/// AttackMonsterState at once. Every other ID goes to Common, which probes checkRange and moves in
/// first. Spine animation events then call Event, which runs the effect for skill1 or skill2 and
/// deals the damage.
/// </summary>
public class Hero3_2 : Hero3
{
	protected override System.Collections.IEnumerator Init ()
	{
		yield return StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_2_skill1" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_2_skill2" ) );
		// The skill2 hit spark uses Hero3_1's bundle, so this hero downloads it too.
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_1_skill2_hit" ) );
	}
	protected override void Attack ()
	{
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
		// A false return ends the attack with no movement.
		if( !ProbeAndConfirm( true ) )
		{
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill1" ) );
		// A mirrored effect is shifted one unit lower in z and turned 180 degrees about Y. An
		// unmirrored one uses the hero position unchanged.
		if( isMirroring )
		{
			CreateEffect( "Effects/FX_Hero3_2_skill1", _transform.position + new UnityEngine.Vector3( 0, 0, -1 ), new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_2_skill1", _transform.position );
		}
		if( StaticFunctions.IsALive( victim ) )
		{
			SparkParameter sparkParameter = new SparkParameter ();
			sparkParameter.effectName = "Effects/Hit";
			sparkParameter.count = 3;
			sparkParameter.interval = 0.1f;
			sparkParameter.isRandomPosition = true;
			sparkParameter.randomRange = 0.1f;
			StartCoroutine( Spark( sparkParameter, victim ) );
			// Deals power once, immediately. Three randomly placed sparks follow, 0.1 s apart.
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}
	void Skill2()
	{
		attackRange = 0.4f;
		firePoint = _transform.position;
		if( !ProbeAndConfirm( false ) )
		{
			return;
		}
		// Skips MoveBeforeAttack; the attack state starts from the current position.
		stateMachine.ChangeState( AttackMonsterState.Instance );
	}
	void Skill2_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill2" ) );
		if( isMirroring )
		{
			CreateEffect( "Effects/FX_Hero3_2_skill2", _transform.position + new UnityEngine.Vector3( 0, 0, -1 ), new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_2_skill2", _transform.position );
		}
		SparkParameter sp = new SparkParameter ();
		sp.effectName = "Effects/FX_Hero3_1_skill2_hit";
		sp.count = 1;
		sp.interval = 0.1f;
		sp.isRandomPosition = true;
		sp.randomRange = 0.1f;
		sp.offset = new UnityEngine.Vector3( 0, 0.2f, -0.1f );
		// isRotate follows the facing, so the hit spark is flipped along with the main effect.
		sp.isRotate = isMirroring;
		DamageParameter damageParameter = new DamageParameter ();
		damageParameter.delay = 0.5f;
		damageParameter.isRangeDamage = true;
		// Centered on victimPosition with range 0.4 and skill1Value after a 0.5 delay. No
		// damageDelay is set here.
		damageParameter.center = victimPosition;
		damageParameter.range = 0.4f;
		damageParameter.damageValue = skill1Value;
		damageParameter.damageType = DamageType.pureDamage;
		damageParameter.dieStyle = DieStyle.blood;
		damageParameter.sp = sp;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		// Matches the current track entry's string against skill1 and skill2. An animation
		// carrying several events runs its effect once per event.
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
