/*
 * Talents and weapon mods are tested against a settings asset that each test builds with small,
 * known tables. Game fills the settings, session, localization and managers before anything is
 * learned or bought. The tests learn talents or buy mods, directly or through panel buttons, then
 * check hero attributes, manager values and panel texts. They also check that a save, reset and
 * load cycle through PlayerPrefs restores the state.
 */
using System.Linq;
using RenleTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalentsTests : EngineTest
{
    /// <summary>
    /// Filled by Game; the mod tests read the mod levels back from it.
    /// </summary>
    GlobalParams gp;

    static void Set(object o, string field, object value) => GameScene.Set(o, field, value);
    static T Asset<T>(System.Action<T> setup = null) where T : ScriptableObject => GameScene.Asset(setup);

    /// <summary>
    /// stepValue 0 keeps the value the same at every level, so HP is 100 and speed is 4 whatever
    /// the hero's level.
    /// </summary>
    static RPGAttributeTable Table(float start) => Asset<RPGAttributeTable>(t => { Set(t, "startValue", start); Set(t, "stepValue", 0f); });

    // Each level: baseModValue, modValue2.
    static T NewTalent<T>(params float[] values) where T : BaseTalent => Asset<T>(t => t.levels = Enumerable.Range(0, values.Length / 2)
        .Select(i => new BaseTalent.TalentLevel { talentName_id = "talent_hp", description_id = "talent_hp_desc", baseModValue = values[2 * i], modValue2 = values[2 * i + 1] }).ToArray());

    /// <summary>
    /// baseCost 100 and costStep 50 make the first level cost 100 and the second 150, so two levels
    /// cost 250.
    /// </summary>
    static WeaponMods.WeaponMod Mod(WeaponMods.ModType type, float perLevel, float v1 = 0, float v2 = 0) =>
        new WeaponMods.WeaponMod { modType = type, modName_id = "mod_damage", baseCost = 100, costStep = 50, levelValue = perLevel, modValue1 = v1, modValue2 = v2 };

    // The six talents; a point at each of the given hero levels.
    static TalentsData2 Talents(params int[] pointLevels) => Asset<TalentsData2>(d =>
    {
        // One talent point is granted at each listed hero level.
        d.pointLevels = pointLevels;
        // In order: HP +20 then +50, speed +25%, rage levels 1 and 2, bloodlust 5 at chance 100,
        // karate 7 with impulse 3, and regen 2 every 0.45 s. The panel's six buttons follow this
        // order.
        d.talents = new BaseTalent[] { NewTalent<AddHPTalent>(20, 0, 50, 0), NewTalent<AddSpeedTalent>(25, 0), NewTalent<AddRageLevelTalent>(1, 0, 2, 0),
            NewTalent<BloodlustTalent>(5, 100), NewTalent<KarateTalent>(7, 3),
            Asset<RegenHPTalent>(r => { r.levels = NewTalent<RegenHPTalent>(2, 0).levels; r.regenInterval = 0.45f; }) };
    });

    // The game's settings asset with the talent and mod tables, the hero at the shown level
    // (session level + 1), talents and mods reset, localization loaded.
    void Game(int shownLevel, params int[] pointLevels)
    {
        gp = Asset<GlobalParams>(g =>
        {
            g.hpTable = Table(100); g.speedTable = Table(4); g.carHpTable = Table(50);
            // Experience thresholds per level: 100 experience reaches the second level.
            g.easyXpTable = Asset<LevelUpTable>(t => Set(t, "table", new[] { 0, 100, 200, 300, 400 }));
            g.talentsData2 = Talents(pointLevels);
            g.weaponModsData = Asset<WeaponMods>(m => m.mods = new[] { Mod(WeaponMods.ModType.DAMAGE, 10), Mod(WeaponMods.ModType.FIRE_RATE, -5),
                Mod(WeaponMods.ModType.CRIT, 4, 2, 3), Mod(WeaponMods.ModType.RANGE, 20), Mod(WeaponMods.ModType.BULLET_SPEED, 50) });
            // Every mod stops after two levels.
            g.maxModLevel = 2;
        });
        Singleton<GameSettings>.Instance.GlobalParams = gp;
        Singleton<GameSettings>.Instance.heroDollars = 0;
        // Loads the text tables the panels use for their labels.
        Singleton<LocalizManager>.Instance.LoadData();
        GamerController.Session = new GamerSession();
        // The session level is one below the level shown to the player.
        GamerController.Session.SetLevelAndExp(shownLevel - 1);
        TalentsManager2.Instance().ResetData();
        WeaponModsManager.Instance().ResetData(false);
    }

    static T Talent<T>() where T : BaseTalent => (T)TalentsManager2.Instance().FindTalent<T>();
    static RPGAttribute Attr(ERPGAttributeType type) => GamerController.Session.AttributeByType(type);

    // Bought, saved to the prefs file, forgotten, then read back as a new run would.
    static void SaveAndReload(System.Action save, System.Action reset, System.Action load)
    {
        save();
        PlayerPrefs.Save();
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        reset();
        load();
    }

    static void ReloadTalents() => SaveAndReload(TalentsManager2.Instance().SaveTalents, TalentsManager2.Instance().ResetData, TalentsManager2.Instance().LoadTalents);

    // The talents and weapon-mods screens as their prefabs hold them: one button per talent or mod, in the data's order.
    static Button UIButton(Component panel, string name)
    {
        // Each button gets a Text child, so its label can be read with GetComponentInChildren.
        var go = Child(panel.gameObject, name, typeof(Image), typeof(Button));
        Child(go, "Text", typeof(Text));
        return go.GetComponent<Button>();
    }

    static Text UIText(Component panel, string name) => Child(panel.gameObject, name, typeof(Text)).GetComponent<Text>();

    static TalentsPanelUI2 TalentsPanel()
    {
        var p = Make("TalentsPanel", default, typeof(Image)).AddComponent<TalentsPanelUI2>();
        p.talentButtons = Enumerable.Range(0, 6).Select(i => UIButton(p, "Talent" + i)).ToArray();
        (p.pointsText, p.nextPointsText, p.confirmButton, p.resetButton) = (UIText(p, "Points"), UIText(p, "NextPoints"), UIButton(p, "Confirm"), UIButton(p, "Reset"));
        return p;
    }

    static WeaponModsPanelUI ModsPanel()
    {
        var p = Make("WeaponModsPanel", default, typeof(Image)).AddComponent<WeaponModsPanelUI>();
        p.modButtons = Enumerable.Range(0, 5).Select(i => UIButton(p, "Mod" + i)).ToArray();
        (p.moneyText, p.confirmButton, p.resetButton) = (UIText(p, "Money"), UIButton(p, "Confirm"), UIButton(p, "Reset"));
        return p;
    }

    [Fact]
    public void HP_talent_learned_on_the_panel_spends_a_point_raises_max_hp_and_survives_a_save_and_load()
    {
        // Shown level 2 with points at levels 1 and 5 gives 1 point now and names level 5 as the
        // next.
        Game(2, 1, 5);
        var panel = TalentsPanel();
        bool confirmed = false;
        panel.Init(1f, false);
        panel.onPressConfirm = () => confirmed = true;
        Assert.Equal("Talent points: 1", panel.pointsText.text);
        Assert.Equal("Next talent point at level 5", panel.nextPointsText.text);

        panel.talentButtons[0].onClick.Invoke();
        Assert.Equal(0, TalentsManager2.Instance().GetFreePoints());
        Assert.Equal(0, TalentsManager2.Instance().AddHPTalentLevel);
        // 100 + 20 = 120 for both base and current HP, since no damage was taken.
        Assert.Equal(120f, Attr(ERPGAttributeType.HP).BaseValue);
        Assert.Equal(120f, Attr(ERPGAttributeType.HP).CurValue);
        Assert.Equal("Health 1/2", panel.talentButtons[0].GetComponentInChildren<Text>().text);
        // With no points left, the other talent buttons are not interactable.
        Assert.False(panel.talentButtons[1].interactable);
        panel.confirmButton.onClick.Invoke();
        Assert.True(confirmed);

        // The saved level is 0, the first level, so after loading HP is 120 again.
        ReloadTalents();
        Assert.Equal(0, TalentsManager2.Instance().AddHPTalentLevel);
        Assert.Equal(120f, Attr(ERPGAttributeType.HP).BaseValue);

        // Reset refunds the point and removes the bonus, back to 100.
        panel.resetButton.onClick.Invoke();
        Assert.Equal(100f, Attr(ERPGAttributeType.HP).BaseValue);
        Assert.Equal("Talent points: 1", panel.pointsText.text);
        NoErrors();
    }

    [Fact]
    public void Talent_levels_give_their_values_until_the_last_level_is_bought()
    {
        // Shown level 5 with points at levels 1, 2 and 3 gives 3 points.
        Game(5, 1, 2, 3);
        var hp = Talent<AddHPTalent>();
        Assert.True(hp.CanBuyLevel());
        Assert.Equal(0f, hp.GetCurModValue());
        Assert.Null(hp.GetCurTalentLevel());
        Assert.Same(hp.levels[0], hp.GetNextTalentLevel());

        Assert.True(TalentsManager2.Instance().LearnTalent(hp));
        Assert.True(TalentsManager2.Instance().LearnTalent(hp));
        // Each level's value replaces the previous one: level 2 gives 50, not 20 + 50.
        Assert.Equal(50f, hp.GetCurModValue());
        Assert.Null(hp.GetNextTalentLevel());
        Assert.False(hp.CanBuyLevel());
        Assert.False(TalentsManager2.Instance().LearnTalent(hp));
        Assert.Equal(1, TalentsManager2.Instance().GetFreePoints());
        // GetInfo shows the level index, which counts from 0.
        Assert.Equal("AddHPTalent level:1", hp.GetInfo());

        hp.ResetTalent();
        Assert.Equal(-1, hp.GetCurLevel());
        Assert.Equal(100f, Attr(ERPGAttributeType.HP).BaseValue);
    }

    [Fact]
    public void HP_talent_entering_the_bank_raises_max_hp_without_healing()
    {
        Game(1, 1);
        Attr(ERPGAttributeType.HP).ApplyDamage(40);
        GameSettings.gameStatus = GameStatus.ENTER_TO_BANK;
        TalentsManager2.Instance().LearnTalent(Talent<AddHPTalent>());
        GameSettings.gameStatus = GameStatus.BEFORE;
        Assert.Equal(120f, Attr(ERPGAttributeType.HP).BaseValue);
        // During ENTER_TO_BANK max HP rises to 120, but current HP stays at 60 (100 - 40), unlike
        // a normal learn.
        Assert.Equal(60f, Attr(ERPGAttributeType.HP).CurValue);
    }

    [Fact]
    public void Rage_level_talent_picks_the_rage_level_and_reset_removes_it()
    {
        Game(3, 1, 2);
        var rage = Talent<AddRageLevelTalent>();
        TalentsManager2.Instance().LearnTalent(rage);
        TalentsManager2.Instance().LearnTalent(rage);
        // Two learned levels select rage level index 1. ApplyTalent(true) removes it, and
        // ResetData after a reapply leaves -1.
        Assert.Equal(1, RageManager.Instance.RageLevelIndex);
        rage.ApplyTalent(true);
        Assert.Equal(-1, RageManager.Instance.RageLevelIndex);
        rage.ApplyTalent();
        TalentsManager2.Instance().ResetData();
        Assert.Equal(-1, RageManager.Instance.RageLevelIndex);
    }

    [Fact]
    public void Speed_talent_adds_its_percent_to_hero_speed_and_is_loaded_back()
    {
        Game(1, 1);
        TalentsManager2.Instance().LearnTalent(Talent<AddSpeedTalent>());
        // 4 + 25% = 5. After a reload it is still 5, and ApplyTalent(true) takes it back to 4.
        Assert.Equal(5f, Attr(ERPGAttributeType.SPEED).BaseValue);
        ReloadTalents();
        Assert.Equal(0, TalentsManager2.Instance().AddSpeedTalentLevel);
        Assert.Equal(5f, Attr(ERPGAttributeType.SPEED).BaseValue);
        Talent<AddSpeedTalent>().ApplyTalent(true);
        Assert.Equal(4f, Attr(ERPGAttributeType.SPEED).BaseValue);
    }

    [Fact]
    public void Regen_talent_heals_the_hero_each_interval_in_the_running_game()
    {
        // Runs the full game with one talent point. Sixty frames without the talent leave HP at
        // 50.
        GameScene.Run(g => g.talentsData2 = Talents(1));
        var hp = Attr(ERPGAttributeType.HP);
        hp.ApplyDamage(50);
        Frames(60);
        Assert.Equal(50f, hp.CurValue);
        TalentsManager2.Instance().LearnTalent(Talent<RegenHPTalent>());
        Frames(70);
        // With a 0.45 s interval, 70 frames at 1/60 s (about 1.17 s) give two ticks of 2, so 50 +
        // 4 = 54.
        Assert.Equal(54f, hp.CurValue);
        NoErrors();
    }

    [Fact]
    public void Bloodlust_talent_heals_the_hero_on_each_kill()
    {
        // As Unity's serializer would, the heal effect settings exist (effect off).
        GameScene.Run(g => { g.talentsData2 = Talents(1); g.heroHealEffect = new GlobalParams.DamageHealEffect(); });
        var hp = Attr(ERPGAttributeType.HP);
        hp.ApplyDamage(50);
        // A kill before learning the talent heals nothing; after learning it, a kill heals 5 with
        // a chance of 100.
        SceneEvents.PublisOnEnemyDeaded(new GameObject("Zombie"));
        Assert.Equal(50f, hp.CurValue);
        TalentsManager2.Instance().LearnTalent(Talent<BloodlustTalent>());
        SceneEvents.PublisOnEnemyDeaded(new GameObject("Zombie"));
        Assert.Equal(55f, hp.CurValue);
        NoErrors();
    }

    [Fact]
    public void Bloodlust_and_karate_talents_hand_their_values_to_the_manager_until_reset()
    {
        Game(2, 1, 2);
        TalentsManager2.Instance().LearnTalent(Talent<BloodlustTalent>());
        TalentsManager2.Instance().LearnTalent(Talent<KarateTalent>());
        Assert.Equal((5f, 100f), (TalentsManager2.Instance().bloodlustValue, TalentsManager2.Instance().bloodlustChance));
        Assert.Equal((7f, 3f), (TalentsManager2.Instance().karateDamage, TalentsManager2.Instance().karateImpulse));
        // Reload keeps the karate damage at 7, and ResetData zeroes both bloodlust and karate
        // values.
        ReloadTalents();
        Assert.Equal(0, TalentsManager2.Instance().KarateTalentLevel);
        Assert.Equal(7f, TalentsManager2.Instance().karateDamage);
        TalentsManager2.Instance().ResetData();
        Assert.Equal((0f, 0f), (TalentsManager2.Instance().bloodlustValue, TalentsManager2.Instance().karateDamage));
    }

    [Fact]
    public void Legacy_talents_change_the_hero_only_when_opened()
    {
        Game(1);
        var speed = new RenleTra.Talent { attributeType = RenleTra.Talent.AttributeType.SPEED, modType = RenleTra.Talent.ModType.ADD_PERCENT, baseModValue = 50 };
        var regen = new RenleTra.Talent { attributeType = RenleTra.Talent.AttributeType.HP, modType = RenleTra.Talent.ModType.REGEN_VALUE_IN_SEC, baseModValue = 3, regenInterval = 0.2f, opened = true };
        // An unopened legacy talent leaves speed at 4; once opened, +50% makes it 6.
        speed.ApplyTalent();
        Assert.Equal(4f, Attr(ERPGAttributeType.SPEED).BaseValue);
        speed.opened = true;
        speed.ApplyTalent();
        Assert.Equal(6f, Attr(ERPGAttributeType.SPEED).BaseValue);

        Attr(ERPGAttributeType.HP).ApplyDamage(10);
        regen.ApplyTalent();
        // Fifteen frames of about 1/60 s pass one 0.2 s interval, so 90 + 3 = 93.
        for (int i = 0; i < 15; i++) { Frames(1); regen.UpdateRegenTalent(); }
        Assert.Equal(93f, Attr(ERPGAttributeType.HP).CurValue);
        speed.Reset();
        Assert.Equal(4f, Attr(ERPGAttributeType.SPEED).BaseValue);
    }

    [Fact]
    public void Weapon_mods_bought_on_the_panel_raise_the_weapon_bonuses_and_survive_a_save_and_load()
    {
        Game(1);
        Singleton<GameSettings>.Instance.heroDollars = 260;
        var panel = ModsPanel();
        panel.Init(1f);
        // Two damage levels cost 100 + 150 = 250 of the 260, leaving 10; every mod's first level
        // costs 100, so nothing more can be bought.
        panel.modButtons[0].onClick.Invoke();
        panel.modButtons[0].onClick.Invoke();
        Assert.Equal(10f, Singleton<GameSettings>.Instance.heroDollars);
        Assert.Equal("Money: 10", panel.moneyText.text);
        Assert.False(WeaponModsManager.Instance().CanBuyAnyMod());
        bool crit = false;
        // Two damage levels of 10% turn 10 into 12.
        Assert.Equal(12f, BonusManager.Instance().GetHeroWeaponDamage(10, ref crit, false));
        Assert.Equal(2, WeaponModsManager.Instance().TotalMods());

        SaveAndReload(WeaponModsManager.Instance().SaveData, () => WeaponModsManager.Instance().ResetData(false), WeaponModsManager.Instance().LoadData);
        Assert.Equal(2, gp.weaponModsData.mods[0].level);

        panel.resetButton.onClick.Invoke();
        // Reset refunds the full 250, back to 260.
        Assert.Equal(260f, Singleton<GameSettings>.Instance.heroDollars);
        Assert.True(WeaponModsManager.Instance().CanBuyAnyMod());
        NoErrors();
    }

    [Fact]
    public void Weapon_mods_stop_at_the_max_level_and_give_percent_bonuses()
    {
        Game(1);
        Singleton<GameSettings>.Instance.heroDollars = 10000;
        var mm = WeaponModsManager.Instance();
        // A third buy fails because maxModLevel is 2.
        foreach (var m in gp.weaponModsData.mods) { mm.BuyMod(m); mm.BuyMod(m); Assert.False(mm.BuyMod(m)); }
        // Crit 4 × 2 = 8; fire rate -5 × 2 = -10; range 10 + 40% = 14; bullet speed 10 + 100% =
        // 20.
        Assert.Equal(8f, mm.GetCritBonus());
        Assert.Equal(3f, mm.GetCritMod().modValue2);
        Assert.Equal(-10f, mm.GetFireRateModValue());
        Assert.Equal(14f, BonusManager.Instance().GetHeroWeaponRange(10));
        Assert.Equal(20f, BonusManager.Instance().GetHeroWeaponBulletSpeed(10));
        // Five mods at 250 each for two levels.
        Assert.Equal(10000 - 5 * 250, Singleton<GameSettings>.Instance.heroDollars);
    }
}
