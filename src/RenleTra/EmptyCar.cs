/*
 * An empty car stays a trigger, so it acts like a pickup, until it is marked checked; checking
 * then gives it hp and makes its collider solid. It is checked in one of two ways.
 * MakeExitingEmptyCar sets its values directly. Otherwise Start waits 0.3 seconds and then calls
 * CheckLevel every 5 seconds until the stage reaches levelAppearence, when hp and sprite come from
 * the matching EmptyCarProfile held by GameManager. EmptyCarPlan is an asset holding those
 * per-level profiles.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace RenleTra
{
    public class EmptyCar : MonoBehaviour
    {
        public float hp;
        bool _checked;

        public int levelAppearence = 1;

        [HideInInspector]
        public float pressCarDamage = 10;

        [HideInInspector]
        public float carSpeed = 3f;

        public void Awake()
        {
			// empty car look like a pickup, not attack by enemies, untill it has no hp
            GetComponent<Collider2D>().isTrigger = true;
        }

        public void MakeExitingEmptyCar(float new_hp, int new_levelAppearence, float pressDmg)
        {
            hp = new_hp;
            levelAppearence = new_levelAppearence;
            pressCarDamage = pressDmg;

            _checked = true;

            GetComponent<Collider2D>().isTrigger = false;
        }
        /// <summary>
        /// Passes once the zero-based stage id plus one reaches level; for example, CurrentStageId
        /// 2 passes levels 1, 2 and 3.
        /// </summary>
        public static bool IsCheckLevel(int level)
        {
            return StageManager.CurrentStageId + 1 >= level;
        }

        void CheckLevel()
        {
            // The _checked flag stops repeated lookups. A missing profile logs an error and leaves
            // the car a trigger, so the next poll tries again.
            if (!_checked && IsCheckLevel(levelAppearence))
            {
                EmptyCarProfile profile = GameManager.instance.FindEmptyCarProfile(levelAppearence);
                if (profile != null)
                {
                    hp = profile.hp;

                    // The renderer must be a SpriteRenderer, or this cast throws.
                    SpriteRenderer sprite = (SpriteRenderer)this.GetComponent<Renderer>();
                    sprite.sprite = profile.state60;

                    _checked = true;

                    GetComponent<Collider2D>().isTrigger = false;
                }
                else
                {
                    Debug.LogErrorFormat(this, "cant find levelAppearence {0} in car profile {1}!",
                                levelAppearence, GameManager.instance.emptyCarPlan.name);
                }
            }
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(0.3f);
            // The loop ends once either path has set _checked, so calling MakeExitingEmptyCar
            // within the first 0.3 seconds skips CheckLevel entirely.
            while (!_checked)
            {
                CheckLevel();
                yield return new WaitForSeconds(5f);
            }
        }

        void OnEnabled()
        {
            _checked = true;
        }
    }

    [Serializable]
    public class EmptyCarProfile
    {
        public int levelAppearence = 1;
        public float hp;
        public float speed;
        public float rotateSpeed;

        public Sprite state60;
        public Sprite state30;
        public Sprite state10;

        public float pressCarDamage = 10;
    }

    public class EmptyCarPlan : ScriptableObject
    {
        public EmptyCarProfile[] profile;
    }
}
