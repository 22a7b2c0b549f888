/*
 * Puts objects into an area group and switches that group on or off by where the hero is. Start
 * first moves children of the listed folders under area when their names contain a keyword and
 * their positions lie inside this object's 2D collider. It then polls every timeSpace seconds. The
 * area is activated when the hero is inside the collider, or when a ray from the hero toward this
 * object hits another collider in areaLayerMask within triggerdist. Otherwise it is deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenleTra
{
	public class DistanceTrigger : MonoBehaviour
	{
		public GameObject area; 
		public float timeSpace;
		/// <summary>
		/// Sets the ray length in screen widths. For example, orthographicSize 5 at 16:9 gives a
		/// half-width of 8.89, a width of 17.78 and, times 2, 35.56 units.
		/// </summary>
		public float distScreenWidths = 2.0f;
		public LayerMask areaLayerMask;
		public string[] areaObjectsTags;
		public string[] nameKeyWords;
		public string[] parentNames;
		public Transform[] folders;
				
		private bool _areaActive = true;
		private GameObject hero;
		private float triggerdist;
		private Transform _tr;
		private List<Transform> sortArray;

		/// <summary>
		/// Set while SetAreaActive is running. Overlapping calls only update _areaActive and
		/// return.
		/// </summary>
		private bool _activate = false;

		private void Awake()
		{
			_tr = transform;
			sortArray = new List<Transform>();
		}

		/// <summary>
		/// Needs an exact match against the parent names.
		/// </summary>
		private bool InFolders(string objName)
		{
			for (int i = 0; i < parentNames.Length; ++i)
			{
				if (parentNames[i] == objName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses a substring match, so an empty nameKeyWords array matches nothing.
		/// </summary>
		private bool InKeyWords(string objName)
		{
			for (int i = 0; i < nameKeyWords.Length; ++i)
			{
				if (objName.Contains(nameKeyWords[i]))
				{
					return true;
				}
			}
			return false;
		}

		private IEnumerator FillArea()
		{
			float startTime = Time.time;

			GameObject[] objects = GameObject.FindObjectsOfType<GameObject>();
			float time = 0f;
			int count = 0;
			foreach (GameObject go in objects)
			{
				// Adds the frame's deltaTime once per object. At 0.02 the coroutine yields after
				// 11 objects, because 0.22 exceeds 0.2.
				time += Time.deltaTime;
				if (go.transform.parent != null && InFolders(go.transform.parent.name) &&
					InKeyWords(go.name) && GetComponent<Collider2D>().OverlapPoint(go.transform.position))
				{
						go.transform.parent = area.transform;
						count++;
				}
				if (time > 0.2f)
				{
					time = 0f;
					yield return null;
				}
			}
		}

		private IEnumerator FillArea2()
		{
			float startTime = Time.time;
			float time = 0f;
			int count = 0;
			foreach (Transform folder in folders)
			{
				// Runs backward because moving a child out of the folder shifts later indices,
				// while lower indices stay valid.
				for (int i = folder.childCount - 1; i >= 0; --i)
				{
					time += Time.deltaTime;
					Transform go = folder.GetChild(i);
					if (InKeyWords(go.name) && GetComponent<Collider2D>().OverlapPoint(go.position))
					{
						go.parent = area.transform;
						count++;
					}
					if (time > 0.2f)
					{
						time = 0f;
						yield return null;
					}
				}
			}
		}

		IEnumerator SetAreaActive(bool active)
		{
			// Set before the guard, so a request that returns early is still recorded.
			_areaActive = active;
			if (_activate)
			{
				yield break;
			}
			_activate = true;
			for (int i = 0; i < area.transform.childCount; ++i)
			{
				// Yields before children 0, 10, 20 and so on. For example, 25 children take three
				// frames.
				if (i % 10 == 0)
				{
					yield return null;
				}
				Transform go = area.transform.GetChild(i);
				go.gameObject.SetActive(active);
			}
			_activate = false;
		}
		
		IEnumerator Start() 
		{
			sortArray.Clear();
			hero = GameManager.instance.hero;
            // The half-width is orthographicSize times the aspect ratio.
            float cameraHalfWidth = Camera.main.orthographicSize * (Screen.width / (float)Screen.height);       // --- полуширина экрана в юнитах
			triggerdist    = (cameraHalfWidth + cameraHalfWidth) * distScreenWidths;
			yield return StartCoroutine(FillArea2());
			// Cleared so the following pass switches every collected child on.
			_areaActive = false;
			yield return StartCoroutine(SetAreaActive(true));
			while (true)
			{
				if (GetComponent<Collider2D>().OverlapPoint(hero.transform.position))
				{
					if (!_areaActive)
					{
						yield return StartCoroutine(SetAreaActive(true));
					}
				}
				else
				{
					Vector2 dir = _tr.position - hero.transform.position;
					// Casts from the hero toward this object's position, limited to triggerdist
					// and areaLayerMask.
					RaycastHit2D[] hits = Physics2D.RaycastAll(hero.transform.position, dir.normalized, triggerdist, areaLayerMask);
					float hdist = 0f;
					foreach (RaycastHit2D hit in hits)
					{
						// The own collider is skipped. The first other hit decides, and a hit at
						// distance 0 counts as no hit.
						if (hit.collider != GetComponent<Collider2D>())
						{
							hdist = hit.distance;
							break;
						}
					}
					if (hdist > 0f)
					{
						if (!_areaActive)
						{
							yield return StartCoroutine(SetAreaActive(true));
						}
					}
					else
					{
						if (_areaActive)
						{
							yield return StartCoroutine(SetAreaActive(false));
						}
					}
				}
				
				yield return new WaitForSeconds(timeSpace);
			}
		}

		public void OnDrawGizmos()
		{
			// hero is only assigned in Start, so nothing is drawn before then.
			if (hero != null)
			{
				Gizmos.color = Color.green;
				Vector2 dir = _tr.position - hero.transform.position;
				Gizmos.DrawRay(hero.transform.position, dir.normalized * triggerdist);
			}
		}

	}
}
