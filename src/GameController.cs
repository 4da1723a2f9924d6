using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene root of a game: holds its parts, starts the menu and the offline or online game, and
/// shows the messages, deaths and wins of a game.
/// </summary>
public class GameController : MonoBehaviour
{
    public delegate void MateDelegate();
    public event MateDelegate MateKilled;

    /// <summary>
    /// Static so it survives the scene reload of RestartPressed; Start acts on it once.
    /// </summary>
    public static RestartType restartType = RestartType.kNone;

    public SoundManager soundManager;
    public UIController uiController;
    public EnemyGenerator enemyGenerator;
    public ScoringController scoringController;
    public SurpriseObjectController surpriseObjectController;
    public CharacterEditor characterEditor;
    public EffectsHandler effectsHandler;
    public KTPlayer player;
    public PlayerSpawnPoint[] spawnPoints;
    public Transform giantBossesParent;
    public Transform magicItemsParent;

    // Reskin details of this build.
    public string mainCharacterName;
    public string gameTitleMenu;
    public string iosBundleId;
    public string googlePlayBundleId;
    public string amazonBundleId;
    public string appleId;
    public string shareMessage;
    public string photonAppId;
    public int maxPlayerKills = 8;
    public int timeInMinutesFor2X = 10;
    public string CurrentSkin;
    public Animator characterEditorPrefab;
    public string texturePropertyName = "_MainTex";
    public float characterLightIntensity = 1f;

    public float NewEffectYAddValue;

    [HideInInspector]
    public bool ShowingMap;
    public Action<Vector2> onMove;

    static GameController sharedController;
    int collectedPoints;

    public static GameController SharedController()
    {
        if (!sharedController)
        {
            sharedController = FindObjectOfType<GameController>();
        }
        return sharedController;
    }

    public bool CanInteract { get; private set; }

    public bool HasGameStarted { get; private set; }

    /// <summary>
    /// The ids are set here rather than in Start because menu panels read them when enabled.
    /// </summary>
    void Awake()
    {
        sharedController = this;
        Controller.SetIds(mainCharacterName, gameTitleMenu, iosBundleId, googlePlayBundleId, amazonBundleId, appleId, shareMessage);
        Controller.Init();
        PointsMultiplayerController.SetReskinDetails(timeInMinutesFor2X);
        PhotonMatchMaker.SetReskinDetails(photonAppId, maxPlayerKills);
    }

    void Start()
    {
        Time.timeScale = 1f;
        IAPController.SharedController().Init();
        uiController.uIHandler.SetCharacter(characterEditorPrefab, texturePropertyName, characterLightIntensity);
        ShowMenu();

        RestartType type = restartType;
        restartType = RestartType.kNone;
        switch (type)
        {
            case RestartType.kOffline:
                Controller.isBattlesMode = false;
                uiController.uIHandler.menuUI.PlayOfflineGame();
                break;
            case RestartType.kBattles:
                FindObjectOfType<BattlesController>().Init(BattlesController.lastLevelNumber);
                break;
            case RestartType.kMoreGames:
                uiController.uIHandler.menuUI.mainPageUI.OnMoreGamesPressed();
                break;
        }
    }

    void ShowMenu()
    {
        UIHandler uIHandler = uiController.uIHandler;
        uIHandler.gameUI.gameObject.SetActive(false);
        uIHandler.gameUI.inGameMiniMapCanvasObj.SetActive(false);
        uIHandler.gameOverUI.gameObject.SetActive(false);
        uIHandler.closeButtonObj.SetActive(false);
        uIHandler.togglesMenuObj.SetActive(true);
        uIHandler.menuUI.gameObject.SetActive(true);
        uIHandler.menuUI.menuAObj.SetActive(true);
        uIHandler.mainPageToggle.isOn = true;
        uIHandler.menuUI.UpdateUI();
    }

    void ShowGameUI()
    {
        UIHandler uIHandler = uiController.uIHandler;
        uIHandler.menuUI.gameObject.SetActive(false);
        uIHandler.closeButtonObj.SetActive(false);
        uIHandler.togglesMenuObj.SetActive(true);
        uIHandler.gameUI.gameObject.SetActive(true);
        uIHandler.gameUI.inGameMiniMapCanvasObj.SetActive(true);
    }

