/// <summary>
/// Handles one hero's melee strikes, a delayed shield follow-up and a two-pulse slowing sweep, all
/// triggered by Spine animation events. Init waits for the base setup and the FX_Hero3_5 bundles,
/// then sets attackOffset 0.4 and hitPointPer 0.5. Attack draws a skillID and always calls Common,
/// which probes checkRange and moves in. Event sends skill1 and skill2 to Skill1_Effect, which
/// builds its effect name from skillID. For skillID 2 it also schedules ShieldAttack. skill3 runs
/// Skill3_Effect.
/// </summary>
public class Hero3_4 : Hero3
{
	protected override System.Collections.IEnumerator Init ()
	{
		yield return StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		// This hero uses the FX_Hero3_5 effects; Skill1_Effect chooses the skill1 or skill2 one by
		// skillID.
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill1" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_5_skill3" ) );
		attackOffset = 0.4f;
		hitPointPer = 0.5f;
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
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_4_skill1" ) );
		UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;
		if( isMirroring )
		{
			offset = new UnityEngine.Vector3( 0f, 0f, 0f );
			// The name comes from skillID: 1 gives Effects/FX_Hero3_5_skill1 and 2 gives
			// Effects/FX_Hero3_5_skill2, both downloaded in Init.
			CreateEffect( "Effects/FX_Hero3_5_skill" + skillID.ToString(), _transform.position + offset, new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			offset = new UnityEngine.Vector3( 0f, 0f, 0f );
			CreateEffect( "Effects/FX_Hero3_5_skill" + skillID.ToString(), _transform.position + offset );
		}
		SparkParameter sparkParameter = new SparkParameter ();
		sparkParameter.effectName = "Effects/Hit";
		sparkParameter.count = 1;
		StartCoroutine( Spark( sparkParameter, victim ) );
		if( StaticFunctions.IsALive( victim ) )
		{
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
			// skillID 2 adds a second hit 0.6 s later: power again plus Dizziness(1.5f).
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
		// Checked again after the wait, because the target may no longer be alive 0.6 s later.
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
		// The center moves 0.3 against the sector's direction. Mirrored gives +0.3 with Dir.left;
		// unmirrored gives -0.3 with Dir.right.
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
		// Each hit also slows targets: speedDownPer 0.5 for 3 s, with no wait before it starts.
		damageParameter.speedDownPer = 0.5f;
		damageParameter.sp = sp;
		StartCoroutine( RangeDamage( damageParameter ) );
		// Both coroutines get the same object. The first is started before delay is assigned and
		// the second with delay 0.6, so skill3 deals skill2Value twice.
		damageParameter.delay = 0.6f;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		// skill1 and skill2 both go to Skill1_Effect; skillID separates their visuals and the
		// shield follow-up.
		case "skill1":
		case "skill2":
			Skill1_Effect();
			break;
		case "skill3":
			Skill3_Effect();
			break;
		}
	}
}
