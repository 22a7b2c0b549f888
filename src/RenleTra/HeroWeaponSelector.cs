/*
 * Steps the hero's weapon down or up. PrevWeapon and NextWeapon find the current weapon's position
 * in the upgrade manager's upgradeSequence. They pick a target from GlobalParams.topWeapons or the
 * current stage's default weapon, and they equip it only when that value is not negative.
 */
using UnityEngine;

namespace RenleTra
{
    public class HeroWeaponSelector : MonoBehaviour 
    {
	    // Use this for initialization
	    void Start () 
	    {
	    }
	    
	    int GetHeroDefaultWeapon()
	    {
			var stage = StageManager.GetStageByIndex (StageManager.CurrentStageId);
			return stage.weaponIndex;
	    }
	        
	    /// <summary>
	    /// Matches by name and returns the first position found, or -1 when the weapon is not in
	    /// the sequence.
	    /// </summary>
	    int FindWeaponIndex(WeaponClass wc)
	    {
		    var upgradeManager = GameManager.instance.heroWeaponUpgradeManager;
		    for (int i = 0; i < upgradeManager.upgradeSequence.Count; i++) 
		    {
			    var seqWC = upgradeManager.upgradeSequence[i];
    	        if (seqWC.name == wc.name) 
    	        {
	    	        return i;
    	        }
        	}
        	return -1;
	    }
	    
	    void EquipWeapon(int weaponId)
	    {
	    	GameManager.instance.heroWeaponUpgradeManager.SilenceCheckUpgradeWeapon(weaponId, 0.1f);
	    }

	    /// <summary>
	    /// Returns the entry just before the first one that is at least wi. It returns 0 if the
	    /// first entry already qualifies and -1 if none does. Example: with {2, 5, 9} and wi 6, the
	    /// walk keeps 2, then 5, then stops at 9 and returns 5.
	    /// </summary>
	    int FindLesser(int wi)
	    {
		    int result = 0;
		    int curWi = 0;
		    var glpar = Singleton<GameSettings>.Instance.GlobalParams;
		    for (int i = 0; i < glpar.topWeapons.Length; i++) 
		    {
			    curWi = glpar.topWeapons[i];
		    	if (curWi >= wi)
		    	{
		    		return result;
		    	}
		    	result = curWi;
		    }
		    return -1;
	    }	    
	    
	    /// <summary>
	    /// The entry at position wi decides: if it is above the stage default, the default is
	    /// returned; otherwise, if it is above wi, the entry is returned. A wi past the end yields
	    /// the default. Example: with {2, 5, 9}, default 7 and wi 1, the entry 5 is returned.
	    /// </summary>
	    int FindGreater(int wi)
	    {
		    var defaultWi = GetHeroDefaultWeapon();
		    int curWi = 0;
		    var glpar = Singleton<GameSettings>.Instance.GlobalParams;
		    
		    int i = wi;
		    while (i < glpar.topWeapons.Length) 
		    {
			    curWi = glpar.topWeapons[i];
		    	if (curWi > defaultWi)
		    	{
		    		return defaultWi;
		    	}
		    	if (curWi > wi)
		    	{
		    		return curWi;
		    	}
		    	return defaultWi;		    	
		    }
			return defaultWi;
	    }	    
	    
	    void PrevWeapon()
	    {
		    var curWeapon = GameManager.instance.GetHeroWeapon();
		    var wc = curWeapon.CurrentWeapon;
		    var wi = FindWeaponIndex(wc);
		    var less = FindLesser(wi);
		    if (less >= 0)
		    {
		    	EquipWeapon(less);
		    }
	    }
	    
	    void NextWeapon()
	    {
		    var curWeapon = GameManager.instance.GetHeroWeapon();
		    var wc = curWeapon.CurrentWeapon;
		    var wi = FindWeaponIndex(wc);
		    var greater = FindGreater(wi);
		    if (greater >= 0)
		    {
		    	EquipWeapon(greater);
		    }
	    }
	    
	    // Update is called once per frame
	    void Update () 
	    {
	    }
    }
}
