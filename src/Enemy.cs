/*
 * An enemy unit that keeps its own health, shoots at the hero once the hero is within attack
 * range, and hands itself back to the enemy generator when it dies. Start runs the Init coroutine,
 * which waits one frame and then caches the hero, target, generator, gun transform and reward, and
 * picks the attack range by difficulty. Every frame, enemyUpdate measures the distance to the
 * target and calls attack inside that range. EnemyOnEnable resets health on each enable, and on
 * later re-enables it may turn toward the hero and run AfterSpawn to re-equip the weapon.
 */
using System.Collections;
using RenleTra;
using UnityEngine;

public class Enemy : BaseEnemy
{
    [Header("Battle")]
    public float health = 10f;

    private float moveSpeed = 0.6f;
    public Gun gun;

    public GameObject weaponPrefab;
    public Weapon weapon;
    private float lookAtDistance = 7f;
    public float timeBetweenAttacks = 1000f;
    private float damping = 7.0f;
    private float distance;
    protected EnemyGenerator enemyGenerator;
    private WeaponManager.WeaponType weaponType;
    private Transform gunTransform;
    protected int reward;
    private HeroController hero;

    /// <summary>
    /// Only when this is true do attack and initWeapon use the weapon; Init overwrites it from the
    /// useNewWeaponHUD setting.
    /// </summary>
    private bool _newWeapon = false;
    /// <summary>
    /// Becomes true only at the end of Init, so AfterSpawn can tell whether Init has already
    /// finished.
    /// </summary>
    private bool _wasStart = false;
    /// <summary>
    /// Counts enables so the first one can skip the respawn steps.
    /// </summary>
    private int _enableCount = 0;


    public float cur_angle;

    private float _enableStartTime;
    
    private bool _was_awake = false;

    private float maxHP;
    private Vector2 _smartPos;
    /// <summary>
    /// Current HP; the public health field is the maximum, copied in here on enable and in
    /// initPosition.
    /// </summary>
    protected float _health = 10f;
    private float _attackRange = 4f;

    [ContextMenu("Copy Loot From Prefab")]
    void CopyLootFromPrefab()
    {
        CopyLootInfosFromPrefab();
    }

    public override void Awake()
    {
        _was_awake = true;
        base.Awake();
        _newWeapon = true;
        _transform = transform;

    }

    public override bool IsEnemyDead()
    {
        // Zero or below counts as dead, so an exact hit from 10 to 0 kills.
        return _health <= 0f;
    }

