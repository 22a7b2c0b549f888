/*
 * Static lookup tables give per-weapon stats for the four WeaponType values: ammo count, fire
 * rate, path length, recharge, walk speed, fire dispersion and upgrade cost. A final method maps
 * an amount to the best weapon whose upgrade cost it covers. Each getter switches on the type and
 * puts its default label on one case, so an out-of-range value still returns a number. The class
 * has no fields, and its Start and Update do nothing.
 */
using UnityEngine;
using RenleTra;

public class WeaponManager : MonoBehaviour {
    /// <summary>
    /// Values are fixed at 0 to 3; any other int cast to this type lands on each getter's default
    /// label.
    /// </summary>
    public enum WeaponType {
        PISTOL = 0,
        MP4 = 1,
        AK47 = 2,
        M4 = 3
    }

    public WeaponManager()
    {
    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public static int getAmmoCount(WeaponType type)
    {
        switch (type)
        {
            case (WeaponType.PISTOL):
                return 7;

            case (WeaponType.MP4):
                return 20;
            // Unknown types get the AK47 count of 30.
            default:
            case (WeaponType.AK47):
                return 30;
            case (WeaponType.M4):
                return 30;
        }
    }

    public static float getFireRate(WeaponType type)
    {
        switch (type)
        {
            // Unknown types fall back to the pistol value of 1.
            default:
            case (WeaponType.PISTOL):
                return 1f;

            case (WeaponType.MP4):
                return 0.6f;
            case (WeaponType.AK47):
                return 0.12f;
            case (WeaponType.M4):
                return 0.1f;
        }
    }

    public static int getPathLength(WeaponType type)
    {
        switch (type)
        {
            case (WeaponType.PISTOL):
                return 4;

            // Here the fallback is MP4's 3, not the pistol's 4.
            default:
            case (WeaponType.MP4):
                return 3;
            case (WeaponType.AK47):
                return 9;
            case (WeaponType.M4):
                return 5;
        }
    }

    /// <summary>
    /// Every type, known or not, returns 0.
    /// </summary>
    public static int getRecharge(WeaponType type)
    {
        switch (type)
        {
            case (WeaponType.PISTOL):
                return 0;

            case (WeaponType.MP4):
                return 0;
            default:
            case (WeaponType.AK47):
                return 0;
            case (WeaponType.M4):
                return 0;
        }
    }

    //скорость ходьбы при включенном оружии
    public static int getWalkSpeed(WeaponType type)
    {
        switch (type)
        {
            case (WeaponType.PISTOL):
                return 3;

            case (WeaponType.MP4):
                return 3;
            default:
            case (WeaponType.AK47):
                return 3;
            case (WeaponType.M4):
                return 3;
        }
    }

    /// <summary>
    /// Every type, known or not, returns 10.
    /// </summary>
    public static int getFireDispersion(WeaponType type)
    {
        switch (type)
        {
            case (WeaponType.PISTOL):
                return 10;

            case (WeaponType.MP4):
                return 10;
            default:
            case (WeaponType.AK47):
                return 10;
            case (WeaponType.M4):
                return 10;
        }
    }

    //стоимость улучшения перехода на это уровень
    public static float getWeaponUpgradeCost(WeaponType type)
    {
        switch (type)
        {
            // Unknown types cost the same as the pistol, 100.
            default:
            case (WeaponType.PISTOL):
                return 100;

            case (WeaponType.MP4):
                return 300;
            case (WeaponType.AK47):
                return 1000;
            case (WeaponType.M4):
                return 1500;
        }
    }

    /// <summary>
    /// The thresholds are tested from the most expensive down, and that order is needed. For
    /// example, cost 1200 fails 1500 and passes 1000, giving AK47; testing MP4 first would return
    /// MP4 instead. Any amount under 300, including negatives, gives PISTOL, so the pistol's own
    /// cost of 100 is never compared.
    /// </summary>
    public static WeaponType getAvailableWeapon(float cost)
    {
        if (cost >= getWeaponUpgradeCost(WeaponType.M4))
        {
            return WeaponType.M4;
        }
        else if (cost >= getWeaponUpgradeCost(WeaponType.AK47))
        {
            return WeaponType.AK47;
        }
        else if (cost >= getWeaponUpgradeCost(WeaponType.MP4))
        {
            return WeaponType.MP4;
        }
        else
        {
            return WeaponType.PISTOL;
        }
    }
}
