/*
 * A scene-wide event hub: one static instance, set in Awake, carries events and delegate fields,
 * and static Publish methods raise them so publishers need no reference to the component. The most
 * recently awakened SceneEvents becomes the instance. Each publisher checks for subscribers before
 * invoking, so raising with none does nothing.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public class SceneEvents : MonoBehaviour
    {
        public static SceneEvents instance;
        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The miniboss publisher also notifies every active Bullet in the loaded scenes, but only
        /// when this event has a subscriber.
        /// </summary>
        public event Action onMiniBossDeaded;
        public static void PublishOnMinibossDeaded()
        {
            if (instance.onMiniBossDeaded != null)
            {
                instance.onMiniBossDeaded();
                Bullet[] bullets = FindObjectsOfType(typeof(Bullet))as Bullet[];
                foreach (Bullet bullet in bullets)
                {
                    bullet.OnMiniBossDeaded();
                }
            }
        }

        public event Action<GameObject> onBossDeaded;
        public static void PublisOnBossDeaded(GameObject go)
        {
            if (instance.onBossDeaded!=null)
            {
                instance.onBossDeaded(go);
            }
        }

        public event Action<GameObject> onEnemyDeaded;
        public static void PublisOnEnemyDeaded(GameObject go)
        {
            if (instance.onEnemyDeaded != null)
            {
                instance.onEnemyDeaded(go);
            }
        }

        public event Action<GameObject> onBossDropLoot;
        public static void PublishOnBossDropLoot(GameObject go)
        {
            if (instance.onBossDropLoot != null)
            {
                instance.onBossDropLoot(go);
            }
        }

        /// <summary>
        /// These are plain delegate fields rather than events, so any code can assign or invoke
        /// them directly. Assigning with = replaces every earlier subscriber.
        /// </summary>
        public Action<GameObject, GameObject, float, bool> onMakeDamage;
        public static void PublishMakeDamage(GameObject go, GameObject who, float damage, bool crit)
        {
            if (instance.onMakeDamage != null)
            {
                instance.onMakeDamage(go, who,  damage, crit);
            }
        }

        public Action<GameObject, float, float> onHealing;
        public static void PublishHealing(GameObject go, float heal, float hpBefore)
        {
            if(instance.onHealing!= null)
            {
                instance.onHealing(go, heal, hpBefore);
            }
        }

        public Action<int> OnLevelUp;
        public static void PublishOnLevelUp(int level)
        {
            if(instance.OnLevelUp != null)
            {
                instance.OnLevelUp(level);
            }
        }
    }
}
