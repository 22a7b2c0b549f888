/*
 * Drives the player character both on foot and in a car. FixedUpdate moves it through UpdateMotor,
 * Update handles firing and getting into or out of cars, and the trigger and collision callbacks
 * handle slow zones, ramming damage and sounds. The _isInCar flag is the shared switch: it picks
 * the speed, the motor, the fire spot, the rigidbody template and the camera settings, and it is
 * set inside ChangeSprites. Leaving a car spawns an EmptyCar object beside the hero, and entering
 * destroys that object; the car's HP is carried between the two through GameSettings. Start waits
 * for GameManager to initialise, and Update and UpdateMotor skip their work until it has.
 */
using System;
using System.Collections;
using FenvoLio;
using RenleTra;
using UnityEngine;

public class HeroController : MonoBehaviour, IWoundAble
{
    /// <summary>
    /// Each wound-effect property reads the global HeroWoundEffect settings on every access, so
    /// changes made there take effect without touching this component.
    /// </summary>
    public bool DoWoundEffect
    {
        get { return GameSettings.Instance.GlobalParams.HeroWoundEffect.doWoundEffect; }
    }

    public GameObject WoundEffectPrefab
    {
        get { return GameSettings.Instance.GlobalParams.HeroWoundEffect.woundEffectPrefab; }
    }

    public GameObject CrithitWoundEffectPrefab
    {
        get { return GameSettings.Instance.GlobalParams.HeroWoundEffect.crithitWoundEffectPrefab; }
    }

    public GameObject WoundSpotsEffectPrefab
    {
        get { return GameSettings.Instance.GlobalParams.HeroWoundEffect.woundSpotsEffectPrefab; }
    }

    public float SpotEffectDelay
    {
        get { return GameSettings.Instance.GlobalParams.HeroWoundEffect.spotEffectDelay; }
    }

    /// <summary>
    /// These are hidden from the Inspector. UpdateMotor hands CarSpeed and CarRotateSpeed to the
    /// car motor, while WalkSpeed is written only by initWeapon in this class.
    /// </summary>
    [HideInInspector] public float WalkSpeed;
    [HideInInspector] public float CarSpeed;
    [HideInInspector] public float CarRotateSpeed;
    public GameObject CarSprite;

    public GameObject HeroSprite;
    private Animator heroAnimator;

    public AudioClip weaponUpgradeSound;

    /// <summary>
    /// Changed only in ChangeSprites; every car-or-foot branch in this class reads this field or
    /// IsInCar.
    /// </summary>
    private bool _isInCar;

    /// <summary>
    /// On-foot speed reported by CurrentSpeed. EnterCar resets it to zero, and nothing else in this
    /// class writes it.
    /// </summary>
    public float currentSpeed = 0;

    public Gun heroGun;

    public CameraData carCamera;
    /// <summary>
    /// Snapshot of the main camera and APCamera settings taken in Awake, and restored by
    /// ChangeGlobalMapCamera when the hero leaves a car.
    /// </summary>
    private CameraData saveHeroCamera;

    public GameObject cameraPivot;

    private void FindHeroAnimator()
    {
        heroAnimator = HeroSprite.GetComponent<Animator>();
    }

    /// <summary>
    /// Animator calls are skipped in a car, where the hero sprite may be hidden. If HeroSprite has
    /// no Animator, each of these helpers does nothing.
    /// </summary>
    public void SetAnimatorSpeed(float ASpeed)
    {
        if (IsInCar)
            return;
        if (heroAnimator != null)
        {
            heroAnimator.SetFloat("Speed", ASpeed);
        }
    }

    public void SetAnimatorShoot(string shootName)
    {
        // Shooting still animates in a car when the global heroInCarIsVisible setting is on. An
        // empty trigger name is ignored.
        if (IsInCar && !HeroInCarIsVisible())
            return;
        if (heroAnimator != null && shootName != string.Empty)
        {
            heroAnimator.SetTrigger(shootName);
        }
    }

    public void SetAnimatorDeath()
    {
        if (IsInCar)
            return;
        if (heroAnimator != null)
        {
            heroAnimator.SetTrigger("Death");
        }
    }

    public void SetAnimatorRevive()
    {
        if (IsInCar)
            return;
        if (heroAnimator != null)
        {
            heroAnimator.SetTrigger("Revive");
        }
    }

    /// <summary>
    /// Unlike the other animator helpers, this one ignores the in-car state.
    /// </summary>
    public void SetAnimatorEnabled(bool e)
    {
        if (heroAnimator != null)
        {
            heroAnimator.enabled = e;
        }
    }

    #region AnimateShootWeaponlTypes

    /// <summary>
    /// Subscribed to GameEvents in OnEnable. It takes the trigger name from the current upgraded
    /// weapon and fires nothing when that weapon has no shoot animation name.
    /// </summary>
    public void OnHeroShoot()
    {
        var currentWeapon =
            GameManager.instance.heroWeaponUpgradeManager.CurrentWeapon();
        if (!String.IsNullOrEmpty(currentWeapon.CurrentWeapon.shootAnimName))
            SetAnimatorShoot(currentWeapon.CurrentWeapon.shootAnimName);
    }

    /// <summary>
    /// Equipping replays the current weapon's shoot trigger; there is no separate equip animation.
    /// </summary>
    public void OnHeroEquip()
    {
        OnHeroShoot();
    }

    #endregion
    
    /// <summary>
    /// In a car the motor's speed is reported instead of the on-foot field. CheckMarkTires compares
    /// the absolute value of this with the tire threshold.
    /// </summary>
    public float CurrentSpeed
    {
        get
        {
            if (_isInCar)
                return carMotor.CurrentSpeed;
            return currentSpeed;
        }
    }

