/*
 * Checks the first-run menu and that a player's name is saved and survives a relaunch on the same
 * prefs file.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TheGameStartsOnItsMenuAndKeepsTheNameBetweenRuns()
    {
        Session session = TestGame.Start();
        string screen = Session.Show();
        Assert.Contains("mainPage/gameTitleText: Animal Adventure", screen);
        Assert.Contains("mainPage/levelText: 0", screen);
        Assert.Contains("mainPage/totalAdventurePointsText: 0", screen);

        // Setting the name produces no command output.
        Assert.Equal("", session.Run("call MainPageUI OnEndEditName Rex"));
        session = TestGame.Relaunch();
        Assert.Contains("mainPage/nameTextField: [Rex]", Session.Show());

        // An empty name keeps the old one.
        session.Run("set Canvas/menu/menuA/mainPage/nameTextField ");
        // The relaunch reads the same prefs file, so the name shown is whatever was last saved.
        TestGame.Relaunch();
        Assert.Contains("mainPage/nameTextField: [Rex]", Session.Show());
    }
}
