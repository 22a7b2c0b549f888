/// <summary>
/// Selects grid-based (0) or waypoint-based (1) path finding.
/// </summary>
public enum PathfinderType {
	GridBased = 0,
	WaypointBased = 1,
}
