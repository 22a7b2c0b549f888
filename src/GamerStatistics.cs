/*
 * Counts kills per KillsType. Every enum value starts at zero. Enemy objects are mapped to
 * categories, and the counts can be summed or zeroed.
 */
using System;
using System.Collections.Generic;
using RenleTra;

public class GamerStatistics {
    private Dictionary<KillsType, int> killStats = new Dictionary<KillsType, int>();

    public GamerStatistics() {
        Array values = Enum.GetValues(typeof(KillsType));
        foreach (var value in values) {
            killStats.Add((KillsType)value, 0);
        }
    }

    public void AddDead(KillsType type) {
        if (killStats.ContainsKey(type) == false) {
            killStats.Add(type, 0);
        }
        killStats[type]++;
    }
	
	/// <summary>
	/// Each type test is independent, so an instance matching several classes is counted under
	/// each.
	/// </summary>
	public void AddDeadEnemy(BaseEnemy be) {
        if (be is Enemy) {
	        AddDead(KillsType.ENEMY);
        }
        if (be is EnemyCar) {
	        AddDead(KillsType.ENEMYCAR);
        }
        if (be is BankMiniBoss) {
	        AddDead(KillsType.ENEMYMIDBOSS);
        }
        if (be is Boss) {
	        AddDead(KillsType.BOSS);
        }
    }

    public int GetTotalKills() {
        int result = 0;
        foreach (var item in killStats) {
            result += item.Value;
        }
        return result;
    }
    
    /// <summary>
    /// Zeroes counters only for defined enum values; entries are kept, not removed.
    /// </summary>
    public void Reset() {
        Array values = Enum.GetValues(typeof(KillsType));
        foreach (var value in values) {
            if (killStats.ContainsKey((KillsType)value)) {
                killStats[(KillsType)value] = 0;
            }
        }
    }
}
