/*
 * Drives the offline adventure through text commands sent to a Session, then checks the screen
 * dump from Session.Show, scene objects found by path, and the values Controller stores.
 * StartWithSpells and StartGame both open the offline game from the main page. StartWithSpells
 * first grants points and buys spell charges in the magic shop, so the game's spell buttons
 * appear. Face and direct position writes place the player next to a target instead of walking
 * there, and waits let the scene's own timing run. Several tests then call TestGame.Relaunch to
 * check that what was found, bought or killed still holds on the next launch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The offline adventure's spells, family, pickups, bosses and weather, played through the host's scene.
/// </summary>
public class AdventureTests
{
    /// <summary>
    /// Read anew on each use rather than cached, so after a relaunch it returns whatever player
    /// SharedController holds at that moment.
    /// </summary>
    static KTPlayer Player => GameController.SharedController().player;

    /// <summary>
    /// Returns the one component of type T whose transform path equals path. First throws
    /// InvalidOperationException when nothing matches, which fails the test at that lookup.
    /// FindObjectsOfType only sees active objects, so an inactive or destroyed object also fails
    /// the lookup.
    /// </summary>
    static T Scene<T>(string path) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => SceneKit.PathOf(c.transform) == path);
    }

    /// <summary>Buys the spells in the magic shop with points given, then starts the offline game.</summary>
    static Session StartWithSpells(params string[] spells)
    {
        Session session = TestGame.Start();
        // Points are granted first so that the shop purchases below can be paid for.
        Controller.UpdateCurrency(20000);
        session.Run("set Canvas/toggles/magicToggle true");
        foreach (string spell in spells)
        {
            // Each press buys one charge, so passing a name twice, as the boss test does with
            // kSuper, buys two charges.
            session.Run("call MagicSpellButton@Canvas/menu/menuA/magic/" + spell + " OnPurchasePressed");
        }
        // Returns to the main page before starting, since the start commands are sent to
        // MainPageUI.
        session.Run("set Canvas/toggles/mainPageToggle true");
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        return session;
    }

    /// <summary>Puts the player that far in front of the target, facing it.</summary>
    static void Face(Component target, float distance)
    {
        // Only z is offset and the rotation is reset to identity, so the player's forward (+z)
        // points straight at the target. For example, a distance of 80 puts the player 80 units
        // behind the target on z.
        Player.transform.position = target.transform.position - new Vector3(0f, 0f, distance);
        Player.transform.rotation = Quaternion.identity;
    }

    [Fact]
    public void EachSpellSpendsAChargeAndCastsOnTheNearestEnemies()
    {
        // Buys one charge of each of six spells; kIceBall is not among them, which is why its
        // button must be missing from the screen.
        Session session = StartWithSpells("kInvincibility", "kHealth", "kFireball", "kLightening", "kPoison", "kSuper");
        Enemy spider = Scene<Enemy>("GiantBosses/GiantSpider");
        string screen = Session.Show();
        Assert.Contains("Canvas/game/fireballButton: button", screen);
        Assert.DoesNotContain("Canvas/game/iceBallButton", screen);

        // The ball flies over the ground, bursts where it lands and hurts what is around it.
        Face(spider, 80f);
        session.Run("call Button@Canvas/game/fireballButton OnPointerClick null");
        // The fireball button goes away as soon as its only charge is spent.
        Assert.DoesNotContain("fireballButton", Session.Show());
        Assert.Equal(0, MagicSpellButton.GetMagicSpellCount(MagicType.kFireball));
        // The 4.5 seconds give the ball time to cross the 80 units and burst.
        session.Run("wait 4.5");
        // Spider health is tracked cumulatively from 400: the fireball takes 44 here, then
        // lightning takes 22 and poison 176 below, so each later expectation subtracts every
        // earlier hit.
        Assert.Equal(400 - 44, spider.health);

        session.Run("call Button@Canvas/game/invincibilityButton OnPointerClick null");
        Assert.True(Player.isInvincible);
        // Index 1 is the controller's second AudioSource, which is expected to start playing with
        // invincibility.
        Assert.True(GameController.SharedController().GetComponents<AudioSource>()[1].isPlaying);
        Assert.Equal("Invincibility", Player.myRenderer[0].material.name);

        // Lightning reaches three times the attack radius; the poison shot bursts on the enemy.
        Face(spider, 12f);
        session.Run("call Button@Canvas/game/lighteningButton OnPointerClick null");
        session.Run("wait 1");
        // Exactly one Propeller must exist in the scene one second after the lightning cast.
        Assert.Single(Object.FindObjectsOfType<Propeller>());
        Assert.Equal(400 - 44 - 22, spider.health);
        Face(spider, 20f);
        session.Run("call Button@Canvas/game/poisonButton OnPointerClick null");
        session.Run("wait 1");
        Assert.Equal(400 - 44 - 22 - 176, spider.health);

        // Invincibility was cast before the lightning and has worn off after these further four
        // seconds, so the Invincibility material is gone as well.
        session.Run("wait 4");
        Assert.False(Player.isInvincible);
        Assert.NotEqual("Invincibility", Player.myRenderer[0].material.name);

        // The super spell's shots finish the spider as an attack would: its reward is collected.
        Face(spider, 20f);
        session.Run("call Button@Canvas/game/superButton OnPointerClick null");
        session.Run("wait 1");
        // Left at 400 - 44 - 22 - 176 = 158 health, the spider dies from the super spell's shots,
        // and its rewardValue shows as collected points.
        Assert.Equal(Constants.EnemyState.kEnemyDead, spider.State);
        Assert.Contains("pointsCollectedUI: Points: " + spider.rewardValue, Session.Show());

        // Takes 400 off the health meter so the health spell has something to refill; a reading of
        // 1.00 afterwards means the spell fills the meter completely.
        GameController.SharedController().uiController.ReduceHealth(400);
        session.Run("call Button@Canvas/game/healthButton OnPointerClick null");
        Assert.Contains("Canvas/game/health/fillImage: 1.00", Session.Show());
        // The whole sequence must leave Engine.Errors empty.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NoSpellIsCastWithoutAChargeOrOnceTheGameIsOver()
    {
        Session session = StartWithSpells("kFireball");
        // The ice ball was never bought, so its button is absent and Session.Run answers with a
        // reply starting "no active" instead of clicking.
        Assert.StartsWith("no active", session.Run("call Button@Canvas/game/iceBallButton OnPointerClick null"));

        // A meter runs empty: the game ends and the HUD stays a moment, but casts nothing.
        session.Run("call GameController SliderEmpty");
        // The fireball button is still on screen, so the click goes through with an empty reply.
        // The checks below show that the charge was kept (still 1) and that no MagicBall was
        // fired.
        Assert.Equal("", session.Run("call Button@Canvas/game/fireballButton OnPointerClick null"));
        session.Run("wait 1");
        Assert.Equal(1, MagicSpellButton.GetMagicSpellCount(MagicType.kFireball));
        Assert.Empty(Object.FindObjectsOfType<MagicBall>());
    }

    /// <summary>
    /// Opens the offline game without buying anything, for tests that need no spells.
    /// </summary>
    static Session StartGame()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        return session;
    }

    [Fact]
    public void ATouchedMateBecomesAFriendThatFollowsAndAnswersTheCall()
    {
        Session session = StartGame();
        FamilyMember mate = Scene<FamilyMember>("Family/Mate");
        // Two units short of the mate on z counts as touching it. Half a second later, member 1 is
        // stored as a friend and is in the player's familyMembers.
        Player.transform.position = mate.transform.position - new Vector3(0f, 0f, 2f);
        session.Run("wait 0.5");
        Assert.True(Controller.IsFamilyFriend(1));
        Assert.Contains(mate, Player.familyMembers);

        // Moved 30 units away, the mate must close to within 25 units in three seconds, which
        // shows that it follows.
        Player.transform.position = mate.transform.position + new Vector3(0f, 0f, 30f);
        session.Run("wait 3");
        Assert.InRange(Vector3.Distance(mate.transform.position, Player.transform.position), 0f, 25f);

        // With no enemy near, the call is invoked on GameUI directly and answers with the no-enemy
        // message.
        session.Run("call GameUI OnCallPressed");
        session.Run("wait 0.3");
        Assert.Contains("messages/messageText: No enemy nearby!", Session.Show());

        // An enemy comes for the player: the call button shows and sends the family at it, once
        // a member can help.
        Face(Scene<Enemy>("GiantBosses/ClanLeader"), 10f);
        // A second lets the clan leader notice the player and come.
        session.Run("wait 1");
        // isHelpful is switched off and then on around the two clicks, so that the same mate
        // yields both the refusal message and the help message.
        mate.isHelpful = false;
        session.Run("call Button@Canvas/game/callButton OnPointerClick null");
        session.Run("wait 0.3");
        Assert.Contains("messages/messageText: No family member can help now!", Session.Show());
        mate.isHelpful = true;
        session.Run("call Button@Canvas/game/callButton OnPointerClick null");
        session.Run("wait 0.3");
        Assert.Contains("messages/messageText: Your family is coming to help!", Session.Show());
        Assert.True(mate.IsHelping);
    }

    [Fact]
    public void TheLastMateFoundShowsTheTipAndStaysAFriend()
    {
        Session session = StartGame();
        // Members 2 to 6 are unlocked directly, so the mate touched below (member 1) is the last
        // one found.
        foreach (int number in new[] { 2, 3, 4, 5, 6 })
        {
            Controller.UnlockFamilyMember(number);
        }
        Player.transform.position = Scene<FamilyMember>("Family/Mate").transform.position - new Vector3(0f, 0f, 2f);
        session.Run("wait 0.5");
        Assert.Contains("messages/helpText: All Family Members Found!", Session.Show());

        // Member 1's friendship must survive a relaunch.
        TestGame.Relaunch();
        Assert.True(Controller.IsFamilyFriend(1));
    }

    [Fact]
    public void TheCubAndTheEditorsDoneWearTheSkinsAndTattoosChosen()
    {
        TestGame.Start();
        // Slot 4's skin index 3 and tattoo index 2 are stored before the relaunch; the checks
        // below expect them on the Cub.
        Controller.SetTextureIndex(4, 3);
        Controller.SetTatooIndex(4, 2);
        Session session = TestGame.Relaunch();
        // Half a second lets the relaunched scene apply the stored choices.
        session.Run("wait 0.5");
        CharacterEditor editor = GameController.SharedController().characterEditor;
        Renderer cub = Scene<Cub>("Family/Cub").meshRenderers[0];
        // The Cub's first material takes editor.mats[3]'s texture and its second material takes
        // tatooTextures[2], matching the indices 3 and 2 stored above.
        Assert.Same(editor.mats[3].mainTexture, cub.material.mainTexture);
        Assert.Same(editor.tatooTextures[2], cub.materials[1].mainTexture);

        Controller.UpdateCurrency(20000);
        // Option 1 is bought and confirmed with Done, so it becomes the player's skin and slot 0's
        // stored texture index becomes 1.
        session.Run("call MainPageUI OnEditorPressed");
        session.Run("call EventTrigger@Canvas/characterEditor/option1 OnPointerClick null");
        session.Run("call CharacterEditor PurchaseButtonPressed");
        session.Run("call Button@Canvas/characterEditor/done OnPointerClick null");
        Assert.Same(editor.mats[1].mainTexture, Player.myRenderer[0].material.mainTexture);
        Assert.Equal(1, Controller.GetTextureIndex(0));
    }

    [Fact]
    public void EachFindDoesItsPartOnceWhenThePlayerWalksIntoIt()
    {
        Session session = StartGame();
        // Pairs each find's scene path with the message line expected once the player reaches it.
        string[][] finds =
        {
            new[] { "MagicItems/Book", "helpText: You found a Magic Book!" },
            new[] { "MagicItems/Cauldron", "helpText: You found a Magic Item!" },
            new[] { "MagicItems/Chest", "helpText: You found a Chest!" },
            new[] { "MagicItems/Gem", "helpText: You found a Gem!" },
            new[] { "MagicItems/Nymph", "helpText: The Nymph gave you a Potion!" },
            new[] { "MagicItems/Surprise", "messageText: Surprise!" },
            new[] { "MagicItems/WiseCat", "helpText: Eat to keep your hunger bar full." },
            new[] { "World/Bonfire", "helpText: Spawn Point Unlocked!" },
        };
        foreach (string[] find in finds)
        {
            Vector3 position = Scene<Transform>(find[0]).position;
            // The player is placed 1.5 units short on z, at ground height, which is close enough
            // to trigger the find within the 0.2 second wait.
            Player.transform.position = new Vector3(position.x, 0f, position.z - 1.5f);
            session.Run("wait 0.2");
            Assert.Contains("Canvas/messages/" + find[1], Session.Show());
        }
        // One stored flag per kind of find: orange book, blue cauldron, gold chest, red gem and
        // red potion.
        Assert.True(Controller.IsBookUnlocked(BookType.kOrange) && Controller.IsOtherMagicItemUnlocked(OtherMagicItemType.kCauldronBlue)
            && Controller.IsChestUnlocked(ChestType.kChestGold) && Controller.IsGemUnlocked(GemType.kGemRed) && Controller.IsPotionUnlocked(PotionType.kRed));
        // The bonfire unlocks spawn point 2, and that spawn point's fire object becomes active.
        Assert.True(Controller.IsSpawnPointUnlocked(2));
        Assert.True(Scene<Transform>("SpawnPoints/SpawnPoint2/Fire").gameObject.activeSelf);

        // What was found is gone, in the next game too; the wise cat gives its next tip.
        TestGame.Relaunch();
        // Concat<Component> widens Book's sequence so that the Chest and Nymph results can be
        // appended; none of the three may remain after the relaunch.
        Assert.Empty(Object.FindObjectsOfType<Book>().Concat<Component>(Object.FindObjectsOfType<Chest>()).Concat(Object.FindObjectsOfType<Nymph>()));
        // The wise cat's index for 3 has moved on to 1, its next tip.
        Assert.Equal(1, Controller.GetWiseIndex(3));
    }

    [Fact]
    public void ALogPaysOnceAndTheLastCompletesTheHomeBase()
    {
        Session session = StartGame();
        // Records every log touch except the player's own touch of log 1. Log 1 is touched only by
        // mates 1 to 4, while logs 2 to 4 are touched by the player and all four mates.
        for (int log = 1; log <= 4; log++)
        {
            if (log > 1)
            {
                Controller.TouchLog(Constants.LogOwner.kOwnerPlayer, log, -1);
            }
            for (int mate = 1; mate <= 4; mate++)
            {
                Controller.TouchLog(Constants.LogOwner.kOwnerPlayerMate, log, mate);
            }
        }
        // The 3.1 seconds let the three-second opening camera circle finish, since movement input
        // is ignored until then.
        session.Run("wait 3.1");
        // From (-60, 0, 17) facing +z, moving at 3 for one second walks the player into log 1.
        // That single touch pays 100 points, completes the home base and leaves no Log in the
        // scene.
        Player.transform.position = new Vector3(-60f, 0f, 17f);
        Player.transform.rotation = Quaternion.identity;
        session.Run("move 0 3");
        session.Run("wait 1");
        session.Run("move 0 0");
        string screen = Session.Show();
        Assert.Contains("pointsCollectedUI: Points: 100", screen);
        Assert.Contains("messages/helpText: Your Home Base is Complete!", screen);
        Assert.Empty(Object.FindObjectsOfType<Log>());
        // The currency total equals the single 100-point payment.
        Assert.Equal(100, Controller.GetCurrency());
    }

    [Fact]
    public void BossesKilledAreRecordedAndTheLastWinsTheGameOnce()
    {
        // Two super charges, one for each boss fight below.
        Session session = StartWithSpells("kSuper", "kSuper");
        // Clans 2 and 3 and the spider boss are recorded as killed up front, so the clan leader is
        // the one clan left to beat.
        Controller.KillEnemyClan(2);
        Controller.KillEnemyClan(3);
        Controller.KillSuperBoss(Constants.EnemyBossType.kBossSpider);

        // At 15 units the super spell's shots reach the boss, and 1.5 seconds lets them land.
        Face(Scene<Enemy>("GiantBosses/ClanLeader"), 15f);
        session.Run("call Button@Canvas/game/superButton OnPointerClick null");
        session.Run("wait 1.5");
        Assert.Contains("messages/helpText: Clan Boss Defeated!", Session.Show());
        // Defeating the clan leader records clan 1 as killed.
        Assert.True(Controller.IsEnemyClanKilled(1));

        // With clan 4 also recorded, the spider is the last boss left, and killing it brings both
        // the all-bosses message and the win message.
        Controller.KillEnemyClan(4);
        Face(Scene<Enemy>("GiantBosses/GiantSpider"), 15f);
        session.Run("call Button@Canvas/game/superButton OnPointerClick null");
        session.Run("wait 1.5");
        string screen = Session.Show();
        Assert.Contains("messages/helpText: All Bosses have been Defeated!", screen);
        Assert.Contains("messages/messageText: Congratulations! / You have won the game!", screen);
        Assert.False(Controller.IsGameWon());

        // Defeated bosses stay away in later games.
        TestGame.Relaunch();
        // After the relaunch no enemy may sit under the GiantBosses parent. The ?. operator keeps
        // enemies without a parent from throwing.
        Assert.DoesNotContain(Object.FindObjectsOfType<Enemy>(), enemy => enemy.transform.parent?.name == "GiantBosses");
    }

    [Fact]
    public void RainWithLightningAndSnowComeAndGoAndFollowTheEffectsVolume()
    {
        // Starts without opening the game, so the weather times can be set before the offline game
        // begins.
        Session session = TestGame.Start();
        // The scene's weather comes after minutes; these times (in minutes) make it come in seconds.
        EffectsHandler weather = GameController.SharedController().effectsHandler;
        (weather.firstRainTime, weather.rainDurationInMinutes, weather.firstSnowTime, weather.snowDurationInMinutes) = (0.1f, 0.2f, 0.4f, 0.1f);
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        session.Run("wait 1");
        session.Run("call GameUI OnMenuPressed");
        session.Run("set Canvas/toggles/settingsToggle true");
        session.Run("set Canvas/menu/menuA/settings/sfxSlider 0.3");
        session.Run("set Canvas/toggles/mainPageToggle true");
        session.Run("call Button@Canvas/closeButton OnPointerClick null");
        AudioSource rain = weather.rainEffects[0].GetComponent<AudioSource>();
        // The SFX slider set to 0.3 reaches both the rain's AudioSource and every family member's
        // speakSource, compared to three decimals.
        Assert.Equal(0.3f, rain.volume, 3);
        Assert.All(Object.FindObjectsOfType<FamilyMember>(), member => Assert.Equal(0.3f, member.speakSource.volume, 3));

        var lightning = Object.FindObjectOfType<DigitalRuby.ThunderAndLightning.ThunderAndLightningScript>();
        AudioSource music = GameController.SharedController().GetComponent<AudioSource>();
        // Counting from the game's start, the waits end at about 6.5, 16.5, 18.5, 24.5 and 30.5
        // seconds, each just past one of the switch points above. Snow mutes the music, which
        // returns to the stored music value when the snow ends. The lightning strike count stays
        // at 2 once the rain has stopped.
        session.Run("wait 5.5");
        Assert.True(rain.gameObject.activeSelf);
        session.Run("wait 10");
        Assert.Equal(2, lightning.strikeCount);
        session.Run("wait 2");
        Assert.False(rain.gameObject.activeSelf);
        session.Run("wait 6");
        Assert.True(weather.snowEffects[0].activeSelf);
        Assert.Equal(0f, music.volume);
        session.Run("wait 6");
        Assert.False(weather.snowEffects[0].activeSelf);
        Assert.Equal(Controller.GetMusicValue(), music.volume);
        Assert.Equal(2, lightning.strikeCount);
    }
}
