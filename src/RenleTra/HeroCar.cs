using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// The hero's side of driving an empty car: InitCar takes over the entered car's looks, ramming
	/// damage and speed; ExitCar puts the hero beside the car and leaves it behind as an EmptyCar
	/// with its current HP (false when there is no room to get out); Remont repairs the car's HP.
	/// </summary>
	public class HeroCar : MonoBehaviour
	{
		HeroController _hc;
		int _levelAppearence = 1;

		void Awake()
		{
			_hc = GetComponent<HeroController>();
		}

		public void InitCar(GameObject car)
		{
			EmptyCar ec = car.GetComponent<EmptyCar>();
			_levelAppearence = ec.levelAppearence;
			_hc.PressCarDamage = ec.pressCarDamage;
			_hc.CarSpeed = ec.carSpeed;

			SpriteRenderer from = car.GetComponent<SpriteRenderer>();
			SpriteRenderer to = _hc.CarSprite.GetComponent<SpriteRenderer>();
			if (from != null && to != null)
				to.sprite = from.sprite;
		}

		public bool ExitCar()
		{
			if (!_hc.ExitCar())
				return false;

			GameObject car = Singleton<GameSettings>.Instance.lastCar;
			EmptyCar ec = car.AddComponent<EmptyCar>();
			ec.carSpeed = _hc.CarSpeed;
			ec.MakeExitingEmptyCar(Singleton<GameSettings>.Instance.lastCarHP, _levelAppearence, _hc.PressCarDamage);
			return true;
		}

		public void Remont(float value)
		{
			GameManager.instance.GetHeroAttribute(ERPGAttributeType.CAR_HP).HealDamage(value);
		}
	}
}
