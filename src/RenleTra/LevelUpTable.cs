using UnityEngine;

namespace RenleTra
{
  public class LevelUpTable : ScriptableObject
  {
    [List("table","Level",1, headerHeight: 20)]
    [SerializeField]
    private int[] table;

    /// <summary>
    /// level is used directly as an array index, so it must be within 0 to LevelsCount minus 1.
    /// </summary>
    public int GetExpByLevel(int level)
    {
      return this.table[level];
    }

    /// <summary>
    /// Returns the first index where the running total of entries reaches exp. For example, with a
    /// table of {0,100,200}, exp 150 gives 2. If exp is never reached it returns the last index.
    /// </summary>
    public int GetLevelByExp(int exp)
    {
      int finalExp = 0;
      int level = 0;
      for (int i = 0; i < table.Length; i++)
      {
        finalExp += table[i];
        if (finalExp >= exp || i == table.Length - 1)
        {
          level = i;
          break;
        }
      }

      return level;
    }

    public int LevelsCount
    {
      get
      {
        return this.table.Length;
      }
    }
  }
}
