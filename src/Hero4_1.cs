/// <summary>
/// Handles a Hero4 variant whose area skill is aimed at its right-hand bone. Init finds the R_hand
/// bone and loads two bundles. Attack draws a skillID and always goes through Common, which turns
/// the hero toward the victim before moving in. Spine events then route skill1 and skill2 to a
/// single-target hit and skill3 to area damage at the hand.
/// </summary>
public class Hero4_1 : Hero4
{
    /// <summary>
    /// Found once in Init; Skill3 reads its current world coordinates each time it runs.
    /// </summary>
    private Spine.Bone r_hand;
	protected override System.Collections.IEnumerator Init ()
	{
		// base.Init is started but not awaited, so the bone lookup and the downloads run alongside
		// it.
		StartCoroutine( base.Init() );
        r_hand = skeletonAnimation.skeleton.FindBone("R_hand");
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/Hit" ) );
		yield return StartCoroutine( AssetBundleManager.DownloadAssetBundle( "Effects/FX_Hero4_1_skill3" ) );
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
		// True when the victim's x is greater than the hero's, so the hero faces the victim before
		// MoveBeforeAttack.
		bool bIsMirroring = ( victim.mo._transform.position.x > _transform.position.x );
		SetLocalScale( bIsMirroring );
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
		MySoundManager.instance.PlaySound( AllSound.GetAudioClip( "hero4_1_skill3" ), 1f );
		// The hand bone's world coordinates are added to the hero position. The effect sits 0.24
		// below the hand at z 1.28, while the damage is centered on the hand itself.
		CreateEffect( "Effects/FX_Hero4_1_skill3", _transform.position + new UnityEngine.Vector3( r_hand.worldX, r_hand.worldY- 0.24f, 1.28f ) );
		DamageParameter damageParameter = new DamageParameter ();
		damageParameter.isRangeDamage = true;
        damageParameter.center = _transform.position + new UnityEngine.Vector3(r_hand.worldX, r_hand.worldY, 0);
		damageParameter.range = 0.4f;
		damageParameter.damageValue = skill1Value;
		damageParameter.damageType = DamageType.pureDamage;
		damageParameter.dieStyle = DieStyle.blood;
		StartCoroutine( RangeDamage( damageParameter ) );
	}
	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event( state, trackIndex, e );
		switch (state.GetCurrent( trackIndex ).ToString ())
		{
		case "skill1":
		case "skill2":
			Skill1();
			break;
		case "skill3":
			Skill3();
			break;
		}
	}
}
