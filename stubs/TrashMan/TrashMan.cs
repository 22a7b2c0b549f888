// Replaces the TrashMan object-pool library (no registry serves it): one recycle bin per prefab; despawned objects are deactivated and handed out again by the next spawn.
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    static TrashMan instance;
    public List<TrashManRecycleBin> recycleBinCollection = new List<TrashManRecycleBin>();
    readonly Dictionary<GameObject, TrashManRecycleBin> pooled = new Dictionary<GameObject, TrashManRecycleBin>();

    void Awake()
    {
        instance = this;
        foreach (var bin in recycleBinCollection) Preallocate(bin, bin.instancesToPreallocate);
    }

    static TrashMan Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("TrashMan").AddComponent<TrashMan>();
            return instance;
        }
    }

    public static GameObject spawn(string prefabName)
    {
        return spawn(prefabName, Vector3.zero, Quaternion.identity);
    }

    // Only prefabs that already have a bin can be spawned by name; null otherwise.
    public static GameObject spawn(string prefabName, Vector3 position, Quaternion rotation)
    {
        var bin = Instance.recycleBinCollection.Find(b => b.prefab != null && b.prefab.name == prefabName);
        return bin == null ? null : Instance.Take(bin, position, rotation);
    }

    public static GameObject SafeSpawn(GameObject prefab)
    {
        return SafeSpawn(prefab, Vector3.zero, Quaternion.identity, 0);
    }

    // Makes a bin for a prefab the pool does not know yet, with instancesToPreallocate copies made ahead.
    public static GameObject SafeSpawn(GameObject prefab, Vector3 position, Quaternion rotation, int instancesToPreallocate)
    {
        var tm = Instance;
        var bin = tm.recycleBinCollection.Find(b => b.prefab == prefab);
        if (bin == null)
        {
            bin = new TrashManRecycleBin { prefab = prefab, instancesToPreallocate = instancesToPreallocate };
            tm.recycleBinCollection.Add(bin);
            tm.Preallocate(bin, instancesToPreallocate);
        }
        return tm.Take(bin, position, rotation);
    }

    // Objects the pool did not make are destroyed.
    public static void despawn(GameObject go)
    {
        TrashManRecycleBin bin;
        if (instance == null || !instance.pooled.TryGetValue(go, out bin))
        {
            Destroy(go);
            return;
        }
        if (bin.available.Contains(go)) return;
        go.SetActive(false);
        go.transform.SetParent(instance.transform, true);
        bin.available.Push(go);
    }

    void Preallocate(TrashManRecycleBin bin, int count)
    {
        TrashManRecycleBin.Allocated = true;
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(bin.prefab);
            go.SetActive(false);
            go.transform.SetParent(transform, true);
            pooled[go] = bin;
            bin.available.Push(go);
        }
        TrashManRecycleBin.Allocated = false;
    }

    GameObject Take(TrashManRecycleBin bin, Vector3 position, Quaternion rotation)
    {
        GameObject go = null;
        while (go == null)
        {
            // An empty bin makes one more copy the way copies are made ahead.
            if (bin.available.Count == 0) Preallocate(bin, 1);
            go = bin.available.Pop();
        }
        go.transform.SetParent(null, true);
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        return go;
    }
}
