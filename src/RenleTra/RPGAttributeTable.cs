/*
 * Linear stat curve asset: the value at a level is startValue plus stepValue times the level.
 */
using UnityEngine;

namespace RenleTra
{
  public class RPGAttributeTable : ScriptableObject
  {
    [SerializeField]
    private float startValue = 1f;

    [SerializeField]
    private float stepValue = 1f;

    [SerializeField]
    private int maxLevel = 150;

    public float StartValue
    {
      get
      {
        return startValue;
      }
    }

    public float GetValueByLevel(int level)
    {
      // The defaults give level 10 a value of 11, and level is not bounded by maxLevel.
      return startValue + stepValue * level;
    }

    public int LevelsCount
    {
      get
      {
        return maxLevel;
      }
    }
  }

}
