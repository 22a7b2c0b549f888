/*
 * A boss that runs a scripted list of attack turns, each equipping up to three guns with new
 * weapon classes and firing every frame until its end condition holds. Start sets health, waits a
 * frame, then runs the turns one after another. LateUpdate keeps the HUD health bar shown near the
 * hero and hidden when far away. makeDamage handles death, releases the boss and announces the
 * kill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RenleTra;

namespace RenleTra{
	[System.Serializable]
	public class AttackTurn {
		public string a_name;
		public WeaponClass easy_weapon1;
		public WeaponClass easy_weapon2;
		public WeaponClass easy_weapon3;

		/// <summary>
		/// INFINITY never ends the turn, so any turn after one of this type never runs.
		/// </summary>
		public enum NextAttackConditionType{
			INFINITY,
			END_DURATION,
			HP_LESS_VALUE
		};
		[Tooltip("Next Attack Condition")]
		public NextAttackConditionType condition;
		public float conditionValue;
		public float duration;
		public float noAttackdelay;
	}

	public class Boss : BaseEnemy{
		public List<AttackTurn> attacks;

		public Transform gun1;
		public Transform gun2;
		public Transform gun3;

		public float hpBarHeight;

		/// <summary>
		/// Health attribute whose bar is shown, hidden and positioned by LateUpdate and updated on
		/// damage.
		/// </summary>
		public readonly RPGAttribute health = new RPGAttribute(ERPGAttributeType.HP, false);
		public float baseHealth = 100f;

		/// <summary>
		/// Tracks whether the bar is currently shown, so it is hidden only once when the hero moves
		/// away.
		/// </summary>
		bool myBar = true;

		protected Weapon _weapon1;
		protected Weapon _weapon2;
		protected Weapon _weapon3;

		bool _canUpdate;
		GameObject heroObject;

		Vector2 _smartPos1;
		Vector2 _smartPos2;
		Vector2 _smartPos3;

		[ContextMenu("Copy Loot From Prefab")]
		void CopyLootFromPrefab(){
			CopyLootInfosFromPrefab();
		}

		protected void FindBar(string barName){
			if(health.GetValueBar() == null){
				var bar = GameManager.instance.FindHudSlider(barName);
				health.SetValueBar(bar);
			}
		}

		public Transform FindGunDevice(){
			Transform gunDevice = transform.Find("GunDevice");
			return gunDevice;
		}

		/// <summary>
		/// Reuses a Weapon already on the gun slot or adds a BossWeapon. The cast requires the
		/// weapon to be an EnemyWeapon, and gunSlot must not be null.
		/// </summary>
		private Weapon InitWeapon(Transform human, Transform gunSlot, string smokeSlotName){
			Weapon weapon = null;
			Transform smokeSlot = null;
			if(human != null){
				smokeSlot = human.Find(smokeSlotName);
			}
			weapon = gunSlot.GetComponent<Weapon>();

			if(weapon == null){
				weapon = gunSlot.gameObject.AddComponent<BossWeapon>();
			}

			weapon.SetSmokeSlot(smokeSlot);
			var w = (EnemyWeapon)weapon;
			w.SetCharacter(this);
			return weapon;
		}

		public override void Awake(){
			base.Awake();
			myBar = true;
					
			Transform human = this.FindHuman();

			_weapon1 = InitWeapon(human, gun1, "SmokeSlot1");
			_weapon2 = InitWeapon(human, gun2, "SmokeSlot2");
			if(gun3 != null){
				_weapon3 = InitWeapon(human, gun3, "SmokeSlot3");
			}
		}
			
		/// <summary>
		/// Health is set before the frame yield, and attack turns run strictly in list order, each
		/// finishing before the next starts.
		/// </summary>
		protected virtual IEnumerator Start(){
			_canUpdate = false;

			health.SetBaseValue(baseHealth);

			yield return null;

			_canUpdate = true;
			
			foreach(AttackTurn at in attacks){
				yield return StartCoroutine(ProcessAttackTurn(at));
			}
		}

		void LateUpdate () {
			if(!_canUpdate){
				return;
			}

			if(IsDead){
				return;
			}

			if(heroObject == null){
				if(GameManager.instance.Inited){
					heroObject = GameManager.instance.hero;
				}
			}

			if(heroObject == null){
				return;
			}
				
			// When the smart bar option is on and the hero is beyond the configured distance, the
			// bar is hidden and not updated.
			if(Singleton<GameSettings>.Instance.GlobalParams.smartHPBar && Vector2.Distance(_transform.position, heroObject.transform.position) > Singleton<GameSettings>.Instance.GlobalParams.showHPBarAtHeroDist){
				if(myBar){
					health.ShowBar(false, gameObject);
				}
				myBar = false;
				return;
			}
			health.ShowBar(true, gameObject);
			myBar = true;

			float height = hpBarHeight;
			// A hpBarHeight under 0.1 falls back to the global boss bar height.
			if(height < 0.1f){
				height = Singleton<GameSettings>.Instance.GlobalParams.boss_hpBarHeight;
			}
			health.UpdateBar(transform.position, height);
		}

		/// <summary>
		/// Waits noAttackdelay, equips the turn's weapons, then each frame checks the end
		/// condition, waits out any pause and fires. For example, END_DURATION with conditionValue
		/// 5 ends after about 5 seconds of frames. The condition is checked before Attack, so one
		/// more shot fires on the frame it turns true.
		/// </summary>
		IEnumerator ProcessAttackTurn(AttackTurn at){
			yield return new WaitForSeconds(at.noAttackdelay);

			Equip (at);

			float time = 0;
			bool phaseOver = false;
			while(!phaseOver){
				switch(at.condition){
					case AttackTurn.NextAttackConditionType.INFINITY: 
						break;
					case AttackTurn.NextAttackConditionType.END_DURATION: 
						phaseOver = time > at.conditionValue;
						break;
					case AttackTurn.NextAttackConditionType.HP_LESS_VALUE: 
						phaseOver = health.PercentValue < at.conditionValue;
						break;
					default:
						break;
				}

				// Added once per loop pass before the pause wait, so paused frames do not add
				// time.
				time += Time.deltaTime;

				while(GameManager.instance.Paused){
					yield return null;
				}

				Attack();
				yield return null;
			}
		}

		public override bool IsEnemyDead(){
			return health.CurValue <= 0f;
		}

		public override float GetCurHP(){
			return health.CurValue;
		}

		public override float GetMaxHP(){
			return health.BaseValue;
		}

		/// <summary>
		/// Damage on a dead boss is ignored, so the death steps run once; the killing hit hides the
		/// bar and releases the boss with the hit's impulse.
		/// </summary>
		public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0f, bool crit = false){
			if(IsEnemyDead()){
				return;
			}
			base.makeDamage(damage, who, sourceImpulse, impulse, crit);
			health.ApplyDamage(damage);

			NoteDamaged();

			if(IsEnemyDead()){
				OnDead();
				health.ShowBar(false, gameObject);
				GameManager.instance.enemyGenerator.ReleaseEnemy(this, sourceImpulse, impulse);
				SceneEvents.PublisOnBossDeaded(gameObject);
			}
		}

		/// <summary>
		/// Copies a BossWeapon's aim settings into this boss's fields first, because MagicPos reads
		/// those shared fields; each gun therefore aims with its own settings.
		/// </summary>
		void WeaponFire(Weapon ew, ref Vector2 smartPos){
			if(ew == null){
				return;
			}

			if(ew is BossWeapon){
				var w = (BossWeapon)ew;
				useSmartShoot = w.useSmartShoot;
				localMagicAimForce = w.localMagicAimForce;
				useLocalMagicAimForce = w.useLocalMagicAimForce;
			}

			float angle;
			smartPos = GetSmartPos(ew, out angle);
			ew.smartPos = smartPos;
			ew.Fire(angle, ew.transform);
		}

		void Fire(){
			WeaponFire(_weapon1, ref _smartPos1);
			WeaponFire(_weapon2, ref _smartPos2);
			WeaponFire(_weapon3, ref _smartPos3);
		}

		/// <summary>
		/// Guns 1 and 2 are required; gun 3 is optional and checked each time.
		/// </summary>
		private void Equip(AttackTurn at){
			_weapon1.weaponClass = at.easy_weapon1;
			_weapon2.weaponClass = at.easy_weapon2;
			if(_weapon3 != null){
				_weapon3.weaponClass = at.easy_weapon3;
			}

			_weapon1.Equip(gameObject);
			_weapon2.Equip(gameObject);
			if(_weapon3 != null){
				_weapon3.Equip(gameObject);
			}

			var w = (EnemyWeapon)_weapon1;
			w.SetCharacter(this);

			var w2 = (EnemyWeapon)_weapon2;
			w2.SetCharacter(this);

			if(_weapon3 != null){
				var w3 = (EnemyWeapon)_weapon3;
				w3.SetCharacter(this);
			}
		}

		/// <summary>
		/// Returns the lead position and its angle in degrees from the boss; an offset of (1,1)
		/// gives 45.
		/// </summary>
		Vector2 GetSmartPos(Weapon w, out float angle){
			var pos = MagicPos(w.weaponClass.speed);
			Vector3 diff = (Vector3)pos - _transform.position;

			angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

			return pos;
		}
		
		private void Attack ()
			{
				if (!GetCanAttack()){
					return;
				}

				Fire();
		}
		/// <summary>
		/// Only the first two guns' aim points are drawn.
		/// </summary>
		public void OnDrawGizmos() {
			if(showDebugSmartLine && target != null && _canAttack){
				Gizmos.color = Color.magenta;
				Gizmos.DrawLine(_transform.position, _smartPos1);
				Gizmos.DrawSphere(_smartPos1, 0.2f);

				Gizmos.color = Color.blue;
				Gizmos.DrawLine(_transform.position, _smartPos2);
				Gizmos.DrawSphere(_smartPos2, 0.2f);
			}
		}
	}
}
