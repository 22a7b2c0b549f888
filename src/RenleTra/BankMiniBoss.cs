/*
 * Miniboss that ignores every hit once the hero is dead and otherwise takes Boss damage. If that
 * hit killed it, it pauses the game and publishes the miniboss-death scene event. Its context-menu
 * entry copies loot settings from the prefab.
 */
using UnityEngine;
using RenleTra;

namespace RenleTra
{
public class BankMiniBoss : Boss {

    [ContextMenu("Copy Loot From Prefab")]
    void CopyLootFromPrefab()
    {
        CopyLootInfosFromPrefab();
    }

    override public void Awake()
    {
        base.Awake();
    }

    public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0, bool crit = false)
    {
        // Checked before any damage is applied, so a dead hero leaves the boss's state untouched.
        if (GameManager.instance.GetHeroHealth().IsDead)
        {
            return;
        }

        base.makeDamage(damage, who, sourceImpulse, impulse, crit);

        // Boss.makeDamage has already run OnDead; the game is paused, then the death event is
        // published.
        if (IsEnemyDead())
        {
            Singleton<GameSettings>.Instance.SetPause(true);
            SceneEvents.PublishOnMinibossDeaded();
        }
    }
}
}
