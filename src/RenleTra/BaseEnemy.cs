/*
 * Base class for enemies: it sets up animation, hit effects, dead bodies, loot copying, death
 * rewards and lead-aim targeting, and subclasses supply hit points and damage handling. Awake
 * caches the transform, animator and hero target, and records the sprite colour that tinting fades
 * from and back to. When an enemy dies, the subclass calls OnDead for statistics, achievements and
 * experience, and MakeDeadBody to leave a loot-bearing corpse that is pushed away from the killing
 * blow. MagicPos predicts where the hero will be when a bullet arrives. TintEnemy uses the _tinted
 * flag so that flashes do not overlap, and each OnEnable clears that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RenleTra;

namespace RenleTra{
	public abstract class BaseEnemy:MonoBehaviour, IWoundAble {
		/// <summary>
		/// Polls every 0.05 seconds until GameManager reports Inited, so a caller can yield on this
		/// coroutine before touching state the manager sets up.
		/// </summary>
		public IEnumerator WaitGameManager(){
			while(!GameManager.instance.Inited){
				yield return new WaitForSeconds(0.05f);
			}
		}

		public void SetAnimSpeed(float sp){
			if(anim != null){
				anim.SetFloat("Speed", sp);
			}
		}

		/// <summary>
		/// An empty trigger name is skipped, so a weapon with no fire animation leaves the animator
		/// alone.
		/// </summary>
		public void SetAnimFire(string FireName){
			if(anim != null && FireName != string.Empty){
				anim.SetTrigger(FireName);
			}
		}

		public float attackRange = 4.0f;
		public float hardcoreAttackRange = 5.0f;
		public float maxAttackAngle = 30f;

		[Header("SmartShoot")]
		public bool useSmartShoot = true;
		public bool showDebugSmartLine = true;
		public bool useLocalMagicAimForce = true;
		public float localMagicAimForce = 1.0f;

		[Header("Wound")]
		public bool doWoundEffect = true;
		public GameObject woundEffectPrefab;
		public GameObject crithitWoundEffectPrefab;
		public GameObject woundSpotsEffectPrefab;
		public float spotEffectDelay = 0.25f;

		public int hitIdSound;

		[Header("Dead Body")]
		public GameObject deadBodyPrefab;
		public List<LootInfo> lootInfos;
		public int debug_id;

		[Header("Rewards")]
		public int expReward = 10;

		/// <summary>
		/// Static counter shared by every enemy type; each Awake increments it, so debug_id records
		/// the order in which instances were created.
		/// </summary>
		static int globalEnemyId = 0;

		protected bool _canAttack;
		protected Transform target;
		
		protected Transform _transform;
		protected Animator anim;
		/// <summary>
		/// Set while a tint coroutine runs, so a second TintEnemy call exits at once instead of
		/// fading the same sprites twice.
		/// </summary>
		bool _tinted;
		/// <summary>
		/// Colour the tint fades from and back to, chosen in Awake.
		/// </summary>
		Color _startColor = Color.white;

		public bool IsDead{
			get{
				return IsEnemyDead();
			}
		}

		/// <summary>
		/// Fills lootInfos from the dead body prefab's LootTable only when the list is empty; a
		/// non-empty list is left as it is and a warning is logged.
		/// </summary>
		protected void CopyLootInfosFromPrefab(){
			Debug.Log("CopyLootFromPrefab operation");

			if(lootInfos.Count > 0){
				Debug.LogWarning("LootInfos is not empty");
				return;
			}

			LootTable deadBodyLT = deadBodyPrefab.GetComponent<LootTable>();
			if(deadBodyLT == null){
				return;
			}

			CopyLootInfos(lootInfos, deadBodyLT.lootInfos);
		}

		/// <summary>
		/// Clears the destination, then builds a new LootInfo from each source entry's prefab and
		/// chance, so the two lists never hold the same entry objects.
		/// </summary>
		protected void CopyLootInfos(List<LootInfo> lootDest, List<LootInfo> lootSource){
			lootDest.Clear();
			foreach(LootInfo li in lootSource){
				var new_li = new LootInfo(li.pickupPrefab, li.pickupChance);
				lootDest.Add(new_li);
			}
		}

		public bool IsItAttacking{
			get;
			set;
		}

		public bool DoWoundEffect{
			get{
				return doWoundEffect;
			}
		}

		public GameObject WoundEffectPrefab{
			get{
				return woundEffectPrefab;
			}
		}

		public GameObject CrithitWoundEffectPrefab{
			get{
				return crithitWoundEffectPrefab;
			}
		}

		public GameObject WoundSpotsEffectPrefab{
			get{
				return woundSpotsEffectPrefab;
			}
		}

		public float SpotEffectDelay{
			get{
				return spotEffectDelay;
			}
		}

		/// <summary>
		/// Spawns the corpse, gives it this enemy's loot, and unless the name matches a static
		/// filter, pushes it away from sourceImpulse and freezes it after the configured delay.
		/// </summary>
		public void MakeDeadBody(Vector3 sourceImpulse, float impulse = 0){
			bool staticFilter = false;
			// A name containing any filter string, for example a filter "Turret" on "Turret_02",
			// makes the corpse stay put with no push.
			for(int i = 0; i<Singleton<GameSettings>.Instance.GlobalParams.staticDeadBodyFilters.Length; i++){
				if(this.gameObject.name.Contains(Singleton<GameSettings>.Instance.GlobalParams.staticDeadBodyFilters[i])){
					staticFilter = true;
					break;
				}
			}

			GameObject deadBody = TrashMan.SafeSpawn(deadBodyPrefab, transform.position, transform.rotation, 10);
			if(GameManager.instance.enemyCollection != null){
				deadBody.transform.parent = GameManager.instance.enemyCollection.transform;
			}

			if(lootInfos.Count > 0){
				var lt = deadBody.GetComponent<LootTable>();
				if(lt != null){
					CopyLootInfos(lt.lootInfos, lootInfos);
				}
			}

			if(!staticFilter){
				// The direction is not normalized, so the push grows with distance: a body at
				// (2,0) with the source at the origin and impulse 100 gets a force of (200,0).
				Vector2 dir = (Vector2)(deadBody.transform.position - sourceImpulse);

				var rb2d = deadBody.GetComponent<Rigidbody2D>();

				// A corpse prefab without a Rigidbody2D gets a box collider and a gravity-free
				// body, with mass and drag taken from the global settings.
				if(rb2d == null){
					deadBody.AddComponent<BoxCollider2D>();
					rb2d = deadBody.AddComponent<Rigidbody2D>();
					rb2d.mass = Singleton<GameSettings>.Instance.GlobalParams.deadBodyMass;
					rb2d.gravityScale = 0f;
					rb2d.angularDrag = Singleton<GameSettings>.Instance.GlobalParams.deadBodyAngularDrag;
					rb2d.drag = Singleton<GameSettings>.Instance.GlobalParams.deadBodyDrag;
				}

				deadBody.GetComponent<Collider2D>().enabled = true;
				rb2d.isKinematic = false;

				rb2d.AddForce(dir * impulse);
				// Runs on GameManager rather than on this enemy, so the freeze still happens after
				// this object is deactivated.
				GameManager.instance.StartCoroutine(DeactivateRigidBody(rb2d, Singleton<GameSettings>.Instance.GlobalParams.deadBodyDelayStopMoving));
			}
		}

		/// <summary>
		/// After the delay, stops all motion, turns the collider off and makes the body kinematic,
		/// so the corpse stays where it landed.
		/// </summary>
		protected IEnumerator DeactivateRigidBody(Rigidbody2D rb, float delay){
			yield return new WaitForSeconds(delay);

			rb.velocity = Vector2.zero;
			rb.angularVelocity = 0;
			rb.GetComponent<Collider2D>().enabled = false;
			rb.isKinematic = true;
		}

		public virtual Transform FindHuman(){
			Transform human = transform.Find("Human");
			return human;
		}

		public virtual bool GetCanAttack(){
			return _canAttack;
		}
			
		/// <summary>
		/// Caches the transform, the animator and the hero transform, which MagicPos and the
		/// subclasses read, so GameManager.instance.hero must already exist when this runs.
		/// </summary>
		public virtual void Awake () {
			globalEnemyId++;
			debug_id = globalEnemyId;
			_transform = base.transform;
			target = GameManager.instance.hero.transform;
			if(anim == null){
				anim = gameObject.GetComponent<Animator>();
			};

			// Keeps the colour of the last child sprite that is not white, has a sprite and is
			// visible; if no sprite qualifies, white is used.
			SpriteRenderer[] allsprites = gameObject.GetComponentsInChildren<SpriteRenderer> ();
			_startColor = Color.white;
			for (int i = 0; i < allsprites.Length; i++) {
				if(allsprites[i].color == Color.white) {
					continue;
				}
				if(allsprites[i].sprite == null){
					continue;
				}
				if(allsprites[i].color.a <= 0.001f){
					continue;
				}
				_startColor = allsprites[i].color;
			}
		}

		/// <summary>
		/// Called from OnEnable to clear the attack and tint flags on each activation.
		/// </summary>
		void OnEnabled(){
			IsItAttacking = false;
			_tinted = false;
		}

		public IEnumerator MakeWoundEffect(){
			yield return null;
		}

		/// <summary>
		/// Records statistics, publishes the death event, reports one achievement category by name
		/// and grants expReward. Only the first matching branch counts, so "RiotCar" counts as a
		/// Riot kill, not a car.
		/// </summary>
		public virtual void OnDead(){
			GamerController.Statistics.AddDeadEnemy(this);

			SceneEvents.PublisOnEnemyDeaded(gameObject);

			if(name.Contains("Riot")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameKillEnemy,1);
			}else if(name.Contains("Car")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameDestroyCar, 1);
			}else if(name.Contains("Alien") || name.Contains("Heli") || name.Contains("Jet")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameKillAlien,1);
			}else if(name.StartsWith("BB")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameKillUFO, 1);
			}else if(name.Contains("Turret")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameDestroyTurret, 1);
			}else if(name.Contains("MBLv")){
				Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameKillMiniboss, 1);
			}

			GamerController.Session.RewardExp(expReward);
		}

		/// <summary>
		/// Leads the target by its velocity times the bullet flight time, scaled by a force clamped
		/// to 0..2. For example, distance 10, bullet speed 20 and force 1 give time 0.5, so a
		/// target moving at (2,0) is aimed 1 unit ahead. The target must have a Rigidbody2D.
		/// </summary>
		protected Vector2 MagicPos(float bulletSpeed){
			if(!useSmartShoot){
				return target.position;
			}

			Vector3 toTarget = target.position - _transform.position;
			float targetDist = toTarget.magnitude;

			var magicForce = useLocalMagicAimForce ? localMagicAimForce : Singleton<GameSettings>.Instance.GlobalParams.enemyMagicAimForce;
			if(magicForce > 2){
				magicForce = 2;
			}
			if(magicForce < 0){
				magicForce = 0;
			}

			var time = targetDist / bulletSpeed * magicForce;
			Vector2 targetPos = target.position;
			Vector2 targetVelocity = target.GetComponent<Rigidbody2D>().velocity;

			Vector2 leadPos = targetPos + targetVelocity * time;
			return leadPos;
		}

		public virtual bool IsEnemyDead(){
			return false;
		}

		/// <summary>
		/// Pushes the current and maximum HP to every Damaged component under this enemy.
		/// </summary>
		public void NoteDamaged(){
			var dms = GetComponentsInChildren<Damaged>();
			foreach(var d in dms){
				d.ChangeHP(GetCurHP(), GetMaxHP());
			}
		}

		public abstract float GetCurHP();
		public abstract float GetMaxHP();

		/// <summary>
		/// A critical hit uses the crit prefab when one is set and falls back to the normal one
		/// otherwise; with no prefab nothing spawns.
		/// </summary>
		public void MakeWound(Vector2 woundPos, Quaternion woundRotation, bool crit){
			var prefab = woundEffectPrefab;
			if(crit && crithitWoundEffectPrefab != null){
				prefab = crithitWoundEffectPrefab;
			}

			if(prefab == null){
				return;
			}

			var wound = TrashMan.SafeSpawn(prefab, (Vector3)woundPos, woundRotation, 20);
			wound.transform.parent = GameManager.instance.bulletCollection.transform;
		}
			
		/// <summary>
		/// Only publishes the damage event; subclasses apply the damage and handle death.
		/// </summary>
		public virtual void makeDamage(float damage, GameObject who, Vector3 sourceImpulse,float impulse = 0f, bool crit = false){
			SceneEvents.PublishMakeDamage(gameObject, who, damage, crit);
		}

		public virtual void SetCanAttack(bool canAttack){
			_canAttack = canAttack;
		}

		/// <summary>
		/// Reads only the first two elements as x and y, so the array needs at least two.
		/// </summary>
		public virtual void initPosition(float[] position){
			transform.position = new Vector2(position[0], position[1]);
		}

		public virtual void EnemyOnEnable(){
		}

		void OnEnable () {
			OnEnabled();
			EnemyOnEnable();
		}
			

		/// <summary>
		/// Fades every sprite from _startColor to the given colour, holds it for duration2, then
		/// fades back. It waits one frame first and stops if the enemy is already dead by then.
		/// </summary>
		public IEnumerator TintEnemy(Color color, float duration1 = 0.2f, float duration2 = 0, float duration3 = 0.2f){
			if(_tinted){
				yield break;
			}
			_tinted = true;
			yield return null;
			if(IsEnemyDead()){
				yield break;
			}
			yield return GameManager.instance.StartCoroutine(CommonFuncs.FadeInOutSpritesColor(gameObject, _startColor, color, duration1));
			yield return new WaitForSeconds(duration2);
			yield return GameManager.instance.StartCoroutine(CommonFuncs.FadeInOutSpritesColor(gameObject, color, _startColor, duration3));
			_tinted = false;
		}
	}
}
