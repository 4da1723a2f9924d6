/*
 * Runs the main menu page: it switches between the main, offline and battle sub-panels, opens the
 * get-points and more-games pages, and starts online, offline or battle games. It also offers a
 * rewarded video for a timed 2X points boost. While the boost popup is open, Update rewrites its
 * countdown each frame until the boost expires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainPageUI : BaseUIPanel
{
    public MenuUI menuUI;
    public CharacterEditor characterEditor;

    public GameObject getPointsObj;
    public GameObject moreGamesObj;
    public GameObject mainItemsObj;
    public GameObject offlineItemsObj;
    public GameObject battleItemsObj;

    public Toggle mainToggle;
    public Toggle getPointsToggle;
    public Toggle moreGamesToggle;
    public Toggle magicToggle;


    public InputField nameTextField;
    public Text gameTitleText;
    public Text levelText;
    public Text totalAdventurePointsText;

    private const int defaultMultiplier = 2;

    bool shouldUpdateTime = false;

    void OnEnable()
    {
        ShowMainUI();
    }

    void ShowMainUI()
    {
        mainItemsObj.SetActive(true);
        offlineItemsObj.SetActive(false);
        battleItemsObj.SetActive(false);
        UpdateUI();
    }

    /// <summary>
    /// Counts down to the boost expiry in minutes and seconds: 125 seconds left shows 02:05. At
    /// zero or below the popup is hidden and the countdown stops.
    /// </summary>
    void Update()
    {
        if(shouldUpdateTime)
        {
            int totalSeconds;
            TimeSpan expirationTime = PointsMultiplayerController.GetExpiryDateTime() - System.DateTime.Now;
            totalSeconds = (int)expirationTime.TotalSeconds;

            if (totalSeconds <= 0)
            {
                menuUI.HidePopup();
                shouldUpdateTime = false;
            }

            TimeSpan time = TimeSpan.FromSeconds(totalSeconds);
            menuUI.popup.SetText(string.Format("You are getting 2X Points\n\n{0}:{1}", time.Minutes.ToString("00"), time.Seconds.ToString("00")));
        }
    }

    /// <summary>
    /// Registered as the ad callback and unregistered here so a later video does not grant the
    /// boost again.
    /// </summary>
    void RewardedVideoComplete()
    {
        menuUI.ShowPopup("You have enabled 2X Points", menuUI.HidePopup, true);
        AdManager.UnRegisterRewardVideoCompletion();
        PointsMultiplayerController.SetMultiplayer(2);
    }


    public void OnEditorPressed()
    {
        PlayButtonClickSound();
        characterEditor.OpenMe();
    }

    public void OnMoreGamesPressed()
    {
        PlayButtonClickSound();

        gameObject.SetActive(false);
        moreGamesObj.SetActive(true);

        mainToggle.isOn = false;
        moreGamesToggle.isOn = true;

        PlayButtonClickSound();
    }

    /// <summary>
    /// The event name argument is not read; the restart is counted after the controller restarts.
    /// </summary>
    public void OnRestartPressed(string eventName)
    {
        GameController.SharedController().RestartPressed();
        PlayButtonClickSound();

        Controller.UpdateRestartCount();

    }

    

    public void OnGetPointsPressed()
    {
        gameObject.SetActive(false);
        getPointsObj.SetActive(true);

        mainToggle.isOn = false;
        getPointsToggle.isOn = true;

        PlayButtonClickSound();
    }

    public void OnEndEditName(string name)
    {
        // Empty or null names are ignored, so the stored name keeps its last value.
        if (name!= string.Empty && name != null) {
            Controller.SetUserName (name);
        }
    }

    /// <summary>
    /// Shows any ShowItems in the scene, switches the mode to online and joins the matchmaking
    /// lobby.
    /// </summary>
    public void OnOnlineGamePressed()
    {
        if(FindObjectOfType<ShowItems>())
        {
            FindObjectOfType<ShowItems>().Show();
        }
        Controller.gameModeType = GameModeType.kOnline;
        PhotonMatchMaker.SharedInstance().JoinLobby();
        PlayButtonClickSound();
    }

    public void OnOfflineGamePressed()
    {
        PlayButtonClickSound();
        offlineItemsObj.SetActive(true);
        mainItemsObj.SetActive(false);
    }

    /// <summary>
    /// Offline and battle games both start through PlayOfflineGame; only isBattlesMode tells them
    /// apart.
    /// </summary>
    public void OnStartOfflineGamePressed()
    {
        Controller.isBattlesMode = false;
        menuUI.PlayOfflineGame();
        PlayButtonClickSound();
    }

    public void UpdateUI()
    {
        nameTextField.text = Controller.GetUserName();

        if(levelText != null)
        {
            levelText.text = Controller.GetLevel().ToString();
        }

        if(gameTitleText != null)
        {
            gameTitleText.text = Controller.gameTitleMenu.ToString();
        }

        totalAdventurePointsText.text = Controller.GetCurrency().ToString("n0");
    }

    public void OnBattlePressed()
    {
        PlayButtonClickSound();
        battleItemsObj.SetActive(true);
        mainItemsObj.SetActive(false);
    }
    public void OnStartBattlesGamePressed()
    {
        Controller.isBattlesMode = true;
        menuUI.PlayOfflineGame();
        PlayButtonClickSound();
    }

    public void OnMagicPressed()
    {
        PlayButtonClickSound();
        magicToggle.isOn = true;
    }

    /// <summary>
    /// With a multiplier above 1 the boost is already active, so the countdown popup opens and
    /// closing it stops the timer. Otherwise the player is offered a rewarded video, granted at
    /// once on platforms other than Android and iPhone.
    /// </summary>
    public void On2XPressed()
    {
        PlayButtonClickSound();

        int multiplayer = PointsMultiplayerController.GetMultiplayer();

        if(multiplayer > 1)
        {
            menuUI.popup.Init("You are getting 2X Points", () => 
                {
                    shouldUpdateTime = false;
                    menuUI.popup.Hide();
                }, 
                true
            );
            shouldUpdateTime = true;
        }
        else
        {
            menuUI.twoButtonPopup.Init("Do you want to watch an ad and DOUBLE your points for the next " + PointsMultiplayerController.timeInMinutesFor2X + " minutes?", () =>
            {
                bool ready = AdManager.ShowRewardedVideo();
                if (ready)
                {
                    AdManager.RegisterRewardVideoCompletion(RewardedVideoComplete);

                    if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                    {
                        RewardedVideoComplete();
                    }
                }
                else
                {
                    menuUI.ShowPopup("No Video Available\nTry Again Later.", menuUI.HidePopup, true);
                }
            },
            () =>
            {
            }
    );
        }
    }

    public void OnOfflineBackPressed()
    {
        ShowMainUI();
    }

    public void OnBattlesBackPressed()
    {
        ShowMainUI();
    }
}
