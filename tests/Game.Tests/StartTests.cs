/*
 * End-to-end tests drive a scripted Play session from the start scene onto the map, and into a
 * bank. NewGame creates the Play and resets the statics a fresh process would have. StepUntil then
 * advances it frame by frame until a condition holds or a step cap runs out. The assertions
 * afterwards check the loaded scenes, the session and the HUD.
 */
using RenleTra;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    /// <summary>
    /// Set by NewGame and disposed in Dispose, so each test must call NewGame before stepping.
    /// </summary>
    Play play;

    // The start as a new process runs it: StartScene loaded, then the statics a new process would make.
    Play NewGame()
    {
        play = new Play();
        GamerController.Session = new GamerSession();
        GamerController.Statistics = new GamerStatistics();
        // Stage state is reset too, so a stage left by an earlier test cannot change this run.
        StageManager.Reset();
        return play;
    }

    void StepUntil(System.Func<bool> done, int frames)
    {
        // The loop stops at the first step where done() is true or after `frames` steps; it does
        // not fail on timeout, so the assertions afterwards catch a stall.
        for (int i = 0; i < frames && !done(); i++) play.Step();
    }

    public override void Dispose()
    {
        // The null check covers a test that failed before calling NewGame; play is disposed before
        // the base class cleans up.
        play?.Dispose();
        base.Dispose();
    }

    [Fact]
    public void The_scripted_player_starts_a_new_game_from_the_menu_and_fights_on_the_map()
    {
        NewGame();
        Assert.Equal(StartScene.Name, play.Scene);
        StepUntil(() => play.Done, 60 * 60);

        Assert.True(play.menuStarted);
        // Exactly two scenes load, in this order, with no extra reloads.
        Assert.Equal(new[] { StartScene.Name, GameScene.Map }, play.loaded);
        Assert.Equal(GameSettings.EGameDifficulty.NORMAL, GamerController.Session.Difficulty);
        Assert.True(play.heroMoved);
        Assert.True(play.enemyDamaged);
        // 10 experience and the reward a kill; at 100 the hero is on level 2 (the HUD counts from 1).
        var hud = GameManager.instance.hud.hudPanel;
        Assert.True(play.kills >= 10);
        // For example, 10 kills give 100 experience, which shows level 2 with the level slider at
        // 0 (100 - 100).
        Assert.Equal(play.kills * 10, play.exp);
        Assert.StartsWith("Level  2", hud.leftText.text);
        Assert.Contains("Kills     " + play.kills, hud.rightText.text);
        Assert.Equal(play.exp - 100, hud.leftSlider.value);
        // Money rises by rewardForEnemy for each kill over the starting money.
        Assert.Equal(play.startMoney + play.kills * play.gp.rewardForEnemy, play.money);
        NoErrors();
    }

    [Fact]
    public void An_open_bank_the_hero_walks_into_is_built_as_its_scene_loads()
    {
        NewGame();
        StepUntil(() => play.Scene == GameScene.Map && GameManager.instance.Inited, 60 * 20);
        var site = Object.FindObjectOfType<GlobalMapBank>();
        site.IsActive = true; // as Banks opens the bank its arrow points at
        // The hero is placed on the bank's "enter1" point, so walking in is simulated without
        // pathing.
        GameManager.instance.hero.transform.position = site.transform.Find("horiz_body/enter1").position;
        StepUntil(() => play.Scene == Play.Bank && GameManager.instance.Inited, 60 * 5);

        Assert.Equal(new[] { StartScene.Name, GameScene.Map, Play.Bank }, play.loaded);
        var gm = GameManager.instance;
        Assert.Equal(GameManager.SceneType.BANK, gm.sceneType);
        // The bank scene is expected to use the easy bank level table.
        Assert.Equal("BankEasyLevels", gm.BaseLifeLevels.name);
        Assert.Equal(GameStatus.ENTER_TO_BANK, GameSettings.gameStatus);
        Assert.True(gm.hud.gameObject.activeSelf);
        NoErrors();
    }
}
