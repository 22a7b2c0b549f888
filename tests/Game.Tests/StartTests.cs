using RenleTra;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void The_scripted_player_starts_a_new_game_from_the_menu_and_fights_on_the_map()
    {
        using var play = new Play();
        // A new process's statics, made once the settings object exists.
        GamerController.Session = new GamerSession();
        GamerController.Statistics = new GamerStatistics();
        StageManager.Reset();
        Assert.Equal(StartScene.Name, play.Scene);
        for (int i = 0; i < 60 * 60 && !play.Done; i++) play.Step();

        Assert.True(play.menuStarted);
        Assert.Equal(new[] { StartScene.Name, GameScene.Map }, play.loaded);
        Assert.Equal(GameSettings.EGameDifficulty.NORMAL, GamerController.Session.Difficulty);
        Assert.True(play.heroMoved);
        Assert.True(play.enemyDamaged);
        Assert.True(play.Done);
        // 10 experience and the reward a kill; at 100 the hero is on level 2 (the HUD counts from 1).
        var hud = GameManager.instance.hud.hudPanel;
        Assert.True(play.kills >= 10);
        Assert.Equal(play.kills * 10, play.exp);
        Assert.StartsWith("Level  2", hud.leftText.text);
        Assert.Contains("Kills     " + play.kills, hud.rightText.text);
        Assert.Equal(play.exp - 100, hud.leftSlider.value);
        Assert.Equal(play.startMoney + play.kills * play.gp.rewardForEnemy, play.money);
        NoErrors();
    }
}
