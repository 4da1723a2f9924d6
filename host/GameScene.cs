/*
 * Builds the game's single scene in code. Start registers Build under the scene name and loads it.
 * Build creates the GameController with its settings, sounds and controllers, then builds the
 * canvas, then the world, and calls Wire and Activate last, once every object exists. CurrentSkin
 * is set before BuildWorld because the online player is registered under it. The canvas helpers
 * make each menu page, the character editor, the HUD and the popups, and connect buttons, toggles
 * and sliders directly to handlers on the components they sit on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The game's one scene, built in code as the scene file held it: the GameController with its
/// settings and parts, the menu and HUD canvas, and the world (GameScene.World.cs).
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// One name is used both to register the builder and to load the scene.
    /// </summary>
    public const string Name = "Game";

    /// <summary>Registers the scene for reloads and loads it.</summary>
    public static void Start()
    {
        // Registering comes before loading so that the load can find Build.
        SceneManager.Register(Name, Build);
        SceneManager.LoadScene(Name);
        Engine.Frame();
    }

    static void Build()
    {
        GameObject root = Root("GameController");
        GameController game = root.AddComponent<GameController>();
        game.mainCharacterName = "Wolf";
        game.gameTitleMenu = "Animal Adventure";
        game.iosBundleId = "com.example.animaladventure";
        game.googlePlayBundleId = "com.example.animaladventure";
        game.amazonBundleId = "com.example.animaladventure";
        game.appleId = "1000000000";
        game.shareMessage = "Play Animal Adventure with me! ";
        game.photonAppId = "animal-adventure-local";
        game.maxPlayerKills = 8;
        game.timeInMinutesFor2X = 10;
        // This has to be set before BuildWorld, which registers the online player under
        // "Wolf/Player".
        game.CurrentSkin = "Wolf";
        game.NewEffectYAddValue = 1f;
        // The editor's preview model is a prefab of its own, separate from the world's models.
        game.characterEditorPrefab = PreviewModel();
        SoundManager sounds = root.AddComponent<SoundManager>();
        sounds.invincibilityClip = Clip("Invincibility");
        sounds.healthRefillClip = Clip("Health-Refill");
        sounds.logTouchClip = Clip("Log-Touch");
        sounds.clanBossDefeatClip = Clip("Boss-Defeat");
        sounds.allBossesDefeatClip = Clip("All-Bosses-Defeat");
        sounds.allClanBossesDefeatClip = Clip("All-Clans-Defeat");
        root.AddComponent<UIController>();
        root.AddComponent<ScoringController>().boardId = "animal_adventure_online";

        // The canvas comes before the world, and Wire and Activate run only after both are
        // complete.
        BuildCanvas();
        BuildWorld(game);
        Wire();
        Activate();
    }

    /// <summary>The character editor's spinning preview model.</summary>
    static Animator PreviewModel()
    {
        GameObject model = Prefab("PreviewModel");
        SkinnedMeshRenderer body = Make<SkinnedMeshRenderer>("body", model);
        body.material = new Material(Shader.Find("Standard"));
        // The material just assigned is reused as the first of two, with a new second one.
        body.materials = new[] { body.material, new Material(Shader.Find("Standard")) };
        model.AddComponent<ChildRenderersSelection>().childRenderers = new[] { body };
        Animator animator = model.AddComponent<Animator>();
        animator.SetClip("Idle", 1f);
        return animator;
    }

    static void BuildCanvas()
    {
        GameObject canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        UIHandler handler = canvas.AddComponent<UIHandler>();

        UIMessagesPanel messages = Make<UIMessagesPanel>("messages", canvas);
        messages.familyAskPopup = TwoButtons("familyAskPopup", messages);

        MenuUI menu = Make<MenuUI>("menu", canvas);
        // menuA holds every menu page, and all pages except the main page start inactive.
        menu.menuAObj = Obj("menuA", menu);
        menu.popup = Make<Popup>("popup", menu, false);
        menu.popup.okButton = Button("ok", menu.popup, menu.popup.OnOkPressed);
        menu.twoButtonPopup = TwoButtons("twoButtonPopup", menu);

        MainPageUI mainPage = Make<MainPageUI>("mainPage", menu.menuAObj);
        UpgradesUI upgrades = Make<UpgradesUI>("upgrades", menu.menuAObj, false);
        upgrades.strengthSlider = Bar("strengthSlider", upgrades);
        upgrades.attackSlider = Bar("attackSlider", upgrades);
        upgrades.staminaSlider = Bar("staminaSlider", upgrades);
        // Each price sits on its upgrade button, which a full bar hides.
        upgrades.strengthUpgradeText = Make<Text>("price", Button("strengthButton", upgrades, upgrades.OnUpgradeStrengthPressed));
        upgrades.attackUpgradeText = Make<Text>("price", Button("attackButton", upgrades, upgrades.OnUpgradeAttackPressed));
        upgrades.staminaUpgradeText = Make<Text>("price", Button("staminaButton", upgrades, upgrades.OnUpgradeStaminaPressed));
        CraftItemsUI craft = Make<CraftItemsUI>("magic", menu.menuAObj, false);
        // Spells are in enum value order. The index gives the unlock level and the price 500 + 250
        // × i, so i = 0 costs 500, i = 1 costs 750 and i = 3 costs 1250.
        MagicType[] spells = (MagicType[])System.Enum.GetValues(typeof(MagicType));
        for (int i = 0; i < spells.Length; i++)
        {
            MagicSpellButton spell = Make<MagicSpellButton>(spells[i].ToString(), craft);
            spell.magicType = spells[i];
            spell.unlockLevel = i;
            spell.purchasePrice = 500 + 250 * i;
            spell.purchaseCount = 1;
            spell.unlockLevelText = Make<Text>("unlockLevelText", Obj("lock", spell));
            spell.countText = Make<Text>("countText", Obj("count", spell));
        }
        GetPointsUI getPoints = Make<GetPointsUI>("getPoints", menu.menuAObj, false);
        string[] packs = { "pack1", "pack2", "pack3", "valuePack" };
        // One InAppButton per pack, in the same order as the pack names.
        getPoints.buttons = packs.Select(p => Make<InAppButton>(p, getPoints)).ToArray();
        SettingsUI settings = Make<SettingsUI>("settings", menu.menuAObj, false);
        settings.qualityButton = Make<QualityButton>("qualityButton", settings);
        settings.musicSlider = Make<Slider>("musicSlider", settings);
        // The slider's value is dropped, and the handler is called without it.
        settings.musicSlider.onValueChanged.AddListener(value => settings.OnMusicValueChanged());
        settings.sfxSlider = Make<Slider>("sfxSlider", settings);
        settings.sfxSlider.onValueChanged.AddListener(value => settings.OnSFXValueChanged());
        GameObject moreGames = Obj("moreGames", menu.menuAObj, false);
        GameObject map = Obj("page_map", menu.menuAObj, false);

        // The main page holds the get-points and more-games pages, so it can open them itself.
        mainPage.getPointsObj = getPoints.gameObject;
        mainPage.moreGamesObj = moreGames;
        mainPage.nameTextField = Make<InputField>("nameTextField", mainPage);
        mainPage.nameTextField.onEndEdit.AddListener(mainPage.OnEndEditName);
        mainPage.battleItemsObj = Obj("battleItems", mainPage, false);
        BattleItems battles = mainPage.battleItemsObj.AddComponent<BattleItems>();
        battles.battleButtonPrefab = BattleButtonPrefab();

        // The bottom bar: one toggle per page, in the same order.
        BottomToggleGroup bottom = Make<BottomToggleGroup>("toggles", canvas);
        ToggleGroup group = bottom.gameObject.AddComponent<ToggleGroup>();
        // The toggles are made in page order, so toggles[i] belongs to pages[i]: 0 is main, 2 is
        // magic, 3 is get points and 5 is more games. The upgrades, settings and map toggles are
        // not stored on the main page.
        bottom.pages = new[] { mainPage.gameObject, upgrades.gameObject, craft.gameObject, getPoints.gameObject, settings.gameObject, moreGames, map };
        Toggle[] toggles = bottom.pages.Select(page => Make<Toggle>(page.name + "Toggle", bottom)).ToArray();
        foreach (Toggle toggle in toggles)
        {
            toggle.group = group;
        }
        mainPage.mainToggle = toggles[0];
        mainPage.magicToggle = toggles[2];
        mainPage.getPointsToggle = toggles[3];
        mainPage.moreGamesToggle = toggles[5];
        handler.togglesMenuObj = bottom.gameObject;
        handler.mainPageToggle = toggles[0];

        BuildCharacterEditor(canvas);
        BuildGameUI(canvas, menu);
        // The game-over panel starts inactive, with its own restart, exit and reset-bosses
        // buttons.
        GameOverUI gameOver = Make<GameOverUI>("gameOver", canvas, false);
        Button("restart", gameOver, () => gameOver.OnRestartPressed("restart"));
        Button("exit", gameOver, gameOver.OnExitPressed);
        // Declared first and assigned after, because a lambda in a local's own initializer can't
        // use that local. By the time of a click, it holds the button.
        Button resetBosses = null;
        resetBosses = Button("resetBosses", gameOver, () => gameOver.OnResetBossesPressed(resetBosses.gameObject));
        Make<FadeInFadeOut>("fade", canvas);
    }

    static BattleButton BattleButtonPrefab()
    {
        GameObject prefab = Prefab("BattleButton");
        prefab.AddComponent<Button>();
        BattleButton button = prefab.AddComponent<BattleButton>();
        // Three stars, numbered 1 to 3, each pairing an empty star image with a filled one.
        button.stars = Enumerable.Range(1, 3).Select(i => new StarGroup
        {
            emptyStar = Make<Image>("star" + i, prefab),
            filledStar = Make<Text>("filledStar" + i, prefab).gameObject.AddComponent<Image>(),
        }).ToArray();
        foreach (StarGroup star in button.stars)
        {
            star.filledStar.GetComponent<Text>().text = "*";
        }
        Wire(prefab);
        return button;
    }

    static void BuildCharacterEditor(GameObject canvas)
    {
        CharacterEditor editor = Make<CharacterEditor>("characterEditor", canvas, false);
        editor.characterToggleGroup = Make<ToggleGroup>("characters", editor);
        // Five character toggles. The first is the main character and starts on, and the other
        // four become the family toggles in the same order.
        string[] characters = { "main", "mate", "family", "family_2", "offspring" };
        Toggle[] characterToggles = characters.Select(c => Make<Toggle>(c, editor.characterToggleGroup)).ToArray();
        characterToggles[0].isOn = true;
        foreach (Toggle toggle in characterToggles)
        {
            toggle.group = editor.characterToggleGroup;
            // Only the toggle being switched on calls the handler, so one change within the group
            // causes one call, not one for the toggle going off as well.
            toggle.onValueChanged.AddListener(on => { if (on) editor.OnCharacterTogglePressed(); });
        }
        editor.mainCharacterToggle = characterToggles[0];
        editor.mainCharacterFamilyToggles = characterToggles.Skip(1).ToArray();

        editor.typeToggleGroup = Make<ToggleGroup>("types", editor);
        foreach (string type in new[] { "Texture", "Tatoo", "Call" })
        {
            Toggle toggle = Make<Toggle>(type, editor.typeToggleGroup);
            toggle.group = editor.typeToggleGroup;
            // Texture is the type selected at start.
            toggle.isOn = type == "Texture";
            toggle.onValueChanged.AddListener(on => { if (on) editor.OnTypeTogglePressed(); });
        }

        // Six option slots, each with a Toggle, an icon and a "locked" label.
        editor.optionToggles = Enumerable.Range(0, 6).Select(i =>
        {
            KTToggle option = Make<KTToggle>("option" + i, editor);
            option.gameObject.AddComponent<Toggle>();
            Make<Image>("icon", option);
            Make<Text>("ico_locked", option).text = "locked";
            return option;
        }).ToArray();
        // Three empty sprite slots and no baby items.
        editor.callButtonSprites = new Sprite[3];
        editor.babyItems = new GameObject[0];
        editor.canEditBaby = true;
        editor.purchaseButton = Button("purchaseButton", editor, editor.PurchaseButtonPressed);
        editor.priceText = Make<Text>("priceText", editor.purchaseButton);
        // Done closes the editor, which saves the bought choices, and puts them on the characters.
        Button("done", editor, () => { editor.gameObject.SetActive(false); editor.DonePressed(); });
        // Close only hides the editor and does not call DonePressed.
        Button("close", editor, () => editor.gameObject.SetActive(false));
    }

    static void BuildGameUI(GameObject canvas, MenuUI menu)
    {
        // The HUD starts inactive, and its sliders and bars fill its fields.
        GameUI hud = Make<GameUI>("game", canvas, false);
        hud.healthSlider = Make<KTSlider>("health", hud);
        hud.thirstSlider = Make<KTSlider>("thirst", hud);
        hud.hungerSlider = Make<KTSlider>("hunger", hud);
        hud.eatProgressBar = Bar("eatProgressBar", hud);
        hud.staminaSlider = Bar("stamina", hud);
        hud.levelProgressSlider = Bar("levelProgress", hud);
        hud.levelProgressSlider.gameObject.AddComponent<LevelUpProgressBar>();
        hud.levelTexts = new[] { Make<Text>("levelText", hud) };
        hud.twoButtonPopup = TwoButtons("twoButtonPopup", hud);
        hud.gameQuitPopup = Make<GameQuit>("gameQuitPopup", hud, false);
        hud.chatPanel = Make<ChatUIPanel>("chat", hud);
        Button("attack", hud, hud.OnAttackPressed);
        Button("jump", hud, hud.OnJumpPressed);
        Button("menuButton", hud, hud.OnMenuPressed);
        // The map button goes to the UIHandler that BuildCanvas added to the canvas before calling
        // this.
        Button("mapButton", hud, canvas.GetComponent<UIHandler>().OnMiniMapPressed);
        // The spell buttons (shown while their spell has charges) and the family's call button.
        hud.invincibilityButton = Button("invincibilityButton", hud, hud.OnInvincibilityPressed);
        hud.healthButton = Button("healthButton", hud, hud.OnHealthPressed);
        hud.iceBallButton = Button("iceBallButton", hud, hud.OnIceBallPressed);
        hud.fireballButton = Button("fireballButton", hud, hud.OnFireballPressed);
        hud.lighteningButton = Button("lighteningButton", hud, hud.OnLighteningPressed);
        hud.poisonButton = Button("poisonButton", hud, hud.OnPoisonPressed);
        hud.plasmaButton = Button("plasmaButton", hud, hud.OnPlasmaPressed);
        hud.superButton = Button("superButton", hud, hud.OnSuperPressed);
        hud.callButton = Button("callButton", hud, hud.OnCallPressed);
        // This button sits under the canvas, not the HUD, so hiding the HUD does not deactivate
        // it.
        canvas.GetComponent<UIHandler>().closeButtonObj = Button("closeButton", canvas.transform, hud.OnResumePressed).gameObject;
    }

    static UIProgressBar Bar(string name, Component parent)
    {
        // This overload makes a UIProgressBar. The world's Bar overload makes an EnergyBar.
        return Make<UIProgressBar>(name, parent);
    }

    static TwoButtonPopup TwoButtons(string name, Component parent)
    {
        // The popup starts inactive, with yes and no buttons bound to its own handlers.
        TwoButtonPopup popup = Make<TwoButtonPopup>(name, parent, false);
        Button("yes", popup, popup.YesButtonClicked);
        Button("no", popup, popup.NoButtonClicked);
        return popup;
    }
}
