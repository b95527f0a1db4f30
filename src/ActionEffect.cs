/*
 * Plays pooled sprite effects such as poison, blood, shields, bombs, hero skills and monster
 * deaths on one reusable object. A caller activates the object and then calls one effect method.
 * That method sets `who`, plays a named animation and arranges its own end through one of four
 * routes: an animation-complete delegate, a tween `oncomplete`, a timed coroutine, or `Invoke`.
 * Every ending goes through `DestroySelf` or `DestroySelf2` and hands the object to
 * `PoolManager.Despawn`. `OnDisable` then stops every coroutine and tween and resets the transform
 * and sprite, so the next effect starts clean.
 */
using PI;
using UnityEngine;
using System.Collections;

public class ActionEffect : MonoBehaviour {
	/// <summary>
	/// Set only by `AddBlood`; `OnDisable` runs it once when the object is deactivated and then
	/// clears it, so it cannot fire on a later reuse.
	/// </summary>
	private System.Action spriteEndAction;
    public PackedSprite sprite;
    /// <summary>
    /// Hides `Component.transform` with a cached reference, filled in `OnEnable` before any effect
    /// method uses it.
    /// </summary>
    new Transform transform;
    public string who;
    
    public int spawnCount;

    void OnEnable()
    {
        // A reused pooled object can keep the parent, scale and rotation a previous effect gave
        // it, so each activation detaches the object and resets them.
        transform = base.transform;
        transform.parent = null;
        transform.localScale = Vector3.one;
		transform.rotation = Quaternion.identity;

		sprite.Clear ();
        
        // Post-increment counts activations and wraps: when the stored value is 100, it becomes
        // 101 and is then reset to 0, so values run 0 through 100.
        if(spawnCount++ == 100)
            spawnCount = 0;
    }

	//毒
	public void PoisonEffect()
	{
		who = "PoisonEffect";
		// Started by name so `StopAllCoroutines` in `OnDisable` ends it. The routine shows the
		// animation, hides it, waits 2, 3 or 4 seconds (the integer `Random.Range` excludes 5),
		// then restarts itself, so it loops until the object is disabled.
		StartCoroutine ("PoisonEffectRoutine");
	}

	IEnumerator PoisonEffectRoutine()
	{
		sprite.Hide (false);
		sprite.PlayAnim ("PoisonEffect");

		float duration = sprite.GetCurAnim ().GetLength ();

		yield return new WaitForSeconds(duration);

		sprite.Hide (true);

		yield return new WaitForSeconds ((float)Random.Range (2, 5));
		yield return StartCoroutine ("PoisonEffectRoutine");
	}

	public void PoisonEffect(float duration)
	{
		// Unity cannot start a coroutine on an inactive object, so the call returns quietly
		// instead.
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		StartCoroutine (PoisonEffectRoutine (duration));
	}

	IEnumerator PoisonEffectRoutine(float duration)
	{
		sprite.Hide (false);
		sprite.PlayAnim ("PoisonEffect");
		yield return new WaitForSeconds (duration);
		sprite.Hide (true);
	}

    //toe增加猛将状态
    public void HeroicEffect()
    {
        who = "HeroicEffect";
        // There is no end step here; the effect stays until something else despawns the object.
        sprite.Hide(false);
        sprite.PlayAnim("Heroic");
    }

    public void NovaEffect(float w, float h)
    {
        who = "NovaEffect";
        // Raises the effect by half the given height, then stretches it 0.15 past the target size.
        // For w=1 and h=2 it moves up by 1 and scales to (1.15, 2.15).
        transform.localPosition += new Vector3(0, h * 0.5f, 0);

        sprite.Hide(false);
        sprite.PlayAnim("Nova");
        transform.localScale = new Vector3(w + 0.15f, h + 0.15f, 0);

    }

	public void AddBlood(System.Action _spriteEndAction=null)
	{
		// The callback does not run when the animation ends. It runs later in `OnDisable`, after
		// `DestroySelf2` despawns the object.
		spriteEndAction = _spriteEndAction;
        who = "AddBlood";
        StaticFunctions.SetZAxis(transform, -0.2f);
		sprite.PlayAnim ("addBlood");

        // Invoked by method name, so `DestroySelf2` must keep that name. The delay is the current
        // animation's length.
        Invoke("DestroySelf2", sprite.GetCurAnim().GetLength());
	}

