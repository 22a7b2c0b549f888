/// <summary>
/// Four kill categories, numbered 0 to 3: enemy, enemy car, mid-boss and boss.
/// </summary>
public enum KillsType {
  ENEMY = 0, ENEMYCAR = 1, ENEMYMIDBOSS = 2, BOSS = 3
}
