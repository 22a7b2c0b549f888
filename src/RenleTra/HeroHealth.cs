using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	/// <summary>
	/// The hero's health, kept in the session's HP attribute (CAR_HP while driving). A hit flashes
	/// the HUD damage image; HP at 0 kills the hero (death animation, HERO_DEAD, GameManager.DieHero);
	/// a car at 0 stops and the hero gets out. After a revive the hero is unhurt for a good time and
	/// blinks. A disabled HeroHealth takes no damage.
	/// </summary>
	public class HeroHealth : MonoBehaviour
	{
		public float goodtimeAfterResurrect = 3f;
		public float damageImageTime = 0.3f;
		public float blinkPeriod = 0.1f;
		// The last part of the good time blinks in the "good time ends" colour.
		public float goodtimeEndWarning = 1f;

		[HideInInspector] public Image damageImage;

		bool _isDead;
		bool _goodTime;
		HeroController _hc;

		public bool IsDead
		{
			get { return _isDead; }
		}

		void Awake()
		{
			_hc = GetComponent<HeroController>();
		}

		void Start()
		{
			Transform im = GameManager.instance.hud.transform.Find(Singleton<GameSettings>.Instance.GlobalParams.heroDamageImage);
			if (im == null)
			{
				Debug.LogError("Object " + Singleton<GameSettings>.Instance.GlobalParams.heroDamageImage + " is not founded");
				return;
			}
			damageImage = im.GetComponent<Image>();
			damageImage.gameObject.SetActive(false);
		}

		RPGAttribute Attribute(ERPGAttributeType type)
		{
			return GameManager.instance.GetHeroAttribute(type);
		}

		public void makeDamage(float damage)
		{
			if (!enabled || _isDead || _goodTime)
				return;

			if (_hc.IsInCar)
				MakeCarDmg(damage);
			else
				MakeHeroDmg(damage);
		}

		public void MakeHeroDmg(float damage)
		{
			if (_isDead)
				return;

			RPGAttribute hp = Attribute(ERPGAttributeType.HP);
			hp.ApplyDamage(damage);
			SceneEvents.PublishMakeDamage(gameObject, null, damage, false);
			ShowDamageImage();
			GameManager.instance.OnHeroDamage();

			if (hp.CurValue <= 0)
				Die();
		}

		void MakeCarDmg(float damage)
		{
			RPGAttribute car = Attribute(ERPGAttributeType.CAR_HP);
			car.ApplyDamage(damage);
			SceneEvents.PublishMakeDamage(gameObject, null, damage, false);

			if (car.CurValue <= 0)
			{
				_hc.StopCar();
				if (!_isDead)
					_hc.HeroLeaveCar();
			}
		}

		public bool IsNeedHeal()
		{
			RPGAttribute hp = Attribute(ERPGAttributeType.HP);
			return hp.CurValue < hp.BaseValue + hp.TempValue;
		}

		public void Heal(float heal)
		{
			RPGAttribute hp = Attribute(ERPGAttributeType.HP);
			float before = hp.CurValue;
			hp.HealDamage(heal);
			SceneEvents.PublishHealing(gameObject, heal, before);
		}

		void Die()
		{
			_isDead = true;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			_hc.SetAnimatorDeath();
			GameManager.instance.SetGameStatus(GameStatus.HERO_DEAD);
			GameEvents.PublishHeroDeath();
			GameManager.instance.StartCoroutine(GameManager.instance.DieHero());
		}

		/// <summary>
		/// Full HP again, and the game status from before the death.
		/// </summary>
		public void Revive()
		{
			_isDead = false;
			Attribute(ERPGAttributeType.HP).HealFull();
			_hc.SetAnimatorRevive();
			GameManager.instance.SetGameStatus(GameSettings.PrevGameStatus);
			GameEvents.PublishHeroRevive();
		}

		void ShowDamageImage()
		{
			if (damageImage == null || !gameObject.activeInHierarchy)
				return;
			StartCoroutine(DamageImageFlash());
		}

		IEnumerator DamageImageFlash()
		{
			damageImage.gameObject.SetActive(true);
			yield return StartCoroutine(CommonFuncs.FadeOutImage(damageImage, damageImageTime));
			damageImage.gameObject.SetActive(false);
		}

		public void StartGoodTime(float time)
		{
			StopBlinks();
			StartCoroutine(GoodTime(time));
		}

		IEnumerator GoodTime(float time)
		{
			_goodTime = true;
			GameObject sprite = _hc.HeroSprite;
			Color normal = CommonFuncs.GetSpriteColor(sprite);
			Color faded = new Color(normal.r, normal.g, normal.b, normal.a * 0.3f);
			float end = Time.time + time;
			bool on = false;
			while (Time.time < end)
			{
				on = !on;
				Color blink = end - Time.time <= goodtimeEndWarning ? GameManager.instance.GetHeroGoodTimeEndBlinkColor() : faded;
				GameManager.instance.SetHeroSpriteColor(on ? blink : normal);
				yield return new WaitForSeconds(blinkPeriod);
			}
			GameManager.instance.RestoreHeroColor();
			_goodTime = false;
		}

		/// <summary>
		/// Ends the damage flash and the good-time blinking (and with it the good time).
		/// </summary>
		public void StopBlinks()
		{
			StopAllCoroutines();
			if (_goodTime)
				GameManager.instance.RestoreHeroColor();
			_goodTime = false;
		}
	}
}
