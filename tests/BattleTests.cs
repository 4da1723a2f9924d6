/*
 * Plays battle mode through the menu with text commands. Level 1 is won and its stars are stored,
 * a locked level refuses to start, and a run that times out ends in game over and then restarts.
 * Playing checks music and sound clips by name on the main camera's AudioSources.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static bool Playing(string clip)
    {
        // True when any AudioSource on the main camera is playing the clip with that name.
        return Camera.main.GetComponents<AudioSource>().Any(source => source.isPlaying && source.clip.name == clip);
    }

    [Fact]
    public void WinningLevelOneStoresThreeStarsAndOpensLevelTwo()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnBattlePressed");
        string menu = Session.Show();
        // Each level button adds one levelText line to the screen dump, so 12 lines means 12
        // levels; no filledStar line means no level has stars yet.
        Assert.Equal(12, menu.Split('\n').Count(line => line.Contains("BattleButton(Clone)/levelText")));
        Assert.DoesNotContain("filledStar", menu);

        session.Run("call BattleItems OnClickBattleButton 1");
        session.Run("wait 0.6");
        Assert.Contains("messageText: Kill / 2 Hyenas", Session.Show());
        Assert.Contains("timeText: 02:30", Session.Show());
        Assert.True(Playing("Battle-Arena-Music1"));

        // After the camera's intro the timer counts down and the wave comes at the player.
        session.Run("wait 5");
        // After 5 seconds the timer has left 02:30, so only the prefix 02:2 is matched.
        Assert.Contains("timeText: 02:2", Session.Show());
        // Attacks at most ten times, 1.5 seconds apart, stopping early once the win message shows.
        // Each click must be accepted with an empty reply.
        for (int i = 0; i < 10 && !Session.Show().Contains("You Won!"); i++)
        {
            Assert.Equal("", session.Run("call GameUI OnAttackPressed"));
            session.Run("wait 1.5");
        }
        Assert.Contains("messageText: You Won!", Session.Show());
        Assert.Contains("Points: 4120", Session.Show()); // the award and two kills of 60
        Assert.Equal(4120, Controller.GetCurrency());
        Assert.True(Playing("You-Won"));
        Assert.Equal(3, BattleButton.GetStars(1));

        session.Run("wait 3");
        Assert.Contains("gameOver/exit: button", Session.Show());
        session.Run("call GameOverUI OnExitPressed");
        session.Run("call MainPageUI OnBattlePressed");
        // After the win, level 1 shows three filled stars, each rendered as "*".
        Assert.Equal(3, Session.Show().Split('\n').Count(line => line.Contains("/filledStar") && line.EndsWith(": *")));
        session.Run("call BattleItems OnClickBattleButton 2");
        session.Run("wait 0.6");
        Assert.Contains("messageText: Kill / 3 Hyenas", Session.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ALevelBeyondTheFirstUnclearedOneShowsThePopup()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnBattlePressed");
        session.Run("call BattleItems OnClickBattleButton 2");
        string screen = Session.Show();
        Assert.Contains("popup/messageText: Clear previous level to unlock this one.", screen);
        Assert.DoesNotContain("timeText", screen);
        // The battle never started, so isBattlesMode stays false.
        Assert.False(Controller.isBattlesMode);
    }

    [Fact]
    public void RunningOutOfTimeEndsInGameOverAndRestartReturnsToTheBattle()
    {
        Session session = TestGame.Start();
        // A 3-second timer replaces the two and a half minutes, so time runs out within the test.
        Object.FindObjectOfType<BattlesController>().maxTimerDuration = 3;
        session.Run("call MainPageUI OnBattlePressed");
        session.Run("call BattleItems OnClickBattleButton 1");
        session.Run("wait 4");
        session.Run("move 0 1"); // keeps ahead of the hyenas
        session.Run("wait 3");
        Assert.Contains("timeText: 00:00", Session.Show());
        Assert.True(Playing("Out-Of-Time"));
        // A timed-out run stores no stars for level 1.
        Assert.Equal(0, BattleButton.GetStars(1));

        session.Run("wait 3");
        Assert.Contains("gameOver/restart: button", Session.Show());
        // Restart replays the same level, showing the same goal and 02:30 on the clock.
        session.Run("call GameOverUI OnRestartPressed restart");
        session.Run("wait 0.6");
        Assert.Contains("messageText: Kill / 2 Hyenas", Session.Show());
        Assert.Contains("timeText: 02:30", Session.Show());
        Assert.Empty(Engine.Errors);
    }
}
