/*
 * Guides the hero to the unique drop and finishes the stage once it is picked up and the hero
 * leaves this object's trigger. DoStart finds the drop by its tag, sets GameEvents.onPickupWeapon,
 * shows the arrow and re-enables every hero collider. The pickup callback stops the arrow and arms
 * OnTriggerExit2D, which turns the exits stored by TutorState03 back into triggers, resumes the
 * life timer and finishes.
 */
using UnityEngine;
using System.Collections;
using FenvoLio;
using RenleTra;

namespace RenleTra
{
public class TutorState03a : GameState
{
	public GameObject arrow;
	public float arrowToPlayerDistance = 1f;
	public float arrowToKassaDistance = 1f;

	private HeroController hero;
	private Vector3 arrowPos;
	private bool canUpdate;

	Transform dropTransform;
	bool isPickupDrop;
	
	void Awake()
	{
		arrow.SetActive(false);
	}

	IEnumerator DoStart()
	{
		canUpdate = false;
		isPickupDrop = false;

		yield return new WaitForSeconds(0.1f);
		
		GameObject drop = GameObject.FindGameObjectWithTag(Singleton<GameSettings>.Instance.GlobalParams.tagUniqueDrop);
		if ( drop == null)
		{
			Debug.LogWarning("object tagged UnigueDrop is no found");
		} 
		else
		{
			dropTransform = drop.transform;
		}

		// Assignment replaces any handler already stored in onPickupWeapon.
		GameEvents.onPickupWeapon = OnPickupWeapon;

		yield return new WaitForSeconds(0.01f);

		arrow.SetActive(true);

		hero = GameManager.instance.GetHeroController();
		
		// Passing true includes inactive children, undoing the collider shutdown done when the
		// mini-boss died.
		Collider2D [] cols = hero.transform.GetComponentsInChildren<Collider2D>(true);
		foreach(Collider2D col in cols)
		{
			col.enabled = true;
		}
		 
		canUpdate = true;
	}

	void OnTriggerExit2D(Collider2D other)
	{
		// Takes effect only after the pickup; earlier exits by the hero are ignored.
		if ( isPickupDrop && other.tag.Equals("Player") )
		{
			TutorState03.exit1.GetComponent<Collider2D>().isTrigger = true;
			TutorState03.exit2.GetComponent<Collider2D>().isTrigger = true;
			

			GamerController.Session.LifeLevels.ResumeTimer();

			Finish();
		}
	}

	public override void StateEnter()
	{
		base.StateEnter();
		StartCoroutine(DoStart());
	
        if (GamerController.Session.GetDifficultyOptions().autoSaveAfterMidibosDead)
            SavesManager.Save(GamerController.Session);

	}

        void Finish () {
        // Reports stage completion to the achievements manager before the state finishes.
        Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameFinishStage, 0);
        StateFinish(0, string.Empty);
        }

	void OnPickupWeapon()
	{
		canUpdate = false;

		isPickupDrop = true;
	}

	void Update()
	{
		if ( !canUpdate)
			return;

		CommonFuncs.DrawArrow(arrow.transform, hero.transform, dropTransform, 1f);
	}
}
}
