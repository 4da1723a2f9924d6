/*
 * Drives a single client through the online mode with Photon and checks what the screen, the
 * player, the enemies, the room and the leaderboard show at each step. Each test starts a new game
 * through TestGame and then advances it with Session commands. The first test plays a whole match,
 * from the matchmaking popup steps through killing the giant to quitting. The other tests cover
 * dying and respawning, pressing Online while already connected, and closing the matchmaking popup
 * at two points.
 */
using System.Linq;
using EnergyBarToolkit;
using UnityEngine;
using Xunit;

/// <summary>
/// The online game through the Photon stand-in: one client, so the random join finds no room
/// and this client makes its own.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// Reads the status line of the matchmaking popup as it is at that moment, so a test can follow
    /// each step of joining.
    /// </summary>
    static string Popup()
    {
        return Object.FindObjectOfType<PhotonMatchMaker>().matchMakerPopup.messageText.text;
    }

    /// <summary>
    /// Calling the button handler directly lets the tests check the first popup step before any
    /// frame moves the join forward.
    /// </summary>
    static void PressOnline()
    {
        // The tap alone, without the frame that Session runs after it.
        Object.FindObjectOfType<MainPageUI>().OnOnlineGamePressed();
    }

    // The giant waits north of the spawn point; running up to it provokes it.
    static void RunToTheGiant(Session session)
    {
        session.Run("wait 4");
        session.Run("move 0 20");
        session.Run("wait 6.8");
        session.Run("move 0 0");
    }

    /// <summary>
    /// The name is set in one run and checked after a relaunch on the same prefs file, so it has to
    /// come back from the saved prefs.
    /// </summary>
    [Fact]
    public void AnOnlineGameStartsFightsKillsAnEnemyShowsTheScoreAndIsLeft()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnEndEditName Rex");
        session = TestGame.Relaunch();
        PressOnline();
        // Each 0.02 s wait is expected to move the join exactly one step forward: connect, lobby,
        // random join, then creating a room, because no other room exists.
        foreach (string step in new[] { "Connecting to Server...", "Joining Lobby...", "Finding Games...", "Creating new Room..." })
        {
            Assert.Equal(step, Popup());
            session.Run("wait 0.02");
        }
        // A room needs five more players than this single client, so the waiting message stays
        // until the game starts after the 4 s wait.
        Assert.Equal("Joined Game. Waiting for 5 more Players!", Popup());
        session.Run("wait 4");
        string screen = Session.Show();
        Assert.DoesNotContain("MatchMakerPopup", screen);
        Assert.Contains("game/scoreText: Score: 0", screen);
        Assert.Contains("game/leaderboardText: Rex: 0", screen);
        Assert.Contains("game/fireballButton", screen);

        KTPlayer player = GameController.SharedController().player;
        Assert.Equal("Rex", player.GetComponent<NetworkCharacter>().nameText.text);
        // The health slider starts full, which here means equal to the player's strength.
        Assert.Equal(Controller.GetStrength(), GameController.SharedController().uiController.healthSlider.CurrentValue);
        // The room is expected to spawn four networked enemies and four networked food items.
        Assert.Equal(4, Object.FindObjectsOfType<NetworkEnemy>().Length);
        Assert.Equal(4, Object.FindObjectsOfType<NetworkFood>().Length);

        session.Run("call GameUI OnJumpPressed");
        Assert.Equal(Constants.PlayerState.kPlayerJumping, player.State);
        RunToTheGiant(session);
        Enemy giant = Object.FindObjectsOfType<Enemy>().Single(e => e.name.StartsWith("Giant"));
        // At most 100 attacks are made, stopping as soon as the giant dies, so a giant that never
        // dies fails the assert below instead of hanging the test.
        for (int i = 0; i < 100 && giant.State != Constants.EnemyState.kEnemyDead; i++)
        {
            session.Run("call GameUI OnAttackPressed");
        }
        Assert.Equal(Constants.EnemyState.kEnemyDead, giant.State);
        // Killing the giant is worth 800 points.
        Assert.Contains("game/scoreText: Score: 800", Session.Show());

        // Another player joins the running game: no waiting popup covers it. A provoke sent by a
        // player who has since left changes nothing.
        Object.FindObjectOfType<PhotonMatchMaker>().OnPhotonPlayerConnected(new PhotonPlayer(false));
        Assert.DoesNotContain("MatchMakerPopup", Session.Show());
        giant.GetComponent<PhotonView>().RPC("Provoked", PhotonTargets.All, false, 999);

        // Quitting reloads the scene; the room is left on the way and the score submitted.
        string room = PhotonNetwork.room.Name;
        // Console output is redirected so the "left chat room" line can be searched for. It is
        // then put back before the asserts, so a failing assert does not leave output captured.
        System.IO.TextWriter stdout = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        session.Run("call GameUI OnMenuPressed");
        session.Run("call MainPageUI OnRestartPressed quit");
        System.Console.SetOut(stdout);
        Assert.Contains("Left chat room " + room, log.ToString());
        // The score of 800 has to be the last value submitted to the leaderboard, and the chat
        // callback has to be cleared once the room is left.
        Assert.Equal(800, Leaderboard.Scores.Last());
        Assert.Null(PhotonNetwork.room);
        Assert.Null(ChatController.SharedController().onMessageReceived);
        Assert.Contains("mainPage/gameTitleText: Animal Adventure", Session.Show());
    }

    [Fact]
    public void KilledByAnEnemyThePlayerGetsNoScoreAndMayRespawn()
    {
        Session session = TestGame.Start();
        // Unlike PressOnline, this runs a frame after the tap, so the join goes ahead without any
        // checks on the popup.
        session.Run("call MainPageUI OnOnlineGamePressed");
        RunToTheGiant(session);
        KTPlayer player = GameController.SharedController().player;
        // Polls once a second for up to 60 s until the provoked giant kills the player.
        for (int i = 0; i < 60 && player.State != Constants.PlayerState.kPlayerDead; i++)
        {
            session.Run("wait 1");
        }
        Assert.Equal(Constants.PlayerState.kPlayerDead, player.State);
        Assert.Contains("game/scoreText: Score: 0", Session.Show());

        // The respawn popup appears only after this 3 s wait.
        session.Run("wait 3");
        Assert.Contains("twoButtonPopup/messageLabel: You were killed! / Respawn?", Session.Show());
        session.Run("call TwoButtonPopup YesButtonClicked");
        Assert.Equal(Constants.PlayerState.kPlayerIdle, player.State);
        // Respawning puts the player back at z 0 with full health.
        Assert.Equal(0f, player.transform.position.z);
        Assert.Contains("game/health/fillImage: 1.00", Session.Show());
    }

    [Fact]
    public void PressingOnlineWhenConnectedGoesStraightToTheLobby()
    {
        Session session = TestGame.Start();
        // The one second wait lets the connection finish, so the tap skips "Connecting to
        // Server..." and goes straight to the lobby.
        session.Run("wait 1");
        PressOnline();
        Assert.Equal("Joining Lobby...", Popup());
        session.Run("wait 0.1");
        Assert.NotNull(PhotonNetwork.room);
    }

    [Fact]
    public void ClosingThePopupWhileConnectingStopsTheJoin()
    {
        Session session = TestGame.Start();
        PressOnline();
        Assert.Equal("Connecting to Server...", Popup());
        session.Run("call MatchMakerPopup OnCloseButtonPressed");
        session.Run("wait 1");
        // The connection still finishes after closing, but the lobby is never joined.
        Assert.True(PhotonNetwork.connectedAndReady);
        Assert.False(PhotonNetwork.insideLobby);
        Assert.Null(PhotonNetwork.room);
        Assert.DoesNotContain("MatchMakerPopup", Session.Show());
    }

    [Fact]
    public void ClosingThePopupInAGameLeavesTheRoomAndReloadsTheScene()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnOnlineGamePressed");
        session.Run("wait 0.1");
        int submitted = Leaderboard.Scores.Count;
        session.Run("call GameUI OnMenuPressed");
        // Online is pressed again from the menu while the first game is still running. Closing the
        // popup then leaves the room and submits exactly one score.
        session.Run("call MainPageUI OnOnlineGamePressed");
        session.Run("call MatchMakerPopup OnCloseButtonPressed");
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(submitted + 1, Leaderboard.Scores.Count);

        // The scene was reloaded: the menu is back, with no game to resume, and Online starts a
        // fresh game.
        string screen = Session.Show();
        Assert.Contains("mainPage/gameTitleText: Animal Adventure", screen);
        // No close button on the menu means there is no game left to resume.
        Assert.DoesNotContain("Canvas/closeButton", screen);
        session.Run("call MainPageUI OnOnlineGamePressed");
        session.Run("wait 4");
        session.Run("call GameUI OnAttackPressed");
        Assert.Equal(Constants.PlayerState.kPlayerAttacking, GameController.SharedController().player.State);
        // Attacking works in the fresh game, and the engine logged no errors during the test.
        Assert.Empty(Engine.Errors);
    }
}
