/*
 * Points an arrow from the hero towards the BankMiniBoss while the room's two exits are made
 * solid, and ends the state when the boss dies. Awake records the MiniBossSpawner position as the
 * unique drop position. DoStart waits for GameManager, finds the boss and the Exit1 and Exit2
 * objects, publishes the exits in static fields and subscribes to SceneEvents.onMiniBossDeaded. On
 * that event MiniBossDead freezes the hero, increments finishedBankCount, autosaves when the
 * difficulty asks for it and finishes; the handler is removed in StateExit and in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using RenleTra;

namespace RenleTra
{
public class TutorState03 : GameState
{
	public GameObject arrow;
	public float arrowToKassaDistance = 1f;

	public int destroyedSoundID = -1;
	public Sprite bankomatRuines;
	public Vector3 uniquieDropPos;

	private HeroController hero;
	private Vector3 arrowPos;
	private bool canUpdate;

	/// <summary>
	/// Static so that TutorState03a can turn these same exit colliders back into triggers after the
	/// drop is picked up.
	/// </summary>
	public static GameObject exit1;
	public static GameObject exit2;

	private BankMiniBoss miniBoss;

	/// <summary>
	/// Guards MiniBossDead so that repeated death events run the end sequence only once.
	/// </summary>
	bool _dead;

	void SetMiniBossEvent()
	{
        SceneEvents.instance.onMiniBossDeaded += OnMiniBossDead; 
	}

	void RemoveMinibossEvent()
	{
        SceneEvents.instance.onMiniBossDeaded -= OnMiniBossDead; 
	}

	void Awake()
	{
		arrow.SetActive(false);

		MiniBossSpawner spawner = GameObject.FindObjectOfType<MiniBossSpawner>();
		if ( spawner == null )
		{
			Debug.LogError("MiniBossSpawner cant find");
		}

		Singleton<GameSettings>.Instance.uniqueDropPosition = spawner.transform.position;

		// thats for test scene, if scene is opened not from game 
		if (Singleton<GameSettings>.Instance.uniqueDropPosition == Vector3.zero )
		{
			Singleton<GameSettings>.Instance.uniqueDropPosition = new Vector3(0f,0.1f,0f);
		}
	}

	IEnumerator WaitGameManager()
	{
		while ( !GameManager.instance.Inited )
		{
			yield return new WaitForSeconds(0.05f);
		}
	}

	IEnumerator DoStart()
	{
		yield return StartCoroutine(WaitGameManager( ));

		yield return new WaitForSeconds(0.5f);

		miniBoss = FindObjectOfType<BankMiniBoss>();
		if ( miniBoss == null )						{ Debug.LogWarning("miniBoss is not founded"); }	
		
		exit1 = GameObject.Find("Exit1");
		if ( exit1 == null )						{ Debug.LogWarning("Exit is not founded"); }
		
		exit2 = GameObject.Find("Exit2");
		if ( exit2 == null )						{ Debug.LogWarning("Exit2 is not founded"); }
		
		// With isTrigger off, the exit colliders collide physically instead of firing trigger
		// events until TutorState03a switches them back.
		exit1.GetComponent<Collider2D>().isTrigger = false;
		exit2.GetComponent<Collider2D>().isTrigger = false;

		hero = GameManager.instance.GetHeroController();
		
		SetMiniBossEvent();
		
		arrow.SetActive(true);
		
		canUpdate = true;
	}

	public override void StateEnter()
	{
		base.StateEnter();
		StartCoroutine(DoStart());
	}

	public override void StateExit()
	{
		base.StateExit();
		RemoveMinibossEvent();
	}

	void OnDisable()
	{
		
	}

	void HideBullets()
	{
		Bullet[] bullets = GameObject.FindObjectsOfType<Bullet>();
		int hidden = 0;
		foreach (Bullet bullet in bullets)
		{
			// Only active enemy bullets are despawned through TrashMan; other bullets stay in
			// play.
			if ( bullet.gameObject.activeSelf )
			{
				if (bullet.IsEnemyBullet)
				{
					TrashMan.despawn( bullet.gameObject );
					hidden++;
				}
			}
		}
	}

	void HeroGodMode()
	{
		// The time scale is set to 0 for the freezing steps and put back to 1 before the method
		// returns.
		GameManager.instance.PauseGame(true);
		Time.timeScale = 0f;
		HideBullets();
		
		HeroController hc = GameManager.instance.GetHeroController();
        HeroHealth hh = hc.GetComponent<HeroHealth>();
        
        hc.SetAnimatorSpeed( 0f );
        hh.damageImage.gameObject.SetActive(false);
		
		hh.StopBlinks();
		
		hc.enabled = false;
        hh.enabled = false;
		
		// GetComponentsInChildren without an argument skips inactive children, so only active
		// colliders are disabled; TutorState03a later re-enables colliders including inactive
		// ones.
		Collider2D[] cols = hc.transform.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in cols)
		{
			col.enabled = false;
		}
		Time.timeScale = 1f;
	}

	IEnumerator MiniBossDead()
	{
        HeroHealth hh = GameManager.instance.GetHeroHealth();
        // If the hero is already dead, the boss death is ignored and the state does not finish.
        if (hh.IsDead)
        {
            yield break;
        }

        if (_dead) yield break;
        _dead = true;
		canUpdate = false;

		HeroGodMode();
        yield return null;

        // Cleared here and set again by TutorLevelEnd when its Continue button is pressed.
        Singleton<GameSettings>.Instance.levelEndPressContinue = false;
        Singleton<GameSettings>.Instance.finishedBankCount++;
        yield return null;
                
        if (GamerController.Session.GetDifficultyOptions().autoSaveOnMidbosDead)
            SavesManager.Save(GamerController.Session);
        
        arrow.SetActive(false);
        yield return null;

        StateFinish(0, string.Empty);
    }
    
    void OnMiniBossDead() {
		StartCoroutine(MiniBossDead());
	}
	
	void OnChangeCurrency()
	{

	}
	

    void MiniBossUpdate()
    {
        float finArrowToBossDistance = arrowToKassaDistance;

        if (arrow != null && hero != null && miniBoss != null)
        {
            Bounds camBounds = Camera.main.OrthographicBounds();
            camBounds.center = new Vector3(camBounds.center.x, camBounds.center.y, 0);
            // Bounds.SqrDistance is 0 for a point inside the bounds, which are first centred at z
            // 0. With the boss on screen and arrowToKassaDistance 1, the distance passed is 1 + 0
            // + 1.44 = 2.44, and it grows by the boss's distance beyond the camera bounds.
            float finEdge = Mathf.Sqrt(camBounds.SqrDistance(miniBoss.transform.position));
            finArrowToBossDistance = arrowToKassaDistance + finEdge + 1.44f;

            CommonFuncs.DrawArrow(arrow.transform, hero.transform, miniBoss.transform, finArrowToBossDistance);
        }
    }

	void Update()
	{
        if (!canUpdate)
			return;
		
		MiniBossUpdate();
	}
	
	void OnDestroy()
	{
		RemoveMinibossEvent();
	}
}
}
