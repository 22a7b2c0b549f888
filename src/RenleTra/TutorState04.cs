/*
 * Shows an exit arrow and marks the tutorial finished when the hero uses either exit or is missing
 * or dead. Start waits for GameManager, looks up Exit1 and Exit2 and their ExitRoomTrigger
 * components, and registers OnExit on both. It then calls SelectArrow once a second to choose
 * which exit, if any, the arrow targets. Update draws the arrow towards the chosen exit each
 * frame, using a distance widened by the exit's distance from the camera bounds when
 * casualExitArrow is set, or the fixed arrowToExitDistance otherwise.
 */
using UnityEngine;
using System.Collections;
using RenleTra;
using FenvoLio;

namespace RenleTra
{
public class TutorState04 : GameState
{
	public float arrowAppearDistToExit = 5f;
	public GameObject arrow;
	public float arrowToExitDistance = 1.5f;

	public bool casualExitArrow = true;

	private HeroController hero;
	private Vector3 arrowPos;
	
    GameObject exit1;
    GameObject exit2;
    GameObject exit;
    
    ExitRoomTrigger trig1;
    ExitRoomTrigger trig2;
    
	void Awake()
	{
		arrow.SetActive(false);
	}
	
	IEnumerator WaitGameManager()
	{
		while ( !GameManager.instance.Inited )
		{
			yield return new WaitForSeconds(0.05f);
		}
	}
	
    /// <summary>
    /// Runs from Unity's Start rather than StateEnter, so the polling begins when the component
    /// first becomes enabled.
    /// </summary>
    IEnumerator Start()
	{
		yield return StartCoroutine(WaitGameManager( ));

		hero = GameManager.instance.GetHeroController();

        exit1 = GameObject.Find( "Exit1" );
		if ( exit1 == null )
		{
			Debug.LogWarning("Exit is not founded");
		}
		
		exit2 = GameObject.Find( "Exit2" );
		if ( exit2 == null )
		{
			Debug.LogWarning("Exit2 is not founded");
		}
        
        trig1 = exit1.GetComponent<ExitRoomTrigger>();
        trig2 = exit2.GetComponent<ExitRoomTrigger>();
        
        trig1.OnExit = OnExit;
		trig2.OnExit = OnExit;
		
		while (true)
        {
            if (!gameObject.activeSelf)
            {
                yield break;
            } 
			
			SelectArrow();

            yield return new WaitForSeconds(1f);
        }
        
	}
	
	/// <summary>
	/// Clearing both callbacks keeps a second exit trigger from finishing the state again.
	/// </summary>
	void OnExit()
	{
        Singleton<GameSettings>.Instance.tutorialFinished = true;
		trig1.OnExit = null;
		trig2.OnExit = null;
		StateFinish(0, string.Empty);
    }
	
    void SelectArrow()
    {
		HeroHealth hh = GameManager.instance.GetHeroHealth();
		// A missing or dead hero is handled like an exit, so the tutorial is marked finished and
		// the state ends.
		if ( hh == null || hh.IsDead ) 
		{
			OnExit();
			return;
		}
		
        // Exit1 is tested first, so when both exits are within arrowAppearDistToExit the arrow
        // targets Exit1.
        float dist = Mathf.Abs(Vector2.Distance(exit1.transform.position, GameManager.instance.hero.transform.position));

        if (dist < arrowAppearDistToExit)
        {
            exit = exit1;
			
            arrow.SetActive(true);
			
            return;
        }

        dist = Mathf.Abs(Vector2.Distance(exit2.transform.position, GameManager.instance.hero.transform.position));

        if (dist < arrowAppearDistToExit)
        {
            exit = exit2;

            arrow.SetActive(true);

            return;
        }

        // Neither exit is near, so Update stops drawing; the arrow object keeps whatever active
        // state it had.
        exit = null;
    }
	
	void DrawCasualArrow(Transform target)
	{
		float finArrowToExitDistance = arrowToExitDistance;
		
		if (arrow != null && hero != null && target != null)
        {
			Bounds camBounds = Camera.main.OrthographicBounds();
			camBounds.center = new Vector3(camBounds.center.x, camBounds.center.y, 0);
			// Same widening as in TutorState03: 0 while the exit is inside the camera bounds,
			// which gives arrowToExitDistance + 1.44, or 2.94 with the default 1.5.
			float finEdge = Mathf.Sqrt(camBounds.SqrDistance(target.position));
			finArrowToExitDistance = arrowToExitDistance + finEdge + 1.44f;
		
			CommonFuncs.DrawArrow(arrow.transform, hero.transform, target, finArrowToExitDistance);
        }
	}
	
	void Update()
    {
        if (arrow != null && hero != null && exit != null)
        {
			if ( casualExitArrow )
			{
				DrawCasualArrow(exit.transform);
			}
			else 
			{
				CommonFuncs.DrawArrow(arrow.transform, hero.transform, exit.transform, arrowToExitDistance);
			}
        }
    }
}
}
