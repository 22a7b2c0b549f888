/*
 * Points an arrow at the nearest eligible empty car during stage 0 and ends the state once the
 * hero is in a car. StateEnter finishes at once, re-enabling the bank arrow, unless this is the
 * first entry in the process and the stage id is 0. Otherwise Tutor01Start waits for GameManager,
 * shows the arrow and a delayed hint, and re-picks the target car every 0.5 seconds. Update draws
 * the arrow towards that car each frame and, when the hero's IsInCar is true, hides it, re-enables
 * the bank arrow and calls StateFinish.
 */
using System.Collections;
using UnityEngine;

namespace RenleTra
{
    public class TutorState01 : GameState
    {
        /// <summary>
        /// Static, so it outlives scene reloads within the process. Together with the stage check
        /// below, only the first StateEnter on stage 0 runs this step.
        /// </summary>
        private static bool first = true;

        public GameObject arrow;
        public float arrowToPlayerDistance = 1.0f;
        public float arrowToCarDistance = 2.0f;

        public float hintDelay = 1.0f;

        private HeroController hero;
        private GameObject lastCar;
        private Vector3 arrowPos;
        private bool canUpdate;

        public override void StateEnter()
        {
            int stageid = StageManager.CurrentStageId;

            if (!first || stageid > 0 )
            {
				Banks.SetActiveArrow(true);
                StateFinish(0, string.Empty);
                return;
            }

            first = false;
            StartCoroutine(Tutor01Start());
        }
        
        void HintPopup()
        {
            HeroPopup heroPopup = hero.GetComponent<HeroPopup>();
            if ( heroPopup != null )
            {
                heroPopup.PopupMsg( Singleton<LocalizManager>.Instance.GetLocalizedValue("hintNeedCar"), Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
            }
            
            SoundManager.instance.PlaySelfSound( Singleton<GameSettings>.Instance.local.soundNeedCar_id );
        }

        GameObject FindNearestEmptyCar()
        {
            // Only cars whose levelAppearence passes EmptyCar.IsCheckLevel count. Squared
            // distances are compared to skip the square root, a tie keeps the car found first, and
            // the result is null when no car qualifies, which leaves the arrow undrawn.
            EmptyCar[] emptyCars = GameObject.FindObjectsOfType<EmptyCar>();

            GameObject newCar = null;
            float shortestSqrMagnitude = Mathf.Infinity;
            Vector3 heroPosition = hero.transform.position;
            foreach (EmptyCar car in emptyCars)
            {
                if(EmptyCar.IsCheckLevel(car.levelAppearence))
                {
                    Vector3 diff = car.transform.position - heroPosition;
                    float curSqrMagnitude = diff.sqrMagnitude;
                    if ( curSqrMagnitude < shortestSqrMagnitude )
                    {
                        newCar = car.gameObject;
                        shortestSqrMagnitude = curSqrMagnitude;
                    }
                }
            }

            return newCar;
        }

        void SetArrowPos()
        {
            if ( lastCar == null )
                return;

            arrowPos = hero.transform.position;
            arrowPos.z = 0;
        }

        void SetCar(GameObject car)
        {
            lastCar = car;

            SetArrowPos();
        }

        IEnumerator WaitGameManager()
        {
            // Polls every 0.05 seconds until GameManager reports Inited.
            while ( !GameManager.instance.Inited )
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        IEnumerator Tutor01Start()
        {
            arrow.SetActive(false);
            Banks.SetActiveArrow(false);

			yield return StartCoroutine(WaitGameManager());

            hero = GameManager.instance.GetHeroController();

            canUpdate = true;
            arrow.SetActive(true);

            // The hint fires hintDelay seconds after the arrow appears.
            Invoke("HintPopup", hintDelay);

            while (true)
            {
                if (!gameObject.activeSelf)
                {
                    yield break;
                }

                // Re-picked every 0.5 seconds so the arrow follows whichever car becomes nearest
                // as the hero moves.
                GameObject car = FindNearestEmptyCar();
                SetCar(car);

                yield return new WaitForSeconds(0.5f);
            }
        }

        void Update()
        {
            if (!canUpdate)
                return;

            SetArrowPos();

            if (arrow != null && hero != null && lastCar != null)
            {
                CommonFuncs.DrawArrow(arrow.transform, hero.transform, lastCar.transform, arrowToCarDistance);
            }

            // hero in a car
            if (hero != null && hero.IsInCar)
            {
                // Hands the pointing back to the bank arrow that Tutor01Start switched off.
                arrow.SetActive(false);
                Banks.SetActiveArrow(true);
                
                StateFinish(0, string.Empty);
            }
        }
    }
}
