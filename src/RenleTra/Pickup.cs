/*
 * A collectible that finds the hero lazily in Update once GameManager is initialised. It starts
 * moving when the Player enters its trigger or the hero comes within startMoveDist, then moves
 * toward the hero at speed while the hero is reachable. Within interactDist it plays its sound and
 * hands itself to the hero's ApplyPickup.
 */
using UnityEngine;

namespace RenleTra
{
    public class Pickup : MonoBehaviour
    {
        public AttributeType attributeType;
        public float minValue;
        public float maxValue;

        public int pickupSound_id;

        public int bonus_exp;

        /// <summary>
        /// Once set, this stays true until Apply runs.
        /// </summary>
        private bool _moving = false;
        public float speed = 5f;
        public float interactDist = 0.5f;
        public float startMoveDist = 2.0f;
        float _colliderRadius = 2.0f;

        /// <summary>
        /// Protected so subclasses such as BossPickup can start the movement themselves.
        /// </summary>
        protected void SetMoving()
        {
            _moving = true;
        }

        HeroController _hero;
        private Transform _tr;

        public enum AttributeType
        {
            CURRENCY_1 = 0,
            CURRENCY_2 = 1,
            HEALTH = 2,
            WEAPON = 3,
            CAR_HEALTH = 4
        }

        void Init()
        {


            _hero = GameManager.instance.GetHeroController();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                SetMoving();
            }
        }

        void Awake()
        {
            _tr = transform;
        }

        void Apply()
        {
            _moving = false;
            SoundManager.instance.PlayingSound(pickupSound_id);
            _hero.ApplyPickup(this);
        }

        void OnEnable()
        {
        }

        /// <summary>
        /// The base rule follows the hero component's enabled flag; BossPickup replaces it with
        /// canMove.
        /// </summary>
        public virtual bool CanMove()
        {
            return _hero.enabled;
        }
        void Update()
        {
            if (GameManager.instance.Inited && _hero == null)
            {

                Init();

            }

            if (_hero != null)
            {

                float dist = Vector2.Distance(transform.position, _hero.transform.position);

                // For example, with startMoveDist 2, a hero 1.5 units away starts the movement.
                bool move = dist < startMoveDist;
                if (move && !_moving)
                {
                    SetMoving();

                }

            }


            // A trigger entered before the hero is known waits for Init.
            if (_moving && _hero != null)
            {

                if (!CanMove())
                {
                    return;
                }

                Vector3 directionToHero = _hero.transform.position - _tr.position;
                directionToHero.z = 0;
				bool heroReachable = Singleton<GameSettings>.Instance.ignoreCollidersForLoot;
                if (!heroReachable)
                {
                    // The ray is only _colliderRadius (2) long and its first hit must be the
                    // Player, so a wall in between, or a hero further away, stops the movement.
                    RaycastHit2D hit = Physics2D.Raycast(transform.position, directionToHero.normalized, _colliderRadius);
                    heroReachable = hit.collider != null && hit.collider.tag == "Player";
                }
				if (heroReachable)
                {
                    float step = speed * Time.deltaTime;

                    _tr.position = Vector2.MoveTowards(_tr.position, _hero.transform.position, step);
                }

                // This check runs whether or not the hero is reachable, so a pickup already within
                // interactDist is still collected.
                if (directionToHero.magnitude <= interactDist)
                {
                    Apply();

                }
            }
        }
    }
}
