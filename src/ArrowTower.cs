/*
 * Drives one pooled tower object through dragging, placement and firing. SetName loads stats from
 * a tower record, scales them by the matching GunnerNet bonus entry, sets up the sprites and, once
 * the tower is placed, starts FireRoutine; until SetName runs, updateBegin keeps Update idle.
 * While the tower is on layer 20 and is Global.activeObject, Update drags it each frame and places
 * it when the mouse is released, with IDs 201–205 taking the skill variants of both steps.
 * OnEnable and OnDisable reset the shared state so that a respawned object starts clean.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArrowTower : TowerManager2
{
	/// <summary>
	/// Set only at the end of SetName and cleared in OnEnable, so a freshly enabled tower ignores
	/// input until its stats are loaded.
	/// </summary>
	private bool updateBegin;
	/// <summary>
	/// Scale applied to the record's jiansheRange in SetName, so a value of 150 becomes 1.5.
	/// </summary>
	float jiansheXiShu = 0.01f;
	
	void OnEnable()
	{
		willCombineNumber = 0;
		_transform.localScale = new Vector3(1,1,1);
		animSprite.transform.localScale = new Vector3(1,1,1);
		updateBegin = false;
		stopFire = false;
	}
	
	void Update()
	{
		if(Global.isEnd) return;
		
		if(!updateBegin) return;
		
		if(gameObject.layer == 20)//放置状态
		{
			if(Global.activeObject != gameObject) return;//如果不是当前拖到的塔则不处理,这个判断的位置一定要在这。
			// Releasing the button places the tower in that same frame; every other frame moves
			// it.
			if(Input.GetMouseButtonUp(0))
			{
				PlaceUpdate();
			}
			else
			{
				DragUpdate();
			}
		}
	}
	
	void PlaceUpdate()
	{
		switch(towerID)
		{
		case 201:
		case 202:
		case 203:
		case 204:
		case 205:
			PlaceSkill();
			break;
		default:
			Place();
			break;
		}
	}
	
	void DragUpdate()
	{
		switch(towerID)
		{
		case 201:
		case 202:
		case 203:
		case 204:
		case 205:
			DragSkill();
			break;
		default:
			DragMove();
			break;
		}
	}
	
	public void SetName(TowerInfo _ti,string _name,bool isCombine)
	{
		_transform.localScale = Vector3.one;
		childImage.transform.rotation = Quaternion.identity;
		if(_ti == null)
		{
			ti = Global.GetTowerInfoByName(_name);
		}
		else
		{
			ti = _ti;
		}
		gameObject.name = ti.name;
		animSprite.PlayAnim(ti.name);
		towerID = ti.id;
		if(towerID == 23)//这个特殊。
		{
			_transform.position += new Vector3(0,0.05f,0);
		}
		
		// IDs 11–17 take bonus entry 0, IDs 21–27 take entry 1 and every other ID takes entry 2;
		// the same ranges choose preTime further down.
		if(ti.id >= 11 && ti.id <= 17)
		{
			towerSumProperty = GunnerNet.gunnerInfoArr[0];
		}
		else if(ti.id >= 21 && ti.id <= 27)
		{
			towerSumProperty = GunnerNet.gunnerInfoArr[1];
		}
		else
		{
			towerSumProperty = GunnerNet.gunnerInfoArr[2];
		}
		
		level = ti.level;
		maxLevel = ti.levelNum;
		damageType = ti.damageType == 1 ? DamageType.Physics : DamageType.Magic;
		// Each bonus is a fraction added to 1, and the result is truncated: a base of 100 with
		// power 0.25 gives 125.
		attackForceB = (int)(ti.attackForceB*(1 + towerSumProperty.power));
		attackForceU = (int)(ti.attackForceU*(1 + towerSumProperty.power));
		if(ti.id == 25 || ti.id == 27)
		{
			attackForceAdditional = (int)ti.attackForceAdditional + (int)towerSumProperty.skill2Value;
		}
		else
		{
			attackForceAdditional = (int)ti.attackForceAdditional;
		}
		attackRange = ti.attackRange*(1 + towerSumProperty.attackRange);
		// rateOfFire holds seconds between shots, not shots per second: a rate of 2 with
		// attackSpeed 0.25 gives 1/2.5 = 0.4 s, which is the wait FireRoutine uses.
		rateOfFire = 1/(ti.rateOfFire*(1 + towerSumProperty.attackSpeed));
		towerGold = ti.towerGold;
		ProjectileNum = ti.ProjectileNum;
		switch(ti.id)
		{
		case 15:
		case 17:
			slowPer = ti.slowPer*(1 + towerSumProperty.skill2Value);
			break;
		case 35:
		case 37:
			// For IDs 35 and 37 the bonus is read as a percentage, so 20 raises slowPer by 20%,
			// while IDs 15 and 17 use skill2Value as a plain fraction.
			slowPer = ti.slowPer*(1 + towerSumProperty.skill1Value*0.01f);
			break;
		default:
			slowPer = ti.slowPer;
			break;
		}
		slowDuration = ti.slowDuration;
		jiansheRange = ti.jiansheRange*jiansheXiShu;
		if(ti.firePointX != null)
		{
			// firePointY is indexed with the same count, so it must be at least as long as
			// firePointX; the fire point starts at the first entry.
			int n = ti.firePointX.Length;
			vecFirePoint = new Vector3[n];
			for(int i = 0;i < n;i ++)
			{
				vecFirePoint[i] = new Vector3(ti.firePointX[i],ti.firePointY[i],0);
			}
			trFirePoint.localPosition = vecFirePoint[0];
		}
		fireFramePer = ti.fireFramePer;//应该在程序中计算，这样方便查看
		if(fireFramePer != 0)
		{
			// Delay until the shot lands inside the fire animation: a 1.2 s clip with fireFramePer
			// 0.5 gives 0.6 s, which is added to preTime below.
			fireWaitTime = animSprite.GetAnim(gameObject.name+"_Fire").GetLength()*fireFramePer;
		}
		if(towerID >= 11 && towerID <= 17)
		{
			preTime = 0.5f;
		}
		else if(towerID >= 21 && towerID <= 27)
		{
			preTime = 0.8f;
		}
		else
		{
			preTime = 0;
		}
		preTime += fireWaitTime;
		fireTimer = rateOfFire;

		if(isCombine) CombineEffect();
		attackRangeSprite.PlayAnim("Range");
		if(attackRangeSprite != null)
		{
			// The range is divided by 60 and attackRange is overwritten with the result, so later
			// reads use the sprite's scale: 120 gives 2, and the range circle is drawn 4.2 wide.
			float size = attackRange/60f;
			attackRangeSprite.width = size*2.1f;attackRangeSprite.height = size*2.1f;
			attackRange = size;
		}
		objTowerBottom = null;
		// Layer 21 is the placed state; the bottom effect is parented to the tower so it follows
		// it, and OnDisable despawns it.
		if(gameObject.layer == 21)
		{
			GameObject obj	= PI.PoolManager.Spawn("ActionEffect",_transform.position + new Vector3(0,0,-0.1f));
			objTowerBottom = obj;//用于记录一个对象，每次new一个新塔之前，将自身destory，没有的话，上一个塔的自毁效果当然要留着的。
			obj.name = "AETowerBottom";
			obj.transform.parent = _transform;
			obj.GetComponent<ActionEffect>().TowerBottom();
		}

		objSkillLogo = null;
		objAttackBuff = null;
		isAddSpeed = false;	
		isAddForce = false;
		isSpeedUping = false;
		isSpeedUped = false;
		updateBegin = true;
		isFiring = false;
		// Only IDs below 40 fire on their own, and never during a replay, where shots come from
		// recorded CreateProjectile events instead.
		if(towerID < 40 && !StaticFunctions.isReplaying) StartCoroutine("FireRoutine");
		animSprite.SetOffset(new Vector3(0,animSprite.height*0.5f+ti.offsetY,0));
		// Skill IDs are centred, and their image is sized to 80% of the range circle, which stays
		// hidden; while dragged, the image spins through 1080 degrees every 10 s.
		if(towerID >= 201 && towerID <= 205)
		{
			animSprite.SetOffset(Vector3.zero);
			animSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
			float w = attackRangeSprite.width*0.8f;
			childImage.transform.localScale = new Vector3(w,w,0);
			attackRangeSprite.Hide(true);
			if(gameObject.layer == 20)
			{
				iTween.RotateTo(childImage,iTween.Hash("z",1080f,"time",10f,"easetype","linear","LoopType","loop"));
			}
		}
		else
		{
			animSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET);
			animSprite.SetOffset(new Vector3(0,animSprite.height*0.5f+ti.offsetY,0));
			attackRangeSprite.SetOffset(Vector3.zero);
			if(gameObject.layer == 20)
			{
				// Other towers pulse between normal and 1.3 scale every 0.7 s while dragged;
				// OnDisable stops either tween.
				iTween.ScaleTo(childImage,iTween.Hash("x",1.3f,"y",1.3f,"easetype","linear","time",0.7f,"LoopType","pingPong"));
			}
		}
	}
	
	private void CombineEffect()
	{
		GameObject obj	= PI.PoolManager.Spawn("ActionEffect",_transform.position + new Vector3(0,0.5f,-0.1f));
		obj.name = "AECombineTower";
		PackedSprite packedSprite = obj.GetComponent<PackedSprite>();
		packedSprite.PlayAnim("combineTower");
		packedSprite.SetAnimCompleteDelegate(CombineEffectOver);
		Global.instance.ShakeCamera(false);
	}
	
	private void CombineEffectOver(SpriteBase sb)
	{
		sb.SetAnimCompleteDelegate(null);
		PI.PoolManager.Despawn(sb.gameObject);
	}
	
	IEnumerator FireRoutine()
	{
		while(true)
		{
			// A blocked state still waits a full interval, so the first shot after a pause can
			// come up to rateOfFire late.
			if(Global.isResurrecting  || isFiring || !Global.isTowerCanAttack || Global.isEnd)
			{
				yield return new WaitForSeconds(rateOfFire);
				continue;
			}
			// A tower still being dragged, or one with stopFire set, skips the shot but keeps the
			// loop running.
			if(gameObject.layer == 21 && !stopFire) Fire();
			yield return new WaitForSeconds(rateOfFire);
		}
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		FireOver_OnDisable();
		transform.rotation = Quaternion.identity;

		iTween.Stop(childImage);

		if(towerID == 24 || towerID == 26)
		{
			if(laserProjectile != null)
			{
				laserProjectile.DestroySelf();
				laserProjectile = null;//用于标记已经发射了。
				laserTarget = null;
			}
		}
		if(objSkillLogo != null && objSkillLogo.activeInHierarchy)
		{
			// Unparenting before despawning keeps the pooled effect out of this tower's hierarchy
			// for its next use.
			objSkillLogo.transform.parent = null;
			PI.PoolManager.Despawn(objSkillLogo);
		}
		objSkillLogo = null;
		if(objTowerBottom != null && objTowerBottom.activeInHierarchy)
		{
			objTowerBottom.transform.parent = null;
			PI.PoolManager.Despawn(objTowerBottom);
		}
		objTowerBottom = null;
		
		if(isAddAttack) CancelAddAttack();
		//这句非常重要，否则如果它（球杆塔）被消除在acitveObject里的时候，场景将崩溃
		Global.instance.RemoveWillCombine(gameObject);
		// Combine bookkeeping is cleared so that a reused object starts with no pending merge, and
		// curIndex and branch go back to their starting values.
		willCombineNumber = 0;
		isCombineMoving = false;
		hadChecked.Clear();

		curIndex = -1;
		branch = 0;
		SetClickMode(false);
	}
}
