/// <summary>
/// Static holders for the player's kill statistics and the current session.
/// </summary>
public static class GamerController {
	public static GamerStatistics Statistics = new GamerStatistics();
	public static GamerSession    Session    = new GamerSession();
}