    public override void EnemyOnEnable()
    {
        base.EnemyOnEnable();
        _health = health;
        _enableStartTime = Time.time;
        _enableCount++;
        IsItAttacking = false;
        // The first enable, and the enable that follows Awake, stop here after the reset, with no
        // rotation and no AfterSpawn.
        if (_enableCount == 1)
        {
            return;
        }

        if (_was_awake)
        {
            _was_awake = false;
            return;
        }

        if (Singleton<GameSettings>.Instance.GlobalParams.spawnUseHeroAngle && target != null && !TrashManRecycleBin.Allocated)
        {
            RotateToHero();
        }
        StartCoroutine(AfterSpawn());

    }
    
    
    private IEnumerator Init()
    {
        _wasStart = false;
        _newWeapon = true;
        // Defers the rest of Init by one frame.
        yield return 0;

        hero = GameManager.instance.GetHeroController();
            gun = new EnemyGun();
            weaponType = WeaponManager.WeaponType.MP4;

            target = GameManager.instance.hero.transform;
            enemyGenerator = GameManager.instance.enemyGenerator;
            var gunObj = GetComponentInChildren<GunObject>();
            gunTransform = gunObj.transform;
            reward = Singleton<GameSettings>.Instance.rewardForEnemy;
            _newWeapon = Singleton<GameSettings>.Instance.useNewWeaponHUD;

            if (weapon == null)
            {
                weapon = GetComponent<Weapon>();
            }

            initWeapon(weaponType);
            // Hardcore range is the default; only NORMAL difficulty switches to attackRange.
            _attackRange = hardcoreAttackRange;
            // Any difficulty other than NORMAL keeps hardcoreAttackRange.
            if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.NORMAL)
            {
                _attackRange = attackRange;
            }
            _wasStart = true;

    }

    void Start()
    {
        StartCoroutine(Init());
    }


    void Update()
    {
        enemyUpdate();
    }

    public override void initPosition(float[] position)
    {
        _health = health;
        base.initPosition(position);
    }

    void enemyUpdate()
    {
        if (!GameManager.instance.Inited)
        {
            return;
        }

        // With the defaults of 7 and 4: at distance 5, IsItAttacking is cleared and there is no
        // attack; at distance 3, it is cleared and then attack may set it true again.
        distance = Vector3.Distance(target.position, _transform.position);
        if (distance < lookAtDistance)
        {
            IsItAttacking = false;
        }

        if (distance < _attackRange)
        {
            attack();
        }
    }

    public void OnDrawGizmos()
    {
        if (showDebugSmartLine && hero != null && IsItAttacking)
        {
            Gizmos.color = Color.magenta;

            Gizmos.DrawLine(_transform.position, MagicPos(weapon.CurrentWeapon.speed));
            Gizmos.DrawSphere(_smartPos, 0.1f);
        }

        if (!showDebugSmartLine && hero != null && IsItAttacking)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(_transform.position, hero.transform.position);
        }
    }


    protected virtual void attack()
    {
        // No attacks until enemyAttackDelay seconds have passed since the last enable.
        if (Time.time < _enableStartTime + Singleton<GameSettings>.Instance.GlobalParams.enemyAttackDelay)
        {
            return;
        }

        IsItAttacking = true;

        if (_newWeapon)
        {
            if (!weapon.IsNextFire())
            {
                return;
            }

            // Aims at the point MagicPos returns for the current projectile speed, not at the
            // hero's current position.
            _smartPos = MagicPos(weapon.CurrentWeapon.speed);

            Vector3 dir = (Vector3) _smartPos - _transform.position;
            // angle is the world-space firing direction passed to Fire.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // An unsigned angle from 0 to 180 between the facing and the aim. Facing right with
            // the aim straight up gives 90, so the shot fires only if maxAttackAngle is above 90.
            var angleFromFacing = Vector3.Angle(_transform.right, dir);

            cur_angle = angleFromFacing;

            if (angleFromFacing < maxAttackAngle)
            {
                weapon.smartPos = _smartPos;
                weapon.Fire(angle, gunTransform);
            }
        }
        else
        {
            Debug.LogError("use NewWeapon");
        }
    }

    void lookAt()
    {
        Vector3 dir = target.position - _transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Eases toward the target angle: at 60 fps with damping 7, each frame covers about 12% of
        // the remaining turn.
        _transform.rotation =
            Quaternion.Slerp(_transform.rotation, rotation, Time.deltaTime * damping);
    }

    public void RotateToHero()
    {
        Vector3 dir = target.position - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Snaps at once, unlike lookAt's gradual turn.
        _transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }

    void move()
    {
        Vector2 velocity
            = new Vector2((-1f * (target.position.x - _transform.position.x)) * moveSpeed,
                (-1f * (target.position.y - _transform.position.y)) * moveSpeed);
        // Both negations cancel, so the velocity is (target − position) × 0.6; a target 5 units to
        // the right gives 3 units/s toward it.
        GetComponent<Rigidbody2D>().velocity = -velocity;
    }

    public override float GetCurHP()
    {
        return _health;
    }

    public override float GetMaxHP()
    {
        return health;
    }

    public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0f,
        bool crit = false)
    {
        base.makeDamage(damage, who, sourceImpulse, impulse, crit);

        // Applied after the base handling; a kill pays the reward and returns this enemy to the
        // generator.
        _health -= damage;
        NoteDamaged();
        if (_health <= 0f)
        {
            OnDead();
            Singleton<GameSettings>.Instance.heroRubles += reward;
            // Re-fetched so the release goes to the generator that GameManager holds right now.
            enemyGenerator = GameManager.instance.enemyGenerator;
            enemyGenerator.ReleaseEnemy(this, sourceImpulse, impulse);
        }
    }

    IEnumerator AfterSpawn()
    {
        if (!_wasStart)
        {
            // On a re-enable that comes before Start's Init has finished, Init runs here and is
            // awaited.
            yield return StartCoroutine(Init());
        }

        initWeapon(weaponType);
        yield return new WaitForSeconds(1);
        // One second after spawning, the fire animation is set, but only if the weapon names one.
        if (!string.IsNullOrEmpty(weapon.CurrentWeapon.shootAnimName))
        {
            SetAnimFire(weapon.CurrentWeapon.shootAnimName);
        }
    }

    void initWeapon(WeaponManager.WeaponType weaponType)
    {
        if (_newWeapon)
        {
            weapon.Equip(gameObject);
        }
        else
        {
            Debug.LogError("use newWeapon");
        }
    }
}