    /// <summary>
    /// Returns the motor's factor even on foot; MakePressDmg reads it only after checking IsInCar.
    /// </summary>
    public float GetSpeedFactor()
    {
        return carMotor.GetSpeedFactor;
    }

    public bool IsInCar
    {
        get
        {
            return _isInCar;
        }
    }
    /// <summary>
    /// Gates getting into and out of cars. CheckCar ignores the submit button while this is false,
    /// and EnterCarCooldown, ExitCar and OnEnable change it.
    /// </summary>
    protected bool _canEnterCar = true;
    /// <summary>
    /// Set by SetSlowMove from SlowMove triggers. While it is true, UpdateMotor scales on-foot
    /// speed by slowTagValue.
    /// </summary>
    private bool _slowMove = false;
    /// <summary>
    /// Child of CarSprite where tire marks spawn; it is found once in Awake.
    /// </summary>
    private Transform _tireSlot;

    /// <summary>
    /// Car movement component on the same object, fetched in Awake. Starting, stopping, speed and
    /// heading all go through it.
    /// </summary>
    private IMotor carMotor;

    protected Transform _tr;
    Camera _cameraMain;
    APCamera _apCamera;

    /// <summary>
    /// Waits one frame, then puts the pivot at the camera's position and makes the camera follow
    /// it, so the view starts from where it already is. Each frame the local position covers a
    /// fraction speed × deltaTime of the remaining gap. For example, speed 5 at 0.02 s per frame
    /// covers 10% per frame, and a fraction of 1 or more snaps straight to the target. The loop
    /// ends when both axes are within 0.005 or _stopMovePivot is set.
    /// </summary>
    private IEnumerator MovePivot(Transform toPivot, Vector2 PivotPos, float speed)
    {
        yield return 0;
        // The flag is cleared only after the first yield, so a stop request made before this
        // coroutine started does not end it.
        _stopMovePivot = false;
        toPivot.position = _cameraMain.transform.position;
        APCamera ap = _apCamera;
        ap.player = toPivot;
        float x = toPivot.localPosition.x;
        float y = toPivot.localPosition.y;
        var ok = true;
        while (ok && !_stopMovePivot)
        {
            x = Mathf.Lerp(x, PivotPos.x, speed * Time.deltaTime);
            y = Mathf.Lerp(y, PivotPos.y, speed * Time.deltaTime);
            toPivot.localPosition = new Vector2(x, y);

            yield return 0;
            if (Mathf.Abs(PivotPos.x - x) < 0.005f &&
                        Mathf.Abs(PivotPos.y - y) < 0.005f)
                ok = false;
        }
    }

    /// <summary>
    /// With activeCar, the camera is retargeted to cameraPivot and the pivot eases back to its
    /// Awake position, unless the camera already follows an object with the pivot's name. Otherwise
    /// the camera follows the hero transform directly.
    /// </summary>
    public void ChangeCameraPivot(bool activeCar)
    {
        APCamera ap = _apCamera;
        if (activeCar)
        {
            if (ap.player.name.CompareTo(cameraPivot.name) != 0)
            {
                ap.player = null;
                // Tells a running MovePivot to leave its loop before the new one takes over.
                _stopMovePivot = true;
                StopCoroutine("MovePivot");
                StartCoroutine(MovePivot(cameraPivot.transform, _saveCameraPivotPos, GameSettings.Instance.GlobalParams.changePivotCameraSpeed));
            }
        }
        else
        {
            ap.player = _tr;
        }
    }

    private void SetPlayerToCamera()
    {
        _apCamera.player = transform;
    }

    private GameObject _playerTempPivot;
    private bool _stopMovePivot = false;
    private Vector2 _saveCameraPivotPos;
    /// <summary>
    /// Sets _isInCar before ChangeRigidBody so the camera and body switch match the new state. The
    /// hero sprite stays shown in a car when the motor reports the hero as visible there.
    /// </summary>
    public void ChangeSprites(bool activeCar)
    {
        HeroSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        _isInCar = activeCar;
        if (!carMotor.HeroInCarIsVisible)
            HeroSprite.SetActive(!activeCar);
        CarSprite.SetActive(activeCar);

        ChangeRigidBody(activeCar);
    }

    /// <summary>
    /// ChangeSprites runs first, so the !_isInCar test below sees the new state. On exit the motor
    /// stops and HeroCar decides whether a free exit spot exists; the cooldown starts only when it
    /// does.
    /// </summary>
    private void EnterCar(bool enter)
    {
        currentSpeed = 0;
        ChangeSprites(enter);
        if (enter)
            carMotor.StartMotor();

        if (!_isInCar)
        {
            carMotor.StopMotor();
            var hc = GetComponent<HeroCar>();
            if (hc.ExitCar())
            {
                StartCoroutine(EnterCarCooldown());
                currentSpeed = 0;
            }
        }
    }

