using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	/// <summary>
	/// Lives under the GameManager as "EmptyCarHint". While the hero walks, NearestCar is the
	/// closest enterable empty car (tag EmptyCar, level reached) within hintDist; the hint (this
	/// object's children, texts saying "press space") then shows over it.
	/// </summary>
	public class EmptyCarHint : MonoBehaviour
	{
		public float hintDist = 1.5f;
		public Vector3 hintOffset = new Vector3(0f, 0.8f, 0f);

		public GameObject NearestCar { get; private set; }

		void Update()
		{
			GameManager gm = GameManager.instance;
			if (gm == null || !gm.Inited || gm.hero == null)
				return;

			GameObject car = null;
			if (!gm.GetHeroController().IsInCar)
				car = FindNearestCar(gm.hero.transform.position);

			if (car != NearestCar)
			{
				NearestCar = car;
				ShowHint(car != null);
			}
			if (car != null)
				transform.position = car.transform.position + hintOffset;
		}

		GameObject FindNearestCar(Vector3 heroPos)
		{
			GameObject nearest = null;
			float best = hintDist * hintDist;
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("EmptyCar"))
			{
				EmptyCar ec = go.GetComponent<EmptyCar>();
				if (ec == null || !EmptyCar.IsCheckLevel(ec.levelAppearence))
					continue;
				float d = (go.transform.position - heroPos).sqrMagnitude;
				if (d <= best)
				{
					best = d;
					nearest = go;
				}
			}
			return nearest;
		}

		public void ShowHint(bool show)
		{
			foreach (Transform t in transform)
			{
				t.gameObject.SetActive(show);
				Text txt = t.GetComponent<Text>();
				if (show && txt != null)
					txt.text = Singleton<LocalizManager>.Instance.GetLocalizedValue(LocalizManager.HINT_PRESS_SPACE);
			}
		}
	}
}