    /// <summary>
    /// Called by MenuUI.PlayOfflineGame: the scene's player starts (KTPlayer.Start places it at a
    /// random spawn point) and the game begins; the enemy generator runs while it lasts.
    /// </summary>
    public void StartOfflineGame()
    {
        Controller.gameModeType = GameModeType.kOffline;
        player.gameObject.SetActive(true);
        StartOnlineGame(false);
        InitializeItems(player, false);
    }

    /// <summary>
    /// Starts either kind of game; the player is handed over afterwards through InitializeItems.
    /// </summary>
    public void StartOnlineGame(bool isOnline)
    {
        ShowGameUI();
        GameUI gameUI = uiController.uIHandler.gameUI;
        gameUI.Init();
        gameUI.SetupScoreText();
        gameUI.SetupChatItems(isOnline);
        gameUI.UpdateUI();
        collectedPoints = 0;
        gameUI.UpdateGameplayCurrencyText(collectedPoints);
        Controller.UpdateGamePlayCount();
        Time.timeScale = 1f;
        HasGameStarted = true;
        CanInteract = true;
    }

    public void InitializeItems(KTPlayer player, bool isOnline)
    {
        this.player = player;
        enemyGenerator.GetComponent<SmoothFollow>().target = player.transform;
        giantBossesParent.gameObject.SetActive(!isOnline);
        magicItemsParent.gameObject.SetActive(!isOnline);

        if (!isOnline)
        {
            // Online, NetworkCharacter applies these from the instantiation data.
            player.UpdateMaterial(Controller.GetTextureIndex(0));
            player.UpdateTatoo(Controller.GetTatooIndex(0));
            uiController.InitializeHealth(Controller.GetStrength());
        }
        player.StartCoroutine(player.SetupStartingSound());
        // The camera circles the player first; its end lets the player move.
        Camera.main.GetComponent<KTCamera>().StartRotation(player.transform);
    }

    /// <summary>
    /// Points collected this game; the stored currency is already updated by the caller, and the
    /// 2X bonus is counted here the same way Controller.UpdateCurrency counts it.
    /// </summary>
    public void UpdateData(int collectedCurrency, Constants.EnemyType enemyType, Constants.ExtraType extraType)
    {
        int multiplier = PointsMultiplayerController.GetMultiplayer();
        if (multiplier > 1 && collectedCurrency > 0)
        {
            collectedCurrency *= multiplier;
        }
        collectedPoints += collectedCurrency;

        if (enemyType != Constants.EnemyType.kEnemyNone)
        {
            Controller.UpdateKills((int)enemyType, 1);
        }

        GameUI gameUI = uiController.uIHandler.gameUI;
        gameUI.UpdateGameplayCurrencyText(collectedPoints);
        gameUI.UpdateGamePlayLevel();
    }

    public void RefillEnergy()
    {
        uiController.uIHandler.gameUI.RefillHealth();
        effectsHandler.ShowHeartEffect();
    }

    public void AskForHelp()
    {
        switch (player.CallFamilyMembers())
        {
            case Constants.HelpState.kHelpOn:
                player.Howl(true);
                ShowMessage("Your family is coming to help!", 3f);
                break;
            case Constants.HelpState.kHelpNoFamily:
                ShowMessage("No family member can help now!", 3f);
                break;
            default:
                ShowMessage("No enemy nearby!", 3f);
                break;
        }
    }

    /// <summary>
    /// A meter ran out (or the battle time): online the player dies and waits for a respawn,
    /// otherwise the game ends.
    /// </summary>
    public void SliderEmpty()
    {
        if (Controller.gameModeType == GameModeType.kOnline)
        {
            player.Die(PhotonMatchMaker.localPlayerAttackerId);
            return;
        }

        if (!HasGameStarted)
        {
            return;
        }

        player.GetComponent<PlayerActions>().PlayerDeath();
        if (Controller.isBattlesMode)
        {
            BattlesController battlesController = FindObjectOfType<BattlesController>();
            battlesController.GameOver();
            if (battlesController.maxTimerDuration <= 0)
            {
                battlesController.PlayOutOfTimeSound();
            }
            else
            {
                battlesController.PlayLostSound();
            }
        }
        EndGame();
    }

