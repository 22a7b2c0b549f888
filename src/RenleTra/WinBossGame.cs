/*
 * Handles the win after a boss fight: it freezes the hero, shows a hint with a sound, stops the
 * level timer and enemy generation, and switches to victory music. It then waits for the boss's
 * dead body, drops its loot and sets off a series of explosions around it before finishing. The
 * body comes from BossLootTable.deadBodyBoss on entry, or later from onBossDropLoot, which is
 * subscribed in Awake and removed in StateExit. StateExit also stops all of this object's
 * coroutines, so leaving early ends the wait, the loot drop and the explosions.
 */
using UnityEngine;
using System.Collections;
using System;

namespace RenleTra
{
    public class WinBossGame : GameState
    {
        public GameObject boomPrefab;

        [Header("Boom")]
        public float boomDelay = 1f;
        public int boomSound_id = -1;

        /// <summary>
        /// Colliders with any of these tags get no push from Detonate.
        /// </summary>
        public string[] splashIgnoreTags = new string[] {
        "Wall",
        "Bullet",
        "Player"
    };

        public int boomCount = 10;
        public float boomIntervalMin = 0.5f;
        public float boomIntervalMax = 1f;

        [Header("Musik")]
        public float fadeOutBaseMusic = 1f;
        public float delayVictoryMusic = 1f;
        public float fadeInVictoryMusic = 1f;
        public int victoryMusikId = -1;
        public bool victoryMisicLoop = false;

        GameObject deadGo;
        HeroController hc;
        HeroHealth hh;

        void Awake()
        {
            // The drop handler is live from Awake on, not only from StateEnter.
            SetBossEvent();
        }

        void OnBossDropLoot(GameObject go)
        {
            deadGo = go;
        }

        void SetBossEvent()
        {
            SceneEvents.instance.onBossDropLoot += OnBossDropLoot;
        }

        void RemoveBossEvent()
        {
            SceneEvents.instance.onBossDropLoot -= OnBossDropLoot;
        }

        void DeactivateHero()
        {
            GameManager.instance.PauseGame(true, false, false);

            hc = GameManager.instance.GetHeroController();
            hc.enabled = false;

            hh = hc.GetComponent<HeroHealth>();
            hc.SetAnimatorSpeed(0f);
            hh.damageImage.gameObject.SetActive(false);
            hh.StopBlinks();
            hh.enabled = false;
        }

