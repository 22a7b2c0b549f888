/*
 * Trigger zone that damages the player or enemies, depending on isEnemyAcid. While a collider
 * stays inside, damage lands at most once per dmgRate seconds, using a timer that Update advances
 * and OnEnable resets. With onceDmgForEnemy set, enemies take one hit on entry and none while
 * staying.
 */
using UnityEngine;
using RenleTra;

public class AcidSpot : MonoBehaviour,IHoleInfo
{
    public float acidDamage;
	public bool isEnemyAcid;
	public float dmgRate = 1f;

    [SerializeField]
    private bool useGlobalDmgKoef = false;

    [SerializeField]
    private bool onceDmgForEnemy = false;

    private float timer = 0;

    private float weaponDamage = 0;


    private void OnEnable()
    {
        timer = 0;
    }

    public void SetWeaponDamage(float damage)
    {
        weaponDamage = damage;
    }

    /// <summary>
    /// When useGlobalDmgKoef is set, the result is weaponDamage (from SetWeaponDamage) times the
    /// global coefficient, e.g. 40 * 0.5 = 20. Otherwise it is the inspector value acidDamage.
    /// </summary>
    public float AcidDamage
    {
        get
        {
            if (useGlobalDmgKoef)
            {
                return weaponDamage * Singleton<GameSettings>.Instance.GlobalParams.AcidDamageKoef;
            }
            else 
            {
                return acidDamage;
            }
        }
    }

    void MakeDamage(Collider2D other)
    {
        bool enemy = other.CompareTag("Enemy");
        bool isPlayer = other.CompareTag("Player");

        // Acid damage player
        if (isEnemyAcid)
        {
            if (isPlayer)
            {
                HeroHealth heroHealth = GameManager.instance.GetHeroHealth();
                heroHealth.makeDamage(AcidDamage);
            }
        }
        // Player acid damagess enemy
        else
        {
            if (enemy)
            {
                BaseEnemy hitEnemy = other.GetComponent<BaseEnemy>();
                // Falls back to the parent so that hits on an enemy's child colliders still find
                // its BaseEnemy.
                if (hitEnemy == null)
                    hitEnemy = other.gameObject.GetComponentInParent<BaseEnemy>();

                hitEnemy.makeDamage(AcidDamage, gameObject, transform.position, 0, false);

            }
        }
    }

    void OnTriggerStay2D (Collider2D other)
	{
        // One timer is shared by every collider in the zone, so after each interval only the first
        // collider checked is hit before the timer resets.
        if (timer < dmgRate)
            return;
        timer = 0;

        bool enemy = other.CompareTag("Enemy");

        if (onceDmgForEnemy && enemy)
        {
            return;
        }
        MakeDamage(other);
    }
    void OnTriggerEnter2D(Collider2D other)
    {

        // Collisions with a collider of exactly this name are switched off for this zone.
        var isBankomat = other.name.CompareTo("Bankomat!") == 0;
        if(isBankomat)
        {
            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), other, true);
        }

        bool enemy = other.CompareTag("Enemy");
        if (onceDmgForEnemy && enemy)
        {
            MakeDamage(other);
        }
    }

	void Update()
    {
        timer += Time.deltaTime;
    }
}