    /// <summary>
    /// An object can be entered only if it is tagged EmptyCar and its levelAppearence passes
    /// EmptyCar.IsCheckLevel. The hero must also be on foot, with entry not on cooldown.
    /// </summary>
    public void CheckEnterCar(GameObject car)
    {
        if (car == null)
            return;
        if (car.tag == "EmptyCar")
        {
            EmptyCar ec = car.GetComponent<EmptyCar>();
            if (!EmptyCar.IsCheckLevel(ec.levelAppearence))
                return;
            if (!_isInCar && _canEnterCar)
            {
                // A fresh car starts at full car HP. The car the hero last left behind instead
                // gets back the HP saved by ExitCar.
                GameManager.instance.GetHeroAttribute(ERPGAttributeType.CAR_HP).CurValue =
                    GameManager.instance.GetHeroAttribute(ERPGAttributeType.CAR_HP).BaseValue;
                if (GameSettings.Instance.lastCar == car)
                {
                    GameManager.instance.GetHeroAttribute(ERPGAttributeType.CAR_HP).CurValue =
                        GameSettings.Instance.lastCarHP;
                }

                HeroCar hc = GetComponent<HeroCar>();
                hc.InitCar(car);

                // The hero takes the car's position and rotation before entering. The empty car
                // object is then destroyed, since the hero now shows the car sprite.
                transform.position = car.transform.position;
                transform.rotation = car.transform.rotation;
                EnterCar(true);
                StartDriveMusic();
                Destroy(car);
            }
        }
    }

    /// <summary>
    /// Returns early when the scene's walk track is already playing. An id of 0 or less leaves the
    /// current music playing.
    /// </summary>
    public void StartWalkMusic()
    {
        ScenesData.SceneData ssdata =
            GameSettings.Instance.GlobalParams.scenesData.FindScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        if (GameSettings.Instance.CurMusicId == ssdata.startMusikId)
            return;
        if (ssdata.startMusikId > 0)
        {
            GameSettings.Instance.StopCurrentMusic(0.1f);
            GameSettings.Instance.StartMusic(ssdata.startMusikId, 0.1f, 0, 0);
        }
    }

    /// <summary>
    /// Unlike StartWalkMusic, this restarts the drive track even when it is already current.
    /// </summary>
    public void StartDriveMusic()
    {
        ScenesData.SceneData ssdata =
            GameSettings.Instance.GlobalParams.scenesData.FindScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        if (ssdata.driveMusikId > 0)
        {
            GameSettings.Instance.StopCurrentMusic(0.1f);
            GameSettings.Instance.StartMusic(ssdata.driveMusikId, 0.1f, 0, 0);
        }
    }

    private IEnumerator EnterCarCooldown()
    {
        // Entry stays blocked for enterCarCooldown seconds. StopAllCoroutines in OnDisable can
        // stop it early, so OnEnable resets it.
        _canEnterCar = false;
        yield return new WaitForSeconds(GameSettings.Instance.enterCarCooldown);
        _canEnterCar = true;
    }

    /// <summary>
    /// Returns 0 when the new weapon HUD is off, because the bullet count comes only from the
    /// upgrade manager.
    /// </summary>
    public int GetCurrentBulletCount()
    {
        if (GameSettings.Instance.useNewWeaponHUD)
        {
            return GameManager.instance.heroWeaponUpgradeManager.CurrentWeapon().currentBulletCount;
        }
        return 0;
    }

    void OnEnable()
    {
        _slowMove = false;
        // Ramming and car-entry cooldowns are cleared on enable, because disabling stops the
        // coroutines that would reset them.
        _canPress = true;
        _canEnterCar = true;
        // The tire-mark loop runs for as long as the component stays enabled; OnDisable stops it
        // along with the other coroutines.
        StartCoroutine(CheckMarkTires());
        // OnDisable removes these handlers, so each enable adds exactly one of each.
        GameEvents.onHeroShoot += OnHeroShoot;
        GameEvents.onHeroEquip += OnHeroEquip;
    }

    protected virtual void InitInAwake() {}

    protected virtual void InitInStart() {}

    void Awake()
    {
        _cameraMain = Camera.main;
        _apCamera = _cameraMain.GetComponent<APCamera>();
        _tr = transform;
        // The hero camera settings are captured here, before ChangeRigidBody has ever applied car
        // settings, so they can be restored when the hero leaves a car.
        saveHeroCamera = ScriptableObject.CreateInstance<CameraData>();
        SaveCameraData();
        carMotor = GetComponent<IMotor>();
        // DualWieldController is looked up only when the feature is on; CheckFire checks the same
        // flag before using it.
        if (GameSettings.Instance.GlobalParams.dualwield_feature)
            _dualWieldController = GetComponent<DualWieldController>();
        FindHeroAnimator();

        if (CarSprite != null)
            _tireSlot = CarSprite.transform.FindChild("TireSlot");
        
        // Target local position for MovePivot; it stays zero when no pivot is assigned.
        _saveCameraPivotPos = Vector2.zero;
        if (cameraPivot != null)
            _saveCameraPivotPos = cameraPivot.transform.localPosition;

        // Subclass hook, called after every cached reference has been set.
        InitInAwake();
    }

    void OnDisable()
    {
        GameEvents.onHeroShoot -= OnHeroShoot;
        GameEvents.onHeroEquip -= OnHeroEquip;
        StopAllCoroutines();
    }

    public virtual void StopCar()
    {
        carMotor.StopMotor();
    }

    /// <summary>
    /// Polls every 0.05 s until GameManager reports Inited.
    /// </summary>
    private IEnumerator WaitGameManager()
    {
        while (!GameManager.instance.Inited)
        {
            yield return new WaitForSeconds(0.05f);
        }
    }

    private GameObject canvas;

    private bool _inited = false;
    public bool IsInited
    {
        get { return _inited; }
    }

    /// <summary>
    /// Runs as a coroutine, so IsInited stays false until GameManager is ready, weapon setup has
    /// started, the car sprite is hidden, the on-foot rigidbody template is applied and the
    /// subclass hook has run.
    /// </summary>
    IEnumerator Start()
    {
        _inited = false;
        yield return StartCoroutine(WaitGameManager());
        canvas = GameManager.instance.hud.gameObject;

        if (GameSettings.Instance.useNewWeaponHUD) 
        {
            StartCoroutine(GameManager.instance.heroWeaponUpgradeManager.initWeapon(0.2f));
        }

        _isInCar = false;
        if (CarSprite != null)
        {
            CarSprite.SetActive(false);
        }

        ChangeRigidBody(false);
        InitInStart();
        _inited = true;
    }

