/*
 * Wires a bank room on the global map to its child objects and starts entering it. Awake finds a
 * child named "horiz_body", or failing that "vertical_body", and caches from it two exit points
 * and the open and closed sprite groups. IsActive records whether the room can be entered and
 * shows the matching sprite group. LoadRoom needs those cached exit points from Awake. When the
 * scene name is set and the room is active, it copies exit positions, the spawn position and the
 * dollar count into GameSettings and then starts loading the scene.
 */
using UnityEngine;

/// <summary>
/// ТАкже подключается скрипт SceneNameAttribute, DistanceTrigger
/// </summary>
public class GlobalMapBank : MonoBehaviour
{
    /// <summary>
    /// Starts false, so LoadRoom does nothing until IsActive is set to true.
    /// </summary>
    private bool _isActive = false;

    #region Inspector Properties

    /// <summary>
    /// Имя сцены, подгружающейся в комнате
    /// </summary>
    [SceneName(true)]
    public string SceneName;
    /// <summary>
    /// ТОчка, в которую будет отправлен герой при входе в локацию
    /// </summary>
    [HideInInspector]
    public Transform ExitPoint = null;
    /// <summary>
    /// Like ExitPoint, this is overwritten in Awake from body/enter2/exit2.
    /// </summary>
    [HideInInspector]
    public Transform ExitPoint2 = null;
    public int bank_id;
    /// <summary>
    /// Спрайты комнаты, когда комната неактивна
    /// </summary>
    [HideInInspector]
    public GameObject closeSprites = null;
    /// <summary>
    /// Спрайты комнаты, когда комната активна
    /// </summary>
    [HideInInspector]
    public GameObject openSprites = null;
    /// <summary>
    /// Copied into GameSettings.dollarsInBankomat when the room is entered.
    /// </summary>
    public int dollarsCount = 300;
    #endregion

    public bool IsActive
    {
        get { return _isActive; }
        // True shows openSprites and hides closeSprites; false does the reverse. Either group may
        // be null and is then skipped.
        set { _isActive = value; if (openSprites!=null) { openSprites.SetActive(value); } if (closeSprites!=null) { closeSprites.SetActive(!value);  } }
    }
	// Use this for initialization
	void Awake ()
    {
        // "vertical_body" is only searched when no "horiz_body" child exists.
        Transform body = transform.FindChild("horiz_body");
        if (body == null)
        {
            body = transform.FindChild("vertical_body");
        }
        if (body==null)
        {
            Debug.LogError("body is not found!");
        }
        Transform enter1 = body.FindChild("enter1");
        if (enter1 == null)
        {
            Debug.LogError("enter1 is not found!");
        }
        Transform enter2 = body.FindChild("enter2");
        if (enter2 == null)
        {
            Debug.LogError("enter2 is not found!");
        }
        // The exit points are grandchildren of body: enter1/exit1 and enter2/exit2.
        ExitPoint = enter1.FindChild("exit1");
        if (ExitPoint == null)
        {
            Debug.LogError("exit1 is not found!");
        }
        ExitPoint2 = enter2.FindChild("exit2");
        if (ExitPoint2 == null)
        {
            Debug.LogError("exit2 is not found!");
        }
        Transform close = body.FindChild("close");
        if (close==null)
        {
            Debug.LogError("close is not found!");
        }
        closeSprites = close.gameObject;
        Transform open = body.FindChild("open");
        if (open == null)
        {
            Debug.LogError("open is not found!");
        }
        openSprites = open.gameObject;
	}
	
    public void LoadRoom(Vector3 exitPos)
    {
        // An empty scene name or an inactive room makes the call a no-op.
        if (!string.IsNullOrEmpty(SceneName) && _isActive)
        {
            Singleton<GameSettings>.Instance.curBankInfo.exit1 = ExitPoint.position;
            Singleton<GameSettings>.Instance.curBankInfo.exit2 = ExitPoint2.position;
            // The passed position is stored together with the useGlobalMapSpawnPos flag, which is
            // set two lines below.
            Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = exitPos;
            RenleTra.GameManager.instance.SetGameStatus(RenleTra.GameStatus.ENTER_TO_BANK);
            Singleton<GameSettings>.Instance.useGlobalMapSpawnPos = true;
            Singleton<GameSettings>.Instance.dollarsInBankomat = dollarsCount;
            // Reports the current location as left before the scene load coroutine starts.
            Singleton<GameSettings>.Instance.OnLeaveScene(MapMigration.CurrentLocation);
            StartCoroutine(RenleTra.GameManager.instance.LoadLevel(SceneName));
        }
    }
}
