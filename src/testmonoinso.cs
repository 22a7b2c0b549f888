/*
 * Holds inspector-serialized data: an int, a string and a list of LootInfo.
 */
using UnityEngine;
using RenleTra;
using System.Collections.Generic;
public class testmonoinso : MonoBehaviour {
#pragma warning disable 0414
    public int intparam;
    public string strparam;
    public List<LootInfo> lootInfos; 
#pragma warning restore 0414
}
