/*
 * Enemy car that deals ramming damage to the hero on contact and switches to a damaged sprite once
 * a hit leaves it below a health percentage. Awake caches the child named img and its starting
 * sprite. EnemyOnEnable restores that sprite, so a car that is enabled again starts undamaged.
 */
using UnityEngine;

namespace RenleTra
{
    public class EnemyCar : Enemy
    {
        [ContextMenu("Copy Loot From Prefab")]
        void CopyLootFromPrefab()
        {
            CopyLootInfosFromPrefab();
        }

        public float taranDamage = 0.0f;
        public float percentForDamagedState = 50.0f;
        [Header("Damaged State")]
        public Sprite damagedSprite;

        Transform img;
        Sprite origSprite;

        public override void Awake()
        {
            base.Awake();
            img = transform.FindChild("img");
            if (img == null)
            {
                Debug.LogError("img is not founded");
            }
            var imageRenderer = img.GetComponent<SpriteRenderer>();
            if (imageRenderer != null)
            {
                origSprite = imageRenderer.sprite;
            }

        }

        /// <summary>
        /// A null sprite is ignored, so leaving damagedSprite unset keeps the current image.
        /// </summary>
        void ChangeSprite(Sprite newSprite)
        {
            var imageRenderer = img.GetComponent<SpriteRenderer>();
            if (imageRenderer != null && newSprite!=null )
            {
                imageRenderer.sprite = newSprite;
            }
        }

        public override void EnemyOnEnable()
        {
            ChangeSprite(origSprite);
            base.EnemyOnEnable();
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
            if (coll.gameObject.tag.Equals("Player"))
            {
                HeroController hc = GameManager.instance.GetHeroController();
                // Contact deals no damage while the hero is in a car.
                if (hc.IsInCar)
                {
                    return;
                }

                HeroHealth heroHealth = GameManager.instance.GetHeroHealth();

                // The global enemyCarDamage is used unless this car sets a positive taranDamage,
                // which replaces it; for example, a taranDamage of 0 keeps the global value.
                float currentDamage = Singleton<GameSettings>.Instance.GlobalParams.enemyCarDamage;
                if (taranDamage > 0.0f)
                {
                    currentDamage = taranDamage;
                }
                heroHealth.makeDamage(currentDamage);
            }
        }

        override protected void attack()
        {
            base.attack();
        }

        public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0.0f, bool crit = false)
        {
            // The sprite check uses the post-hit value; base.makeDamage then applies the hit.
            // For example, 40 of 100 hp gives 40, which is below the default 50 and shows
            // damagedSprite.
            float percent = ((_health - damage) / health)* 100.0f;
            if (percent < percentForDamagedState )
            {
                ChangeSprite(damagedSprite);
            }

            base.makeDamage(damage, who, sourceImpulse, impulse, crit);
        }
    }
}
