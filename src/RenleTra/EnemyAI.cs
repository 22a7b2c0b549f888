using System.Collections;
using UnityEngine;

namespace RenleTra
{
    /*AI объект для врага
* 1 State после респавна
* 2 State поиска перспективного пути
* 3 State после поиска перспективного пути
* 4 State движения по пути
* 
* 5 State особый поиск пути к точке что отскочит от препятствия(об препятствие больше не биться)
*/
    public class EnemyAI : Pathfinding2D
    {
        /*
         * Пример стейт машины на короутинах(корутины стейт машины запускайте через StartCoroutine).
        */
        enum EnemyStates
        {
            /// <summary>
            /// Only IDLE and AFTER_SPAWN run a coroutine; the other states do nothing when entered.
            /// </summary>
            IDLE,
            AFTER_SPAWN,
            SEARCH,
            AFTER_SEARCH,
            MOVE_AT_PATH,
            MOVE_TO_POINT
        }

        EnemyStates cur_state;
        EnemyStates next_state;

        bool enterState = false;
        bool exitState = false;

        public float searchInterval =1.0f;

        /// <summary>
        /// The enterState guard is held while a state body runs, so one state is entered at a time.
        /// </summary>
        IEnumerator EnterFSM()
        {
            if (enterState)
            {
                yield break;
            }
            enterState = true;

            // Cleared so FSM waits until the state coroutine sets exitState again.
            exitState = false;
            switch (cur_state)
            {
                case EnemyStates.IDLE:
                    {
                        // Idle is started as a nested coroutine, while AfterSpawn is yielded
                        // directly as an IEnumerator.
                        yield return StartCoroutine(Idle());
                    }
                    break;
                case EnemyStates.AFTER_SPAWN:
                    {
                        yield return AfterSpawn();
                    }
                    break;
                case EnemyStates.SEARCH:
                    {

                    }
                    break;
                case EnemyStates.AFTER_SEARCH:
                    {

                    }
                    break;
                case EnemyStates.MOVE_AT_PATH:
                    {

                    }
                    break;

                case EnemyStates.MOVE_TO_POINT:
                    {

                    }
                    break;

            }
            enterState = false;
        }

        IEnumerator Idle()
        {

            yield return 0;
            exitState = true;
        }

        IEnumerator AfterSpawn()
        {

            yield return 0;
            exitState = true;
        }

        IEnumerator Search()
        {
            // Waits searchInterval seconds before moving on to AFTER_SEARCH.
            yield return new WaitForSeconds(searchInterval);

            next_state = EnemyStates.AFTER_SEARCH;
            exitState = true;
        }

        IEnumerator AfterSearch()
        {
            yield return 0;
            exitState = true;

        }

        IEnumerator MoveAtPath()
        {

            yield return 0;
            exitState = true;

        }

        IEnumerator MoveToPoint()
        {

            yield return 0;
            exitState = true;

        }

        /// <summary>
        /// Polls every frame and enters next_state once the current state has set exitState.
        /// </summary>
        IEnumerator FSM()
        {

            while (true)
            {
                if (exitState)
                {
                    cur_state = next_state;
                    yield return StartCoroutine(EnterFSM());
                }
                yield return null;
            }
        }

        void OnEnable()
        {
            // Each enable starts a new loop that enters next_state at once; OnDisable stops it so
            // that loops do not stack up.
            enterState = false;
            exitState = true;
            StartCoroutine(FSM());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }


    }
}
