/*
 * Shared behaviour for a hero with three skills; subclasses supply the bones, the hand and foot
 * fire effects and the Skill1/Skill2 effect paths in their own Init. Attack picks a skillID,
 * checks for a target with ProbeAndConfirm and enters the attack state. Entering that state hides
 * hand effects. Spine animation events then dispatch by animation name to Skill1, Skill2 or
 * Skill3. Skill3 chains two coroutines: a one-second wait, then ChangeDir, which grows two line
 * effects over five frames before setting off five range-damage explosions along the line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hero8 : Hero
{
	/// <summary>
	/// Hand and foot fire effects created by subclasses; they are null until a subclass Init has
	/// instantiated them, which is why EnterHeroIdleState checks them.
	/// </summary>
	protected GameObject left;
	protected GameObject right;
	protected GameObject down;
		
	/// <summary>
	/// Transforms of left, right and down, which subclasses reposition from the matching Spine
	/// bones while the hero moves or idles.
	/// </summary>
	protected Transform trRightHand;
	protected Transform trLeftHand;
	protected Transform trFoot;
	protected Spine.Bone boneRightHand;
	protected Spine.Bone boneLeftHand;
	protected Spine.Bone boneRightFoot;

	/// <summary>
	/// Asset paths for the Skill1 cast and hit effects, assigned in each subclass Init before any
	/// skill can play.
	/// </summary>
	protected string strSkill1;
	protected string strSkill1_hit;
	
	protected string strSkill2;

	/// <summary>
	/// The isMirroring value seen at the previous attack; EnterAttackMonsterState compares against
	/// it to pick which hand effect to hide.
	/// </summary>
	bool preIsMirroring;
	
	protected override IEnumerator Init(){
		// Base initialisation finishes first. The skill2 and skill3 bundles are then fetched one
		// after another so Skill2, Skill3 and ChangeDir can instantiate them later.
		yield return StartCoroutine(base.Init());
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill2"));
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill2_hit"));
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill3"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill3_2"));
		
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill3_line"));
		yield return StartCoroutine(AssetBundleManager.DownloadAssetBundle("Effects/FX_Hero8_2_skill3_line2"));
	}
	
	protected override void Start()
	{
		base.Start();
		id = 8;
		isFootStep = false;
		strWalkSound = "hero8_walk";
		nextPositionPer = 0;
		hitPointPer = 0.4f;
	}

	protected override void Attack()
	{
		// The thresholds go to GenerateAttackID, and the resulting skillID is read by
		// EnterAttackMonsterState to decide which hand effects to hide.
		skillID = GenerateAttackID(new float[] {0, 0.8f, 0.9f, 1.0f});
		firePoint = _transform.position;
		// Without a confirmed target the hero stays in its current state and no skill animation
		// starts.
		if(!ProbeAndConfirm(false)){
			return;
		}
		stateMachine.ChangeState(AttackMonsterState.Instance);
	}

	public override void EnterHeroIdleState ()
	{
		// Both hand effects come back on when idle, undoing any hiding done on entering an attack.
		if(left != null && !left.activeInHierarchy){
			left.SetActive(true);
		}
		if(right != null && !right.activeInHierarchy){
			right.SetActive(true);
		}
	}

	public override void EnterAttackMonsterState ()
	{
		base.EnterAttackMonsterState();
		// If the facing is unchanged since the last attack, the right effect is the candidate,
		// otherwise the left. For example, two attacks facing the same way both hide right, while
		// flipping between them hides left on the second. preIsMirroring is updated immediately so
		// the next attack compares with this one.
		GameObject tmp = preIsMirroring == isMirroring ? right : left;
		preIsMirroring = isMirroring;
		if(skillID == 1 && tmp.activeInHierarchy){
			tmp.SetActive(false);
		}
		// Skills 2 and 3 hide both hand effects; they stay off until EnterHeroIdleState runs.
		if(skillID == 2 || skillID == 3){
			if(left.activeInHierarchy){
				left.SetActive(false);
			}
			if(right.activeInHierarchy){
				right.SetActive(false);
			}
		}
	}

	protected void Skill1(){
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero8_3_skill1"),0.4f);
		// Mirrored facing rotates the cast effect 180 degrees about Y, flips the x offset from
		// 0.02 to -0.02 and moves it to z -1.
		if(isMirroring){
			CreateEffect(strSkill1, _transform.position+new Vector3(-0.02f,0.09f,-1),new Vector3(0,180,0),1);
		}else{
			CreateEffect(strSkill1, _transform.position+new Vector3(0.02f,0.09f,0),Vector3.zero,1);
		}
		// Damage applies only while the victim is alive; otherwise the hit effect still plays at
		// the stored victimPosition.
		if(StaticFunctions.IsALive(victim)){
			CreateEffect(strSkill1_hit, victim.mo._transform.position+new Vector3(0,-0.2f,-0.5f),Vector3.zero,1);
			victim.mo.ApplyDamage(power, DamageType.pureDamage, DieStyle.blood);
		}else{
			CreateEffect(strSkill1_hit, victimPosition+new Vector3(0,-0.2f,-0.5f),Vector3.zero,1);
		}
	}

	protected void Skill3(){
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero8_3_skill3_1"),1);
		if(isMirroring){
			CreateEffect("Effects/FX_Hero8_2_skill3", _transform.position + new Vector3(0, 0.05f, -0.1f), new Vector3(0,180,0), 2);
		}else{
			CreateEffect("Effects/FX_Hero8_2_skill3", _transform.position + new Vector3(0, 0.05f, 0), Vector3.zero, 2);
		}
		// Skill3 returns at once; the line stage runs later in its own coroutine.
		StartCoroutine(Skill3_Routine());
	}

	IEnumerator Skill3_Routine(){
		// One second after the cast effect, both line objects are created. objLine sits above the
		// hero, and its x offset changes sign with mirroring.
		yield return new WaitForSeconds(1);
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero8_3_skill3_2"),1);
		objLine = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_skill3_line") as GameObject;
		if(isMirroring){
			objLine.transform.position = _transform.position + new Vector3(0.065f, 0.26f, -0.2f);
		}else{
			objLine.transform.position = _transform.position + new Vector3(-0.065f, 0.26f, -0.2f);
		}
		objLine2 = BaseAsset.Instantiate_mainAsset("Effects/FX_Hero8_2_skill3_line2") as GameObject;
		// Started by name as a separate coroutine that reads objLine and objLine2 from the fields
		// set just above.
		StartCoroutine("ChangeDir");
	}

	/// <summary>
	/// Returns the live victim's position, or the remembered victimPosition lowered by 0.1 when the
	/// victim is gone.
	/// </summary>
	Vector2 GetStartPos(){
		if(!StaticFunctions.IsALive(victim)){
			return new Vector2((float)victimPosition.x, (float)victimPosition.y-0.1f);
		}
		return new Vector2((float)victim.mo._transform.position.x, (float)victim.mo._transform.position.y);
	}

	GameObject objLine;
	GameObject objLine2;

	/// <summary>
	/// Unit direction for the line. When more than two positions are stored, it points from the
	/// second stored victim position to the first; otherwise it points from victimPosition to
	/// GetStartPos. With a dead victim the fallback is (0, -0.1) normalised, giving (0, -1). If the
	/// two points coincide, Unity's normalized returns a zero vector.
	/// </summary>
	Vector2 GetNormalized(){
		Vector2 result = Vector2.zero;
		if(victimPositions.Count > 2){
			Vector2 p1 = new Vector2((float)victimPositions[0].x, (float)victimPositions[0].y);
			Vector2 p2 = new Vector2((float)victimPositions[1].x, (float)victimPositions[1].y);
			result = (p1 - p2).normalized;
		}else{
			Vector2 p1 = GetStartPos();
			Vector2 p2 = new Vector2((float)victimPosition.x, (float)victimPosition.y);
			result = (p1 - p2).normalized;
		}
	
		return result;
	}

	IEnumerator ChangeDir(){
		// lineLength is the sprite width scaled by 2, and the start is pulled back by 40% of it
		// against nor. For example, width 1 gives lineLength 2, a 0.8 pullback, and explosion
		// points 2/6 apart.
		float scale = 2f;
		float lineLength = objLine2.GetComponent<PackedSprite>().width * scale;
		Vector2 startPos = GetStartPos();
		Vector2 nor = GetNormalized();
		startPos -= lineLength*0.4f*nor;
		objLine2.transform.position = new Vector3((float)startPos.x, (float)startPos.y, 0);
		// objLine2 is aimed from the shifted start toward victimPosition and begins at zero
		// x-scale so it can grow.
		float angle1 = Mathf.Atan2((float)victimPosition.y - startPos.y, (float)victimPosition.x - (float)startPos.x); // 计算角度（弧度制）  
		objLine2.transform.rotation = Quaternion.Euler(0, 0, angle1 * Mathf.Rad2Deg);//转化为角度 
		objLine2.transform.localScale = new Vector3(0,1,1);
		// Index 0 is never written, so only entries 1 to 5 mark explosions, placed at i *
		// lineLength / 6 along nor.
		Vector3[] explosionPos = new Vector3[6];
		float explosionLength = lineLength / explosionPos.Length;
		for(int i=1; i<explosionPos.Length; i++){
			Vector2 tmp = startPos + i * explosionLength * nor;
			explosionPos[i] = new Vector3((float)tmp.x, (float)tmp.y, -0.2f);
		}
		Vector3 pos1 = _transform.position + new Vector3(0, 0.2f, 0);
		int cnt = 5;
		float len = lineLength / cnt;
		float scalePer = scale / cnt;
		// Over five frames, objLine is re-aimed from 0.2 above the hero to successive points along
		// the line and stretched to their distance times 56. objLine2 widens by scale/5 per frame:
		// 0, 0.4, 0.8, 1.2, 1.6.
		for(int i=0; i<cnt; i++){
			Vector2 tmp = startPos + i * len * nor;
			Vector3 pos2 = new Vector3((float)tmp.x, (float)tmp.y, 0); 
			float angle = Mathf.Atan2((float)pos2.y - pos1.y, (float)pos2.x - (float)pos1.x); // 计算角度（弧度制）  
			objLine.transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);//转化为角度
			// Zeroing z makes the stretch depend only on the distance in the x-y plane.
			pos1.z = 0;
			pos2.z = 0;
			float scaleX = Vector3.Distance(pos1, pos2)*56;
			objLine.transform.localScale = new Vector3(scaleX,1,1);
			objLine2.transform.localScale = new Vector3(i*scalePer,1,1);
			yield return null;
		}
		Destroy(objLine.gameObject);
		// After a half-second pause, each of the five points plays an effect and starts its own
		// RangeDamage of skill1Value with radius 0.4 and no delay.
		yield return new WaitForSeconds(0.5f);
		for(int i=1; i<explosionPos.Length; i++){
			MySoundManager.instance.PlaySound(AllSound.GetAudioClip("explosion"),1);
			CreateEffect("Effects/FX_Hero8_2_skill3_2",explosionPos[i],Vector3.zero,2);
			DamageParameter dp = new DamageParameter();
			dp.delay = 0;
			dp.isRangeDamage = true;
			dp.center = explosionPos[i];
			dp.range = 0.4f;
			dp.damageValue = skill1Value;
			dp.damageType = DamageType.pureDamage;
			dp.dieStyle = DieStyle.blood;
			StartCoroutine(RangeDamage(dp));
		}
		// objLine2 is destroyed right after the five damage coroutines are started.
		Destroy(objLine2.gameObject);
	}

	protected void Skill2(){
		MySoundManager.instance.PlaySound(AllSound.GetAudioClip("hero8_3_skill2"),1);
		// Area damage centred on the hero's position at cast time, radius 1.2, delayed 0.2, and
		// marked with dizziness lasting 1.5.
		CreateEffect(strSkill2, _transform.position + new Vector3(0.1f, 0.1f, -1), Vector3.zero, 3);
		DamageParameter dp = new DamageParameter();
		dp.delay = 0.2f;
		dp.isRangeDamage = true;
		dp.center = _transform.position;
		dp.range = 1.2f;
		dp.damageValue = skill2Value;
		dp.damageType = DamageType.pureDamage;
		dp.dieStyle = DieStyle.blood;
		dp.isDizziness = true;
		dp.dizzinessTime = 1.5f;
		StartCoroutine(RangeDamage(dp));
	}

	public override void Event (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		base.Event (state, trackIndex, e);
		// Skills fire from animation events, keyed by the string form of the current track entry;
		// any other name only runs the base handler.
		switch(state.GetCurrent(trackIndex).ToString()){
			case "skill1":
				Skill1();
				break;
			case "skill2":
				Skill2();
				break;
			case "skill3":
				Skill3();
				break;
		}
	}
}
