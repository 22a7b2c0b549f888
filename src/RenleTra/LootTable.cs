/*
 * Drops pickups each time the object is enabled. DropPickups first waits for GameManager to be
 * initialised, then rolls every LootInfo against its chance. For normal drops, CreateLoot searches
 * for a walkable point one unit away through the pathfinder, or uses the owner's position when
 * ignorePathFinder is set. Drops whose tag is the unique-drop tag use
 * GameSettings.uniqueDropPosition, or the owner's position when that is zero. If the table was
 * empty at Awake, entries added later are cleared after one drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{

    [System.Serializable]
    public class LootInfo
    {
        public LootInfo(GameObject prefab, float chance)
        {
            pickupPrefab = prefab;
            pickupChance = chance;
        }

        public GameObject pickupPrefab;
        /// <summary>
        /// This is a percentage; 100 always drops, because the float roll never goes above 100.
        /// </summary>
        public float pickupChance = 100;
    }

    public class LootTable : MonoBehaviour
    {
        public List<LootInfo> lootInfos;
        public bool ignorePathFinder = false;

        private Transform _tr;
        bool isEmptyAtStart;

        void Awake()
        {
            _tr = transform;
            // Recorded once, so DropPickups can tell entries added after Awake from the table's
            // own entries.
            isEmptyAtStart = lootInfos == null || lootInfos.Count == 0;
        }

        Vector2 CalcDropPos(float angle, Vector3 origPos, float dist)
        {
            // The int overload gives whole degrees from 0 to 359; a negative angle argument keeps
            // this random value.
            float ang = UnityEngine.Random.Range(0, 360);

            if (angle >= 0)
                ang = angle;

            // Cosine goes to y and sine to x, so 0 degrees points along +y; for example, dist 1 at
            // 90 degrees gives an offset of (1, 0).
            float offsetY = dist * Mathf.Cos(ang * Mathf.Deg2Rad);
            float offsetX = dist * Mathf.Sin(ang * Mathf.Deg2Rad);

            float rx = origPos.x + offsetX;
            float ry = origPos.y + offsetY;

            Vector2 newPos = new Vector2(rx, ry);
            newPos = Pathfinder2D.Instance.NormalizeXY(newPos);

            return newPos;
        }

        /// <summary>
        /// Tries up to times random points and returns the first one that PathAdapter allows and
        /// whose closest node is walkable; Vector2.zero signals that every attempt failed.
        /// </summary>
        Vector2 FindDropPosAtDist(Vector2 pos, int times, float dist)
        {
            for (int i = 0; i < times; i++)
            {
                Vector2 posPickup = CalcDropPos(-1, pos, dist);

                bool spawn = PathAdapter.Instance.canSpawn(posPickup);
                if (spawn)
                {
                    Node node = Pathfinder2D.Instance.FindClosestNode(new Vector3(posPickup.x, posPickup.y));

                    if (node != null && node.walkable)
                    {
                        return posPickup;
                    }
                }
            }

            return Vector2.zero;
        }

        protected virtual GameObject CreateLoot(LootInfo li)
        {
            if (li.pickupPrefab == null)
            {
                UnityEngine.Debug.LogWarning("pickupPrefab in LootTable is null in object:" + gameObject.name);
                return null;
            }

            float dist = 1f;
            bool isUnique = false;

            // A unique drop uses distance 0 and is placed by the block below.
            if (li.pickupPrefab.CompareTag(Singleton<GameSettings>.Instance.GlobalParams.tagUniqueDrop))
            {
                dist = 0;
                isUnique = true;
            }

            Vector2 pos = _tr.position;
            if (!ignorePathFinder)
            {
                pos = FindDropPosAtDist(_tr.position, 40, dist);
            }

            // For unique drops this replaces the search result, so a unique drop is placed even
            // when the search fails.
            if (isUnique)
            {
                if (Singleton<GameSettings>.Instance.uniqueDropPosition != Vector3.zero)
                    pos = Singleton<GameSettings>.Instance.uniqueDropPosition;
                else
                {
                    pos = _tr.position;
                }
            }
            GameObject pickup = null;

            // A failed search spawns nothing, and the method returns null.
            if (pos != Vector2.zero)
            {
                pickup = TrashMan.SafeSpawn(li.pickupPrefab);

                if (GameManager.instance.pickupCollection != null)
                {
                    pickup.transform.parent = GameManager.instance.pickupCollection.transform;
                }

                pickup.transform.position = pos;
                pickup.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 359f));

            }

            return pickup;
        }

        IEnumerator WaitGameManager()
        {
            yield return null;

            // Polls every 0.05 seconds until GameManager reports Inited.
            while (!GameManager.instance.Inited)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        public IEnumerator DropPickups()
        {
            yield return StartCoroutine(WaitGameManager());

            foreach (var li in lootInfos)
            {
                float rand = UnityEngine.Random.Range(0f, 100f);

                // For example, a chance of 30 drops when the roll is 30 or less, about 30% of the
                // time.
                if (rand <= li.pickupChance)
                {
                    CreateLoot(li);
                }
            }

            yield return null;

            // Clears entries added after Awake, so a later enable does not drop them again.
            if (isEmptyAtStart && lootInfos != null && lootInfos.Count > 0)
                lootInfos.Clear();
        }

        private void OnEnable()
        {
            StartCoroutine(DropPickups());
        }
    }
}
