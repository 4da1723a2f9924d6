/*
 * Plays the offline game from its start through text commands. It covers spawning and the opening
 * camera, movement, fights, eating and carrying, drinking and meter warnings, death, the game over
 * buttons, and inputs that must change nothing. Session.Run sends moves, waits and clicks, while
 * Session.Show and the HUD sliders give the results. EnemyAhead waits for the run's own enemy
 * generator and then moves that enemy in front of the player. PutPlayer teleports the player to
 * fixed spots in the scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OfflineTests
{
    /// <summary>
    /// These properties are read through SharedController on every use rather than cached, so they
    /// follow whatever it returns after a relaunch.
    /// </summary>
    static GameController Game => GameController.SharedController();
    static KTPlayer Player => Game.player;
    static GameUI Hud => Game.uiController.uIHandler.gameUI;

    static Session StartRun()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        return session;
    }

    /// <summary>The first enemy the generator placed (8 s into the run), moved 12 ahead of the player.</summary>
    static Enemy EnemyAhead(Session session)
    {
        session.Run("wait 8.1");
        // Filtering on "(Clone)" skips enemies placed in the scene itself and keeps the spawned
        // ones.
        Enemy enemy = UnityEngine.Object.FindObjectsOfType<Enemy>().First(e => e.name.EndsWith("(Clone)"));
        // TransformPoint works in the player's frame, so the enemy ends up 12 units straight ahead
        // whichever way the player faces.
        enemy.transform.position = Player.transform.TransformPoint(new Vector3(0f, 0f, 12f));
        return enemy;
    }

    /// <summary>An active scene object by name.</summary>
    static GameObject Find(string name)
    {
        // FirstOrDefault with ?. returns null when no active object has that name, which the tests
        // use to check that something was eaten or removed. With several matches, the first one
        // found is taken.
        return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
    }

    static void PutPlayer(float x, float z)
    {
        Player.transform.position = new Vector3(x, 0f, z);
    }

    [Fact]
    public void TheRunStartsAtASpawnPointAndTheIntroHandsOverControl()
    {
        Session session = TestGame.Start();
        // Attack before the game started: the HUD is not there to tap.
        Assert.StartsWith("no active", session.Run("call Button@Canvas/game/attack OnPointerClick null"));
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        string screen = Session.Show();
        Assert.Contains("game/health/fillImage: 1.00", screen);
        // Thirst and hunger start at 0.80, with health full and no points.
        Assert.Contains("game/thirst/fillImage: 0.80", screen);
        Assert.Contains("game/hunger/fillImage: 0.80", screen);
        Assert.Contains("game/pointsCollectedUI: Points: 0", screen);
        Vector3 start = Player.transform.position;
        // The player stands exactly on one of the spawn points.
        Assert.Contains(Game.spawnPoints, point => point.transform.position == start);
        Assert.True(UnityEngine.Object.FindObjectOfType<LiveSceneHandler>().liveCombinations[0].activeSelf);

        // The camera circles the player for three seconds; the joystick waits for it.
        session.Run("move 0 5");
        session.Run("wait 1");
        Assert.Equal(start, Player.transform.position);
        // 1 + 2.1 seconds passes the end of the three-second intro.
        session.Run("wait 2.1");
        Assert.True(Player.IsCameraRotationComplete);
        // Speed 5 for one second covers about 5 units, hence the 4.5 to 5.5 range.
        session.Run("move 0 5");
        session.Run("wait 1");
        session.Run("move 0 0");
        Assert.InRange(Vector3.Distance(start, Player.transform.position), 4.5f, 5.5f);

        // At eight seconds the generator places an enemy ahead of the player.
        session.Run("wait 3.9");
        Enemy enemy = UnityEngine.Object.FindObjectsOfType<Enemy>().Single(e => e.name.EndsWith("(Clone)"));
        Assert.InRange(Player.transform.InverseTransformPoint(enemy.transform.position).z, 40f, 60f);
        Assert.Empty(Engine.Errors);

        // The next launch shows the next combination and the fire of an unlocked spawn point.
        Controller.UnlockSpawnPoint(2);
        TestGame.Relaunch();
        Assert.True(UnityEngine.Object.FindObjectOfType<LiveSceneHandler>().liveCombinations[1].activeSelf);
        Assert.Equal(new[] { false, true, false }, Game.spawnPoints.Select(point => point.fireObj.activeSelf));
    }

    [Fact]
    public void ThePlayerMovesJumpsAndKillsAnEnemyForItsReward()
    {
        Session session = StartRun();
        session.Run("wait 3.1");
        Vector3 start = Player.transform.position;
        // Speed 2 for one second walks about 2 units on z, while speed 5 counts as running.
        session.Run("move 0 2");
        session.Run("wait 1");
        Assert.Equal(Constants.PlayerState.kPlayerWalking, Player.State);
        Assert.InRange(Player.transform.position.z - start.z, 1.8f, 2.2f);
        session.Run("move 45 5");
        session.Run("wait 1");
        Assert.Equal(Constants.PlayerState.kPlayerRunning, Player.State);
        // With an input angle of 45, the test expects a yaw between 85 and 95 degrees.
        Assert.InRange(Player.transform.eulerAngles.y, 85f, 95f);
        session.Run("call GameUI OnDoubleRunPressed");
        session.Run("move 0 5");
        // Double run doubles the speed of 5 to a velocity of 10.
        Assert.Equal(10f, Player.GetComponent<Rigidbody>().velocity.magnitude, 1);
        session.Run("call GameUI OnDoubleRunReleased");
        session.Run("move 0 0");
        session.Run("call GameUI OnJumpPressed");
        // 0.3 seconds into the jump the player is above 0.5; a second later it has landed and is
        // idle.
        session.Run("wait 0.3");
        Assert.Equal(Constants.PlayerState.kPlayerJumping, Player.State);
        Assert.True(Player.transform.position.y > 0.5f);
        session.Run("wait 1");
        Assert.Equal(Constants.PlayerState.kPlayerIdle, Player.State);

        // A provoked enemy comes and bites; the player bites back until it dies.
        Enemy enemy = EnemyAhead(session);
        // 3.5 seconds after it is moved 12 units ahead, the enemy is biting, so health is below
        // its 800 start.
        session.Run("wait 3.5");
        Assert.Equal(Constants.EnemyState.kEnemyAttacking, enemy.State);
        Assert.True(Hud.healthSlider.CurrentValue < 800);
        // Bites at most twelve times, 0.9 seconds apart, stopping once the enemy is dead.
        for (int i = 0; i < 12 && enemy.State != Constants.EnemyState.kEnemyDead; i++)
        {
            session.Run("call GameUI OnAttackPressed");
            session.Run("wait 0.9");
        }
        Assert.Equal(Constants.EnemyState.kEnemyDead, enemy.State);
        Assert.False(enemy.energyBar.gameObject.activeSelf);
        // The body gains a Food component, which is why the Eat button appears.
        Assert.NotNull(enemy.GetComponent<Food>());
        string screen = Session.Show();
        Assert.Contains("game/pointsCollectedUI: Points: " + enemy.rewardValue, screen);
        Assert.Contains("game/currencyText: " + enemy.rewardValue + "/1000", screen);
        // The level bar shows rewardValue / 1000 with two decimals; a reward of 60 would read
        // 0.06.
        Assert.Contains("game/levelProgress/fillImage: " + (enemy.rewardValue / 1000f).ToString("0.00"), screen);
        Assert.Contains("game/health/fillImage: 1.00", screen); // a kill refills it
        // Kills are stored per enemy type, keyed by the type's int value.
        Assert.Equal(1, Controller.GetKills((int)enemy.type));
        Assert.Contains("game/eatButton: button", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePlayerEatsCarriesAndDrops()
    {
        Session session = StartRun();
        session.Run("wait 3.1");
        // From (15, 0, 36), walking at 3 for a second brings the player to the first mushroom,
        // which shows Pick Up.
        PutPlayer(15f, 36f);
        session.Run("move 0 3");
        session.Run("wait 1");
        session.Run("move 0 0");
        Assert.Contains("game/pickUpButton: button", Session.Show());
        float thirst = Hud.thirstSlider.CurrentValue;
        session.Run("call GameUI OnEatPressed");
        session.Run("wait 1");
        // The bar is half full after one second, so eating takes two. After 2.1 seconds hunger is
        // full, the mushroom is gone and thirst has not risen.
        Assert.Contains("game/eatProgressBar/fillImage: 0.5", Session.Show());
        session.Run("wait 1.1");
        string screen = Session.Show();
        Assert.Contains("game/hunger/fillImage: 1.00", screen);
        Assert.DoesNotContain("game/eatButton", screen);
        Assert.Null(Find("Mushroom1"));
        Assert.True(Hud.thirstSlider.CurrentValue <= thirst);

        // The next mushroom, picked up while Eat is held, ends the eating; it is carried three
        // steps on and laid down in front.
        PutPlayer(-20f, 43f);
        session.Run("wait 0.1");
        session.Run("call GameUI OnEatPressed");
        session.Run("call GameUI OnPickUpPressed");
        Assert.False(Player.isDrinking);
        Assert.Contains("game/dropButton: button", Session.Show());
        session.Run("move 0 3");
        session.Run("wait 1");
        session.Run("move 0 0");
        session.Run("call GameUI OnDropDownPressed");
        Transform mushroom = Find("Mushroom2").transform;
        Assert.Null(mushroom.parent);
        // About 43 + 3 = 46 on z when dropped; 2 to 3 units ahead puts the mushroom between 47 and
        // 49, no longer parented to the player.
        Assert.InRange(Player.transform.InverseTransformPoint(mushroom.position).z, 2f, 3f);
        Assert.InRange(mushroom.position.z, 47f, 49f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePlayerDrinksInWaterAndMetersDrainAndWarn()
    {
        Session session = StartRun();
        session.Run("wait 3.1");
        // 3.1 seconds of play takes thirst from 0.80 to 0.79.
        Assert.Contains("game/thirst/fillImage: 0.79", Session.Show());
        // (-40, -50) is in water, where the Drink button shows.
        PutPlayer(-40f, -50f);
        session.Run("wait 0.1");
        Assert.Contains("game/drinkButton: button", Session.Show());
        session.Run("call GameUI OnDrinkButtonPressed");
        session.Run("wait 0.2");
        // Swimming on ends the drink, so thirst stops filling while the button is still held.
        session.Run("move 0 3");
        session.Run("wait 0.5");
        session.Run("move 0 0");
        session.Run("call GameUI OnDrinkButtonReleased");
        // Drinking for about 0.2 seconds before swimming lifts thirst to 0.90.
        Assert.Contains("game/thirst/fillImage: 0.90", Session.Show());
        // Back at the origin, away from the water, the Drink button is gone.
        PutPlayer(0f, 0f);
        session.Run("wait 0.1");
        Assert.DoesNotContain("game/drinkButton", Session.Show());

        // As 250 seconds of play would: both meters just above 30 %, then one more second.
        Hud.thirstSlider.DecrementSliderValue(Hud.thirstSlider.CurrentValue - 0.301f);
        session.Run("wait 1");
        Assert.Contains("messages/messageText: Your Wolf is getting thirsty!", Session.Show());
        Hud.hungerSlider.DecrementSliderValue(Hud.hungerSlider.CurrentValue - 0.301f);
        session.Run("wait 1");
        Assert.Contains("messages/messageText: Your Wolf is getting hungry!", Session.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DeathShowsTheGameOverPanelAndRestartStartsANewRun()
    {
        Session session = StartRun();
        Enemy enemy = EnemyAhead(session);
        // 5000 damage is far above the player's 800 health, so a single bite kills.
        enemy.damageValue = 5000;
        session.Run("wait 3.5");
        Assert.Equal(Constants.PlayerState.kPlayerDead, Player.State);
        Assert.True(Player.model.GetComponent<Animator>().GetBool("IsDead"));
        Assert.Contains("game/health/fillImage: 0.00", Session.Show());
        Assert.False(Game.HasGameStarted);
        // The game has ended: Attack does nothing.
        Assert.Equal("", session.Run("call Button@Canvas/game/attack OnPointerClick null"));
        // The enemy is untouched and still at full health.
        Assert.Equal(enemy.maxHealth, enemy.health);

        // Three seconds later the HUD is gone and the game over panel shows.
        session.Run("wait 3");
        string screen = Session.Show();
        Assert.DoesNotContain("Canvas/game/", screen);
        Assert.Contains("gameOver/restart: button", screen);
        session.Run("call Button@Canvas/gameOver/restart OnPointerClick null");
        screen = Session.Show();
        // Restart refills health, sets hunger back to 0.80 and starts a new run with the player
        // idle.
        Assert.Contains("game/health/fillImage: 1.00", screen);
        Assert.Contains("game/hunger/fillImage: 0.80", screen);
        Assert.Equal(Constants.PlayerState.kPlayerIdle, Player.State);
        Assert.True(Game.HasGameStarted);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThirstKillsResetBossesClearsThemAndExitGoesToTheMenu()
    {
        TestGame.Fresh();
        // The spider boss is recorded as killed before the relaunch, so it is absent from the
        // scene.
        Controller.KillBoss(Constants.EnemyBossType.kBossSpider);
        Session session = TestGame.Relaunch();
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        Assert.Null(Find("GiantSpider"));
        // Thirst is left at 0.001, so one second of drain empties it and kills the player.
        Hud.thirstSlider.DecrementSliderValue(Hud.thirstSlider.CurrentValue - 0.001f);
        session.Run("wait 1");
        Assert.Equal(Constants.PlayerState.kPlayerDead, Player.State);

        session.Run("wait 3");
        session.Run("call Button@Canvas/gameOver/resetBosses OnPointerClick null");
        // Reset Bosses clears the spider's killed flag and hides its own button.
        Assert.False(Controller.IsBossKilled(Constants.EnemyBossType.kBossSpider));
        Assert.DoesNotContain("gameOver/resetBosses", Session.Show());
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Output is captured to see the interstitial, and the finally block restores the real
        // console.
        Console.SetOut(log);
        try
        {
            session.Run("call Button@Canvas/gameOver/exit OnPointerClick null");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Interstitial shown", log.ToString());
        Assert.Contains("mainPage/gameTitleText: Animal Adventure", Session.Show());
        Assert.False(Game.HasGameStarted);
        // Back on the menu, the spider is in the scene again.
        Assert.NotNull(Find("GiantSpider"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MistakesAndLimitsChangeNothing()
    {
        // Constants.canAttack is a static flag; it is saved here and restored in finally so later
        // tests see its original value.
        bool canAttack = Constants.canAttack;
        Constants.canAttack = false;
        try
        {
            Session session = StartRun();
            // With attacks off an enemy bites without harm.
            Enemy enemy = EnemyAhead(session);
            session.Run("wait 4");
            Assert.Equal(Constants.EnemyState.kEnemyAttacking, enemy.State);
            // With attacks off, the enemy reaches its attack state but health stays full.
            Assert.Contains("game/health/fillImage: 1.00", Session.Show());

            // Out of attack radius the bite misses.
            enemy.transform.position = Player.transform.TransformPoint(new Vector3(0f, 0f, 8f));
            session.Run("call GameUI OnAttackPressed");
            Assert.Equal(enemy.maxHealth, enemy.health);
            session.Run("wait 1");

            // No jump off the ground; no double speed without stamina.
            Player.transform.position += Vector3.up * 10f;
            session.Run("call GameUI OnJumpPressed");
            Assert.NotEqual(Constants.PlayerState.kPlayerJumping, Player.State);
            PutPlayer(-150f, -150f);
            // With stamina at 0, double run keeps the speed at 5 instead of 10.
            Hud.staminaSlider.fillAmount = 0f;
            session.Run("call GameUI OnDoubleRunPressed");
            session.Run("move 0 5");
            Assert.Equal(5f, Player.GetComponent<Rigidbody>().velocity.magnitude, 1);
            session.Run("move 0 0");

            // Eat with nothing to eat, Pick Up with nothing to carry: no meal, no buttons.
            session.Run("call GameUI OnEatPressed");
            // Holding Eat for 2.1 seconds with no food fills nothing, and Pick Up with nothing
            // near shows no Drop button.
            session.Run("wait 2.1");
            session.Run("call GameUI OnEatReleased");
            session.Run("call GameUI OnPickUpPressed");
            string screen = Session.Show();
            Assert.DoesNotContain("game/hunger/fillImage: 1.00", screen);
            Assert.DoesNotContain("game/eatButton", screen);
            Assert.DoesNotContain("game/dropButton", screen);
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            Constants.canAttack = canAttack;
        }
    }
}
