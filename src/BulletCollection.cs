/*
 * Returns every Bullet under this object, inactive ones included, to TrashMan when clear is
 * called.
 */
using UnityEngine;

public class BulletCollection : MonoBehaviour
{
    void Start()
    {
    }

    public void clear()
    {
        Bullet[] bullets = GetComponentsInChildren<Bullet>(true);
        foreach (Bullet bullet in bullets)
        {
            TrashMan.despawn(bullet.gameObject);
        }
    }
}
