/// <summary>
/// Handles one hero's melee strikes, a delayed shield follow-up and a two-pulse slowing sweep, all
/// run from Spine animation events. Init waits for the base setup and three FX_Hero3_5 bundles,
/// then sets attackOffset 0.4 and hitPointPer 0.4. Attack draws a skillID and always goes through
/// Common, which probes checkRange and moves in. Event counts skill2 events and runs the strike
/// only on odd ones. For skillID 2 the strike adds ShieldAttack. skill3 runs the sweep.
/// </summary>
public class Hero3_5 : Hero3
{
	/// <summary>
	/// Counts skill2 events over the hero's whole life. Event increments it and it is never reset.
	/// </summary>
	int skill2Count;
	protected override System.Collections.IEnumerator Init ()
	{
		yield return StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill1" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill3" ) );
		attackOffset = 0.4f;
		hitPointPer = 0.4f;
	}
	protected override void Attack ()
	{
		skillID = GenerateAttackID( new float[] { 0f, 0.45f, 0.9f, 1f } );
		Common();
	}
	void Common()
	{
		attackRange = checkRange;
		firePoint = _transform.position;
		if( !ProbeAndConfirm( true ) )
		{
			// A false return ends the attack before any movement.
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_4_skill1" ), 1f );
		UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;
		if( isMirroring )
		{
			offset = new UnityEngine.Vector3( 0f, 0f, 0f );
			CreateEffect( "Effects/FX_Hero3_5_skill" + skillID.ToString(), _transform.position + offset, new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			offset = new UnityEngine.Vector3( 0f, 0f, 0f );
			// Builds Effects/FX_Hero3_5_skill1 or ..._skill2 from skillID; both bundles are loaded
			// in Init.
			CreateEffect( "Effects/FX_Hero3_5_skill" + skillID.ToString(), _transform.position + offset );
		}
		SparkParameter sparkParameter = new SparkParameter ();
		sparkParameter.effectName = "Effects/Hit";
		sparkParameter.count = 1;
		StartCoroutine( Spark( sparkParameter, victim ) );
		if( StaticFunctions.IsALive( victim ) )
		{
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
			// Only skillID 2 schedules the follow-up: power plus Dizziness(1.5f), 0.6 s later.
			if( skillID == 2 )
			{
				StartCoroutine( ShieldAttack( 0.6f, victim ) );
			}
		}
	}
	System.Collections.IEnumerator ShieldAttack( float delay, MonsterOneSpawnCount mosc )
	{
		yield return new UnityEngine.WaitForSeconds( delay );
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_4_skill2" ) );
		// Checked again after the delay, because the target may have died in the meantime.
		if( StaticFunctions.IsALive( mosc ) )
		{
			mosc.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
			mosc.mo.Dizziness( 1.5f );
		}
	}
	void Skill3_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_4_skill3" ) );
		if( isMirroring )
		{
			CreateEffect( "Effects/FX_Hero3_5_skill3", _transform.position + new UnityEngine.Vector3( 0f, 0f, -1f ), new UnityEngine.Vector3( 0, 180, 0 ), 1.5f );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_5_skill3", _transform.position + new UnityEngine.Vector3( 0f, 0f, 0f ), UnityEngine.Vector3.zero, 1.5f );
		}
		SparkParameter sp = new SparkParameter ();
		sp.effectName = "Effects/Hit";
		sp.count = 3;
		sp.interval = 0.1f;
		sp.isRandomPosition = true;
		sp.randomRange = 0.1f;
		DamageParameter damageParameter = new DamageParameter ();
		damageParameter.isRangeDamage = true;
		// The center moves 0.3 against the sector's direction: +0.3 with Dir.left when mirrored,
		// -0.3 with Dir.right otherwise.
		UnityEngine.Vector3 _offset = isMirroring? new UnityEngine.Vector3( 0.3f, 0f, 0 ):new UnityEngine.Vector3( -0.3f, 0f, 0 );
		damageParameter.center = _transform.position + _offset;
		damageParameter.range = 0.5f;
		damageParameter.isSectorRange = true;
		damageParameter.dir = isMirroring? Dir.left: Dir.right;
		damageParameter.damageValue = skill2Value;
		damageParameter.damageType = DamageType.pureDamage;
		damageParameter.dieStyle = DieStyle.blood;
		damageParameter.isSpeedDown = true;
		damageParameter.speedDownWaitTime = 0f;
		damageParameter.speedDownTime = 3f;
		// Targets hit are slowed by speedDownPer 0.5 for 3 s, starting with no wait.
		damageParameter.speedDownPer = 0.5f;
		damageParameter.sp = sp;
		StartCoroutine( RangeDamage( damageParameter ) );
		// Both coroutines share one object. The first starts before delay is set and the second
		// with 0.6, giving two skill2Value hits.
		damageParameter.delay = 0.6f;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		case "skill1":
			Skill1_Effect();
			break;
		case "skill2":
			// Pre-increment, then an odd test: events 1, 3 and 5 run Skill1_Effect, while 2 and 4
			// are skipped. The count carries over between plays, so parity depends on every
			// earlier skill2 event.
			if( ( ++skill2Count )%2!=0 )
			{
				Skill1_Effect();
			}
			break;
		case "skill3":
			Skill3_Effect();
			break;
		}
	}
}