        void HintPopup()
        {                        
            var heroPopup = hc.GetComponent<HeroPopup>();
            if (heroPopup != null)
            {
                heroPopup.PopupMsg(Singleton<LocalizManager>.Instance.GetLocalizedValue("hintVictoryCray"),
                    Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
            }

            SoundManager.instance.PlaySelfSound(Singleton<GameSettings>.Instance.local.soundVictoryCray_id);
        }

        IEnumerator PlayVictoryMusic()
        {
            {
                Singleton<GameSettings>.Instance.StopCurrentMusic(fadeOutBaseMusic);
                yield return new WaitForSeconds(delayVictoryMusic);
                Singleton<GameSettings>.Instance.StartMusic(victoryMusikId, fadeInVictoryMusic, 0);
            }
        }

        IEnumerator Enter()
        {
            // deadGo is first taken from the static body reference. If that is null, the loop
            // below waits for the event handler to set it.
            deadGo = BossLootTable.deadBodyBoss;

            DeactivateHero();
            HintPopup();

            GamerController.Session.LifeLevels.StopTimer();
            GameManager.instance.enemyGenerator.LevelEnd();
            StartCoroutine(PlayVictoryMusic());

            var timer = 0f;
            // The loop waits up to about 6 seconds in 0.03-second steps, logging an error on each
            // step after 5 seconds. If no body arrives, the loot and explosions are skipped but
            // the stage still finishes.
            while (deadGo == null && timer < 6f)
            {
                yield return new WaitForSeconds(0.03f);
                // Counts the 0.03 second wait, not one frame's time.
                timer += 0.03f;
                if (timer > 5f)
                {
                    Debug.LogError("deadGo is not founded!");
                }
            }

            if (deadGo != null)
            {
                BossLootTable lootTable = deadGo.GetComponent<BossLootTable>();
                // Explosions start only after the whole loot drop has finished and boomDelay has
                // passed.
                yield return StartCoroutine(lootTable.DropPickups());

                yield return new WaitForSeconds(boomDelay);
                for (int i = 0; i < boomCount; i++)
                {
                    // Each blast lands 1 to 2 units from the body. With applyImpulse false,
                    // Detonate only spawns the effect and plays the sound, so no physics push is
                    // applied.
                    var boomPos = CalcBoomPos(deadGo.transform.position, 1f, 2f);
                    Detonate(boomPos, 4, 10, false);
                    yield return new WaitForSeconds(UnityEngine.Random.Range(boomIntervalMin, boomIntervalMax));
                }
            }

            StateFinish(0, string.Empty);
        }

        public override void StateEnter()
        {
            base.StateEnter();
            StartCoroutine(Enter());
        }

        public override void StateExit()
        {
            base.StateExit();
            RemoveBossEvent();
            // This ends Enter and PlayVictoryMusic if the stage is left before they finish.
            StopAllCoroutines();
        }

        private void Detonate(Vector2 explosionPosition, float splashRadius, float splashPower, bool applyImpulse)
        {


            if (boomPrefab != null)
            {
                // The effect is taken from the TrashMan pool and parented to the bullet
                // collection, keeping its world position.
                GameObject boomObj = TrashMan.SafeSpawn(boomPrefab, explosionPosition, Quaternion.identity, 30);
                boomObj.transform.SetParent(GameManager.instance.bulletCollection.transform, true);
                boomObj.SetActive(true);
                boomObj.name = boomPrefab.name;
            }

            SoundManager.instance.PlaySelfSound(boomSound_id);
            if (!applyImpulse) return;

            // Collect colliders in explosion diameter.
            Collider2D[] objects = Physics2D.OverlapCircleAll(explosionPosition, splashRadius);

            // Iterate all colliders found...
            foreach (Collider2D nearbyObject in objects)
            {
                // Check all ignored tags
                bool isIgnoredTag = false;

                foreach (string ignoreTag in splashIgnoreTags)
                {
                    if (nearbyObject.CompareTag(ignoreTag))
                    {
                        isIgnoredTag = true;
                        break;
                    }
                }

                // If current nearby object is not ignored, apply explosion force
                if (!isIgnoredTag)
                {
                    // Get Rigidbody
                    Rigidbody2D objectsRigidbody = null;

                    // For a found Rigidbody2D, the force is the vector from the blast to the
                    // object times splashPower, so it grows with distance. With power 10, an
                    // object 2 units away gets 20 and one 0.5 units away gets 5.
                    objectsRigidbody = nearbyObject.GetComponent<Rigidbody2D>();

                    // This falls back to the parent's Rigidbody2D for colliders on child objects.
                    if (objectsRigidbody == null && nearbyObject.gameObject.transform.parent != null) {
                        objectsRigidbody = nearbyObject.gameObject.transform.parent.GetComponent<Rigidbody2D>();
                    }

                    // If has Rigidbody...
                    if (objectsRigidbody != null)
                    {
                        // Nearby object position
                        Vector2 objectPosition = nearbyObject.transform.position;

                        // Distance from Explosion and nearby object.
                        Vector2 distanceVector = objectPosition - explosionPosition;
                        // Add explosion force
                        objectsRigidbody.AddForce(distanceVector * splashPower);
                    }
                }
            }
        }

        Vector2 CalcBoomPos(Vector3 targetPosition, float hMin, float hMax, float displaySizeCoef = 1)
        {
            var yMin = hMin * displaySizeCoef;
            var yMax = hMax * displaySizeCoef;

            // Picks a random point around the target. The integer Range gives a whole angle from 0
            // to 359, x uses a radius in hMin to hMax, and y uses a radius scaled by
            // displaySizeCoef. For example, angle 90 with xRadius 1.5 gives x = +1.5 and y = 0.
            float angle = UnityEngine.Random.Range(0, 360);
            float xRadius = UnityEngine.Random.Range(hMin, hMax);

            float yRadius = UnityEngine.Random.Range(yMin, yMax);
            float y = yRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
            float x = xRadius * Mathf.Sin(angle * Mathf.Deg2Rad);

            var xCalc = targetPosition.x + x;
            var yCalc = targetPosition.y + y;

            Vector2 res = new Vector2(xCalc, yCalc);

            res = Pathfinder2D.Instance.NormalizeXY(res);

            return new Vector2(res.x, res.y);
        }
    }
}