    /// <summary>
    /// Last body heading in degrees. The rotate methods and UpdateMotor write it, and GetFSAngle
    /// uses it as the fallback aim.
    /// </summary>
    private float angle;
    #region HeroFire
    private WeaponManager.WeaponType weaponType;

    public Transform gunTransform;
    public Transform carGunTransform;

    private DualWieldController _dualWieldController;

    /// <summary>
    /// A joystick always aims along the body heading. With a mouse, the heading is also used when
    /// the cursor is within 1 world unit of the hero or nearer than the fire spot. For example,
    /// with the fire spot 1.5 units out, a cursor 1.2 units away falls back to the heading.
    /// </summary>
    public virtual float GetFSAngle(Transform fireSpot)
    {
        if (JoystickManager.Actived)
            return angle;
        float cursorDist =
            Vector2.Distance(_tr.position,
                Camera.main.ScreenToWorldPoint(Input.mousePosition));
        float fireSpotDist = Vector2.Distance(_tr.position, fireSpot.position);

        if (cursorDist < 1f || cursorDist < fireSpotDist)
            return angle;
        return CommonFuncs.GetAngleToPos(fireSpot.position, Input.mousePosition, true, 90f);
    }

    /// <summary>
    /// Input runs only when GameManager is initialised and not paused, and the hero is alive. A
    /// missing HeroHealth does not block it.
    /// </summary>
    void Update()
    {
        if (!GameManager.instance.Inited)
            return;
        if (GameManager.instance.Paused)
            return;
        HeroHealth h = GameManager.instance.GetHeroHealth();
        if (h != null)
            if (h.IsDead) return;

        if (GameSettings.Instance.useNewWeaponHUD)
        {
            CheckFire();
        }
        else
        {
            Debug.LogError("use newWeapon");
        }
        CheckCar();
    }

    Vector2 rotateCursor;

    /// <summary>
    /// With dual wield on, firing is left entirely to DualWieldController, and nothing fires if
    /// that component was not found.
    /// </summary>
    public virtual void CheckFire()
    {
        if (GameSettings.Instance.GlobalParams.dualwield_feature)
        {
            if (_dualWieldController != null)
                _dualWieldController.CheckFire();
            return;
        }
        var weapon = GameManager.instance.heroWeaponUpgradeManager.CurrentWeapon();
        bool rstickFire = false;
        if (JoystickManager.Actived)
        {
            Vector2 rstick = new Vector2(Input.GetAxis(JoystickManager.rhAxesName),
                Input.GetAxis(JoystickManager.rvAxesName));
            // The right stick counts as a trigger only at full deflection, where an axis reads
            // exactly ±1.
            rstickFire = Mathf.Abs(rstick.x) == 1 || Mathf.Abs(rstick.y) == 1;
            if (rstickFire) Debug.Log("rstickFire");
        }
        if (Input.GetButton(JoystickManager.fireButtonName) || rstickFire)
        {
            Debug.Log("Fire");
            // With a joystick in a car, the fire button alone does nothing; the stick has to be
            // pushed fully.
            if (JoystickManager.Actived && IsInCar && !rstickFire)
                return;
            // The car gun is used in a car unless the hero sprite is visible there, in which case
            // the hero's own gun transform fires.
            Transform fsTransform = IsInCar ? carGunTransform : gunTransform;
            if (HeroInCarIsVisible())
                fsTransform = gunTransform;
            var fsAngle = GetFSAngle(fsTransform);
            // When GetFSAngle returns the stored heading, subtracting 90 undoes the +90 that the
            // rotate methods add to it.
            weapon.Fire(fsAngle - 90f, fsTransform);
            GameManager.instance.PlayHeroWarCray();
        }

        if (Input.GetButtonUp(JoystickManager.fireButtonName))
            weapon.UpdateFire();
    }

    #endregion
    #region HeroCar

    public virtual bool HeroInCarIsVisible()
    {
        return GameSettings.Instance.GlobalParams.heroInCarIsVisible;
    }

    /// <summary>
    /// The music switches back first. The cooldown stops a held submit button from getting back in
    /// at once.
    /// </summary>
    public void HeroLeaveCar()
    {
        StartWalkMusic();
        EnterCar(false);
        StartCoroutine(EnterCarCooldown());
    }

    public void HeroEnterNearestCar()
    {
        // The hint object under GameManager tracks the nearest empty car; without it nothing can
        // be entered.
        Transform t = GameManager.instance.gameObject.transform.FindChild("EmptyCarHint");
        if (t == null)
            return;
        EmptyCarHint ech = t.GetComponent<EmptyCarHint>();
        CheckEnterCar(ech.NearestCar);
        if (IsInCar)
        {
            ech.ShowHint(false);
            // CheckCar reads GetButton rather than GetButtonDown, so without this cooldown a held
            // submit button would leave the car on the next frame.
            StartCoroutine(EnterCarCooldown());
        }
    }

    /// <summary>
    /// Reads the held submit state every frame, so _canEnterCar is what keeps one press from
    /// toggling the car state over and over.
    /// </summary>
    public virtual void CheckCar()
    {
        if (Input.GetButton(JoystickManager.submitButtonName))
        {
            if (!_canEnterCar)
                return;
            if (_isInCar)
                HeroLeaveCar();
            else
                HeroEnterNearestCar();
        }
    }

