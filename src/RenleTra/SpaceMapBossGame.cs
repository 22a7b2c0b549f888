/*
 * Runs a boss stage: it turns on a spawner, takes the boss that spawner holds and binds the boss's
 * health to a HUD slider. It then points an arrow and a distance text at the boss every frame.
 * StateEnter builds the arrow and starts Enter, which enables updates only after the spawner has
 * run and the boss is found. When the death event fires for this boss, the arrow and text are
 * hidden, active enemy bullets are despawned and the stage finishes one frame later. StateExit
 * unsubscribes from the event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RenleTra
{
    public class SpaceMapBossGame : GameState
    {
        public GameObject bossSpawner;
        public float arrowToUFODistance = 1f;

        private GameObject arrow;
        private Boss _boss;

        private bool _canUpdate;
        private Text distText;
        private Slider hpBar;
        private GameObject _hero;

        void HideBullets()
        {
            var bullets = FindObjectsOfType<Bullet>();
            int counts = 0;
            foreach (var bullet in bullets)
            {
                if (bullet.gameObject.activeSelf)
                if(bullet.IsEnemyBullet)
                {
                        TrashMan.despawn(bullet.gameObject);
                        counts++;
                }
            }
        }

        IEnumerator ProtectHero()
        {
        // Enemy bullets still active in the scene are despawned before the stage ends.
        HideBullets();

        yield return 0;

        StateFinish(0, string.Empty);
        }

        void OnBossDeaded(GameObject go)
        {
            // Deaths of other objects are ignored by comparing names. If either the object or the
            // boss is null, the check is skipped and the death is handled.
            if (go != null && _boss != null)
                if (go.name != _boss.name)
                {
                    return;
                }

            if (arrow != null)
                arrow.SetActive(false);
            distText.gameObject.SetActive(false);

            StartCoroutine(ProtectHero());
        }

        void SetBossEvent()
        {
            SceneEvents.instance.onBossDeaded += OnBossDeaded;
        }

        void RemoveBossEvent()
        {
            SceneEvents.instance.onBossDeaded -= OnBossDeaded;
        }

        void Awake()
        {
            // The spawner stays off until Enter activates it.
            bossSpawner.SetActive(false);
        }

        void FindBar(string barName)
        {
            if (hpBar == null)
                hpBar = GameManager.instance.FindHudSlider(barName);
        }

        void FindBoss()
        {
            BossSpawner spawner = bossSpawner.GetComponent<BossSpawner>();

            // This takes the first entry in the spawner's availableEnemies. An entry that is not a
            // Boss throws InvalidCastException here instead of giving null.
            _boss = (Boss)spawner.availableEnemies[0];

            if (_boss == null) Debug.LogError("not FindBoss!");
        }

        void MakeArrow()
        {
            if(Singleton<GameSettings>.Instance.GlobalParams.spaceArrowPrefab == null)
            {
                return;
            }

            arrow = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.spaceArrowPrefab);
            arrow.name = "Space Arrow";
            arrow.SetActive(false);
            arrow.transform.SetParent(transform);
        }

        IEnumerator Enter()
        {
            _canUpdate = false;
            SetBossEvent();
            base.StateEnter();

            _hero = GameManager.instance.hero;
            FindBar(Singleton<GameSettings>.Instance.GlobalParams.miniBossHealthBar);

            var distPanel = GameManager.instance.hud.FindPanel("ToBankDistText");
            distText = distPanel.GetComponent<Text>();

            bossSpawner.SetActive(true);
            // The short waits let the spawner start before ActivateSpawn is sent, and let spawning
            // run before the boss is read.
            yield return new WaitForSeconds(0.1f);
            bossSpawner.SendMessage("ActivateSpawn");
            yield return new WaitForSeconds(0.1f);


            FindBoss();
            if (_boss == null)
            {
                Debug.LogError("Boss is not founded!");
                yield break;
            }

            _boss.health.SetValueBar(hpBar);

            if (arrow != null)
            {

                arrow.SetActive(true);
            }

            // Updates start only here, so DrawArrow runs only once a boss has been found. If no
            // boss is found, updates stay off.
            _canUpdate = true;
        }

        public override void StateEnter()
        {
            _canUpdate = false;
            MakeArrow();
            base.StateEnter();                        
            StartCoroutine(Enter());
        }

        public override void StateExit()
        {
            base.StateExit();
            RemoveBossEvent();
        }

        void DrawArrow()
        {
            if (_boss.IsDead)
            {
                return;
            }

            var arrowDist = arrowToUFODistance;
            if (arrow != null && _hero != null)
            {
                var bounds = Camera.main.OrthographicBounds();
                bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);
                var bossPos = _boss.transform.position;

                // This is the distance from the flattened camera box to the boss, which is zero
                // when the boss is inside the box. The arrow sits at arrowToUFODistance plus that
                // distance plus 1.44.
                var boxDistanceSquared = bounds.SqrDistance(bossPos);
                var dist = Mathf.Sqrt(boxDistanceSquared);
                arrowDist = arrowToUFODistance + dist + 1.44f;

                if (distText != null)
                    if (!distText.gameObject.activeSelf)
                        distText.gameObject.SetActive(true);

                CommonFuncs.DrawArrowAndText(arrow.transform, _hero.transform, _boss.transform, arrowDist, distText);
            }
        }

        private void Update()
        {
            if (!_canUpdate) return;

            DrawArrow();
        }
    }
}
