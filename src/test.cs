/*
 * Guides the player to banks on a global map, plays an end-of-game comic, and moves the player
 * between the map and bank rooms through triggers. Banks gathers its active child GlobalMapBank
 * objects two seconds after Start. It then picks an active bank on a random timer through
 * SearchIndex4 and CheckIndex, and each LateUpdate points a static arrow and a distance label from
 * the camera toward that bank. EnterRoomTrigger and ExitRoomTrigger write entry and exit data into
 * the GameSettings singleton before loading a room or teleporting back. EndComics fades child
 * panels out in turn, then loads StartScene. FollowCamera copies a target's x and y every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenleTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Adds nothing to Gun beyond an empty constructor.
/// </summary>
public class HeroGun : Gun
{
	public HeroGun()
	{
	}
}

/// <summary>
/// Only children that are active and carry GlobalMapBank when Start resumes become candidates, and
/// their list position is the index used by every search method and by
/// GameSettings.LastGeneratedBankIndex.
/// </summary>
public class Banks : MonoBehaviour
{
	/// <summary>
	/// Pairs a bank's distance to the hero with its list index, so sorting by distance still leads
	/// back to the index in _banksLocations.
	/// </summary>
	public class BankInfo
	{
		public BankInfo(float dist, Transform bank, int index)
		{
			this.dist = dist;
			this.bank = bank;
			this.bankLocationsIndex = index;
		}

		public float dist;

		public Transform bank;

		public int bankLocationsIndex;
	}
	
	/// <summary>
	/// LateUpdate returns early while the arrow is inactive, so the bank timer and bank switching
	/// run only after something calls this with true.
	/// </summary>
	public static void SetActiveArrow(bool active)
	{
		if (Arrow != null)
		{
			Arrow.SetActive(active);
			return;
		}
		Debug.LogWarning("Arrow not exist!");
	}

	public float ActiveBankTime
	{
		get
		{
			return this._activeBankTime;
		}
	}

	/// <summary>
	/// Throws while _banksLocations is empty, which it is during Start's two-second wait, or when
	/// the stored index is out of range.
	/// </summary>
	public string ActiveBankName
	{
		get
		{
			return this._banksLocations[Singleton<GameSettings>.Instance.LastGeneratedBankIndex].name;
		}
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Passing the positions as Vector2 drops z, so this is a distance in the x-y plane only.
	/// </summary>
	public float BankDist(int i)
	{
		GlobalMapBank globalMapBank = this._banksLocations[i];
		return Mathf.Abs(Vector2.Distance(globalMapBank.transform.position, GameManager.instance.hero.transform.position));
	}
	
	private bool NearBank()
	{
		StagesDataV2.StageData stageByIndex = StageManager.GetStageByIndex(StageManager.CurrentStageId);
		return stageByIndex.nearBank;
	}
	
	private void MakeArrow()
	{
		Banks.Arrow = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.bankArrowPrefab);
		Banks.Arrow.name = "Bank Arrow";
		Banks.Arrow.SetActive(false);
		Banks.Arrow.transform.SetParent(base.transform);
	}

	/// <summary>
	/// The arrow exists at once, but banks and the HUD text are collected only after two seconds,
	/// and _canUpdate stays false until then so LateUpdate skips. FindPanel must find
	/// "ToBankDistText", or GetComponent on its result fails.
	/// </summary>
	private IEnumerator Start()
	{
		this._canUpdate = false;
		this.MakeArrow();
		yield return new WaitForSeconds(2f);
		Transform distTextPanel = GameManager.instance.hud.FindPanel("ToBankDistText");
		this.toBankDistText = distTextPanel.GetComponent<Text>();
		foreach (Transform child in base.transform)
		{
			if (child.gameObject.activeSelf)
			{
				GlobalMapBank bank = child.GetComponent<GlobalMapBank>();
				if (bank != null)
				{
					this._banksLocations.Add(bank);
				}
			}
		}
		// Keeps the SearchIndex window at least 5 units wide, so minDist 100 with maxDist 102
		// becomes maxDist 105.
		if (this.maxDist < this.minDist + 5f)
		{
			this.maxDist = this.minDist + 5f;
		}
		this._canUpdate = true;
	}

	private void LateUpdate()
	{
		if (!this._canUpdate)
		{
			return;
		}
		if (!GameManager.instance.Inited)
		{
			return;
		}
		if (Banks.Arrow == null || !Banks.Arrow.activeSelf)
		{
			return;
		}
		if (this.toBankDistText != null && !this.toBankDistText.gameObject.activeSelf)
		{
			this.toBankDistText.gameObject.SetActive(true);
		}
		if (Singleton<GameSettings>.Instance.cheat_codes.activateNexBank)
		{
			Singleton<GameSettings>.Instance.cheat_codes.activateNexBank = false;
			this.SetNextActiveBank();
		}
		// _activeBankTime starts at 0, so the first qualifying frame only counts it below zero and
		// the next frame picks the first bank. SetNextActiveBank then resets the timer to a random
		// value between MinActiveTime and MaxActiveTime.
		if (this._activeBankTime < 0f)
		{
			if (this._banksLocations.Count != 0)
			{
				this.SetNextActiveBank();
			}
		}
		else
		{
			this._activeBankTime -= Time.deltaTime;
		}
		if (this._activeBankLocation != null)
		{
			Vector3 cameraPos = Camera.main.transform.position;
			cameraPos.z = 0f;
			Vector3 toBank = this._activeBankLocation.position - cameraPos;
			// Angle from the +y axis: acos gives 0 to 180 degrees, and the sign flips when the
			// bank is left of the camera. toBank (1,1) gives 45 and (-1,1) gives -45, and rotating
			// about Vector3.back turns the arrow's local up toward the bank.
			float cosAngle = toBank.y / toBank.magnitude;
			float angle = Mathf.Acos(cosAngle);
			angle *= Mathf.Rad2Deg;
			if (this._activeBankLocation.position.x < cameraPos.x)
			{
				angle *= -1f;
			}
			Banks.Arrow.transform.rotation = Quaternion.AngleAxis(angle, Vector3.back);
			// The label shows the distance from the hero, not from the camera, rounded to a whole
			// number.
			float distToHero = Mathf.Abs(Vector2.Distance(this._activeBankLocation.transform.position, GameManager.instance.hero.transform.position));
			if (this.toBankDistText != null)
			{
				this.toBankDistText.text = distToHero.ToString("F0") + " m";
				// The label sits on the same line as the arrow, at ArrowToPlayerDistance minus
				// textDist from the camera. With the defaults 1 and 2 that is 1 unit on the side
				// away from the bank. It is converted to screen space because the label is a UI
				// Text.
				Vector3 textPos = cameraPos + toBank.normalized * (this.ArrowToPlayerDistance - this.textDist);
				this.toBankDistText.gameObject.transform.position = Camera.main.WorldToScreenPoint(textPos);
			}
			Banks.Arrow.transform.position = cameraPos + toBank.normalized * this.ArrowToPlayerDistance;
			float arrowDistToBank = Mathf.Abs(Vector2.Distance(this._activeBankLocation.transform.position, Banks.Arrow.transform.position));
			// With the defaults 1 and 5, this applies when the bank is within about 6 units of the
			// camera. The arrow is then held 5 units short of the bank on the same line.
			if (arrowDistToBank < this.minArrowDistToBank)
			{
				Banks.Arrow.transform.position = this._activeBankLocation.transform.position - toBank.normalized * this.minArrowDistToBank;
			}
		}
		this.ShowDebugInfo();
	}

	private void ShowDebugInfo()
	{
	}
	
	/// <summary>
	/// Pass 0 takes the largest distance, and each later pass takes the largest distance strictly
	/// below the previous pass's. Distances 10, 40, 25, 5 give indices 1, 2, 0, each returned with
	/// chance one in three. Slots with no smaller distance left keep index 0.
	/// </summary>
	private int SearchIndex2()
	{
		float[] dists = new float[3];
		int[] indices = new int[3];
		for (int i = 0; i < 3; i++)
		{
			dists[i] = 0f;
			indices[i] = 0;
			for (int j = 0; j < this._banksLocations.Count; j++)
			{
				GlobalMapBank globalMapBank = this._banksLocations[j];
				float dist = Mathf.Abs(Vector2.Distance(globalMapBank.transform.position, GameManager.instance.hero.transform.position));
				if (dist > dists[i] && (i == 0 || dist < dists[i - 1]))
				{
					dists[i] = dist;
					indices[i] = j;
				}
			}
		}
		return indices[UnityEngine.Random.Range(0, dists.Length)];
	}

	/// <summary>
	/// The distances are sorted to choose a rank, then mapped back to the first bank whose distance
	/// is within 0.1 of the chosen value, so near-equal distances resolve to the lowest index.
	/// Returns 0 if none matches.
	/// </summary>
	private int SearchIndex3()
	{
		float[] dists = new float[this._banksLocations.Count];
		for (int i = 0; i < this._banksLocations.Count; i++)
		{
			dists[i] = this.BankDist(i);
		}
		Array.Sort<float>(dists);
		int pickCount = 3;
		// bankCount is raised by one in SetNextActiveBank each time a bank is activated.
		if (Singleton<GameSettings>.Instance.bankCount < 1)
		{
			pickCount = 2;
		}
		if (this._banksLocations.Count < pickCount)
		{
			Debug.LogError("SearchIndex3: count of bans less " + pickCount);
			pickCount = this._banksLocations.Count;
		}
		// Chooses among the farthest pickCount distances. For the first three banks it is replaced by
		// one of the two nearest.
		int pick = UnityEngine.Random.Range(dists.Length - pickCount, dists.Length);
		if (Singleton<GameSettings>.Instance.bankCount < 3)
		{
			pick = UnityEngine.Random.Range(0, Mathf.Min(2, dists.Length));
		}
		for (int k = 0; k < this._banksLocations.Count; k++)
		{
			if (Mathf.Abs(this.BankDist(k) - dists[pick]) < 0.1f)
			{
				return k;
			}
		}
		return 0;
	}

	/// <summary>
	/// Used by SetNextActiveBank, and returns an index into _banksLocations, not into the sorted
	/// array.
	/// </summary>
	private int SearchIndex4()
	{
		Banks.BankInfo[] banks = new Banks.BankInfo[this._banksLocations.Count];
		for (int i = 0; i < this._banksLocations.Count; i++)
		{
			banks[i] = new Banks.BankInfo(this.BankDist(i), this._banksLocations[i].transform, i);
		}
		// Sorted nearest first, so the last pickCount entries are the farthest banks.
		Array.Sort<Banks.BankInfo>(banks, (Banks.BankInfo x, Banks.BankInfo y) => x.dist.CompareTo(y.dist));
		int pickCount = 3;
		if (Singleton<GameSettings>.Instance.bankCount < 1)
		{
			pickCount = 2;
		}
		if (this._banksLocations.Count < pickCount)
		{
			Debug.LogError("SearchIndex3: count of bans less " + pickCount);
			pickCount = this._banksLocations.Count;
		}
		int pick = 0;
		bool retry = true;
		// Picks from the pickCount farthest banks, which are the last 3, or the last 2 while bankCount
		// is below 1. With fewer banks than that, it picks from all of them.
		pick = UnityEngine.Random.Range(banks.Length - pickCount, banks.Length);
		int tries = 0;
		while (retry && tries < 50)
		{
			retry = false;
			pick = UnityEngine.Random.Range(banks.Length - pickCount, banks.Length);
			// Away from a near-bank stage, the loop retries up to 50 times to avoid a bank
			// picked recently.
			if (!this.NearBank() && this.last_bankLocations.IndexOf(banks[pick].bankLocationsIndex) >= 0)
			{
				retry = true;
				tries++;
			}
		}
		// Keeps only the last two picks from stages that are not near-bank: picks 4, 7, 2 leave
		// [7, 2].
		if (!this.NearBank())
		{
			this.last_bankLocations.Add(banks[pick].bankLocationsIndex);
			if (this.last_bankLocations.Count > 2)
			{
				this.last_bankLocations.RemoveAt(0);
			}
		}
		// On a near-bank stage the farthest-bank pick is replaced by one of the _maxNearest
		// nearest banks, and the recent-pick list is neither checked nor updated.
		if (this.NearBank())
		{
			pick = UnityEngine.Random.Range(0, Mathf.Min(this._maxNearest, banks.Length));
		}
		return banks[pick].bankLocationsIndex;
	}

	/// <summary>
	/// Recurses with a fresh random index until a bank lies within minDist..maxDist of the hero.
	/// searchCounts is only ever incremented, so the 1000-call cap is shared by all calls over the
	/// component's life, and after it every call returns 0.
	/// </summary>
	private int SearchIndex()
	{
		this.searchCounts++;
		if (this.searchCounts > 1000)
		{
			Debug.LogWarning("Bank cannot be founded!");
			return 0;
		}
		int index = UnityEngine.Random.Range(0, this._banksLocations.Count);
		float dist = Mathf.Abs(Vector2.Distance(this._banksLocations[index].transform.position, GameManager.instance.hero.transform.position));
		if (dist < this.minDist || dist > this.maxDist)
		{
			index = this.SearchIndex();
		}
		return index;
	}

	/// <summary>
	/// Accepts a bank farther from the hero than minBankDistToSearch, provided the last status was
	/// RESTART_AFTER_DEAD or the bank differs from the last generated one. After a restart, the
	/// same bank may be chosen again.
	/// </summary>
	private bool CheckIndex(int index)
	{
		return (GameSettings.PrevGameStatus == GameStatus.RESTART_AFTER_DEAD && this.BankDist(index) > Singleton<GameSettings>.Instance.GlobalParams.minBankDistToSearch) || (index != Singleton<GameSettings>.Instance.LastGeneratedBankIndex && this.BankDist(index) > Singleton<GameSettings>.Instance.GlobalParams.minBankDistToSearch);
	}

	/// <summary>
	/// LastGeneratedBankIndex must already be a valid index, or the first ActivateBank throws.
	/// Retries of the CheckIndex loop raise _maxNearest to 3 for all later searches. After 1000
	/// tries the last candidate is used anyway.
	/// </summary>
	private void SetNextActiveBank()
	{
		int tries = 0;
		this._activeBankTime = UnityEngine.Random.Range(this.MinActiveTime, this.MaxActiveTime);
		this._activeBankLocation = this.ActivateBank(Singleton<GameSettings>.Instance.LastGeneratedBankIndex);
		int index = this.SearchIndex4();
		tries++;
		if (this._activeBankLocation != null)
		{
			while (!this.CheckIndex(index))
			{
				index = this.SearchIndex4();
				tries++;
				this._maxNearest = 3;
				if (tries > 1000)
				{
					Debug.LogWarning("Good Bank cannot be founded!");
					break;
				}
			}
		}
		Singleton<GameSettings>.Instance.LastGeneratedBankIndex = index;
		this._activeBankLocation = this.ActivateBank(index);
		Singleton<GameSettings>.Instance.bankCount++;
	}
	
	/// <summary>
	/// Sets IsActive on the chosen bank and clears it on every other bank, then returns the chosen
	/// bank's transform.
	/// </summary>
	private Transform ActivateBank(int index)
	{
		for (int i = 0; i < this._banksLocations.Count; i++)
		{
			this._banksLocations[i].IsActive = (i == index);
		}
		return this._banksLocations[index].transform;
	}
	
	/// <summary>
	/// Distance from the camera along the bank direction where the arrow is drawn.
	/// </summary>
	public float ArrowToPlayerDistance = 1f;

	public float minArrowDistToBank = 5f;

	/// <summary>
	/// minDist and maxDist bound only SearchIndex.
	/// </summary>
	public float minDist = 100f;

	public float maxDist = 1000f;

	/// <summary>
	/// Indices of recently picked banks, at most two, checked by SearchIndex4.
	/// </summary>
	private List<int> last_bankLocations = new List<int>();
	
	private static GameObject Arrow;

	public GameObject Player;

	private Text toBankDistText;

	public float MaxActiveTime;

	public float MinActiveTime;

	private float _activeBankTime;

	private int searchCounts;

	public float textDist = 2f;

	private bool _canUpdate;

	private List<GlobalMapBank> _banksLocations = new List<GlobalMapBank>();

	private Transform _activeBankLocation;

	/// <summary>
	/// How many nearest banks a near-bank stage picks from: 2 at first, 3 after any CheckIndex
	/// retry.
	/// </summary>
	private int _maxNearest = 2;
}

/// <summary>
/// Children become panels in hierarchy order. After the last fade, OnLeaveScene gets 9 and
/// StartScene loads through GameManager; skipping passes 10 and loads the scene directly.
/// </summary>
public class EndComics : MonoBehaviour
{
	private void Start()
	{
		foreach (Transform child in base.transform)
		{
			this._comics.Add(child.gameObject);
		}
		this.drivingSound.GetComponent<AudioSource>().Play();
		base.StartCoroutine(this.Show());
	}

	private void Update()
	{
		// Each key triggers only on the frame it is pressed, so holding one skips once.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown("space") || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown("enter") || Input.GetKeyDown(KeyCode.Return))
		{
			this.skip();
		}
	}

	/// <summary>
	/// Alpha falls from 1 to 0 over SlideTime: with SlideTime 1, alpha is 0.5 after half a second.
	/// The loop ends once progress passes 1, and Lerp clamps, so the last assignment sets alpha 0.
	/// </summary>
	private IEnumerator Slide(GameObject panel)
	{
		float startTime = Time.time;
		float progress = 0f;
		SpriteRenderer sp = panel.GetComponent<SpriteRenderer>();
		while (progress <= 1f)
		{
			progress = (Time.time - startTime) / this.SlideTime;
			sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, Mathf.Lerp(1f, 0f, progress));
			yield return null;
		}
		sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, Mathf.Lerp(1f, 0f, progress));
	}

	private IEnumerator Show()
	{
		foreach (GameObject panel in this._comics)
		{
			yield return new WaitForSeconds(this.ShowTime);
			yield return base.StartCoroutine(this.Slide(panel));
		}
		yield return new WaitForSeconds(3f);
		Singleton<GameSettings>.Instance.OnLeaveScene.Invoke(9);
		base.StartCoroutine(GameManager.instance.LoadLevel("StartScene"));
	}

	private IEnumerator Shot()
	{
		this.shotSound.GetComponent<AudioSource>().Play();
		yield return null;
	}

	private IEnumerator Beep2()
	{
		this.beep2Sound.GetComponent<AudioSource>().Play();
		yield return null;
	}

	private IEnumerator Beep1()
	{
		this.beep1Sound.GetComponent<AudioSource>().Play();
		yield return null;
	}

	private void skip()
	{
		Singleton<GameSettings>.Instance.OnLeaveScene.Invoke(10);
		SceneManager.LoadScene("StartScene");
	}

	public GameObject drivingSound;
	
	public GameObject endingSound;
	
	public GameObject beep1Sound;
	
	public GameObject beep2Sound;
	
	public GameObject beep3Sound;
	
	public GameObject shotSound;
	
	public GameObject explodeSound;
	
	public GameObject aAASound;
	
	public GameObject finalSound;
	
	public GameObject silence;
	
	public float ShowTime = 1f;
	
	public float SlideTime = 1f;
	
	public Action OnLeaveComics = delegate()
	{
		Debug.Log("End Game");
	};

	private List<GameObject> _comics = new List<GameObject>();
}

/// <summary>
/// The GlobalMapBank must sit on this object's grandparent. If it is missing, Start logs it and
/// player contact does nothing.
/// </summary>
public class EnterRoomTrigger : MonoBehaviour
{
	private void Start()
	{
		this._bank = base.transform.parent.parent.GetComponent<GlobalMapBank>();
		if (this._bank == null)
		{
			Debug.Log("EnterRoomTrigger:GlobalMapBank is not found");
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		this.enter(other.gameObject);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
	}

	private void OnTriggerStay2D(Collider2D other)
	{
	}

	/// <summary>
	/// The entry side is stored before LoadRoom so the room can read it. exitPoint's position is
	/// passed to LoadRoom.
	/// </summary>
	private void enter(GameObject pl)
	{
		if (pl.tag == "Player" && this._bank != null)
		{
			Singleton<GameSettings>.Instance.bankEnter = this.bankEnter;
			this._bank.LoadRoom(this.exitPoint.position);
		}
	}
	
	private GlobalMapBank _bank;

	public Transform exitPoint;
	
	public BankEnterType bankEnter = BankEnterType.BOTTOM_ENTER;
}

public class ExitRoomTrigger : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		this.LoadGlobalMap(other.gameObject);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
	}

	private void OnTriggerStay2D(Collider2D other)
	{
	}

	/// <summary>
	/// BOTTOM and RIGHT exits spawn at exit2, TOP and LEFT at exit1. The spawn position, status and
	/// flag are all set before StageTeleport so the map can read them.
	/// </summary>
	private void LoadGlobalMap(GameObject pl)
	{
		if (pl.tag == "Player")
		{
			switch (this.exitType)
			{
			case BankEnterType.BOTTOM_ENTER:
				Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = Singleton<GameSettings>.Instance.curBankInfo.exit2;
				break;
			case BankEnterType.TOP_ENTER:
				Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = Singleton<GameSettings>.Instance.curBankInfo.exit1;
				break;
			case BankEnterType.LEFT_ENTER:
				Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = Singleton<GameSettings>.Instance.curBankInfo.exit1;
				break;
			case BankEnterType.RIGHT_ENTER:
				Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = Singleton<GameSettings>.Instance.curBankInfo.exit2;
				break;
			}
			Singleton<GameSettings>.Instance.SetGameStatus(GameStatus.EXIT_FROM_BANK);
			Singleton<GameSettings>.Instance.useGlobalMapSpawnPos = true;
			Singleton<GameSettings>.Instance.OnLeaveScene.Invoke(5);
			if (this.OnExit != null)
			{
				this.OnExit();
			}
			GameManager.instance.StageTeleport();
		}
	}

	public Action OnExit;

	public BankEnterType exitType;
}

public class FollowCamera : MonoBehaviour
{
	private void Start()
	{
	}

	/// <summary>
	/// Keeps its own z, so a camera stays at its depth while tracking the target; target must be
	/// assigned.
	/// </summary>
	private void Update()
	{
		base.transform.position = new Vector3(this.target.position.x, this.target.position.y, base.transform.position.z);
	}
	
	public Transform target;
}
