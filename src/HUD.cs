/*
 * Drives an in-game UI canvas. Awake treats the component's own GameObject as the canvas, finds
 * the labels, sliders and panels by hierarchy path, and caches them; public methods then push
 * gameplay values into them. Button handlers forward clicks to assignable Action fields, so game
 * code subscribes to OnRevive, OnContinue and the others instead of wiring the UI directly.
 * Message popups are coroutines that reuse one msgPanel and msgText: they show it, wait, and hide
 * it. Awake must run before any setter, because hudPanel, the sliders and the panels are only
 * assigned there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using RenleTra;

public class HUD : MonoBehaviour
{
  /// <summary>
  /// Pairs two labels with two sliders so one Show call updates the whole row; Awake builds it from
  /// the HP text, the anarchy text and the two level bars.
  /// </summary>
  public class HudPanel
  {
    public Text leftText;
    public Text rightText;
    public Slider leftSlider;
    public Slider rightSlider;

    public HudPanel(Text lt, Text rt, Slider ls, Slider rs)
    {
      leftText = lt;
      rightText = rt;
      leftSlider = ls;
      rightSlider = rs;
    }

    public void Show(string s1, float value1, string s2, float value2)
    {
      leftText.text = s1;
      rightText.text = s2;
      leftSlider.value = value1;
      rightSlider.value = value2;
    }
  };
  public HudPanel hudPanel;

  GameObject canvas;

  public HUDMessager Messanger { get; private set; }

  /// <summary>
  /// Transform.Find with a plain name searches only immediate children, so the button must sit
  /// directly under panel. Returns its child "Badge", or null when either the button or the badge
  /// is absent.
  /// </summary>
  Transform FindBadge(string btn_name, Transform panel)
  {
    Transform buttonTransform = panel.Find(btn_name);
    if (buttonTransform == null)
    {
      return null;
    }

    Debug.Log(buttonTransform.name);

    return buttonTransform.Find("Badge");
  }

  /// <summary>
  /// Shared by the pause and die overloads. It toggles the panel, then the talents badge and the
  /// mods badge; a missing badge only logs a warning, so the panel is still shown.
  /// </summary>
  void ShowPauseOrDiePanel(Transform panel, bool show, bool showTBadge, bool showMBadge)
  {
    Debug.LogFormat("ShowPauseOrDiePanel T:{0} M:{1}", showTBadge, showMBadge);
    panel.gameObject.SetActive(show);
    Transform badge = FindBadge("TalentsButton", panel);
    if (badge != null)
    {
      badge.gameObject.SetActive(showTBadge);
    }
    else
    {
      Debug.LogWarning("Talents Badge not found");
    }
    badge = FindBadge("ModsButton", panel);
    if (badge != null)
    {
      badge.gameObject.SetActive(showMBadge);
    }
    else
    {
      Debug.LogWarning("Mods Badge not found");
    }
  }

  public void ShowPausePanel(bool show, bool showTBadge, bool showMBadge)
  {
    ShowPauseOrDiePanel(pausePanel, show, showTBadge, showMBadge);
  }

  public void ShowDiePanel(bool show, bool showTBadge, bool showMBadge)
  {
    ShowPauseOrDiePanel(diePanel, show, showTBadge, showMBadge);
  }

  /// <summary>
  /// The null check skips unassigned handlers, so a click with no subscriber does nothing.
  /// </summary>
  public void TalentsButton()
  {
    if (OnTalents != null) OnTalents();
  }

  public void ModsButton()
  {
    if (OnMods != null) OnMods();
  }

  public void ShowPausePanel(bool show)
  {
    pausePanel.gameObject.SetActive(show);
  }

  /// <summary>
  /// These are public fields, so assigning with = replaces any earlier handler while += adds one;
  /// each is invoked by the matching button method.
  /// </summary>
  public System.Action OnRevive;
  public System.Action OnContinue;
  public System.Action OnExit;
  public System.Action OnRestart;
  public System.Action OnTalents;
  public System.Action OnMods;

  public void ReviveButton()
  {
    if (OnRevive != null) OnRevive();
  }

  public void ContinueButton()
  {
    if (OnContinue != null) OnContinue();
  }

  public void ExitButton()
  {
    if (OnExit != null) OnExit();
  }

  public void RestartButton()
  {
    if (OnRestart != null) OnRestart();
  }

  /// <summary>
  /// Must be called after Awake, since canvas is set there. Passing true to GetComponentsInChildren
  /// includes inactive Text objects, and their array order is what ShowDebugText's index refers to.
  /// When active is false, debugTexts keeps its previous value.
  /// </summary>
  public void InitDebugPanel(bool active)
  {
    debugPanel = canvas.transform.Find("DebugPanel");
    if (debugPanel != null)
    {
      debugPanel.gameObject.SetActive(active);
      if (active)
      {
        debugTexts = debugPanel.GetComponentsInChildren<Text>(true);
        ClearDebugTexts();
      }
    }
  }
  public void ClearDebugTexts()
  {
    if (debugTexts != null)
    for (int i = 0; i < debugTexts.Length; ++i)
    {
        debugTexts[i].text = string.Empty;
    }
  }

  /// <summary>
  /// Indices at or past the number of found texts are ignored, as are all calls made before
  /// InitDebugPanel(true) has filled debugTexts.
  /// </summary>
  public void ShowDebugText(string txt, int index, Color txtColor)
  {
    if (debugTexts != null && index < debugTexts.Length)
    {
      Text t = debugTexts[index];
      t.color = txtColor;
      t.text = txt;
    }
  }

  public void ShowDebugText(string txt)
  {
    ShowDebugText(txt, 0, Color.white);
  }

  /// <summary>
  /// Logs an error when the child is missing but still returns null to the caller.
  /// </summary>
  public Transform FindPanel(string pname)
  {
    Transform tr = canvas.transform.Find(pname);
    if (tr == null)
    {
      Debug.LogError(pname + "is not founded");
    }
    return tr;
  }

  Image weaponImage;
  public Sprite mp4Sprite;
  public Sprite ak47Sprite;
  public Sprite m4Sprite;

  Text bulletCount;
  public Text dollarCount;
  Text rublCount;
  Slider healthBarSlider;
  Text gameTime;
  Text liveLevel;
  Text hpText;

  Text[] debugTexts;
  Transform debugPanel;

  Transform msgPanel;
  Text msgText;
  Transform pausePanel;
  Transform diePanel;

  public Transform exchangePanel;
  public Slider exchangeSlider;

  /// <summary>
  /// Order matters: the cached fields must be found before HideMusor hides some of them, and
  /// hudPanel is built last from the texts and bars found above. Paths are relative to this
  /// GameObject, such as "HUDpanel/GunImage".
  /// </summary>
  void Awake()
  {
    Messanger = gameObject.AddComponent<HUDMessager>();

    canvas = this.gameObject; 

    weaponImage = canvas.transform.Find("HUDpanel/GunImage").GetComponent<Image>();

    bulletCount = canvas.transform.Find("HUDpanel/bulletCountText").GetComponent<Text>();
    dollarCount = canvas.transform.Find("HUDpanel/dollarCountText").GetComponent<Text>();
    rublCount = canvas.transform.Find("HUDpanel/rublCountText").GetComponent<Text>();
    healthBarSlider = canvas.transform.Find("HealthBar").GetComponent<Slider>();
    gameTime = canvas.transform.Find("HUDpanel/gameTime").GetComponent<Text>();
    liveLevel = canvas.transform.Find("HUDpanel/liveLevel").GetComponent<Text>();
    hpText = canvas.transform.Find("HUDpanel/HPText").GetComponent<Text>();

    msgPanel = FindPanel("MsgPanel");
    msgText = msgPanel.FindChild("Text").GetComponent<Text>();
    if (msgText == null)
    {
      Debug.LogError("MsgText is not founded");
    }
    pausePanel = FindPanel("PausePanel");
    diePanel = FindPanel("DiePanel");
    // The die and exchange panels start hidden; the pause panel keeps whatever active state it has
    // in the scene.
    diePanel.gameObject.SetActive(false);
    exchangePanel = FindPanel("ExchangePanel");
    exchangeSlider = exchangePanel.FindChild("ExchangeBar").GetComponent<Slider>();
    exchangePanel.gameObject.SetActive(false);
    HideMusor();

    Slider heroLevelBar = canvas.transform.Find("HUDpanel/HeroLevelBar").GetComponent<Slider>();
    Slider anarchyLevelBar = canvas.transform.Find("HUDpanel/AnarchyLevelBar").GetComponent<Slider>();
    Text rt = canvas.transform.Find("HUDpanel/RText").GetComponent<Text>();
    // The anarchy bar and its text both follow the same GameSettings flag.
    anarchyLevelBar.gameObject.SetActive( GameSettings.Instance.GlobalParams.anarchyLevelInfoEnable );
    rt.gameObject.SetActive(GameSettings.Instance.GlobalParams.anarchyLevelInfoEnable);
    hudPanel = new HudPanel(hpText, rt, heroLevelBar, anarchyLevelBar);
  }

  /// <summary>
  /// Expects the slider to have children "Frame", "Background" and "Background/Fill Area/Fill",
  /// each with an Image. The frame, fill and background each get their own colour.
  /// </summary>
  void InitBarColors(Slider bar, Color barColor, Color frameColor, Color backColor)
  {
    Transform tr = bar.transform.FindChild("Frame");
    if (tr == null)
    {
      Debug.LogError("Frame cant find in " + bar.name);
    }
    Image im = tr.GetComponent<Image>();
    im.color = frameColor;

    tr = bar.transform.Find("Background/Fill Area/Fill");
    Image im2 = tr.GetComponent<Image>();
    im2.color = barColor;

    tr = bar.transform.FindChild("Background");
    Image im3 = tr.GetComponent<Image>();
    im3.color = backColor;
  }

  /// <summary>
  /// Requires Awake to have built hudPanel. Colours the hero level, anarchy, hero HP and
  /// "MiniBossHealthBar" sliders, all sharing frameColor.
  /// </summary>
  public void InitBarsColors(Color frameColor,
    Color heroLevelColor, Color heroLevelBackColor,
    Color anarchyLevelColor, Color anarchyLevelBackColor,
    Color heroHpBarColor, Color heroHpBarBackColor,
    Color miniBossHeroHpBarColor, Color miniBossHeroHpBarBackColor)
  { 
    InitBarColors(hudPanel.leftSlider, heroLevelColor, frameColor, heroLevelBackColor);
    InitBarColors(hudPanel.rightSlider, anarchyLevelColor, frameColor, anarchyLevelBackColor);
    InitBarColors(healthBarSlider, heroHpBarColor, frameColor, heroHpBarBackColor);

    Transform miniBossBarPanel = FindPanel("MiniBossHealthBar");
    Slider miniBossBar = miniBossBarPanel.GetComponent<Slider>();
    InitBarColors(miniBossBar, miniBossHeroHpBarColor, frameColor, miniBossHeroHpBarBackColor);
  }

  IEnumerator Start()
  {
    yield return new WaitForSeconds(0.1f);
  }

  /// <summary>
  /// Lets only one coloured popup run at a time; it is cleared when that popup finishes.
  /// </summary>
  bool _colorMsgActive = false;
  /// <summary>
  /// Temporarily resizes msgPanel to 350 wide, recolours its Image to backColor, and shows msg for
  /// delay seconds. It then hides the panel and restores the saved width and colour. An h of 0
  /// keeps the panel's current height. A call made while another is running exits at once.
  /// </summary>
  public IEnumerator PopupColorMsg(string msg, float delay, Color backColor, float h = 0f)
  {
    if (_colorMsgActive)
    {
      yield break;
    }
    _colorMsgActive = true;
    if (msgPanel == null)
    {
      yield break;
    }
    RectTransform rt = (RectTransform)msgPanel.transform;
    float saveWidth = rt.rect.width;
    if (h == 0f)
    {
      h = rt.rect.height;
    }
    rt.sizeDelta = new Vector2(350, h);

    Image im = msgPanel.GetComponent<Image>();
    Color saveColor = im.color;
    im.color = backColor;

    msgPanel.gameObject.SetActive(true);
    if (msgText != null)
    {
      msgText.text = msg;
    }
    
    yield return new WaitForSeconds(delay);
    
    if (msgPanel != null)
    {
      msgPanel.gameObject.SetActive(false);
      im.color = saveColor;
      rt.sizeDelta = new Vector2(saveWidth, rt.rect.height);
    }
    
    _colorMsgActive = false;
  }

  public void SetMsgText(string msg)
  {
    if (msgPanel == null)
    {
      return;
    }
    if (msgText != null)
    {
      msgText.text = msg;
    }
  }
  public void SetMsgPos(Vector3 pos)
  {
    if (msgPanel == null)
    {
      return;
    }
    msgPanel.transform.position = pos;
  }
  public void ShowMsg(bool show)
  {
    CommonFuncs.ShowObject(msgPanel.gameObject, show);
  }

  /// <summary>
  /// These popups share msgPanel and msgText with PopupColorMsg and do not check _colorMsgActive.
  /// </summary>
  public IEnumerator PopupMsg(string msg, float delay)
  {
    SetMsgText(msg);
    msgPanel.gameObject.SetActive(true);
  
    yield return new WaitForSeconds(delay);

    msgPanel.gameObject.SetActive(false);
  }
  /// <summary>
  /// The world position is converted with Camera.main.WorldToScreenPoint and used as the panel's
  /// position.
  /// </summary>
  public IEnumerator PopupMsg(Vector3 pos, string msg, float delay)
  {
    SetMsgText(msg);
    msgPanel.gameObject.transform.position = Camera.main.WorldToScreenPoint(pos);
    msgPanel.gameObject.SetActive(true);

    yield return new WaitForSeconds(delay);

    msgPanel.gameObject.SetActive(false);
  }
  /// <summary>
  /// Re-projects tr.position plus height units up on every frame, so the message follows a moving
  /// object. If tr is destroyed, the panel stays at its last position until delay elapses.
  /// StopCoroutine with a string stops coroutines that were started by that name.
  /// </summary>
  public IEnumerator PopupMsg(Transform tr, string msg, float delay, float height)
  {
    StopCoroutine("PopupMsg");
    SetMsgText(msg);
    SetMsgPos(Camera.main.WorldToScreenPoint(tr.position + Vector3.up * height));
    
    msgPanel.gameObject.SetActive(true);
    
    float timer = 0f;
    // timer accumulates Time.deltaTime, and yield return 0 resumes on the next frame; with a delay
    // of 1 at 60 fps the loop runs about 60 times.
    while (timer < delay)
    {
      timer += Time.deltaTime;
      if (tr != null)
      {
        SetMsgPos(Camera.main.WorldToScreenPoint(tr.position + Vector3.up * height));
      }
      yield return 0;
    }

    msgPanel.gameObject.SetActive(false);
  }

  public void ShowHBBar(bool show)
  {
    CommonFuncs.ShowObject(healthBarSlider.gameObject, show);
  }

  /// <summary>
  /// SetActive is called only when the state actually changes.
  /// </summary>
  public void ShowExchangePanel(bool show)
  {
    if (exchangePanel.gameObject.activeSelf != show)
    {
      exchangePanel.gameObject.SetActive(show);
    }
  }

  /// <summary>
  /// The max is reassigned only when it differs from the rounded new max. For example, with a
  /// current max of 100 and maxValue 100.3, RoundToInt gives 100, so the max stays 100. The panel
  /// is placed at the screen point 2 units above heroPos.
  /// </summary>
  public void SetEchangeBarValues(Vector3 heroPos, float value, float maxValue)
  {
    if (exchangeSlider.maxValue != Mathf.RoundToInt(maxValue))
    {
      exchangeSlider.maxValue = maxValue;
    }
    
    exchangeSlider.value = value;
    exchangePanel.gameObject.transform.position = Camera.main.WorldToScreenPoint(heroPos + new Vector3(0f, 2f, 0f));
  }

  public void SetHPBarValues(Vector3 heroPos, float heroHealth, float heroMaxHealth)
  {
    CommonFuncs.SetActorHPBarValues(healthBarSlider, heroPos, heroHealth, heroMaxHealth, 1f);
  }

  /// <summary>
  /// The maxima are set before Show because Slider clamps value to its range. With an old max of
  /// 100 and a new max of 200, a value of 150 would otherwise be clamped to 100.
  /// </summary>
  public void SetHUDPanelValues(string s1, string s2, int heroExpToLevel,
    int maxLevelValue, int anarchyLevelValue, int maxAnarchyLevel)
  {
    hudPanel.leftSlider.maxValue = maxLevelValue;
    hudPanel.rightSlider.maxValue = maxAnarchyLevel;
    hudPanel.Show(s1, heroExpToLevel, s2, anarchyLevelValue);
  }

  /// <summary>
  /// s1 pads the level to width 2 and health and max health to width 3. For example, level 5,
  /// health 80 and max 100 give the level label, " 5", two spaces, the health label and " 80/100".
  /// In s2, kills are padded to width 6 and the anarchy level to width 3.
  /// </summary>
  public void SetHudValues(float heroHealth, float heroMaxHealth,
    int heroLevel, int heroExpToLevel, int maxLevelValue,
    int kills, int anarchyLevel, int anarchyLevelValue, int maxAnarchyLevel)
  {
    string s1 = string.Format("{3} {0,2}  {4} {1,3}/{2,3}", 
      heroLevel, (heroHealth), heroMaxHealth, "Уровень:", "Жизнь:");
    string s2 = string.Format("Жертвы кризиса: {0,6}  Уровень анархии: {1,3}", kills, anarchyLevel);
    SetHUDPanelValues(s1, s2, heroExpToLevel, maxLevelValue, anarchyLevelValue, maxAnarchyLevel);

	}
  void HideMusor()
  {
    rublCount.gameObject.SetActive(false);
    gameTime.gameObject.SetActive(false);
    liveLevel.gameObject.SetActive(false);
    bulletCount.gameObject.SetActive(false);
    weaponImage.gameObject.SetActive(false);
  }
  /// <summary>
  /// rublCount uses the float's default formatting, while hpText rounds with "0", so a health of
  /// 79.6 shows as "80".
  /// </summary>
  public void SetValues(int ibulletCount, float fdollarCount, float rubCount, float heroHealth, float heroMaxHealth, float fgameTime, int iliveLevel)
  {
    rublCount.text = string.Empty + rubCount;

    hpText.text = string.Empty + heroHealth.ToString("0") + "/" + heroMaxHealth.ToString("0"); ;

    // Convert.ToInt32 rounds to the nearest integer (halves go to even), and only the Minutes and
    // Seconds components are shown. For example, 125.6 s becomes 126 s and shows "02:06", while
    // 3725 s (1 h 2 min 5 s) shows "02:05".
    TimeSpan t = TimeSpan.FromSeconds(Convert.ToInt32(fgameTime));
    string answer = string.Format("{0:D2}:{1:D2}",
                    t.Minutes,
                    t.Seconds);

    gameTime.text = "Time: " + answer;
    liveLevel.text = string.Format("Difficulty: {0}", iliveLevel);
  }

  /// <summary>
  /// overrideSprite is drawn in place of the Image's sprite without changing sprite itself.
  /// </summary>
  public void SetWeaponImage(Sprite img)
  {
    weaponImage.overrideSprite = img;
  }

  public void updateWeaponImage()
  {
    if (GameSettings.Instance.useNewWeaponHUD)
    {
      return;
    }
  }
}
