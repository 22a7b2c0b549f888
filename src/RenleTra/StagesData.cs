/*
 * Serializable asset holding a list of per-stage settings: weapon index, anarchy level, near-bank
 * flag and miniboss count, with ToString printing all four.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
  public class StagesData : ScriptableObject
  {
    [Serializable]
    public class Stage
    {
      public int weaponIndex;

      public int anarchyLevel;

      public bool nearBank;

      public int minibossCount;

      public override string ToString()
      {
        return string.Format("weaponIndex={0}, anarchyLevel={1}, nearBank={2}, minibossCount={3}", weaponIndex, anarchyLevel, nearBank, minibossCount);
      }
    }


    public List<Stage> stages;

  }
}
