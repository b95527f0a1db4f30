/*
 * Holds the player's gold and life during a battle and shows both on the HUD. Life is kept as
 * encrypted strings: life is the maximum and elapsedLife is the damage taken, so the shown value
 * is life minus elapsedLife. Start sets the starting gold and life and may start regeneration.
 * SetLife clamps the damage, animates the counter and starts defeat once. SetLife_Replay does the
 * same without any defeat check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	string _life;

	public string _elapsedLife;

	/// <summary>
	/// Both getters parse the decrypted field, so it must already be set; Start assigns life and
	/// elapsedLife before its first SetLife.
	/// </summary>
	public int life
	{
		get
		{
			return int.Parse(StaticFunctions.Decrypt(_life));
		}
		set
		{
			_life=StaticFunctions.Encrypt(value.ToString());
		}
	}

	public int elapsedLife
	{
		get
		{
			return int.Parse(StaticFunctions.Decrypt(_elapsedLife));
		}
		set
		{
			_elapsedLife=StaticFunctions.Encrypt(value.ToString());
		}
	}

	public bool isDefeat;
	public static Player instance;

	void Awake()
	{
		instance=this;
		Data.gear=0;
	}

	public void Start()
	{
		Data.gear=0;
		isDefeat=false;
		int gearAdd = 0;
		// FIRE_STONE level n adds prop6[n-1]'s value to the starting gold; in a challenge whose
		// addGear is not -1, that amount replaces both the level's gold and the bonus.
		int dragonlv = ChallengePlane.GetStoreLevel(ChallengePropName.FIRE_STONE);
		if(dragonlv > 0)
		{
			gearAdd = (int)(ChallengeInfo.info.prop6[dragonlv - 1].propertyValue);
			Debug.Log("6 stone:"+gearAdd);
		}
		if(StaticFunctions.JudgeChallenge() && ChallengeNet.addGear != -1)
		{
			SetGear(ChallengeNet.addGear);
		}
		else
		{
			SetGear(SelectLevel.li.initGold_Normal + gearAdd);
		}

		// Hell levels take their maximum from hellInfo; all others get 20.
		if(SelectLevel.li.hellInfo!=null){
			life = SelectLevel.li.hellInfo.maxLife;
		}else{
			life=20;
		}
		elapsedLife=0;
		// Damage 0 only pushes the starting life to the HUD.
		SetLife(0);	
		
		// LIFE_STONE level n restores one life every prop1[n-1] seconds via AddLifeBackGround.
		int lifeLv = ChallengePlane.GetStoreLevel(ChallengePropName.LIFE_STONE);
		if(lifeLv > 0)
		{
			float lifeDua = ChallengeInfo.info.prop1[lifeLv - 1].propertyValue;
			StartCoroutine("AddLifeBackGround",lifeDua);
		}
	}	
	
	public void SetLife(int damage)
	{
		// Clamps to 0..life, so healing never exceeds the maximum. Example: life 20, elapsed 18,
		// damage 5 gives 23, clamped to 20, which triggers defeat.
		elapsedLife+=damage;
		if(elapsedLife>life){
			elapsedLife=life;
		}
		if(elapsedLife<0){
			elapsedLife=0;
		}
		UIButtonManager.ubm.ShowLife((life-elapsedLife).ToString());
		GameObject obj=UIButtonManager.ubm.txtLife.gameObject;
		//血量增加动画效果
		iTween.ScaleTo(obj,iTween.Hash("x",1.5f,"y",1.5f,"time",0.5f,"easetype","spring"));
		iTween.ScaleTo(obj,iTween.Hash("x",1,"y",1,"time",0.5f,"easetype","spring","delay",0.5f));

		// isDefeat makes defeat fire once; level 1000 goes straight back to Main instead of
		// showing the defeat page after 0.5 s.
		if(isDefeat==false && elapsedLife==life &&!Global.isPaused){
			Global.instance.UnloadInvisibleMonsterResource();

			isDefeat=true;
			if(SelectLevel.li.id==1000)
            {
				Loading.LoadLevelAsync("Main", false);
				return;
			}
			StartCoroutine(DefeatPageAppear(0.5f));
		}
	}

	public void SetLife_Replay(int damage)
	{
		elapsedLife+=damage;
		if(elapsedLife>life){
			elapsedLife=life;
		}
		if(elapsedLife<0){
			elapsedLife=0;
		}
		UIButtonManager.ubm.ShowLife((life-elapsedLife).ToString());
		GameObject obj=UIButtonManager.ubm.txtLife.gameObject;
		//血量增加动画效果
		iTween.ScaleTo(obj,iTween.Hash("x",1.5f,"y",1.5f,"time",0.5f,"easetype","spring"));
		iTween.ScaleTo(obj,iTween.Hash("x",1,"y",1,"time",0.5f,"easetype","spring","delay",0.5f));
	}

	IEnumerator DefeatPageAppear(float dua)
	{
		yield return new WaitForSeconds(dua);
		UIButtonManager.ubm.Defeat();
	}

	public void SetGear(int cnt)
	{
		Data.gear+=cnt;
		Global.instance.SetGearTowerButtonState();
		UIButtonManager.ubm.ShowGear(Data.gear.ToString());
	}

	public void SetGear_Replay(int cnt)
	{
		Data.gear+=cnt;
		Global.instance.SetGearTowerButtonState();
		UIButtonManager.ubm.ShowGear(Data.gear.ToString());
	}

	public void StartAddGearBackGround()
	{
		// Grants 1 gold at once and then every 5 seconds, with no stop of its own.
		StartCoroutine(AddGearBackGround(5));
	}
	
	IEnumerator AddGearBackGround(float dua)
	{
		while(true)
		{
			SetGear(1);
			yield return new WaitForSeconds(dua);
		}
	}

	IEnumerator AddLifeBackGround(float dua)
	{
		while(true)
		{
			yield return new WaitForSeconds(dua);
			SetLife(-1);
		}
	}
}