    /// <summary>
    /// Leaves the car without changing the music. The only cooldown is the one EnterCar starts
    /// after a successful exit.
    /// </summary>
    public void PressSpace()
    {
        if (_isInCar)
            EnterCar(false);
    }

    #endregion

    #region HeroMove

    /// <summary>
    /// W overrides S, and A overrides D. The combined direction is normalised, so diagonal speed
    /// equals straight speed, and velocity is written only while a key is held. Facing is the
    /// screen angle from hero to cursor plus 90°; for example, a cursor straight above gives atan2
    /// = 90 and a rotation of 180.
    /// </summary>
    void HeroMotor(float speed)
    {
        Vector3 velocity = new Vector3();
        if (Input.GetKey(KeyCode.W))
            velocity += new Vector3() { y = 1 };
        else if (Input.GetKey(KeyCode.S))
            velocity += new Vector3() { y = -1 };

        if (Input.GetKey(KeyCode.A))
            velocity += new Vector3() { x = -1 };
        else if (Input.GetKey(KeyCode.D))
            velocity += new Vector3() { x = 1 };

        if (velocity.magnitude > 0.001)
        {
            velocity = Vector3.Normalize(velocity);
            velocity *= speed;
            GetComponent<Rigidbody2D>().velocity = velocity;
        }

        Vector3 toCursor = Input.mousePosition;
        Vector3 heroScreenPos = _cameraMain.WorldToScreenPoint(transform.position);
        toCursor.x = toCursor.x - heroScreenPos.x;
        toCursor.y = toCursor.y - heroScreenPos.y;
        angle = Mathf.Atan2(toCursor.y, toCursor.x) * Mathf.Rad2Deg + 90f;

        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
    }

    /// <summary>
    /// rotateCursor is turned toward the stick rather than set to it. Each frame adds the stick
    /// direction times deltaTime and joyHeroRotateSpeed, then renormalises, so higher speeds turn
    /// faster. Below the dead zone the last direction is kept. While rotateCursor is still zero,
    /// the heading is atan2(0,0) + 90 = 90.
    /// </summary>
    float JoystickRotate()
    {
        Vector2 rstick = new Vector2(Input.GetAxis(JoystickManager.rhAxesName),
            Input.GetAxis(JoystickManager.rvAxesName));
        // The stick's own magnitude, clamped to 0–1, is checked against the dead zone before the
        // direction is normalised.
        float stickMagnitude = Mathf.Clamp01(rstick.magnitude);
        rstick.Normalize();

        if (stickMagnitude > GameSettings.Instance.GlobalParams.joyDeadZone)
        {
            rotateCursor += rstick * Time.deltaTime * GameSettings.Instance.GlobalParams.joyHeroRotateSpeed;
            rotateCursor = rotateCursor.normalized;
        }
        angle = Mathf.Atan2(rotateCursor.y, rotateCursor.x) * Mathf.Rad2Deg + 90f;
        return angle;
    }

    /// <summary>
    /// Uses the same cursor-angle formula as HeroMotor, measured from the cached transform; the
    /// result is stored in angle and returned.
    /// </summary>
    float MouseRotate()
    {
        Vector3 toCursor = Input.mousePosition;
        Vector3 heroScreenPos = _cameraMain.WorldToScreenPoint(_tr.position);
        toCursor.x = toCursor.x - heroScreenPos.x;
        toCursor.y = toCursor.y - heroScreenPos.y;
        angle = Mathf.Atan2(toCursor.y, toCursor.x) * Mathf.Rad2Deg + 90f;
        return angle;
    }

