/*
 * Declares shared contracts for the RenleTra namespace and holds no logic of its own. These are
 * animator state callbacks, game status steps, wound effect prefabs, camera readiness, motor
 * control, tag constants, attribute kinds and special bullet hit effects. Implementers supply all
 * behavior, so these members only fix the names and signatures that other code relies on.
 */
using System;
using UnityEngine;

namespace RenleTra {

  /// <summary>
  /// STATE_ENTER is fixed at 0, and the rest follow implicitly as 1 to 4 in the order listed.
  /// </summary>
  public enum ChangeStateInfoType { STATE_ENTER = 0, STATE_EXIT, STATE_UPDATE, STATE_MOVE, STATE_IK }

  public interface IChangeStateInfo {
    void ChangeAnimatorStateInfo(ChangeStateInfoType stateType, AnimatorStateInfo stateInfo);
  }

  /// <summary>
  /// BEFORE is -1, so START_GAME is 0 and the later members count up from 1 through BANK_BOSS_DEAD
  /// at 9.
  /// </summary>
  public enum GameStatus { BEFORE = -1, START_GAME = 0, ENTER_TO_BANK, EXIT_FROM_BANK, HERO_SPAWN, HERO_DEAD, RESTART_AFTER_DEAD_INBANK, RESTART_AFTER_DEAD, EXIT_AFTER_DEAD, EXIT_GAME, BANK_BOSS_DEAD }

  public interface IWoundAble {
    bool DoWoundEffect { get; }
    GameObject WoundEffectPrefab { get; }
    GameObject CrithitWoundEffectPrefab { get; }
    GameObject WoundSpotsEffectPrefab { get; }
    float SpotEffectDelay { get; }
  }

  public interface ICameraReady {
    event Action OnCameraReady;
    bool Ready{get;}
  }

  public interface IHoleInfo {
    void SetWeaponDamage(float damage);
  }

  public interface IMotor {
    int EngineSoundId { get; }
    float CurrentSpeed { get; }

    float GetSpeedFactor { get; }
    bool IsTrotle { get; }
    bool HeroInCarIsVisible { get; }

    void StartMotor();

    void StopMotor();

    float RunMotor(float speed, float rotateSpeed);
    void PlaySoundEngine();
  }

  public static class Con {
    public const string PLAYER_TAG = "Player", ENEMY_TAG = "Enemy";
  }

  /// <summary>
  /// Numbering starts at 1, so SPEED is 2 and CAR_HP is 3. No member is 0, so
  /// default(ERPGAttributeType) is not a named value.
  /// </summary>
  public enum ERPGAttributeType { HP = 1, SPEED, CAR_HP }

  public interface IBulletSpecialHitEffect {
    void MakeEffect(Bullet bullet, Collider2D other, float dmg);
  }
}