    public void SliderLessThan20(string message)
    {
        ShowMessage(message, 3f);
    }

    public void ShowMessage(string message, float duration)
    {
        UIMessagesPanel messagesPanel = uiController.uIHandler.messagesPanel;
        messagesPanel.SetMessageText(message);
        messagesPanel.ShowMessageText();
        CancelInvoke("HideMessage");
        Invoke("HideMessage", duration);
    }

    void HideMessage()
    {
        uiController.uIHandler.messagesPanel.FadeOutMessageText();
    }

    public void ShowTipText(string text, float duration)
    {
        UIMessagesPanel messagesPanel = uiController.uIHandler.messagesPanel;
        messagesPanel.SetHelpText(text);
        messagesPanel.ShowHelpText();
        CancelInvoke("HideTipText");
        Invoke("HideTipText", duration);
    }

    void HideTipText()
    {
        uiController.uIHandler.messagesPanel.HideHelpText();
    }

    public void ShowAchNotification(string text, float duration)
    {
        UIMessagesPanel messagesPanel = uiController.uIHandler.messagesPanel;
        // Cleared first so the same notification fades in again after it was hidden.
        messagesPanel.ResetInstructionsText();
        messagesPanel.SetInstructionsText(text);
        messagesPanel.ShowInstructionsText();
        CancelInvoke("HideAchNotification");
        Invoke("HideAchNotification", duration);
    }

    void HideAchNotification()
    {
        uiController.uIHandler.messagesPanel.HideInstructionsText();
    }

    public void ShowGameWonAlert()
    {
        ShowMessage("Congratulations!\nYou have won the game!", 5f);
    }

    public void ShowBattlesGameWon()
    {
        ShowMessage("You Won!", 3f);
        EndGame();
    }

    public void ShowOnlineGameWon()
    {
        ShowMessage("Game Over!", 3f);
        PhotonMatchMaker.SharedInstance().LeaveRoom();
        EndGame();
    }

    void EndGame()
    {
        HasGameStarted = false;
        CanInteract = false;
        Invoke("ShowGameOver", 3f);
    }

    void ShowGameOver()
    {
        UIHandler uIHandler = uiController.uIHandler;
        uIHandler.gameUI.gameObject.SetActive(false);
        uIHandler.gameUI.inGameMiniMapCanvasObj.SetActive(false);
        uIHandler.gameOverUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Online, the local player was killed: it may come back at its spawn point or leave.
    /// </summary>
    void AskForRespawn()
    {
        uiController.uIHandler.gameUI.twoButtonPopup.Init("You were killed!\nRespawn?", player.OnlineRespawn, delegate ()
        {
            restartType = RestartType.kNone;
            RestartPressed();
        });
    }

    /// <summary>
    /// The menu covers the paused game; its close button resumes it.
    /// </summary>
    public void MenuPressed()
    {
        uiController.uIHandler.closeButtonObj.SetActive(true);
        PauseGame(true);
    }

    public void MapPressed()
    {
        PauseGame(true);
    }

    /// <summary>
    /// Paused while the menu or map covers the game; resuming brings the HUD back.
    /// </summary>
    public void PauseGame(bool pause)
    {
        CanInteract = !pause;
        Time.timeScale = pause ? 0f : 1f;
        if (!pause)
        {
            ShowGameUI();
        }
    }

    /// <summary>
    /// Reloads the scene; the new GameController starts what restartType names.
    /// </summary>
    public void RestartPressed()
    {
        Time.timeScale = 1f;
        Controller.gameModeType = GameModeType.kOffline;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The mate-save countdown ends when the enemy holding a mate dies; run out, it kills the
    /// mates registered through FamilyMember.RegisterDelegate.
    /// </summary>
    public void StopSaveTimer()
    {
        CancelInvoke("MateSaveTimeUp");
    }

    void MateSaveTimeUp()
    {
        if (MateKilled != null)
        {
            MateKilled();
        }
    }
}