    public void Blood(Vector3 pos)
    {
        who = "Blood";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("Blood");

        // Slides to `pos` over 0.2 seconds and despawns when the tween completes.
        MuTween.MoveTo(gameObject,
            MuTween.Hash("x", pos.x, "y", pos.y,"time", 0.2f,
            "easetype", MuEaseType.linear,"oncomplete", new System.Action(DestroySelf2)));
    }

    public void Invincible(float dua)
    {
        // The string form of `StartCoroutine` passes one argument and can be stopped by
        // `StopAllCoroutines`.
        StartCoroutine("Invincible_Routine", dua);
    }

    IEnumerator Invincible_Routine(float dua)
    {
        who = "Invincible";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("Invincible");

        yield return new WaitForSeconds(dua);

        DestroySelf2();
    }

    public void AddShield(PackedSprite monsterSprite)
    {
        who = "AddShield";
        sprite.PlayAnim("Shield2");
        // Stretches the shield horizontally to the monster's width. A monster 2 wide and a shield
        // sprite 1 wide give scaleX 2.
        float scaleX = monsterSprite.width / sprite.width;
        transform.localScale = new Vector3(scaleX, 1, 1);
    }

	// 炮塔Spawn特效
	public void TowerBottom()
	{
		who = "TowerBottom";
		sprite.PlayAnim ("TowerBottom");
		// `DestroySelf` receives the sprite, clears this delegate and despawns when the animation
		// completes.
		sprite.SetAnimCompleteDelegate(DestroySelf);
	}
	// 炮塔Destroy特效
	public void TowerDestroy()
	{
		who = "TowerDestroy";
		sprite.PlayAnim ("TowerDestroy");
		sprite.SetAnimCompleteDelegate(DestroySelf);
	}

    public void Gear(int gearNum)
    {
        who = "Gold";

        StartCoroutine("GearRoutine", gearNum);
    }

    IEnumerator GearRoutine(int gearNum)
    {
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("Gear");

        float dua = sprite.GetCurAnim().GetLength();

        yield return new WaitForSeconds(dua);

        // After the animation, a damage number is spawned under `UIButtonManager.ubm`. This
        // effect's world x and y are used as the number's local position.
        var obj = PoolManager.Spawn("DamageNum", Vector3.zero);

        obj.transform.parent = UIButtonManager.ubm.transform;
        obj.transform.localPosition = new Vector3(transform.position.x, transform.position.y, 0);
        obj.GetComponent<DamageNum>().ShowNum("+" + gearNum.ToString(),.4f);

        // The gear amount reaches the player only after the animation has finished playing.
        Player.instance.SetGear(gearNum);
        DestroySelf2();
    }

    public void CannonBomb(int type)
    {
        who = "CannonBomb";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("CannonBomb"+type);

        // Only types 1 and 2 are enlarged to 1.5; other types keep unit scale.
        if(type == 1 || type == 2)
            transform.localScale = new Vector3(1.5f,1.5f,1);

        sprite.SetAnimCompleteDelegate(DestroySelf);

    }

    public void MagicBomb()
    {
        who = "MagicBomb";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("magic");

        sprite.SetAnimCompleteDelegate(DestroySelf);
    }

	public void WillCombine(bool isNine)
	{
		who = "combine1";

		// Tilts the effect 45° about X. The looping tween then turns it 1080° (three turns) about
		// Z every 10 seconds until `OnDisable` stops tweens.
		transform.rotation = Quaternion.Euler (45, 0, 0);
        if (isNine)
            sprite.PlayAnim("willcombine_nine");
        else
		    sprite.PlayAnim ("willcombine");

		MuTween.RotateTo(gameObject,MuTween.Hash(
			"z", 1080f,
			"time", 10f,
			"easetype", MuEaseType.linear,"looptype",LoopType.loop));
	}

