/*
 * Exercises the main menu pages through text commands: upgrades, the magic shop, point packs and
 * reward videos, settings, the character editor, and the in-game menu and map. Each test checks
 * the screen dump from Session.Show and the values Controller stores. Two tests go past the UI.
 * One invokes the store's private purchase callback through reflection, and one redirects Console
 * output to count interstitial ads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Path prefix of the menu pages under the canvas.
    /// </summary>
    const string Menu = "Canvas/menu/menuA/";

    [Fact]
    public void UpgradesTakeTheirPriceDoubleItFillTheBarAndHideAtFull()
    {
        Session session = TestGame.Start();
        session.Run("set Canvas/toggles/upgradesToggle true");
        // With no points, the first strength upgrade is refused and strength stays at its starting
        // 800.
        session.Run("call UpgradesUI OnUpgradeStrengthPressed");
        Assert.Contains("popup/messageText: Not enough Adventure / Points to purchase this item.", Session.Show());
        Assert.Equal(800, Controller.GetStrength());

        Controller.UpdateCurrency(60000);
        // The first strength upgrade costs 100 (60000 down to 59900), adds 20 strength and doubles
        // the shown price to 200.
        session.Run("call UpgradesUI OnUpgradeStrengthPressed");
        Assert.Equal(820, Controller.GetStrength());
        Assert.Equal(59900, Controller.GetCurrency());
        string screen = Session.Show();
        Assert.Contains("upgrades/strengthButton/price: 200 AP", screen);
        Assert.Contains("upgrades/strengthSlider/fillImage: 0.20", screen);

        // Nine attack upgrades at prices doubling from 100 cost 100 + 200 + ... + 25600 = 51100;
        // they fill the attack bar and remove its button.
        for (int i = 0; i < 9; i++)
        {
            session.Run("call UpgradesUI OnUpgradeAttackPressed");
        }
        screen = Session.Show();
        Assert.Contains("upgrades/attackSlider/fillImage: 1.00", screen);
        Assert.DoesNotContain("upgrades/attackButton", screen);
        Assert.Equal(59900 - 51100, Controller.GetCurrency());
    }

    [Fact]
    public void AnUnlockedSpellIsBoughtWithThePointsAndALockedOneNamesItsLevel()
    {
        Session session = TestGame.Start();
        Controller.UpdateCurrency(700);
        session.Run("set Canvas/toggles/magicToggle true");
        // Two purchases with 700 points: the first costs 500 and leaves 200, so the second is
        // refused and the count stays at 1.
        session.Run("call MagicSpellButton@" + Menu + "magic/kInvincibility OnPurchasePressed");
        session.Run("call MagicSpellButton@" + Menu + "magic/kInvincibility OnPurchasePressed");
        string screen = Session.Show();
        Assert.Contains("magic/kInvincibility/count/countText: 1", screen);
        Assert.Contains("popup/messageText: Not enough Adventure / Points to purchase this item.", screen);
        Assert.Equal(200, Controller.GetCurrency());

        // The ice ball needs level 2, so pressing it shows the level message and buys nothing.
        session.Run("call MagicSpellButton@" + Menu + "magic/kIceBall OnPurchasePressed");
        Assert.Contains("popup/messageText: You must achieve level 2 to purchase this item.", Session.Show());
        Assert.Equal(0, MagicSpellButton.GetMagicSpellCount(MagicType.kIceBall));
    }

    [Fact]
    public void APackPressReachesTheStoreAndTheMenuEndsTheWait()
    {
        Session session = TestGame.Start();
        session.Run("set Canvas/toggles/getPointsToggle true");
        // Pack 2 goes through the store, which declines the payment here, so nothing is credited.
        session.Run("call GetPointsUI OnPurchaseInApp2");
        Assert.Contains("popup/messageText: The purchase did not complete. / PaymentDeclined", Session.Show());
        Assert.Equal(0, Controller.GetCurrency());

        // What the store hands on for a paid and valid receipt.
        typeof(IAPController).GetMethod("OnPurchaseEnd", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(IAPController.SharedController(), new object[] { true, IAPController.PACK_2, "" });
        // The private callback credits Controller.inApp2Points, which the points page shows as
        // 200,000.
        Assert.Equal(Controller.inApp2Points, Controller.GetCurrency());
        Assert.Contains("getPoints/adventurePointsText: 200,000", Session.Show());
    }

    [Fact]
    public void FreeVideoPointsGrowAndTwoXDoublesGainsWithACountDown()
    {
        Session session = TestGame.Start();
        session.Run("set Canvas/toggles/getPointsToggle true");
        // Each rewarded video confirmed with Yes pays more than the last: 200, then 300, and the
        // next one is offered at 400.
        for (int i = 0; i < 2; i++)
        {
            session.Run("call GetPointsUI OnShowRewardedVideoPressed");
            session.Run("call TwoButtonPopup YesButtonClicked");
        }
        Assert.Equal(200 + 300, Controller.GetCurrency());
        Assert.Contains("freeVideoBonusPointsText: Get 400 Free Points", Session.Show());

        session.Run("set Canvas/toggles/mainPageToggle true");
        // 2X is switched on through the popup's Yes, so the 100 added afterwards counts double:
        // 500 + 200 = 700.
        session.Run("call MainPageUI On2XPressed");
        session.Run("call TwoButtonPopup YesButtonClicked");
        Controller.UpdateCurrency(100);
        Assert.Equal(700, Controller.GetCurrency());

        // Pressing 2X again while it is active shows the time left; within 0.1 seconds of a
        // ten-minute countdown it reads 10:00 or 09:5x.
        session.Run("call MainPageUI On2XPressed");
        session.Run("wait 0.1");
        Assert.Matches("popup/messageText: You are getting 2X Points /  / (10:00|09:5\\d)", Session.Show());
    }

    [Fact]
    public void SettingsApplyMusicAtOnceSaveOnCloseAndCycleQuality()
    {
        Session session = TestGame.Start();
        AudioSource music = GameController.SharedController().soundManager.GetComponents<AudioSource>()[0];
        float heard = -1f;
        // The handler records what AdjustVolume sends, and -1 means it has not fired.
        GameController.SharedController().soundManager.AdjustVolume += volume => heard = volume;

        session.Run("set Canvas/toggles/settingsToggle true");
        session.Run("set " + Menu + "settings/musicSlider 0.3");
        session.Run("set " + Menu + "settings/sfxSlider 0.5");
        // The music slider changes the music source at once, while the SFX value is only sent
        // through AdjustVolume when the settings page is left.
        Assert.Equal(0.3f, music.volume);
        Assert.Equal(-1f, heard);

        session.Run("set Canvas/toggles/mainPageToggle true");
        // Leaving the settings page also stores the music value.
        Assert.Equal(0.3f, Controller.GetMusicValue());
        Assert.Equal(0.5f, heard);

        session.Run("set Canvas/toggles/settingsToggle true");
        // Each press moves the quality label one step, and three presses go Medium, Low, High.
        foreach (string quality in new[] { "Medium", "Low", "High" })
        {
            session.Run("call QualityButton OnPressed");
            Assert.Contains("qualityButton/qualityText: " + quality, Session.Show());
        }
    }

    [Fact]
    public void TheEditorSellsALockedSkinOrTattooForItsPriceAndKeepsOnlyBoughtChoices()
    {
        Session session = TestGame.Start();
        Controller.UpdateCurrency(200);
        session.Run("call MainPageUI OnEditorPressed");
        // Option 2 is locked and priced at 5000, so with 200 points the purchase is refused and
        // the lock stays.
        session.Run("call EventTrigger@Canvas/characterEditor/option2 OnPointerClick null");
        Assert.Contains("purchaseButton/priceText: Unlock with 5000", Session.Show());
        session.Run("call CharacterEditor PurchaseButtonPressed");
        string screen = Session.Show();
        Assert.Contains("popup/messageText: Not enough Adventure / Points to purchase this item.", screen);
        Assert.Contains("option2/ico_locked", screen);
        Assert.Equal(200, Controller.GetCurrency());

        Controller.UpdateCurrency(10000);
        // With 10200 points the 5000 purchase goes through, leaving 5200, and the lock icon goes
        // away.
        session.Run("call CharacterEditor PurchaseButtonPressed");
        Assert.Equal(5200, Controller.GetCurrency());
        Assert.DoesNotContain("option2/ico_locked", Session.Show());

        // Tattoo 5 is the first beyond the treasure ones, so it is sold for points.
        session.Run("set Canvas/characterEditor/types/Tatoo true");
        session.Run("call EventTrigger@Canvas/characterEditor/option5 OnPointerClick null");
        Assert.Contains("purchaseButton/priceText: Unlock with 5000", Session.Show());
        // The tattoo costs the same 5000, leaving 200, and is stored as purchased for slot 0.
        session.Run("call CharacterEditor PurchaseButtonPressed");
        Assert.Equal(200, Controller.GetCurrency());
        Assert.True(Controller.IsTatooPurchased(0, 5));
        Assert.DoesNotContain("option5/ico_locked", Session.Show());
        session.Run("call Button@Canvas/characterEditor/close OnPointerClick null");
        // Closing the editor keeps the bought skin 2 as slot 0's texture index.
        Assert.Equal(2, Controller.GetTextureIndex(0));

        session.Run("call MainPageUI OnEditorPressed");
        // Option 3 is only viewed, not bought, so closing leaves index 2 in place.
        session.Run("call EventTrigger@Canvas/characterEditor/option3 OnPointerClick null");
        session.Run("call Button@Canvas/characterEditor/close OnPointerClick null");
        Assert.Equal(2, Controller.GetTextureIndex(0));
    }

    [Fact]
    public void TheMapAndMenuPauseTheGameAndEveryThirdPressShowsAnAd()
    {
        Session session = TestGame.Start();
        session.Run("call MainPageUI OnOfflineGamePressed");
        session.Run("call MainPageUI OnStartOfflineGamePressed");
        // Console output is captured so the ad message can be counted; the finally block restores
        // the real console even when an assertion fails.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            for (int i = 0; i < 3; i++)
            {
                session.Run("call GameUI OnMenuPressed");
                // Opening the menu stops interaction and shows the main page, and closing it
                // brings back the game HUD.
                Assert.False(GameController.SharedController().CanInteract);
                Assert.Contains("mainPage/gameTitleText", Session.Show());
                session.Run("call Button@Canvas/closeButton OnPointerClick null");
                Assert.True(GameController.SharedController().CanInteract);
                Assert.Contains("Canvas/game/attack: button", Session.Show());
            }
            // The map hides the main page; the menu after it shows the main page again.
            session.Run("call UIHandler OnMiniMapPressed");
            Assert.False(GameController.SharedController().CanInteract);
            Assert.DoesNotContain("mainPage", Session.Show());
            session.Run("call Button@Canvas/closeButton OnPointerClick null");
            session.Run("call GameUI OnMenuPressed");
            Assert.Contains("mainPage/gameTitleText", Session.Show());
        }
        finally
        {
            Console.SetOut(console);
        }
        // Five presses in all (the menu three times, the map, then the menu once more) must give
        // exactly one interstitial.
        Assert.Single(log.ToString().Split('\n'), line => line.Contains("Interstitial shown"));
        Assert.Empty(Engine.Errors);
    }
}
