/*
 * Boss variant for a turret. Start waits 0.3 s, finds its bar by barName, then runs Boss.Start. On
 * enable it waits 0.2 s, fetches the hero controller and points any child TurnToTarget at the
 * hero. Attacks are allowed only once the hero is known and a first weapon exists, the base flag
 * permits it and the hero is within attackRange.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenleTra
{
    public class Turret : Boss
    {
        public string barName;

        protected HeroController hero;

        [ContextMenu("Copy Loot From Prefab")]
        void CopyLootFromPrefab()
        {
            CopyLootInfosFromPrefab();
        }

        public override Transform FindHuman()
        {
            // Child path under the turret; Transform.Find returns null if it is absent.
            var human = transform.Find("RotatePart/Human");
            return human;
        }

        protected virtual IEnumerator InitAfterEnable()
        {
            // Until this delay ends, hero stays null and GetCanAttack returns false.
            yield return new WaitForSeconds(0.2f);            
            hero = GameManager.instance.GetHeroController();
            var turnToTarget = GetComponentInChildren<TurnToTarget>();
            if(turnToTarget!=null)
            {
                turnToTarget.target = hero.transform;
            }
        }

        public override void EnemyOnEnable()
        {
            base.EnemyOnEnable();
            StartCoroutine(InitAfterEnable());
        }

        public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0, bool crit = false)
        {
            // Hits are ignored once the turret or the hero is dead; Boss.makeDamage runs OnDead on
            // the hit that kills.
            if (IsEnemyDead()) return;
            if (GameManager.instance.GetHeroHealth().IsDead) return;
            base.makeDamage(damage, who, sourceImpulse, impulse, crit);
        }

        public override bool GetCanAttack()
        {
            if (hero == null || _weapon1 == null)
                return false;

            // Inclusive check: with attackRange 5, a hero exactly 5 units away can be attacked.
            float dist = (hero.transform.position - transform.position).magnitude;

            return _canAttack && dist <= attackRange;
        }

        protected override IEnumerator Start()
        {
            yield return new WaitForSeconds(.3f);
            FindBar(barName);
            // Yielding on the base coroutine runs Boss.Start only after the bar lookup.
            yield return StartCoroutine(BaseStart());
        }

        /// <summary>
        /// Exposes Boss.Start as a separate coroutine so the override can start it through
        /// StartCoroutine after its own setup.
        /// </summary>
        IEnumerator BaseStart()
        {
            return base.Start();
        }
    }
}
