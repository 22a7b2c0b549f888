// Replaces the TrashMan library's recycle bin: the prefab, how many copies to make ahead, and the deactivated copies waiting for reuse.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrashManRecycleBin
{
    // True while the pool is making copies ahead of use, so their OnEnable can tell a real spawn from it.
    public static bool Allocated;
    public GameObject prefab;
    public int instancesToPreallocate;
    internal readonly Stack<GameObject> available = new Stack<GameObject>();
}
