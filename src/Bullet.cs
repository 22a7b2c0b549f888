/*
 * Drives a pooled 2D projectile. init aims it with random angle and range spread, and then a timer
 * or a distance check ends its flight. Trigger and collision callbacks deal damage, push enemies,
 * ricochet or detonate. Every ending goes through the BulletDespawn coroutine: its despawning flag
 * lets only the first request run, it can leave a hole, and it returns the object to TrashMan.
 * Detonate applies splash at most once per flight. OnEnable clears the per-flight flags when a
 * pooled bullet is reused, and isEnemy decides which tag each hit treats as hostile.
 */
using System.Collections;
using System.Collections.Generic;
using RenleTra;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// init multiplies the unit direction by this, and DieBulletByTime divides the path by it, so
    /// timed bullets need it nonzero.
    /// </summary>
    [HideInInspector] public float speed = 12;

    public int enemyHitSndId = -1;
    public int enemyCarHitSndId = -1;
    public float deathImpulse = 5;
    public float pushImpulse = 20;
    public bool piersingEffect;
    public GameObject woundEffectPrefab;
    public GameObject crithitWoundEffectPrefab;
    /// <summary>
    /// Scales the timed lifetime: maxPath 20, speed 12 and coefficient 1 give about 1.67 s, and 1.5
    /// stretches that to 2.5 s.
    /// </summary>
    public float lifeTimeCoef = 1f;

    [Header("Richochet")] 
    public float ricochetTime = 0.6f;
    public bool ricochetHero;
    public int ricochetSndId = -1;
    public float minRicochetTorgue = 0.1f;
    public float maxRicochetTorgue = 1f;

    [Header("Hole")]
    public GameObject holePrefab;
    public bool noRotatedHole;

    private Vector3 vel = new Vector3();
    private Vector3 beginPos = new Vector3();
    /// <summary>
    /// Randomised flight length set by init. The lifetime timer reads it, and so does
    /// BulletUpdate's distance check when calcOnTime is false.
    /// </summary>
    private float maxPath;
    [HideInInspector] public float damage = 5;

    [Header("Splash damage")]
    public bool dealSplashDamage;
    public float splashRadius = 1;
    public float splashDamage = 5;
    public bool useGlobalDmgKoef = false;
    public float splashPower = 5f;

    /// <summary>
    /// With useGlobalDmgKoef the splash follows the direct-hit damage (damage 5 and a settings
    /// coefficient of 0.5 give 2.5); otherwise the fixed splashDamage is used.
    /// </summary>
    public float SplashDamage
    {
        get
        {
            if (useGlobalDmgKoef)
            {
                return damage * Singleton<GameSettings>.Instance.GlobalParams.splashDamageKoef;
            }

            return splashDamage;
        }
    }

    public int denotateSound_id;

    //использовать теги как гранаты
    public bool makeHoleAtDetonateTags;
    public GameObject splashParticlesPrefab;

    /// <summary>
    /// Lets a player bullet stop on detonateTags in OnTriggerEnter2D, as enemy bullets always do.
    /// </summary>
    public bool usePlayerDetonateTags;
    /// <summary>
    /// Tags that end the bullet on trigger contact when detonation tags apply to it.
    /// </summary>
    public List<string> detonateTags = new List<string> {"Wall", "FireWall", "Player"};
    /// <summary>
    /// Colliders with these tags are skipped entirely by the splash: no force, no damage.
    /// </summary>
    public List<string> splashIgnoreTags = new List<string> {"Wall", "Bullet", "Player"};

    private bool isEnemy;

    /// <summary>
    /// Final angle after random spread, returned by GetRealAngle.
    /// </summary>
    private float _realAngle;

    /// <summary>
    /// Set by the first BulletDespawn call and cleared in OnEnable; while it is set, further
    /// despawn requests return at once.
    /// </summary>
    protected bool despawning;

    [HideInInspector] public bool bombaiming;
    /// <summary>
    /// Target point for bombaiming bullets; BulletUpdate ends them near it or once they pass its
    /// distance.
    /// </summary>
    [HideInInspector] public Vector2 smartPos;

    /// <summary>
    /// Whether a despawn caused by dealing damage leaves a hole; OnTriggerEnter2D copies
    /// makeHoleAtDetonateTags into it for splash bullets.
    /// </summary>
    protected bool _makeHoleAtDamage;
    
    /// <summary>
    /// Trigger state captured in Awake; Ricochet makes the collider solid, and BulletDespawn
    /// restores this value before the object goes back to the pool.
    /// </summary>
    private bool _isTriggerSave;

    private Transform _tr;

    /// <summary>
    /// True ends flight by a timer started in init; false uses the per-frame distance check in
    /// BulletUpdate.
    /// </summary>
    protected bool calcOnTime = true;

    private bool _crit;

    public bool IsEnemyBullet
    {
        get { return isEnemy; }
    }

    public void SetCrit(bool crit)
    {
        _crit = crit;
    }

    protected Collider2D col2d;
    protected Rigidbody2D rb2d;
    private float _vertDispersion;

    protected virtual void Awake()
    {
        _tr = transform;
        rb2d = GetComponent<Rigidbody2D>();
        col2d = GetComponent<Collider2D>();
        ApplyEffects();
        // Subscribed once per instance for its whole lifetime, not per spawn, so inactive pooled
        // bullets still receive the event; the handler skips them.
        SceneEvents.instance.onMiniBossDeaded += OnMiniBossDeaded;
        _isTriggerSave = col2d.isTrigger;
    }

    void OnDestroy()
    {
        SceneEvents.instance.onMiniBossDeaded -= OnMiniBossDeaded;
    }

    void Start()
    {
        ApplyEffects();
    }

    void ApplyEffects()
    {

    }

    protected bool _detonating;
    

    /// <summary>
    /// Removes every active bullet, with no hole or blast, when a mini-boss dies. StartCoroutine
    /// needs an active object, hence the check.
    /// </summary>
    public void OnMiniBossDeaded()
    {
        if (gameObject.activeSelf)
        {
            StartCoroutine(BulletDespawn(false, 0f));
        }
    }

    /// <summary>
    /// Сколько проходит по фризу vel. Считается всего один кадр. Это банально для простых пуль, но сильно важно для лазерных пуль.
    /// </summary>
    /// <returns></returns>
    public float DistPerFrame()
    {
        // For example, speed 12 with a 0.02 s fixed step gives 0.24 units.
        return speed * Time.fixedDeltaTime;
    }

    protected virtual void BulletUpdate()
    {
        if (despawning)
        {
            return;
        }

        bool boomDie = false;

        if (bombaiming)
        {
            // The second test catches overshoot: with the target 5 units from the start, a bullet
            // that skipped the 0.5 radius still dies once it is 5.1 units out.
            if ((Vector2.Distance(_tr.position, smartPos) < 0.5f)
                || (Vector2.Distance(beginPos, _tr.position) > Vector3.Distance(beginPos, smartPos)))
            {
                boomDie = true;
            }
        }

        if (!calcOnTime)
        {
            // Squared lengths avoid a square root: maxPath 10 ends the bullet once the offset's
            // sqrMagnitude reaches 100.
            if ((_tr.position - beginPos).sqrMagnitude >= maxPath * maxPath)
            {
                boomDie = true;
            }
        }

        if (boomDie)
        {
            BulletDie();
        }
    }

    void FixedUpdate()
    {

    }

    void Update()
    {
        if(GameManager.instance.Paused)
            return;
        BulletUpdate();
    }

    public void BulletDie()
    {
        // Detonate runs while the object is still active and returns at once for non-splash
        // bullets; the despawn that follows leaves a hole.
        Detonate();

        if(!gameObject.activeSelf) return;
        StartCoroutine(BulletDespawn(true, 0f));
    }

    public float GetRealAngle()
    {
        return _realAngle;
    }

    public virtual void init(float angle, Vector3 objectPos, int maxPath, int dispersionCoeff, float verDispersion = 1)
    {
        _vertDispersion = verDispersion;
        // Spread is uniform within ±dispersionCoeff degrees, so aim 90 with coefficient 5 gives an
        // angle between 85 and 95.
        angle += dispersionCoeff * Random.Range(-1f, 1f);
        _realAngle = angle;
        transform.position = objectPos;
        // Range spread is verDispersion percent of maxPath, centred on it: maxPath 20 with
        // verDispersion 10 gives 2, so the path lands between 19 and 21.
        float verDisp = verDispersion * maxPath / 100f;
        this.maxPath = maxPath + Random.Range(-verDisp / 2, verDisp / 2);
        beginPos.x = objectPos.x;
        beginPos.y = objectPos.y;
        // Cosine and sine of the angle give a unit direction scaled by speed; after this the
        // rigidbody alone moves the bullet, with no per-frame steering.
        vel.x = Mathf.Cos(angle * Mathf.Deg2Rad) * speed;
        vel.y = Mathf.Sin(angle * Mathf.Deg2Rad) * speed;

        Vector3.Normalize(vel);
        rb2d.velocity = vel;
       
        // Turns the sprite to face the flight direction; NewHoleSpawn later offsets holes along
        // this rotation's right axis.
        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
        
        // An inactive bullet cannot start coroutines, so its setup stops before the lifetime
        // timer.
        if(!gameObject.activeSelf) return;
        
        
        // Bombaiming bullets end at smartPos and distance-limited ones in BulletUpdate, so only
        // timed bullets get this timer.
        if (!bombaiming && calcOnTime)
        {
            StartCoroutine(DieBulletByTime());
        }
    }

    IEnumerator DieBulletByTime()
    {
        float bulletTime = maxPath / speed * lifeTimeCoef;
        yield return new WaitForSeconds(bulletTime);
        // A collision may have started the despawn already; the check keeps the timer from ending
        // the same bullet twice.
        if (!despawning && gameObject.activeSelf)
        {
            BulletDie();
        }
    }

    protected void Detonate()
    {
        if (!dealSplashDamage)
        {
            return;
        }

        // A flight detonates at most once even when the trigger, collision and timer paths all
        // reach here; OnEnable resets the flag.
        if (_detonating)
        {
            return;
        }

        _detonating = true;

        Vector2 bulletPos = transform.position;
        // Colliders are gathered before any force is applied, and each collider found is handled
        // on its own, including several colliders on one body.
        Collider2D[] objectsInRange = Physics2D.OverlapCircleAll(bulletPos, splashRadius);
        if (splashParticlesPrefab != null)
        {
            GameObject particlesGO =
                Instantiate(splashParticlesPrefab, new Vector3(bulletPos.x, bulletPos.y, 0),
                    Quaternion.identity);
            particlesGO.SetActive(true);
            particlesGO.name = splashParticlesPrefab.name;
            particlesGO.transform.SetParent(GameManager.instance.bulletCollection.transform, true);
        }

        SoundManager.instance.PlaySelfSound(denotateSound_id, 0f, 0f, gameObject);

        foreach (Collider2D other in objectsInRange)
        {
            bool ignored = false;
            foreach (string tag in splashIgnoreTags)
            {
                if (other.CompareTag(tag))
                {
                    ignored = true;
                    break;
                }
            }

            if (ignored)
            {
                continue;
            }

            Rigidbody2D otherBody = other.GetComponent<Rigidbody2D>();
            // A child collider with no Rigidbody2D uses its direct parent's body; a collider with
            // neither gets no push and no damage.
            if (otherBody == null && other.gameObject.transform.parent != null)
            {
                otherBody = other.gameObject.transform.parent.GetComponent<Rigidbody2D>();
            }

            if (otherBody != null)
            {
                Vector2 otherPos = other.transform.position;

                //Направление от эпицентра взрыва к other
                Vector2 direction = otherPos - bulletPos;
                // The offset is not normalised, so the force grows with distance: a target 2 units
                // away with splashPower 5 receives a force of 10 along that line.
                otherBody.AddForce(direction * splashPower);
                // isDetonate makes MakeDamage hit both Enemy and Player tags whoever fired, and
                // checkDetonate false stops a nested detonation.
                MakeDamage(other, SplashDamage, false, true);
            }
        }
    }

    private void NewHoleSpawn()
    {
        // Holes scatter along the flight axis by up to 1% of the vertical dispersion, so
        // verDispersion 10 gives ±0.1 units.
        float verOffset = 0.01f * _vertDispersion; 
        Vector2 holePos = _tr.position + _tr.right * UnityEngine.Random.Range(-verOffset, verOffset);
        Quaternion holeAngle = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 359)));
        if (noRotatedHole)
        {
            holeAngle = transform.rotation;
        }
        // If the spawn fails it is logged and no hole is made.
        GameObject bulletHole = TrashMan.SafeSpawn(holePrefab, holePos, holeAngle, 20);
        if (bulletHole == null)
        {
            Debug.LogError("TrashMan cannot spawn bullet hole of " + gameObject.name);
            return;
        }
        bulletHole.transform.parent = GameManager.instance.bulletCollection.transform;
        
        // A hole that implements IHoleInfo receives the bullet's direct damage.
        Component holeInfo = bulletHole.GetComponent(typeof(IHoleInfo));
        if (holeInfo != null)
        {
            (holeInfo as IHoleInfo).SetWeaponDamage(damage);
        }
    }

    private void OldHoleSpawn()
    {
        Vector2 holePos = transform.position; 
        Quaternion holeAngle = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 359)));
        if (noRotatedHole)
        {
            holeAngle = transform.rotation;
        }
        
        // With no holePrefab the hole is spawned from TrashMan by name, and splash bullets use a
        // separate name.
        string holeName = "BulletHole";
        if (dealSplashDamage)
        {
            holeName = "SplashHole";
        }
        
        GameObject bulletHole = TrashMan.spawn(holeName, holePos, holeAngle);
        bulletHole.transform.parent = GameManager.instance.bulletCollection.transform;
    }

    private void MakeHole()
    {
        if (holePrefab == null)
        {
            OldHoleSpawn();
            return;
        }
        NewHoleSpawn();
    }

    //Пуля дохнет, без взрыва
    protected IEnumerator BulletDespawn(bool hole, float delay = 1f)
    {
        // despawning is set before the wait, so calls made during the delay return at once and
        // only the first caller's hole choice counts.
        if (despawning)
        {
            yield break;
        }

        despawning = true;
        
        // A negative delay skips the wait.
        if (delay >= 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (hole)
        {
            MakeHole();
        }

        col2d.isTrigger = _isTriggerSave;
        TrashMan.despawn(gameObject);
    }

    void OnEnable()
    {
        // Pooled bullets come back with the despawn, detonation and crit flags cleared, so each
        // flight starts fresh.
        despawning = false;
        _detonating = false;
        _crit = false;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    protected void PushEnemy(BaseEnemy enemy)
    {
        if (pushImpulse <= 0)
        {
            return;
        }

        // The push runs from the hero, not the bullet, towards the enemy, and grows with that
        // distance.
        GameObject player = GameManager.instance.hero;
        Vector2 enemyPos = enemy.transform.position;
        Vector2 diff = enemyPos - (Vector2) player.transform.position;
        enemy.GetComponent<Rigidbody2D>().AddForce(diff * pushImpulse);
    }

    protected void ApplyEnemyDamage(BaseEnemy enemy, float damage)
    {
        float impulse = deathImpulse;
        // A crit multiplies the knockback impulse by the crit mod's second value.
        if (_crit)
        {
            WeaponMods.WeaponMod critMod = WeaponModsManager.Instance().GetCritMod();
            impulse *= critMod.modValue2;
        }
        enemy.makeDamage(damage, gameObject, GameManager.instance.hero.transform.position, impulse, _crit);
        if (!enemy.IsDead)
        {
            // An enemy's own positive hitIdSound overrides enemyHitSndId, and a name containing
            // Car or car overrides both. No sound plays if the hit killed the enemy.
            int hitSndId = enemyHitSndId;
            if (enemy.hitIdSound > 0)
            {
                hitSndId = enemy.hitIdSound;
            }

            if (enemy.name.Contains("Car") || enemy.name.Contains("car"))
            {
                hitSndId = enemyCarHitSndId;
            }

            SoundManager.instance.PlaySelfSound(hitSndId, 0f, 0f, gameObject);
        }
    }

    IEnumerator Ricochet()
    {
        // A solid collider lets physics bounce the bullet off the wall, and the random torque adds
        // spin.
        col2d.isTrigger = false;
        rb2d.AddTorque(Random.Range(minRicochetTorgue, maxRicochetTorgue));
        yield return new WaitForSeconds(0f);
        
        if (dealSplashDamage)
        {
            Detonate();
            yield return StartCoroutine(BulletDespawn(false, 0.01f));
        }
        else
        {
            SoundManager.instance.PlayingSound(ricochetSndId, transform.position);
            // The collider stays solid for one physics step, long enough for the bounce, then
            // returns to its saved trigger state.
            yield return new WaitForFixedUpdate();
            col2d.isTrigger = _isTriggerSave;
            yield return new WaitForSeconds(ricochetTime);
            if(gameObject.activeSelf)
                yield return StartCoroutine(BulletDespawn(true, 0f));
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!gameObject.activeSelf)
            return;
        
        // Both checks can request a despawn for the same contact; the despawning flag lets only
        // the first one run.
        if (!coll.gameObject.tag.Equals("Player") && !ricochetHero)
        {
            StartCoroutine(BulletDespawn(true, 0f));
        }

        if (!coll.gameObject.tag.Equals("FireWall"))
        {
            StartCoroutine(BulletDespawn(true, 0f));
        }

        // Player bullets still damage an Enemy-tagged solid collider they hit.
        if (!isEnemy && coll.gameObject.tag.Equals("Enemy"))
        {
            EnemyDamage(coll.collider, damage, true);
        }
    }
    
    private void MakeDamage(Collider2D other, float dmg, bool checkDetonate = true, bool isDetonate = false)
    {
        
        // Normally the bullet's side decides: player bullets hurt Enemy tags and enemy bullets
        // hurt Player tags. Splash damage ignores the side and hurts either tag.
        bool friendly = !isEnemy && other.tag.Equals("Enemy");
        if (isDetonate)
        {
            friendly = other.tag.Equals("Enemy");
        }
        
        bool hostile = isEnemy && other.tag.Equals("Player");
        if (isDetonate)
        {
            hostile = other.tag.Equals("Player");
        }

        if (friendly)
        {
            EnemyDamage(other, dmg, checkDetonate); 
        }

        if (hostile)
        {
            HeroHealth hero = GameManager.instance.GetHeroHealth();
            MakeWound(other);
            CheckHitEffect(other, dmg);
            hero.makeDamage(dmg);

            if(!gameObject.activeSelf)
                return;
            
            // A hit on the hero always ends the bullet, even for piercing bullets.
            StartCoroutine(BulletDespawn(_makeHoleAtDamage, 0.01f));
        }
    }

    protected virtual void EnemyDamage(Collider2D other, float dmg, bool checkDetonate = true)
    {
        BaseEnemy enemy = other.gameObject.GetComponent<BaseEnemy>();

        if (enemy == null)
        {
            // Lets hits on a child collider reach the enemy component on a parent.
            enemy = other.gameObject.GetComponentInParent<BaseEnemy>();
        }

        if (enemy == null)
        {
            return;
        }

        if (enemy.IsEnemyDead())
        {
            return;
        }

        if (enemy.doWoundEffect)
        {
            MakeWound(other);
        }

        CheckHitEffect(other, dmg);
        PushEnemy(enemy);
        ApplyEnemyDamage(enemy, dmg);

        if (checkDetonate)
        {
            Detonate();
        }

        // Non-piercing bullets despawn 0.01 s after the hit; piercing ones keep flying and can
        // damage more enemies.
        float timeToKill = 0.01f;

        if (!piersingEffect)
        {
            if(!gameObject.activeSelf)
                return;
            StartCoroutine(BulletDespawn(_makeHoleAtDamage, timeToKill));
        }

    }
    
    private void CheckHitEffect(Collider2D other, float dmg)
    {
        // Only the first component found that implements IBulletSpecialHitEffect is told about the
        // hit.
        Component hitEffect = GetComponent(typeof(IBulletSpecialHitEffect));

        if (hitEffect != null)
        {
            (hitEffect as IBulletSpecialHitEffect).MakeEffect(this, other, 0f);
        }
    }

    protected void MakeWound(Collider2D other)
    {
        WoundEffectManager.Instance().MakeWound(other.gameObject, transform.position, transform.rotation, _crit);
    }

    /// <summary>
    /// Only player bullets ricochet: off FireWall, or off the hero when ricochetHero is set.
    /// </summary>
    protected virtual void CheckRicochet(Collider2D other)
    {
        if (!isEnemy)
        {
            if (other.tag.Equals("FireWall")
                || ricochetHero && other.tag.Equals("Player")
            )
            {
                StartCoroutine(Ricochet());
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (_detonating)
        {
            return;
        }
        
        // A bullet that is already despawning still registers hits if it pierces or if the global
        // activeInDespawnTime setting allows it.
        if (despawning && (!piersingEffect && !Singleton<GameSettings>.Instance.GlobalParams.activeInDespawnTime))
        {
            return;
        }

        //Попадание в Триггер стены не разрешено.
       
        if (other.tag.Equals("FireWall") && other.isTrigger)
        {
            return;
        }

        CheckRicochet(other);

        bool detonateHere = false;
        foreach (string tag in detonateTags)
        {
            if (other.CompareTag(tag))
            {
                detonateHere = true;
                break;
            }
        }
        
        // Enemy splash bullets pass through anything not in detonateTags without doing damage.
        if (isEnemy && !detonateHere && dealSplashDamage)
        {
            return;
        }

        if (!isEnemy && dealSplashDamage)
        {
            _makeHoleAtDamage = makeHoleAtDetonateTags;
        }

        // Splash bullets on a detonate tag blast and despawn after 0.01 s; other bullets despawn
        // at once without a hole. MakeDamage still runs afterwards.
        if (isEnemy || usePlayerDetonateTags)
        {
            if (detonateHere)
            {
                if (dealSplashDamage)
                {
                    _makeHoleAtDamage = makeHoleAtDetonateTags;
                    Detonate();
                    StartCoroutine(BulletDespawn(makeHoleAtDetonateTags, 0.01f));
                }
                else
                {
                    StartCoroutine(BulletDespawn(false, 0f));
                }
            }
        }

        // detonateHere doubles as checkDetonate, so EnemyDamage detonates only on tags in
        // detonateTags, and Detonate's own guard blocks a repeat.
        MakeDamage(other, damage, detonateHere, false);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        
    }

    void OnTriggerStay2D(Collider2D other)
    {
     
    }

    /// <summary>
    /// Picks which side the bullet hurts; MakeDamage, CheckRicochet and OnTriggerEnter2D all branch
    /// on it.
    /// </summary>
    public void setIsEnemy(bool isEnemy)
    {
        this.isEnemy = isEnemy;
    }

    public void OnDrawGizmos()
    {
        // Draws the bomb's path from its start to the target and marks the target point.
        if (bombaiming)
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawLine(beginPos, smartPos);
            Gizmos.DrawSphere(smartPos, 0.1f);
        }
    }

    public void OnDrawGizmosSelected()
    {
        if (dealSplashDamage)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, splashRadius);
        }
    }
}
