using System.Collections;
using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Shows wounds on whatever a bullet hits that is IWoundAble (enemies, the hero): the wound (or
	/// crit wound) effect where it was hit, then after SpotEffectDelay the spots effect there.
	/// Effects come from the pool and are kept under the bullet collection. Made on first use.
	/// </summary>
	public class WoundEffectManager : MonoBehaviour
	{
		static WoundEffectManager _instance;

		public static WoundEffectManager Instance()
		{
			if (_instance == null)
				_instance = new GameObject("WoundEffectManager").AddComponent<WoundEffectManager>();
			return _instance;
		}

		public void MakeWound(GameObject target, Vector3 pos, Quaternion rot, bool crit)
		{
			IWoundAble w = target.GetComponentInParent(typeof(IWoundAble)) as IWoundAble;
			if (w == null || !w.DoWoundEffect)
				return;

			GameObject prefab = crit && w.CrithitWoundEffectPrefab != null ? w.CrithitWoundEffectPrefab : w.WoundEffectPrefab;
			Spawn(prefab, pos, rot);
			if (w.WoundSpotsEffectPrefab != null)
				StartCoroutine(SpotsEffect(w.WoundSpotsEffectPrefab, pos, w.SpotEffectDelay));
		}

		IEnumerator SpotsEffect(GameObject prefab, Vector3 pos, float delay)
		{
			yield return new WaitForSeconds(delay);
			Spawn(prefab, pos, Quaternion.Euler(0f, 0f, Random.Range(0, 360)));
		}

		void Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			if (prefab == null)
				return;
			GameObject go = TrashMan.SafeSpawn(prefab, pos, rot, 10);
			go.transform.parent = GameManager.instance.bulletCollection.transform;
		}
	}
}
