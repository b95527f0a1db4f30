/// <summary>
/// Handles one hero whose attacks all walk in before striking, with four animation-driven effects.
/// Init waits for the base setup and five bundles, then sets hitPointPer to 0.5. Attack draws a
/// skillID from five cut points and always calls Common, which probes checkRange and moves in. When
/// Spine raises events, Event sends skill1 and skill2 to one shared strike, and skill3 and skill4
/// to their own effects. The shared strike reads skillID again to decide where its visual appears.
/// </summary>
public class Hero3_3 : Hero3
{
	protected override System.Collections.IEnumerator Init ()
	{
		yield return StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_3_skill1.2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_1_skill2" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_1_skill2_hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero3_3_skill3" ) );
		hitPointPer = 0.5f;
	}
	protected override void Attack ()
	{
		// skillID is never used to branch here. Skill1_Effect reads it later to pick the effect
		// offset.
		skillID = GenerateAttackID( new float[] { 0f, 0.4f, 0.8f, 0.9f, 1f } );
		Common();
	}
	void Common()
	{
		attackRange = checkRange;
		firePoint = _transform.position;
		// A false return ends the attack before MoveBeforeAttack.
		if( !ProbeAndConfirm( true ) )
		{
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill1" ) );
		UnityEngine.Vector3 offset = UnityEngine.Vector3.zero;
		if( isMirroring )
		{
			// skillID 1 gets the short offset (0.05, 0.02); any other value gets (0.15, 0.06).
			// When mirrored, x is negated and z drops by 1.
			offset = ( skillID == 1 ) ? new UnityEngine.Vector3( -0.05f, 0.02f, -1 ) : new UnityEngine.Vector3( -0.15f, 0.06f, -1 );
			CreateEffect( "Effects/FX_Hero3_3_skill1.2", _transform.position + offset, new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			offset = ( skillID == 1 ) ? new UnityEngine.Vector3( 0.05f, 0.02f, 0 ) : new UnityEngine.Vector3( 0.15f, 0.06f, 0 );
			CreateEffect( "Effects/FX_Hero3_3_skill1.2", _transform.position + offset );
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
			// Deals power once, immediately, while three sparks play 0.1 s apart.
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}
	void Skill3_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_3_skill3" ) );
		if( isMirroring )
		{
			// The mirrored x offset is -0.05 and the unmirrored one is +0.07, so the two sides are
			// not exact reflections.
			CreateEffect( "Effects/FX_Hero3_3_skill3", _transform.position + new UnityEngine.Vector3( -0.05f, 0.06f, -1f ), new UnityEngine.Vector3( 0, 180, 0 ), 2f );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_3_skill3", _transform.position + new UnityEngine.Vector3( 0.07f, 0.06f, 0 ), UnityEngine.Vector3.zero, 2f );
		}
		if( StaticFunctions.IsALive( victim ) )
		{
			SparkParameter sparkParameter = new SparkParameter ();
			sparkParameter.effectName = "Effects/Hit";
			sparkParameter.count = 5;
			sparkParameter.interval = 0.2f;
			sparkParameter.isRandomPosition = true;
			sparkParameter.randomRange = 0.1f;
			StartCoroutine( Spark( sparkParameter, victim ) );
			// skill3 deals skill1Value once, immediately, and plays five sparks 0.2 s apart.
			victim.mo.ApplyDamage( skill1Value, DamageType.pureDamage, DieStyle.blood );
		}
	}
	void Skill4_Effect()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero3_1_skill2" ) );
		if( isMirroring )
		{
			// Reuses Hero3_1's skill2 visual and hit spark; both bundles were fetched in Init.
			CreateEffect( "Effects/FX_Hero3_1_skill2", _transform.position + new UnityEngine.Vector3( 0, 0, -1 ), new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero3_1_skill2", _transform.position );
		}
		SparkParameter sp = new SparkParameter ();
		sp.effectName = "Effects/FX_Hero3_1_skill2_hit";
		sp.count = 1;
		sp.interval = 0.1f;
		sp.isRandomPosition = true;
		sp.randomRange = 0.1f;
		sp.offset = new UnityEngine.Vector3( 0, 0.2f, -0.1f );
		sp.isRotate = isMirroring;
		DamageParameter damageParameter = new DamageParameter ();
		// A shorter 0.1 delay than Hero3_1's version. Range is 0.4 and damage is skill2Value.
		damageParameter.delay = 0.1f;
		damageParameter.isRangeDamage = true;
		damageParameter.center = victimPosition;
		damageParameter.range = 0.4f;
		damageParameter.damageValue = skill2Value;
		damageParameter.damageType = DamageType.pureDamage;
		damageParameter.dieStyle = DieStyle.blood;
		damageParameter.sp = sp;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		// skill1 and skill2 share Skill1_Effect, which tells them apart by skillID.
		case "skill1":
		case "skill2":
			Skill1_Effect();
			break;
		case "skill3":
			Skill3_Effect();
			break;
		case "skill4":
			Skill4_Effect();
			break;
		}
	}
}
