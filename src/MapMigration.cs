using UnityEngine;
using RenleTra;

/// <summary>
/// The hero's place on the map as the leave-scene id that GameSettings.OnLeaveScene takes:
/// 5 to 8 are map levels 1 to 4 (the current stage's), whose anarchy state is saved on leaving.
/// </summary>
public static class MapMigration
{
    public static int CurrentLocation
    {
        get { return 5 + Mathf.Clamp(StageManager.CurrentStageId, 0, 3); }
    }
}
