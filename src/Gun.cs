/// <summary>
/// Abstract base with no members; EnemyGun derives from it.
/// </summary>
public abstract class Gun {

}
