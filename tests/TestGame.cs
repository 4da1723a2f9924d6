using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on an empty engine with a new prefs file, as a first run of the game.
/// </summary>
public static class TestGame
{
    public static void Fresh()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid() + ".prefs");
        Restart();
    }

    /// <summary>The host's scene on a first run, driven as a player does.</summary>
    public static Session Start()
    {
        Fresh();
        GameScene.Start();
        return new Session();
    }

    /// <summary>A new run of the host on the same prefs file.</summary>
    public static Session Relaunch()
    {
        Restart();
        GameScene.Start();
        return new Session();
    }

    static void Restart()
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        // Each test is a new run of the game: what a process keeps starts again.
        typeof(Controller).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(IAPController).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Controller.gameModeType = GameModeType.kOffline;
        Controller.isBattlesMode = false;
        GameController.restartType = RestartType.kNone;
    }
}
