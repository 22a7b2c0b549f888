using System.Linq;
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
        Assert.True(play.kills >= 3);
        Assert.Equal(play.kills * 10, GamerController.Session.Exp);
        Assert.Equal(play.startMoney + play.kills * play.gp.rewardForEnemy, play.money);
        Assert.Contains("Kills      " + play.kills, GameManager.instance.hud.hudPanel.rightText.text);
        Assert.Equal(play.kills * 10, GameManager.instance.hud.hudPanel.leftSlider.value);
        NoErrors();
    }
}
