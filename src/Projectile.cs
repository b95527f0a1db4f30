/*
 * Drives one pooled tower or skill projectile from launch until it returns to the pool. A caller
 * first configures it with SetTower, FireBall or Egg. SetTower picks the type, animation and flags
 * from the tower ID. SetTarget, SetBranchTarget or SetSpreadTarget then launches it. Arrows and
 * plain cannons fly a parabola, boom cannons rise and then follow a random Bezier curve, lasers
 * stretch a trigger beam, and magic bolts stretch a sprite between the source and the target.
 * Tween callbacks end in Ground or an ApplyDamage method, which deals single, splash or lingering
 * damage and finally calls DestroySelf to hand the object back to PoolManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PI;

public class Projectile : MonoBehaviour {
    public TowerManager2 towerScript;
    /// <summary>
    /// Current target entry; StaticFunctions.IsALive is checked against it before every hit, and a
    /// laser keeps firing only while it passes.
    /// </summary>
    public MonsterOneSpawnCount victim;
    /// <summary>
    /// Aim point; SetTarget raises it by 0.3 of the victim's sprite height when the victim is
    /// alive.
    /// </summary>
    public Vector3 targetPos;
    public int damage;
    public PackedSprite sprite;

    #region self
    private ProjectileType projectileType;
    private Transform _tr;
    private Vector3 startPt;
    private Vector3 endPt;
    /// <summary>
    /// Cubic Bezier control points for the boom cannon's descent: the apex, two random points, and
    /// endPt.
    /// </summary>
    private Vector3[] cp = new Vector3[4];
    /// <summary>
    /// Parabola coefficients from StaticFunctions.Parse; OnUpdate feeds x through them to get y.
    /// </summary>
    private float[] abc;
    /// <summary>
    /// Previous position, used to turn the sprite along its direction of travel.
    /// </summary>
    private float preX, preY;
    /// <summary>
    /// Depth used while flying; SetTower sets it to 0.1 for towers 11 to 15 and to -0.1 for all
    /// others.
    /// </summary>
    private float vecZ;
    private bool isRotate;
    private bool isPoison;
    private bool isGround;
    private bool isLaser;
    private bool isBoom;
    private bool isSpread;
    private bool isBranch;
    private bool isEgg;
    #endregion

    #region for Poison
    public GameObject poisonObj;
    public ParticleSystem nowParticle;
    #endregion

    #region for Boom
    public GameObject boomObj;
    #endregion
    

    /// <summary>
    /// Monsters currently inside the laser's trigger box, filled by OnTriggerStay and emptied by
    /// OnTriggerExit and DamageFunction.
    /// </summary>
    private List<MonsterOneSpawnCount> laserEnemy = new List<MonsterOneSpawnCount>();
    /// <summary>
    /// Counts OnUpdate calls so the first call after launch skips rotation, because preX and preY
    /// still hold values from an earlier flight.
    /// </summary>
    private int rotateCount = 0;
    /// <summary>
    /// Box collider that CannonRun adds for lasers; OnDisable and DamageFunction destroy it so a
    /// reused instance has no trigger.
    /// </summary>
    private BoxCollider bc;
    /// <summary>
    /// Square of the tower's attack range; SpreadDamage uses it to scale damage down with distance.
    /// </summary>
    private float rangeSqrMagnitude;
    private List<MonsterOneSpawnCount> spreadMonsters;
    private List<MonsterOneSpawnCount> branchMonsters = new List<MonsterOneSpawnCount>();
    /// <summary>
    /// Grid index of an egg, removed from Global.eggedGrids when the egg explodes.
    /// </summary>
    private int curIndex;
    /// <summary>
    /// Landing points for tower 25's follow-up blasts, filled by GetBoomPositions before launch.
    /// </summary>
    private List<Vector3> boomPositions = new List<Vector3>();
    /// <summary>
    /// Shared by all lasers; it cycles from 0 to 10 so that overlapping beams get slightly
    /// different depths.
    /// </summary>
    private static int laserCount = 0;

    public enum ProjectileType {
        arrow=1,
        cannon=2,
        magic=3,
        fireball=4
    }

    #region Default MonoBehaviour
    void Awake() {
        // Cached so the many per-frame position and rotation writes avoid repeated transform
        // lookups.
        _tr = transform;
    }

    /// <summary>
    /// Pooled objects are reused, so every flag set by SetTower, FireBall or Egg is cleared here
    /// before the next configuration.
    /// </summary>
    void OnEnable() {
        isPoison = false;
        isGround = false;
        isLaser = false;
        isBoom = false;
        isSpread = false;
        isBranch = false;
        isEgg = false;
        vecZ = -0.1f;
        _tr.localScale = Vector3.one;
        _tr.rotation = Quaternion.identity;
    }

    void Update() {
        // At game end every projectile despawns except eggs, which stay on their grid.
        if (Global.isEnd && !isEgg) {
            DestroySelf();
        }
    }

    /// <summary>
    /// Tween callback for parabolic flight: newValue is the current x, which moves linearly from
    /// startPt.x to endPt.x.
    /// </summary>
    void OnUpdate(float newValue) {
        // A cannon that has already landed ignores any update that arrives late.
        if(projectileType==ProjectileType.cannon&&isGround)return;
        float x = newValue;
        float y = StaticFunctions.GetY(x, abc);
        _tr.position = new Vector3(x, y, vecZ);
        if (isRotate) {
            float z = Mathf.Atan2(y - preY, x - preX);
            // Rotation is skipped on the first call (rotateCount 0) and applied on later calls,
            // once preX and preY hold a point from this flight.
            if (rotateCount++ != 0) {
                _tr.rotation = Quaternion.Euler(0f, 0f, z * Mathf.Rad2Deg);
            }
            preX = x;
            preY = y;
        }
    }

    /// <summary>
    /// Fills abc with the arc through startPt and endPt. Parse gets a flag telling it whether the
    /// target is higher than the start.
    /// </summary>
    void SetABC(float waveHeight) {
        abc = new float[3];
        float endY_minus_startY = endPt.y - startPt.y;
        if (endY_minus_startY > 0) {
            abc = StaticFunctions.Parse(startPt, endPt, waveHeight,true);
        }
        else {
            abc = StaticFunctions.Parse(startPt, endPt, waveHeight,false);
        }
    }

    /// <summary>
    /// Completion callback for parabolic and Bezier flights. It routes the landing to the
    /// type-specific damage handler.
    /// </summary>
    void Ground() {
        isGround = true;
        switch (projectileType) {
            case ProjectileType.arrow:
            Arrow_ApplyDamage();
            break;
            case ProjectileType.cannon:
            Cannon_ApplyDamage();
            // A landed cannon shell is drawn upright whatever angle it arrived at.
            _tr.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Fades the sprite's alpha from 1 to 0 over 3 seconds, then despawns.
    /// </summary>
    void DS() {
        float t = 3;
        MuTween.ValueTo(gameObject, MuTween.Hash(
            "from", 1f, "to", 0f, "time", t, "easetype", MuEaseType.linear,
            "onupdate", new Action<float>(ChangeColor),
            "oncomplete", new Action(DestroySelf)));
    }

    void ChangeColor(float var) {
        sprite.SetColor(new Color(1f, 1f, 1f, var));
    }

    /// <summary>
    /// Stops coroutines and tweens and restores the sprite colour and transform before handing the
    /// object back to the pool. Damage methods call it as their last step.
    /// </summary>
    public void DestroySelf() {
        StopAllCoroutines();
        MuTween.Stop(gameObject);
        sprite.StopAnim();
        sprite.SetColor(new Color(1f, 1f, 1f, 1f));
        _tr.localScale = Vector3.one;
        _tr.rotation = Quaternion.identity;
        PI.PoolManager.Despawn(gameObject);
    }

    /// <summary>
    /// Runs when the pool deactivates the object. It destroys per-flight children and components
    /// and resets the anchor, because lasers, fireballs and magic hits change it.
    /// </summary>
    void OnDisable() {
        _tr.rotation = Quaternion.identity;

        _tr.localScale = Vector3.one;
        _tr.position = new Vector3(0, 0, 0.1f);
        iTween.Stop(gameObject);
        MuTween.Stop(gameObject);
        StopAllCoroutines();
        // The poison particle is destroyed here only for poison arrows. Boom cannons destroy
        // theirs on impact in Boom_ApplyDamage.
        if (isPoison) {
            isPoison = false;
            if (nowParticle != null) {
                Destroy(nowParticle.gameObject);
            }
        }
        
        if (bc != null) {
            Destroy(bc);
        }
        sprite.SetAnchor(PackedSprite.ANCHOR_METHOD.LOWER_CENTER);
        sprite.Clear();
    }
    #endregion

    #region Arrow
    void ArrowRun() {
        // A target that died before launch gets no flight; the arrow returns to the pool straight
        // away.
        if (!StaticFunctions.IsALive(victim)) {
            DestroySelf();
            return;
        }
        _tr.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
        // Launch point drops 0.1 and the arc rises 0.5 over a flight of 0.5 seconds, with x
        // tweened linearly.
        startPt.y -= 0.1f;
        SetABC(0.5f);
        rotateCount = 0;
        MuTween.ValueTo(gameObject, MuTween.Hash(
            "from", startPt.x, "to", endPt.x, "time", 0.5f, "easetype", MuEaseType.linear,
            "onupdate", new Action<float>(OnUpdate),
            "oncomplete", new Action(Ground)));
        StartCoroutine("ChangeArrowZ");
    }

    /// <summary>
    /// Waits three frames, then moves the arrow to depth -0.1. Arrows from towers 11 to 15
    /// therefore start at 0.1 and come to the front shortly after launch.
    /// </summary>
    IEnumerator ChangeArrowZ() {
        int i=0;
        while (i < 3) {
            yield return null;
            i++;
        }
        vecZ = -0.1f;
    }

    void Arrow_ApplyDamage() {
        if (!StaticFunctions.IsALive(victim)) {
            DestroySelf();
        }
        else {
            // The hit applies damage immediately, then the arrow plays its blood animation and
            // despawns when the animation ends.
            MySoundManager.instance.PlaySound(AllSound.GetAudioClip("arrowHit"), 0.2f);
            victim.mo.ApplyDamage(damage, towerScript.damageType, DieStyle.blood);
            if (isPoison) {
                // Poison reuses the tower's slowDuration and slowPer, truncated to int, as the
                // poison parameters.
                victim.mo.Poison((int)towerScript.slowDuration, (int)towerScript.slowPer);
                if (nowParticle != null) {
                    Destroy(nowParticle.gameObject);
                }
            }
            sprite.PlayAnim("blood");
            Invoke("DestroySelf", sprite.GetCurAnim().GetLength());
        }
    }
    #endregion

    #region Cannon
    void CannonRun() {
        if (isLaser) {
            // Post-increment: each call uses 1 to 10, and the call that finds 10 resets to 0, so z
            // goes from -0.121 down to -0.130 and then back to -0.120.
            if (laserCount++ == 10) {
                laserCount = 0;
            }
            Vector3 tmpPos = _tr.position;
            tmpPos.z = -0.12f - (laserCount * 0.001f);
            _tr.position = tmpPos;
            targetPos.z = _tr.position.z;
            sprite.SetOffset(new Vector3(-0.1f, 0f, 0f));
            float z = Mathf.Atan2(targetPos.y - _tr.position.y, targetPos.x - _tr.position.x);
            _tr.rotation = Quaternion.Euler(0f, 0f, z * Mathf.Rad2Deg);
            // The beam starts with zero length and grows along local x to length 3 in 0.1 seconds.
            // The height is scaled by skill1Value percent, so 50 gives 1.5.
            _tr.localScale = new Vector3(0, 1, 1);
            float yScale = 1 + towerScript.towerSumProperty.skill1Value * 0.01f;
            MuTween.ScaleTo(gameObject,MuTween.Hash(
                "x",3f,"y",yScale,"time",0.1f,"easetype",MuEaseType.linear));
            StartCoroutine("ChangeDir");
            bc = GetComponent<BoxCollider>();
            if (bc == null) {
                bc = gameObject.AddComponent<BoxCollider>();
            }
            // The collider matches the grown beam: 3 units long, with its centre at 1.5 so it
            // extends forward from the pivot, and 0.05 high times the same skill factor.
            bc.size = new Vector3(3f, 0.05f * (1 + towerScript.towerSumProperty.skill1Value * 0.01f), 0.5f);
            bc.center = new Vector3(3f / 2f, 0f, 0f);
            bc.isTrigger = true;
            StartCoroutine("DamageFunction");
        }
        else if (isBoom) {
            // The boom shell first rises 1 unit in 0.1 seconds, then UpEnd starts the curved
            // descent.
            _tr.rotation = Quaternion.Euler(0f, 0f, 90f);
            MuTween.ValueTo(gameObject, MuTween.Hash(
                "from", startPt.y, "to", startPt.y + 1f, "time", 0.1f, "easetype", MuEaseType.linear,
                "onupdate", new Action<float>(OnUpdateUp),
                "oncomplete", new Action(UpEnd)));
        }
        else {
            // A plain cannon shell flies a higher arc (0.8) and more slowly (0.8 seconds) than an
            // arrow.
            SetABC(0.8f);
            MuTween.ValueTo(gameObject, MuTween.Hash(
                "from", startPt.x, "to", endPt.x, "time", 0.8f, "easetype", MuEaseType.linear,
                "onupdate", new Action<float>(OnUpdate),
                "oncomplete", new Action(Ground)));
        }
    }

    void OnUpdateUp(float y) {
        Vector3 tmpPos = _tr.position;
        tmpPos.y = y;
        _tr.position = tmpPos;
        _tr.rotation = Quaternion.Euler(0f, 0f, 90f);
        // Storing the point reached lets OnUpdateBezier's first angle be measured from the apex.
        preX = tmpPos.x;
        preY = tmpPos.y;
    }

    void UpEnd() {
        //Down
        cp[0] = _tr.position;
        // The two middle control points are random offsets within radius 5 of the apex, so each
        // boom shell falls along a different curve onto endPt.
        Vector2 tmpV = UnityEngine.Random.insideUnitCircle*5f;
        cp[1] = new Vector3(cp[0].x + tmpV.x, cp[0].y + tmpV.y, -0.1f);
        tmpV = UnityEngine.Random.insideUnitCircle*5f;
        cp[2] = new Vector3(cp[0].x + tmpV.x, cp[0].y + tmpV.y, -0.1f);
        cp[3] = endPt;
        MuTween.ValueTo(gameObject, MuTween.Hash(
            "from", 0f, "to", 1f, "time", 0.7f, "easetype", MuEaseType.linear,
            "onupdate", new Action<float>(OnUpdateBezier),
            "oncomplete", new Action(Ground)));
    }

    /// <summary>
    /// t runs from 0 to 1 over 0.7 seconds; the shell faces along the chord from the previous
    /// point.
    /// </summary>
    void OnUpdateBezier(float t) {
        Vector3 tmpV = StaticFunctions.PointOnCubicBezier(cp, t);
        _tr.position = new Vector3(tmpV.x, tmpV.y, vecZ);
        if (isRotate) {
            float angle = Mathf.Atan2(tmpV.y - preY, tmpV.x - preX);
            _tr.rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
            preX = tmpV.x;
            preY = tmpV.y;
        }
    }

    void OnTriggerStay(Collider other) {
        // Only colliders on the Monster_Attack layer count. Their MonsterOne sits on the parent
        // transform.
        if (other.gameObject.layer == LayerMask.NameToLayer("Monster_Attack")) {
            MonsterOne mo = other.transform.parent.GetComponent<MonsterOne>();
                MonsterOneSpawnCount tmpMosc = MonsterOneSpawnCountInLaserEnemy(mo);
                // Each monster is added only once, keyed by its MonsterOne, together with its
                // spawnCount at the time it entered.
                if(tmpMosc==null)
                {
                    tmpMosc = new MonsterOneSpawnCount();
                    tmpMosc.mo = mo;
                    tmpMosc.spawnCount = mo.spawnCount;
                    laserEnemy.Add(tmpMosc);
                }
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Monster_Attack")) {
            MonsterOne mo = other.transform.parent.GetComponent<MonsterOne>();
            MonsterOneSpawnCount tmpMosc = MonsterOneSpawnCountInLaserEnemy(mo);
            if (tmpMosc != null) {
                laserEnemy.Remove(tmpMosc);
            }
        }
    }

    /// <summary>
    /// Linear search by MonsterOne reference; it returns null when the monster is not in the list.
    /// </summary>
    MonsterOneSpawnCount MonsterOneSpawnCountInLaserEnemy(MonsterOne mo) {
        MonsterOneSpawnCount tmpMosc = null;
        int lsnCount=laserEnemy.Count;
        for (int i = 0; i < lsnCount;i++ ) {
            if (laserEnemy[i].mo == mo) {
                tmpMosc = laserEnemy[i];
                break;
            }
        }
        return tmpMosc;
    }

    void DamageEnemy() {
        // Hits every monster currently inside the beam that is still alive, with the laser's full
        // damage each.
        for (int i = 0, lsnCount = laserEnemy.Count; i < lsnCount; i++) {
            if (StaticFunctions.IsALive(laserEnemy[i])) {
                laserEnemy[i].mo.ApplyDamage(damage, towerScript.damageType, DieStyle.dogmeat);
            }
        }
    }

    /// <summary>
    /// Laser damage loop. It waits one frame so trigger callbacks can fill laserEnemy, then ticks
    /// every 0.3 seconds while the main victim lives. A victim that lives 1 second gets ticks at
    /// about 0, 0.3, 0.6 and 0.9 seconds.
    /// </summary>
    IEnumerator DamageFunction() {
        laserEnemy.Clear();
        yield return null;
        while (true) {
            if (!StaticFunctions.IsALive(victim)) {
                break;
            }
            DamageEnemy();
            yield return new WaitForSeconds(0.3f);
        }
        laserEnemy.Clear();
        // Clears the tower's references to this laser before despawning, so the tower knows the
        // beam is gone.
        towerScript.laserProjectile=null;
        towerScript.laserTarget=null;
        StopAllCoroutines();
        if (bc != null) {
            Destroy(bc);
        }
        _tr.localScale = Vector3.one;
        DestroySelf();
    }

    /// <summary>
    /// Every 0.02 seconds it re-aims the beam at the victim's position, raised 0.2, for as long as
    /// the victim lives.
    /// </summary>
    IEnumerator ChangeDir() {
        while (true) {
            yield return new WaitForSeconds(0.02f);
            if (StaticFunctions.IsALive(victim)) {
                targetPos = victim.mo._transform.position+new Vector3(0f,0.2f,0f);
                targetPos.z = _tr.position.z;
                float angle = Mathf.Atan2(targetPos.y - _tr.position.y, targetPos.x - _tr.position.x);
                _tr.rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
            }
        }
    }

    /// <summary>
    /// Routes a cannon landing: lasers to a single hit, boom shells to splash plus burning ground,
    /// all others to a plain splash.
    /// </summary>
    void Cannon_ApplyDamage() {
        if (!isLaser) {
                if (isBoom) {
                    Boom_ApplyDamage();
                }
                else {
                    Common_Cannon_ApplyDamage();
                }
        }
        else {
            Laser_ApplyDamage();
        }
    }

    void Common_Cannon_ApplyDamage() {
        // Splash radius is the tower's jiansheRange. Every monster collider inside it with a
        // parent takes the full damage.
        RangeDamage(damage, towerScript.jiansheRange, towerScript.damageType, DieStyle.dogmeat);
        _tr.localScale = new Vector3(1, 1, 1);
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("explosion"), 1f);
        if (!Global.isEffectsPause) {
            Vector3 tmpPos = _tr.position + new Vector3(0f, 0.3f, -0.1f);
            GameObject obj = PI.PoolManager.Spawn("ActionEffect", tmpPos);
            // Towers above level 3 get effect variant 4; others get variant 1.
            if(towerScript.level>3)obj.GetComponent<ActionEffect>().CannonBomb(4);
            else obj.GetComponent<ActionEffect>().CannonBomb(1);
        }
        StaticFunctions.SetZAxis(_tr, 0f, false);
        // The shell sinks 0.15, shows its ground animation and then fades out through DS.
        _tr.position += new Vector3(0f, -0.15f, 0f);
        sprite.PlayAnim("cannonInGround");
        DS();
    }

    /// <summary>
    /// Spawns one follow-up blast at each stored position, 0.1 seconds apart. Each blast uses the
    /// tower's attackForceAdditional as damage and 0.7 of the splash radius.
    /// </summary>
    IEnumerator Boom() {
        int cnt = boomPositions.Count;
        for (int i = 0; i < cnt; i++) {
            yield return new WaitForSeconds(0.1f);
            GameObject obj = PoolManager.Spawn("Projectile", boomPositions[i]);
            obj.name = "Projectile";
            Projectile script = obj.GetComponent<Projectile>();
            script.Boom_Routine(towerScript.attackForceAdditional, towerScript.jiansheRange * 0.7f);
        }
    }

    /// <summary>
    /// Overlap test at z 0, so a monster's depth never affects whether it is hit. The MonsterOne is
    /// read from each collider's parent.
    /// </summary>
    void RangeDamage(int _damage, float _range, DamageType _dt=DamageType.physicalDamage, DieStyle _ds=DieStyle.dogmeat) {
        Vector3 center = new Vector3(_tr.position.x, _tr.position.y, 0f);
        Collider[] cols = Physics.OverlapSphere(center, _range,(int)Global.attackMonsterLayer);
        for (int i = 0, cnt = cols.Length; i < cnt; i++) {
            if(cols[i].transform.parent==null)continue;
            GameObject obj=cols[i].transform.parent.gameObject;
            MonsterOne enemyScript = obj.GetComponent<MonsterOne>();
            enemyScript.ApplyDamage(_damage,_dt,_ds);
        }
    }

    /// <summary>
    /// Entry point for a follow-up blast spawned by Boom. It deals one physical splash, then leaves
    /// burning ground via RedHot.
    /// </summary>
    void Boom_Routine(int _damage, float _range) {
        damage = _damage;
        RangeDamage(damage, _range, DamageType.physicalDamage, DieStyle.dogmeat);
        _tr.localScale = Vector3.one;
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("explosion"), 1f);
        if (!Global.isEffectsPause) {
            GameObject obj = PoolManager.Spawn("ActionEffect", _tr.position + new Vector3(0f, 0.3f, -0.11f));
            obj.GetComponent<ActionEffect>().CannonBomb(4);
        }
        StaticFunctions.SetZAxis(_tr, 0f, false);
        sprite.PlayAnim("cannonInGround2");
        StartCoroutine("RedHot");
    }

    void Boom_ApplyDamage() {
        _tr.rotation = Quaternion.identity;
        RangeDamage(damage, towerScript.jiansheRange, towerScript.damageType, DieStyle.dogmeat);
        _tr.localScale = new Vector3(1, 1, 1);
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("explosion"), 1f);
        if (!Global.isEffectsPause) {
            Vector3 tmpPos = _tr.position + new Vector3(0f, 0.3f, -0.1f);
            GameObject obj = PoolManager.Spawn("ActionEffect", tmpPos);
            if (towerScript.level > 3) obj.GetComponent<ActionEffect>().CannonBomb(4);
            else obj.GetComponent<ActionEffect>().CannonBomb(1);
        }
        StaticFunctions.SetZAxis(_tr, 0f, false);
        sprite.PlayAnim("cannonInGround2");
        // Of the two boom towers, only 25 spawns follow-up blasts; 27 just leaves burning ground.
        if (towerScript.towerID == 25) {
            StartCoroutine("Boom");
        }
        StartCoroutine("RedHot");
        if (nowParticle != null) {
            Destroy(nowParticle.gameObject);
        }
    }

    /// <summary>
    /// Single magic-style hit on the victim, if it is alive, followed by despawn. A laser reaches
    /// this only when its cannon flight ends through Ground.
    /// </summary>
    void Laser_ApplyDamage () {
        if (!StaticFunctions.IsALive(victim)) {
            StaticFunctions.SetZAxis(_tr, 0f, false);
            sprite.SetAnchor(PackedSprite.ANCHOR_METHOD.LOWER_CENTER);
            DestroySelf();
            return;
        }
        if (StaticFunctions.IsALive(victim)) {
            victim.mo.ApplyDamage(damage, towerScript.damageType,DieStyle.magic);
        }
        StaticFunctions.SetZAxis(_tr, 0f, false);
        sprite.SetAnchor(PackedSprite.ANCHOR_METHOD.LOWER_CENTER);
        DestroySelf();
    }

    /// <summary>
    /// Parameterised burning ground. The fade lasts stayTime plus 1, and damage ticks (int)stayTime
    /// times. For example, stayTime 3.5 gives 3 ticks and a fade of 4.5 seconds.
    /// </summary>
    public IEnumerator RedHot(RedHotParameter rhp) {
        transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        StaticFunctions.SetZAxis(_tr, 0f, false);
        sprite.PlayAnim("cannonInGround2");
        MuTween.ValueTo(gameObject, MuTween.Hash(
            "from", 1f, "to", 0f, "time", rhp.stayTime+1f, "easetype", MuEaseType.linear,
            "onupdate", new Action<float>(ChangeColor),
            "oncomplete", new Action(DestroySelf)));
        for (int i = 0; i < (int)rhp.stayTime;i++ ) {
            RangeDamage(rhp.damageValue, rhp.range, rhp.damageType, rhp.dieStyle);
            yield return new WaitForSeconds(rhp.interval);
        }
    }

    /// <summary>
    /// Default burning ground: 8 physical ticks in radius 0.2, every 0.4 seconds (3.2 seconds in
    /// total), while the sprite fades out over 5 seconds.
    /// </summary>
    IEnumerator RedHot() {
        float t = 5f;
        MuTween.ValueTo(gameObject, MuTween.Hash(
            "from", 1f, "to", 0f, "time", t, "easetype", MuEaseType.linear,
            "onupdate", new Action<float>(ChangeColor),
            "oncomplete", new Action(DestroySelf)));
        for (int i = 0; i < 8; i++) {
            RangeDamage(damage, 0.2f);
            yield return new WaitForSeconds(0.4f);
        }
    }
    #endregion

    #region Magic
    void MagicRun() {
        if (isSpread) {
            (_tr as Transform).position += new Vector3(0f, -0.5f, 0.2f);
            _tr.localScale = new Vector3(0.2f, 0.2f, 1f);
            sprite.SetColor(new Color(1f, 1f, 1f, .7f));
            // The spread ring grows from 0.2 to 0.9 for tower 35 and to 1.1 otherwise, over 1.2
            // seconds. After a 0.9 second delay it fades from alpha 0.5 over 0.4 seconds and
            // despawns through iTween's named callbacks.
            float v = towerScript.towerID == 35 ? .9f : 1.1f;
            iTween.ScaleTo(gameObject, iTween.Hash("x", v, "y", v, "time", 1.2f, "easetype", "linear"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 0f, "time", 0.4f,"delay",0.9f, "easetype", "linear", "onupdate", "ChangeColor",
                 "oncomplete", "DestroySelf"));
            SpreadDamage();

        }
        else {
            Vector3 startPos = _tr.position;
            // The aim rises by 0.3 of a live victim's sprite height, or by a fixed 0.15 otherwise.
            targetPos.y += StaticFunctions.IsALive(victim)?((victim.mo.monsterSprite.height) * .3f):.15f;
            // The bolt sprite sits at the midpoint, turned toward the target and stretched to span
            // the gap. For example, from (0,0) to (1.76,0) it gives position (0.88,0) and x-scale
            // 2.
            _tr.position = new Vector3((startPos.x + targetPos.x) * 0.5f, (startPos.y + targetPos.y) * 0.5f, startPos.z);
            float z = Mathf.Atan2(targetPos.y - _tr.position.y, targetPos.x - _tr.position.x);
            _tr.rotation = Quaternion.Euler(0f, 0f, z * Mathf.Rad2Deg);
            float magnitude = Vector2.Distance(new Vector2(targetPos.x, targetPos.y), new Vector2(startPos.x, startPos.y));
            _tr.localScale = new Vector3(magnitude / 0.88f, 1, 1);
            if (isBranch) {
                StartCoroutine("Branch");
            }
            // Damage lands 0.3 seconds after the bolt appears.
            Invoke("Magic_ApplyDamage", 0.3f);
        }
    }

    IEnumerator Branch() {
        if (branchMonsters == null) {
            DestroySelf();
            yield break;
        }
        int cnt = branchMonsters.Count;
        int forCount;
        // With three or more targets there are two hops, with two targets one hop, otherwise none.
        // Hop i starts at branchMonsters[i] and strikes branchMonsters[i + 1].
        if (cnt >= 3) {
            forCount = 2;
        }
        else if (cnt == 2) {
            forCount = 1;
        }
        else {
            forCount = 0;
        }
        // skill2Value is added as a fraction. With damage 100 and skill2Value 0.1, the two hops
        // deal 40 and 20.
        int[] damages = new int[] { (int)(damage * (0.3f + towerScript.towerSumProperty.skill2Value)), (int)(damage * (0.1f + towerScript.towerSumProperty.skill2Value)) };
        for (int i = 0; i < forCount; i++) {
            yield return new WaitForSeconds(0.07f);
            // A dead link in the chain skips that hop but not the ones after it.
            if (!StaticFunctions.IsALive(branchMonsters[i])) {
                continue;
            }
            GameObject obj = PoolManager.Spawn("Projectile", branchMonsters[i].mo._transform.position + new Vector3(0f, (branchMonsters[i].mo.monsterSprite.height) * .5f, 0f));
            obj.name = "Projectile";
            Projectile projectileScript = obj.GetComponent<Projectile>();
            projectileScript.MagicRun_Branch(branchMonsters[i + 1], damages[i], sprite.GetCurAnim().name);
        }
    }

    /// <summary>
    /// Sets up a spawned projectile as one hop of a chain. It copies the parent's animation and
    /// stretches between its spawn point and the new victim, with a scale factor of 1.13 in place
    /// of dividing by 0.88.
    /// </summary>
    void MagicRun_Branch(MonsterOneSpawnCount _victim, int _damage, string _animName) {
        if (StaticFunctions.IsALive(_victim)) {
            victim = _victim;
            targetPos = victim.mo._transform.position + new Vector3(0f, (victim.mo.monsterSprite.height) * .5f, 0f);
            damage = _damage;
            sprite.PlayAnim(_animName);
            Vector3 startPos = _tr.position;
            _tr.position = new Vector3((startPos.x + targetPos.x) * 0.5f, (startPos.y + targetPos.y) * 0.5f, -0.1f);
            float z = Mathf.Atan2(targetPos.y - _tr.position.y, targetPos.x - _tr.position.x);
            _tr.rotation = Quaternion.Euler(0f, 0f, z * Mathf.Rad2Deg);
            float magnitude = Vector2.Distance(new Vector2(targetPos.x, targetPos.y), new Vector2(startPos.x, startPos.y));
            _tr.localScale = new Vector3(magnitude * 1.13f, 1, 1);
            Invoke("Magic_ApplyDamage", 0.3f);
        }
        else {
            DestroySelf();
        }
    }

    /// <summary>
    /// Equals attackRange squared, since the two points differ only by attackRange along x.
    /// </summary>
    void GetRangeSqrMagnitude() {
        Vector3 v = _tr.position;
        Vector3 addV = _tr.position + new Vector3(towerScript.attackRange, 0f, 0f);
        v.z = 0;
        addV.z = 0;
        rangeSqrMagnitude = (v - addV).sqrMagnitude;
    }

    /// <summary>
    /// Each monster takes damage × (1 − d²/range²) × 0.2 per tick. For example, damage 100 at half
    /// range (ratio 0.25) gives 15, ticked up to 5 times, and the monster is also slowed by the
    /// tower's slowPer for slowDuration.
    /// </summary>
    void SpreadDamage() {
        if (spreadMonsters == null) { return; }
        int forCount = spreadMonsters.Count;
        if (forCount == 0) { return; }
        int cnt = 0;
        int[] dmgs = new int[forCount];
        float rangeSqr;
        Vector3 tv = _tr.position; tv.z = 0f;
        for (int i = 0; i < forCount; i++) {
            MonsterOneSpawnCount tmpMosc = spreadMonsters[i];
            Vector3 addV = tmpMosc.mo._transform.position; addV.z = 0f;
            rangeSqr = (tv - addV).sqrMagnitude;
            dmgs[cnt] = (int)(damage * (1f - rangeSqr / rangeSqrMagnitude) * .2f);
            if (StaticFunctions.IsALive(tmpMosc)) {
                StartCoroutine(SpreadDamage_Routine(tmpMosc, dmgs[cnt]));
                tmpMosc.mo.ChangeSpeed_Ex(0f, 1f - towerScript.slowPer, towerScript.slowDuration);
            }
            cnt++;
        }
    }

    /// <summary>
    /// Applies dmg every 0.2 seconds, up to 5 times, and stops early once the monster is no longer
    /// alive.
    /// </summary>
    IEnumerator SpreadDamage_Routine(MonsterOneSpawnCount mosc, int dmg) {
        for (int i = 0; i < 5; i++) {
            if (StaticFunctions.IsALive(mosc)) {
                mosc.mo.ApplyDamage(dmg,DamageType.magicDamage,DieStyle.magic);
            }
            else {
                yield break;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    void Magic_ApplyDamage() {
        if (!StaticFunctions.IsALive(victim)) {
            DestroySelf();
        }
        else {
            victim.mo.ApplyDamage(damage, DamageType.magicDamage,DieStyle.magic);
            DestroySelf();
        }
    }

    void FireBallRun() {
        // During a clear-screen cast the move ignores time scale, so it still arrives while the
        // game is slowed or paused.
        bool ignoreTimeScale = Global.instance.isClearScreen?true:false;
        MuTween.MoveTo(gameObject, MuTween.Hash(
            "position", targetPos, "time", 0.6f, "easetype", MuEaseType.linear,
            "oncomplete", new Action(FireBall_ApplyDamage),"ignoretimescale",ignoreTimeScale));
    }

    void FireBall_ApplyDamage() {
        // A clear-screen fireball deals int.MaxValue pure damage in radius 20. A normal fireball
        // shakes the camera and deals the skill's FireBall value in radius 0.6.
        if (Global.instance.isClearScreen) {
            RangeDamage(int.MaxValue, 20f, DamageType.pureDamage, DieStyle.dogmeat);
        }
        else {
            Global.instance.ShakeCamera(false);
            RangeDamage(SkillSumProperty.FireBall, 0.6f, DamageType.magicDamage, DieStyle.dogmeat);
        }
        MySoundManager.instance.PlaySound(AllSound.GetAudioClip("explosion"), 1f);
        GameObject obj = PoolManager.Spawn("ActionEffect", _tr.position+new Vector3(0f,0.2f,-0.1f));
        obj.GetComponent<ActionEffect>().FireBallBomb();
        StaticFunctions.SetZAxis(_tr, 0f, false);
        sprite.PlayAnim("fireBallInGround");
        DS();
    }
    #endregion

    /// <summary>
    /// Configures and launches a fireball in one call; it needs no SetTower or SetTarget.
    /// </summary>
    public void FireBall(Vector3 _targetPos) {
        projectileType = ProjectileType.fireball;
        sprite.SetAnchor(PackedSprite.ANCHOR_METHOD.LOWER_RIGHT);
        sprite.PlayAnim("fireball");
        targetPos = _targetPos;
        FireBallRun();
    }

    #region public
    /// <summary>
    /// Launches a projectile already configured by SetTower. Any coroutine left over is stopped
    /// first. A null or dead victim leaves targetPos exactly as given.
    /// </summary>
    public void SetTarget(MonsterOneSpawnCount _victim,Vector3 _targetPos) {
        StopAllCoroutines();
        if (_victim == null) {
            victim = null;
            targetPos = _targetPos;
        }
        else {
            if (StaticFunctions.IsALive(_victim)) {
                victim = _victim;
                targetPos = _targetPos + new Vector3(0f,victim.mo.monsterSprite.height*0.3f,0f);
            }
            else {
                victim = null;
                targetPos = _targetPos;
            }
        }
            startPt = _tr.position;
            endPt = targetPos;
        // The start x is nudged by 0.01 when it equals the target x or its negation, before the
        // arc is computed from the two points.
        if (startPt.x == -endPt.x) {
            startPt.x += 0.01f;
        }
        if (startPt.x == endPt.x) {
            startPt.x += 0.01f;
        }
        switch (projectileType) {
            case ProjectileType.arrow:
            ArrowRun();
            break;
            case ProjectileType.cannon:
            // Tower 25's follow-up blast points are collected from the landing point before the
            // shell flies.
            if (isBoom && towerScript.towerID == 25) {
                GetBoomPositions(2);
            }
            CannonRun();
            break;
            case ProjectileType.magic:
            MagicRun();
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Copies the chain list so later changes by the caller do not affect the hops. The first entry
    /// becomes the direct victim, and an empty list means no victim.
    /// </summary>
    public void SetBranchTarget(List<MonsterOneSpawnCount> list,Vector3 _targetPos) {
        if (list != null && list.Count != 0) {
            branchMonsters = new List<MonsterOneSpawnCount>(list.ToArray());
            victim = branchMonsters[0];
        }
        else {
            branchMonsters = null;
            victim = null;
        }
        targetPos = _targetPos;
        MagicRun();
    }

    /// <summary>
    /// A null list leaves spreadMonsters null, which makes SpreadDamage do nothing.
    /// </summary>
    public void SetSpreadTarget(List<MonsterOneSpawnCount> list) {
        if (list != null) {
            spreadMonsters = new List<MonsterOneSpawnCount>(list.ToArray());
        }
        else {
            spreadMonsters = null;
        }
        MagicRun();
    }

    /// <summary>
    /// Must run before SetTarget, since it sets the projectileType that SetTarget dispatches on.
    /// Tower IDs 11 to 17 give arrows, 21 to 27 cannons and 31 to 37 magic; other IDs leave the
    /// type unchanged.
    /// </summary>
    public void SetTower(TowerManager2 _towerScript, int _damage) {
        towerScript = _towerScript;
        damage = _damage;
        // The reduction is applied before the critical roll below, so a critical hit multiplies
        // the reduced damage.
        if (MonsterOne.IsNvYaoExist()) {
            damage = MonsterOne.GetAttackDownValue(damage);
        }
        isRotate = true;
        vecZ = -0.1f;
        if (towerScript.towerID >= 11 && towerScript.towerID <= 15) {
            vecZ = 0.1f;
        }
        switch (towerScript.towerID) {
            case 11:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow1");
            break;
            case 12:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow2");
            break;
            case 13:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow4");
            break;
            case 14:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow4");
            // Critical chance is skill1Value percent: with 20, Random.value ≤ 0.2 lands 1.5×
            // damage rounded up, so 15 becomes 23.
            if (UnityEngine.Random.value <= towerScript.towerSumProperty.skill1Value * .01f) {
                damage = Mathf.CeilToInt(damage * 1.5f);
            }
            break;
            case 16:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow5");
            if (UnityEngine.Random.value <= towerScript.towerSumProperty.skill1Value * .01f) {
                damage = Mathf.CeilToInt(damage * 1.5f);
            }
            break;
            case 15:
            case 17:
            projectileType = ProjectileType.arrow;
            sprite.PlayAnim("arrow3");
            isPoison = true;
            // The particle child is created once and then kept across pool reuse, unless OnDisable
            // or an impact has destroyed it.
            if (nowParticle == null) {
                GameObject obj = Instantiate(poisonObj, _tr.position, _tr.rotation) as GameObject;
                obj.transform.Translate(-.1f, 0f, 0f, Space.World);
                obj.transform.parent = _tr;
                nowParticle = obj.particleSystem;
            }
            nowParticle.Play();
            break;
            case 21:
            projectileType = ProjectileType.cannon;
            sprite.PlayAnim("cannon1");
            break;
            case 22:
            case 23:
            projectileType = ProjectileType.cannon;
            sprite.PlayAnim("cannon2");
            break;
            case 24:
            case 26:
            projectileType = ProjectileType.cannon;
            sprite.SetAnchor(PackedSprite.ANCHOR_METHOD.UPPER_CENTER);
            sprite.PlayAnim("cannon4");
            isLaser = true;
            break;
            case 25:
            case 27:
            projectileType = ProjectileType.cannon;
            sprite.PlayAnim("cannon3");
            if (nowParticle == null) {
                GameObject obj = Instantiate(boomObj, _tr.position, _tr.rotation) as GameObject;
                obj.transform.Translate(-.1f, 0f, 0f, Space.World);
                obj.transform.parent = _tr;
                nowParticle = obj.particleSystem;
            }
            nowParticle.Play();
            isBoom = true;
            break;
            case 31:
            case 32:
            case 33:
            projectileType = ProjectileType.magic;
            sprite.PlayAnim("magic1");
            break;
            case 34:
            projectileType = ProjectileType.magic;
            sprite.PlayAnim("magic41");
            isBranch = true;
            break;
            case 35:
            projectileType = ProjectileType.magic;
            sprite.PlayAnim("magic42");
            isSpread = true;
            // Needs towerScript already assigned, because the range comes from the tower's
            // attackRange.
            GetRangeSqrMagnitude();
            break;
            case 36:
            projectileType = ProjectileType.magic;
            sprite.PlayAnim("magic51");
            isBranch = true;
            break;
            case 37:
            projectileType = ProjectileType.magic;
            sprite.PlayAnim("magic52");
            isSpread = true;
            GetRangeSqrMagnitude();
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Places a mine on grid cell grid. isEgg keeps it alive when the game ends.
    /// </summary>
    public void Egg (int grid,int _damage) {
        isEgg = true;
        curIndex = grid;
        damage = _damage;
        sprite.PlayAnim ("egg");
        StartCoroutine (Egg_Routine ());
    }

    /// <summary>
    /// Arms after 1 second, then checks a 0.1 radius every 0.2 seconds. The first overlapping
    /// collider that has a parent detonates the egg.
    /// </summary>
    IEnumerator Egg_Routine () {
        yield return new WaitForSeconds (1f);
        while (true) {
            yield return new WaitForSeconds (0.2f);
            Vector3 center = new Vector3(_tr.position.x, _tr.position.y, 0f);
            Collider[] cols = Physics.OverlapSphere(center, 0.1f, (int)Global.attackMonsterLayer);
            if (cols.Length == 0) {
                continue;
            }
            int cnt = cols.Length;
            for (int i = 0; i < cnt; i++) {
                if (cols[i].transform.parent==null) continue;
                EggBomb ();
                yield break;
            }
        }
    }

    void EggBomb () {
        MySoundManager.instance.PlaySound (AllSound.GetAudioClip ("explosion"), 1f);
        RangeDamage (damage, 0.4f, DamageType.pureDamage, DieStyle.dogmeat);
        // Every child, such as attached effects, is detached and destroyed before the egg returns
        // to the pool.
        foreach (Transform trashTr in _tr) {
            trashTr.parent = null;
            Destroy (trashTr.gameObject);
        }
        GameObject trashObj = BaseAsset.Instantiate_mainAsset ("Effects/FX_Hero5_2_skill3_egg_boom") as GameObject;
        if (trashObj != null) {
            trashObj.transform.position = _tr.position;
            Destroy (trashObj, 3f);
        }
        // Frees the grid cell so another egg can be placed there.
        Global.eggedGrids.Remove (curIndex);
        DestroySelf ();
    }
    #endregion

    #region 猛击
    /// <summary>
    /// Finds up to cnt free-path cells just before the landing cell. A live victim selects its path
    /// by the first two characters of its pathname; otherwise each free path is tried until one
    /// yields positions.
    /// </summary>
    private void GetBoomPositions (int cnt) {
        boomPositions.Clear ();
        int curIndex = PlaneGrid.AtWhichIndex (endPt);
        if (StaticFunctions.IsALive(victim)) {
            string pathNum = victim.mo.pathname.Substring(0, 2);
            GetBoomPositionsFromFreePath (pathNum, curIndex, cnt);
        }
        else {
            foreach(string key in PlaneGrid.freePathDic.Keys){
                GetBoomPositionsFromFreePath (key,curIndex,cnt);
                if (boomPositions.Count > 0) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Walks backward from the landing cell's index, at most cnt steps, and stops at a -1 entry.
    /// For example, with index 5 and cnt 2 it adds cells 4 and 3; with index 0 it adds none.
    /// </summary>
    private void GetBoomPositionsFromFreePath (string pathNum, int curIndex, int cnt) {
        List<int> posIndexList = new List<int> ();
        if (PlaneGrid.freePathDic.TryGetValue (pathNum, out posIndexList) &&
            posIndexList.Contains (curIndex)) {
            int index = posIndexList.IndexOf (curIndex);
            int stopIndex = index - cnt;
            stopIndex = stopIndex < 0 ? 0 : stopIndex;
            for (int i = index-1; i >= stopIndex; i--) {
                if (posIndexList[i] == -1) {
                    break;
                }
                boomPositions.Add (PlaneGrid.gridPos[posIndexList[i]]);
            }
        }
    }
    #endregion
}
