/// <summary>
/// Gun subclass that adds no members of its own.
/// </summary>
public class EnemyGun : Gun {

}