	public void WillCombine2()
	{
		who = "combine2";
		StaticFunctions.SetZAxis (transform, -0.2f);
		transform.rotation = Quaternion.Euler (45, 0, 0);
		sprite.PlayAnim ("willcombine2");
	}

	public void FireBallBomb()
	{
		who = "combine2";
		StaticFunctions.SetZAxis (transform, -0.2f);
		sprite.PlayAnim ("fireBallBomb");
		sprite.SetAnimCompleteDelegate (DestroySelf);
	}

	public void HeroSkill1()
	{
		who = "heroskill1";
		StaticFunctions.SetZAxis (transform, -0.2f);
		sprite.PlayAnim ("HeroSkill1");
		sprite.SetAnimCompleteDelegate (DestroySelf);
	}

	public void HeroSkill2()
	{
		who = "heroskill2";
		StaticFunctions.SetZAxis (transform, 0f);
		sprite.PlayAnim ("HeroSkill2");

		// After a 0.4 s delay, `ChangeColor` fades the sprite's alpha from 1 to 0 over 2 s, and
		// the object then despawns.
		MuTween.ValueTo(gameObject,MuTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", 2f,
			"delay", 0.4f,
			"easetype", MuEaseType.linear,
			"onupdate", new System.Action<float>(ChangeColor),
			"oncomplete", new System.Action(DestroySelf2)));
	}

	public void HeroSkill3()
	{
		who = "heroskill2";
		StaticFunctions.SetZAxis (transform, 0f);
		sprite.PlayAnim ("HeroSkill3");

		MuTween.ValueTo(gameObject,MuTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", 2f,
			"delay", 0.4f,
			"easetype", MuEaseType.linear,
			"onupdate", new System.Action<float>(ChangeColor),
			"oncomplete", new System.Action(DestroySelf2)));
	}

	public void Spark()
	{
		who = "spark";
		StaticFunctions.SetZAxis (transform, -0.2f);
		sprite.PlayAnim ("Spark");
		sprite.SetAnimCompleteDelegate (DestroySelf);
	}

    public void Spark(float dua)
    {
        StartCoroutine("Spark_Routine", dua);
    }

    IEnumerator Spark_Routine(float dua)
    {
        who = "spark";
        StaticFunctions.SetZAxis(transform, -0.2f);
        // The second argument is a random integer from 1 to 4.
        sprite.PlayAnim("Spark2",Random.Range(1,5));

        yield return new WaitForSeconds(dua);
        DestroySelf2();
    }

    /// <summary>
    /// Coefficients of the quadratic y = a·x² + b·x + c that `GetY` evaluates for `Shield1`'s
    /// movement.
    /// </summary>
    float coefA, coefB, coefC;
	public void Shield1()
	{
		who = "Shield1";
        StaticFunctions.SetZAxis(transform, 0);
        sprite.PlayAnim("Shield1");

		// This iTween call names its callbacks by string, so `ChangeColor` and `DestroySelf2` must
		// keep those names.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1,"to", 0,"time", 4f,"delay", 0.4f,"easetype", "linear","onupdate", "ChangeColor", "oncomplete", "DestroySelf2"));

		float tarX = 0.2f;
		Vector3 endPos = transform.position + new Vector3 (0.1f, -0.05f, 0);
		// Coefficients come from the start point, an end point offset by (0.1, -0.05) and `tarX`.
		// Tweening x over 0.3 s then drives `ChangeX`, which places y on that curve.
		float[] abc = StaticFunctions.Parse (transform.position, endPos, tarX, true);
		coefA = abc [0];
		coefB = abc [1];
		coefC = abc [2];
		iTween.ValueTo (gameObject, iTween.Hash("from", transform.position.x,"to", endPos.x,"time", 0.3f,"easetype", "linear","onupdate", "ChangeX"));
	}

    public void Flag()
    {
        who = "flag";
        StaticFunctions.SetZAxis(transform, -0.2f);

        sprite.PlayAnim("Flag");
        sprite.SetAnimCompleteDelegate(DestroySelf);
    }

    public void PlayEffect(string animName,float destroyTime, System.Action DestroyEvent=null)
    {
        // `who` is left unchanged. `DestroyEvent`, if given, runs just before the object despawns
        // after `destroyTime`.
        sprite.PlayAnim(animName);
        StartCoroutine(Destroy_Routine(destroyTime, DestroyEvent));

    }

    IEnumerator Destroy_Routine(float destroyTime, System.Action DestroyEvent)
    {
        yield return new WaitForSeconds(destroyTime);
        if (DestroyEvent != null)
            DestroyEvent();
        DestroySelf2();
    }

    public void Hero3_Skill2()
    {
        who = "Hero3_Skill2";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("Hero3_Skill2");

        // Scales up to 30 in x and y over 0.3 s, then despawns.
        MuTween.ScaleTo(gameObject,
            MuTween.Hash("y", 30f,"x",30f, "time", 0.3f,
            "easetype", MuEaseType.linear,
            "oncomplete", new System.Action(DestroySelf2)));
    }

    public void Hero3_Skill3(float duration)
    {
        StartCoroutine("Hero3_Skill3_Routine", duration);
    }

    IEnumerator Hero3_Skill3_Routine(float duration)
    {
        who = "Hero3_Skill3";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("Hero3_Skill3");

        yield return new WaitForSeconds(duration);

        DestroySelf2();

    }

    public void LongGui()
    {
        who = "LongGui";
        StaticFunctions.SetZAxis(transform, -0.2f);
        sprite.PlayAnim("LongGui");

        sprite.SetAnimCompleteDelegate(DestroySelf);
    }

    public void MonsterDie(DieStyle style)
    {
        StartCoroutine(MonsterDie_Routine(style));
    }

    IEnumerator MonsterDie_Routine(DieStyle style)
    {
        // Any style other than the three named ones plays the plain "die" animation.
        switch (style)
        {
            case DieStyle.blood:
                sprite.PlayAnim("die");
                break;
            case DieStyle.dogmeat:
                sprite.PlayAnim("die_cannon");
                break;
            case DieStyle.magic:
                sprite.PlayAnim("die_magic");
                break;
            default:
                sprite.PlayAnim("die");
                break;
        }

        float dur = sprite.GetCurAnim().GetLength();

        // The death animation is followed by a 2 s hold, a 0.5 s fade to transparent, and a 0.7 s
        // wait. The fade tween is then stopped before the object despawns.
        yield return new WaitForSeconds(dur + 2);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5f, "easetype", "linear", "onupdate", "ChangeColor"));

        yield return new WaitForSeconds(0.7f);
        iTween.Stop(gameObject);
        DestroySelf2();
    }

    private void ChangeX(float val)
    {
        transform.position = new Vector3(val, GetY(val), transform.position.z);
    }

    private float GetY(float posX)
    {
        float res = coefA * posX * posX + coefB * posX + coefC;
        // A NaN result, for example from coefficients that could not be solved, puts the object at
        // y = 100.
        if (float.IsNaN(res))
            return 100;
        return res;
    }

    private void ChangeColor(float val)
    {
        sprite.SetColor(new Color(1, 1, 1, val));
    }

    /// <summary>
    /// Public and parameterless so that `Invoke`, tween `oncomplete` callbacks and other code can
    /// end the effect.
    /// </summary>
    public void DestroySelf2()
    {
		transform.parent = null;
		PoolManager.Despawn (gameObject);
    }

    private void DestroySelf(SpriteBase sb)
    {
		// Clears the delegate first so it cannot fire again after this pooled sprite is reused.
		sb.SetAnimCompleteDelegate (null);
		transform.parent = null;
		PoolManager.Despawn (gameObject);
    }

    void OnDisable()
    {
		// Every coroutine, tween, animation and transform change is undone here because the pool
		// reuses this object for an unrelated effect.
		if (spriteEndAction != null) {
			spriteEndAction ();
			spriteEndAction = null;
		}
		sprite.SetAnimCompleteDelegate (null);
        StopAllCoroutines();
        iTween.Stop(gameObject);
        MuTween.Stop(gameObject);
		sprite.StopAnim ();
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;

        sprite.Clear();
    }
}