    /// <summary>
    /// rotateCursor is a unit direction, so the sphere is drawn within one unit of the world
    /// origin, not at the hero.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (JoystickManager.Actived)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(rotateCursor, 0.3f);
        }
    }

    /// <summary>
    /// The raw axes decide whether there is input, so the body stops dead as soon as the keys are
    /// released, even while the smoothed axes are still easing out. Otherwise the animator gets the
    /// smoothed magnitude, up to about 1.41 on a diagonal, while the velocity is normalised to
    /// exactly speed.
    /// </summary>
    void HeroMotorV2(float speed)
    {
        Vector3 velocity = new Vector3();
        float vertical = Input.GetAxis("Vertical");
        velocity += new Vector3() { y = vertical };
        float horizontal = Input.GetAxis("Horizontal");
        velocity += new Vector3() { x = horizontal };
        if ((Input.GetAxisRaw("Horizontal") == 0) && (Input.GetAxisRaw("Vertical") == 0))
        {
            SetAnimatorSpeed(0);
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
        else
        {
            SetAnimatorSpeed(velocity.magnitude);
            if (velocity.magnitude > 0.001)
            {
                velocity = Vector3.Normalize(velocity);
                velocity *= speed;
                GetComponent<Rigidbody2D>().velocity = velocity;
            }
        }

        // The heading comes from the right stick when a joystick is active and from the mouse
        // otherwise; both write the shared angle field.
        if (JoystickManager.Actived)
            angle = JoystickRotate();
        else
            angle = MouseRotate();

        _tr.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
    }

    #endregion

    /// <summary>
    /// Called from FixedUpdate. On foot, speed is BonusManager's value for the SPEED attribute,
    /// scaled by slowTagValue in slow zones. In a car, the motor drives with CarSpeed and
    /// CarRotateSpeed, and slow zones act through drag instead.
    /// </summary>
    public void UpdateMotor()
    {
        if (!GameManager.instance.Inited)
            return;
        HeroHealth h = GameManager.instance.GetHeroHealth();
        if (h != null)
            if (h.IsDead) return;
        float speed = _isInCar ? CarSpeed : BonusManager.Instance().GetHeroRealSpeed(GameManager.instance.GetHeroAttribute(ERPGAttributeType.SPEED).CurValue);
        if (_slowMove && !_isInCar)
            speed *= GameSettings.Instance.slowTagValue;
        if (!_isInCar)
        {
            HeroMotorV2(speed);
        }
        else
        {
            // The motor returns the car's heading. It becomes the fallback aim and, when the hero
            // is visible in the car, the hero sprite's rotation.
            angle = carMotor.RunMotor(CarSpeed,CarRotateSpeed);
            if (HeroInCarIsVisible())
                HeroSprite.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
        
        }
    }

    void FixedUpdate()
    {
        if (GameManager.instance.Paused)
            return;
        UpdateMotor();
    }

    /// <summary>
    /// Reads canvas, which Start sets only once GameManager is ready, so this must not run before
    /// then.
    /// </summary>
    void initWeapon(WeaponManager.WeaponType weaponType)
    {
        if (GameSettings.Instance.isSpeedDependOfWeapon)
            WalkSpeed = WeaponManager.getWalkSpeed(weaponType);
        ((HUD)canvas.GetComponent(typeof(HUD))).updateWeaponImage();
    }

    public WeaponManager.WeaponType WeaponType
    {
        get { return weaponType; }
        set { weaponType = value; }
    }

    private Vector2 CalcExitCarPos(float angle, Vector3 carPos, float dist)
    {
        // A negative angle picks a random whole degree from 0 to 359, since the integer overload
        // of Random.Range excludes its maximum.
        float a = UnityEngine.Random.Range(0, 360);
        if (angle >= 0)
            a = angle;
        // The angle is measured from +Y and turns towards +X. With dist = 2, a = 0 gives (0, 2)
        // relative to the car and a = 90 gives (2, 0).
        float dY = dist*Mathf.Cos(a*Mathf.Deg2Rad);
        float dX = dist*Mathf.Sin(a*Mathf.Deg2Rad);
        float pX = carPos.x + dX;
        float pY = carPos.y + dY;
        Vector2 t = new Vector2(pX, pY);
        t = Pathfinder2D.Instance.NormalizeXY(t);
        return t;
    }

    /// <summary>
    /// Scans whole degrees 0 to 359 in order. It returns the first point that can be spawned on and
    /// whose closest pathfinding node is walkable, snapped to that node. Vector2.zero is the
    /// not-found signal.
    /// </summary>
    private Vector2 FindExitCarPosAtDist(int times, float dist)
    {
        for (int i = 0; i < 360; i++)
        {
            Vector2 v = CalcExitCarPos(i, transform.position, dist);
            bool canSpawn = PathAdapter.Instance.canSpawn(v);
            if (canSpawn == true)
            {
                Node node = Pathfinder2D.Instance.FindClosestNode(new Vector3(v.x, v.y));
                if (node != null)
                {
                    if (node.walkable)
                    {
                        v.x = node.xCoord;
                        v.y = node.yCoord;
                        return v;
                    }
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Tries ten rings, widening by delta each time. For example, minDist 1.5 and delta 0.2 gives
    /// 1.5, 1.7 and so on up to 3.3; the result is zero if no ring yields a spot.
    /// </summary>
    private Vector2 FindExitCarPos(float minDist, float delta)
    {
        float dist = minDist;
        for (int i = 0; i < 10; i++)
        {
            Vector2 found = FindExitCarPosAtDist(360, dist);
            if (found != Vector2.zero)
                return found;
            dist += delta;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// The clone of CarSprite gets the hero's scale and parent, a kinematic body, a box collider
    /// and the EmptyCar tag that CheckEnterCar looks for.
    /// </summary>
    private GameObject CreateEmptyCar(Vector3 pos, Quaternion rot)
    {
        GameObject emptyCar = Instantiate(CarSprite, pos, rot);
        emptyCar.transform.localScale = transform.localScale;
        emptyCar.transform.parent = transform.parent;
        emptyCar.SetActive(true);
        Rigidbody2D rb = emptyCar.AddComponent<Rigidbody2D>();
        rb.isKinematic = true;
        emptyCar.AddComponent<BoxCollider2D>();
        emptyCar.tag = "EmptyCar";
        return emptyCar;
    }

    /// <summary>
    /// The car's pose is read before the hero moves, so the empty car appears where the hero was
    /// driving. On failure the hero stays put and nothing is spawned.
    /// </summary>
    public bool ExitCar()
    {
        Vector3 carPos = transform.position;
        
        Quaternion carRot = transform.rotation;
        Vector2 exitPos = FindExitCarPos(GameSettings.Instance.exitCarDist, 0.2f);

        if (exitPos != Vector2.zero)
        {
            transform.position = new Vector3(exitPos.x, exitPos.y, transform.position.z);

            GameObject emptyCar = CreateEmptyCar(carPos, carRot);
            // lastCar and lastCarHP let CheckEnterCar restore this car's HP if the hero gets back
            // in.
            GameSettings.Instance.lastCar = emptyCar;
            GameSettings.Instance.lastCarHP = GameManager.instance.GetHeroAttribute(ERPGAttributeType.CAR_HP).CurValue;
            // Entry is blocked here; within this class only EnterCarCooldown or OnEnable sets it
            // back to true.
            _canEnterCar = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Physics values come from template children named CarRigidbody or HeroRigidbody under the
    /// session's current object. The first match is copied; with no match the body keeps its
    /// values. SetSlowMove relies on this to undo the drag it adds.
    /// </summary>
    private void ChangeRigidBody(bool car)
    {
        ChangeGlobalMapCamera(car);
        string id = car ? "CarRigidbody" : "HeroRigidbody";
        foreach (Transform t in GamerController.Session.CurrentGO.transform)
        {
            if (t.name.Equals(id))
            {
                GetComponent<Rigidbody2D>().mass = t.GetComponent<Rigidbody2D>().mass;
                GetComponent<Rigidbody2D>().drag = t.GetComponent<Rigidbody2D>().drag;
                GetComponent<Rigidbody2D>().angularDrag = t.GetComponent<Rigidbody2D>().angularDrag;
                return;
            }
        }
    }

    /// <summary>
    /// Ramming tuning: minDamageSpeed is compared with the absolute speed factor, and taranInterval
    /// is the pause between hits.
    /// </summary>
    public float minDamageSpeed = 0.8f;
    public float taranInterval = 1f;
    public float PressCarDamage;
    public virtual void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.CompareTag("Can"))
        {
            SoundManager.instance.PlaySelfSound(
                GameSettings.Instance.GlobalParams.carHitObjWithTagCan, 0, 0, coll.gameObject);
        }
        if (coll.gameObject.CompareTag("MovingObject"))
        {
            SoundManager.instance.PlaySelfSound(
                GameSettings.Instance.GlobalParams.heroHitMovingObjectSoundId, 0, 0, coll.gameObject);
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
    }

    public float Drag = 10;

    /// <summary>
    /// A second true is ignored, so overlapping slow zones add drag only once, while false always
    /// goes through. In a car, true adds slowTagCarDragValue to drag, and false reapplies the car
    /// template, which removes it. On foot only the flag changes, and UpdateMotor reads it.
    /// </summary>
    public virtual void SetSlowMove(bool val)
    {
        if (_slowMove == val)
            if (val == true) return;
        _slowMove = val;
        if (IsInCar)
        {
            if (val == true)
                GetComponent<Rigidbody2D>().drag += GameSettings.Instance.slowTagCarDragValue;
            else
                ChangeRigidBody(IsInCar);
        }
    }

    /// <summary>
    /// Objects with SupermanAI, AircraftAI or PatrolFlyer components are never rammed.
    /// </summary>
    public virtual bool CanPressObject(GameObject other)
    {
        if (other.GetComponent<SupermanAI>() != null)
            return false;

        if (other.GetComponent<AircraftAI>()!= null)
            return false;

        if (other.GetComponent<RenleTra.PatrolFlyer>() != null)
            return false;
        return true;
    }

    private bool _canPress = true;

    /// <summary>
    /// Runs from both trigger enter and stay, so a car held against an enemy keeps hitting it once
    /// per taranInterval. Damage needs the car, the Enemy tag and an absolute speed factor of at
    /// least minDamageSpeed. The Enemy component is looked for on the collider first, then on its
    /// parents.
    /// </summary>
    void MakePressDmg(Collider2D other)
    {
        if (!_canPress)
            return;
        if (!CanPressObject(other.gameObject))
            return;
        if (IsInCar && other.tag.Equals("Enemy") && Mathf.Abs(GetSpeedFactor()) >= minDamageSpeed)
        {
            Enemy ai = other.gameObject.GetComponent<Enemy>();
            if (ai == null)
                ai = other.gameObject.GetComponentInParent<Enemy>();
            if (ai == null)
                return;
            // The knockback scales with speed: a factor of 0.9 with carDeathImpulse 5 gives 4.5.
            ai.makeDamage(PressCarDamage, this.gameObject, this.transform.position, Mathf.Abs(GetSpeedFactor()) * carDeathImpulse, false);
            if (ai.IsDead &&
                ai.name.Contains("Riot"))
            {
                SOAStatsAchivesManager.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameTaranEnemy, 1);
            }
            StartCoroutine(MakePressCooldown());
        }
    }

    /// <summary>
    /// The cooldown is shared, so one hit blocks ramming every enemy until taranInterval seconds
    /// have passed.
    /// </summary>
    private IEnumerator MakePressCooldown()
    {
        _canPress = false;
        yield return new WaitForSeconds(taranInterval);
        _canPress = true;
    }

    /// <summary>
    /// The slow check comes before ramming. A SlowMove trigger is also passed to MakePressDmg,
    /// where its tag keeps it from taking damage.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("SlowMove"))
        {
            SetSlowMove(true);
        }
        MakePressDmg(other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals("SlowMove"))
        {
            SetSlowMove(false);
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        MakePressDmg(other);
    }

    /// <summary>
    /// With dual wield on, a weapon pickup goes to DualWieldController; otherwise the upgrade
    /// manager checks for an upgrade.
    /// </summary>
    public static void PickupWeapon()
    {
        if (GameSettings.Instance.GlobalParams.dualwield_feature)
        {
            DualWieldController.NewHeroWeapon();
            return;
        }
        GameManager.instance.heroWeaponUpgradeManager.CheckUpgradeWeapon_2(0.1f);
    }

    /// <summary>
    /// The value is drawn between minValue and maxValue and rounded; for example, 14.6 becomes 15.
    /// Mathf.Round sends .5 to the even neighbour.
    /// </summary>
    public void ApplyPickup(Pickup pickup)
    {
        float val = UnityEngine.Random.Range(pickup.minValue, pickup.maxValue);
        val = Mathf.Round(val);
        switch (pickup.attributeType)
        {
            case Pickup.AttributeType.CURRENCY_1:
                GameSettings.Instance.heroDollars += val;
                GameManager.instance.OnChangeCurrency(2.0f);
                GamerController.Session.RewardExp(pickup.bonus_exp);
                SOAStatsAchivesManager.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameCollectCash, (int)val);
                break;
            case Pickup.AttributeType.CURRENCY_2:
                GameSettings.Instance.heroRubles += val;
                GamerController.Session.RewardExp(pickup.bonus_exp);
                break;
            case Pickup.AttributeType.HEALTH:
                if (GameSettings.Instance.cheat_codes.supermedkit)
                    val *= 3;
                HeroHealth hh = GameManager.instance.GetHeroHealth();
                // Experience is granted only when the hero needed healing, which is checked before
                // the heal is applied.
                if (hh.IsNeedHeal())
                    GamerController.Session.RewardExp(pickup.bonus_exp);
                hh.Heal(val);
                // MedKit4 pickups heal but are not counted toward the medkit statistic.
                if (pickup.name != "MedKit4") {
                    SOAStatsAchivesManager.Instance.OnGameStateChange (SOAStatsAchivesManager.EGameState.k_EGamePickupMedkit, 1);
                }
                break;
            case Pickup.AttributeType.CAR_HEALTH:
                if (GameSettings.Instance.cheat_codes.supermedkit)
                    val *= 3;
                HeroCar hc = GetComponent<HeroCar>();
                hc.Remont(val);
                break;
            case Pickup.AttributeType.WEAPON:
                PickupWeapon();
                break;
        }
        // The UniqueDrop event fires for any pickup type with that tag, and every pickup is
        // returned through TrashMan whatever its type.
        if (pickup.CompareTag("UniqueDrop"))
        {
            GameEvents.PublishPickupWeapon();
        }
        TrashMan.despawn(pickup.gameObject);

    }

    /// <summary>
    /// Takes a snapshot of the same fields that CopyCameraData writes back.
    /// </summary>
    private void SaveCameraData()
    {
        saveHeroCamera.background = _cameraMain.backgroundColor;
        saveHeroCamera.size = _cameraMain.orthographicSize;
        APCamera ap = _apCamera;
        saveHeroCamera.m_marginX = ap.m_marginX;
        saveHeroCamera.m_marginY = ap.m_marginY;
        saveHeroCamera.m_offset = ap.m_offset;
        saveHeroCamera.m_faceLead = ap.m_faceLead;
        saveHeroCamera.m_faceLeadPower = ap.m_faceLeadPower;
        saveHeroCamera.bounds = ap.bounds;
        saveHeroCamera.m_speed = ap.m_speed;
        saveHeroCamera.m_clampEnabled = ap.m_clampEnabled;
    }

    private void CopyCameraData(CameraData cd)
    {
        _cameraMain.backgroundColor = cd.background;
        _cameraMain.orthographicSize = cd.size;
        APCamera ap = _apCamera;
        ap.m_marginX = cd.m_marginX;
        ap.m_marginY = cd.m_marginY;
        ap.m_offset = cd.m_offset;
        ap.m_faceLead = cd.m_faceLead;
        ap.m_faceLeadPower = cd.m_faceLeadPower;
        // A null bounds in the data keeps whatever bounds the camera already has.
        if (cd.bounds != null)
            ap.bounds = cd.bounds;
        ap.m_speed = cd.m_speed;
        ap.m_clampEnabled = cd.m_clampEnabled;
    }

    /// <summary>
    /// Does nothing when there is no car camera asset or the active scene's data lacks
    /// checkCarPivot. Otherwise the camera pivot switches first, then the car or saved hero
    /// settings are applied.
    /// </summary>
    protected virtual void ChangeGlobalMapCamera(bool car)
    {
        if (carCamera == null)
            return;
        ScenesData.SceneData sd = GameSettings.FindActiveSceneData();
        if (sd == null || sd.checkCarPivot == false)
            return;

        ChangeCameraPivot(car);
        if (car)
        {
            CopyCameraData(carCamera);
        }
        else
        {
            CopyCameraData(saveHeroCamera);
        }
    }

    private float _timeTire;

    //#Unused
    private void CheckMarkTire()
    {
        if (!IsInCar)
            return;

        _timeTire += Time.deltaTime;
        if (_timeTire > GameSettings.Instance.GlobalParams.HeroCarTireTimeSpace)
        {
            _timeTire = 0;
            if (CurrentSpeed < GameSettings.Instance.GlobalParams.minSpeedForTire)
                return;
            GameObject tire =
                TrashMan.SafeSpawn(GameSettings.Instance.GlobalParams.HeroCarTirePrefab, _tireSlot.position, _tireSlot.rotation, 0);
            tire.transform.parent = GameManager.instance.bulletCollection.transform;
        }
    }

    /// <summary>
    /// Started in OnEnable and ended by StopAllCoroutines in OnDisable. Every HeroCarTireTimeSpace
    /// seconds, while in a car at or above minSpeedForTire, it drops a mark at the tire slot,
    /// parents it under the bullet collection and makes its sprite fully opaque.
    /// </summary>
    private IEnumerator CheckMarkTires()
    {
        while (true)
        {
            float speed = Mathf.Abs(CurrentSpeed);
            if(IsInCar && speed >= GameSettings.Instance.GlobalParams.minSpeedForTire)
            {
                GameObject tire = TrashMan.SafeSpawn(GameSettings.Instance.GlobalParams.HeroCarTirePrefab, _tireSlot.position, _tireSlot.rotation, 0);
                tire.transform.parent = GameManager.instance.bulletCollection.transform;
                SpriteRenderer sr = (SpriteRenderer)tire.GetComponent<Renderer>();
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1);
            }
            yield return new WaitForSeconds(GameSettings.Instance.GlobalParams.HeroCarTireTimeSpace);
        }
    }

    /// <summary>
    /// Multiplied by the absolute speed factor in MakePressDmg to give the ramming knockback.
    /// </summary>
    public float carDeathImpulse = 5;
    public GameObject TirePrefab;
}
