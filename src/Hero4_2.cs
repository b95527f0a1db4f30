/// <summary>
/// Handles a Hero4 variant with a single-target strike and a burst aimed at the victim's position.
/// Init starts the base setup without waiting, downloads two bundles, then zeroes nextPositionPer.
/// Attack draws a skillID and always calls Common to probe and move in. Spine events route skill1
/// and skill2 to Skill1 and skill3 to Skill3.
/// </summary>
public class Hero4_2 : Hero4
{
	protected override System.Collections.IEnumerator Init ()
	{
		// Not awaited: base.Init runs alongside these downloads. nextPositionPer is zeroed only
		// after both bundles finish.
		StartCoroutine( base.Init() );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_2_skill3" ) );
		nextPositionPer = 0f;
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
			// A false return ends the attack with no movement.
			return;
		}
		MoveBeforeAttack();
	}
	void Skill1()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_skill1" ) );
		if( StaticFunctions.IsALive( victim ) )
		{
			CreateEffect( "Effects/Hit", victim.mo._transform.position, UnityEngine.Vector3.zero, 0.5f );
			victim.mo.ApplyDamage( power, DamageType.pureDamage, DieStyle.blood );
		}
	}
	void Skill3()
	{
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_2_skill3" ) , 1f );
		if( isMirroring )
		{
			// Mirroring only rotates the effect 180 degrees about Y; its position stays at the
			// hero.
			CreateEffect( "Effects/FX_Hero4_2_skill3", _transform.position, new UnityEngine.Vector3( 0, 180, 0 ) );
		}
		else
		{
			CreateEffect( "Effects/FX_Hero4_2_skill3", _transform.position );
		}
		SparkParameter sp = new SparkParameter ();
		sp.effectName = "Effects/Hit";
		sp.count = 3;
		sp.interval = 0.2f;
		DamageParameter damageParameter = new DamageParameter ();
		damageParameter.isRangeDamage = true;
		// Area damage at victimPosition, range 0.4, dealing skill1Value, with three Hit sparks 0.2
		// s apart.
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
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		case "skill1":
		// skill1 and skill2 share the same single-target hit.
		case "skill2":
			Skill1();
			break;
		case "skill3":
			Skill3();
			break;
		}
	}
}
