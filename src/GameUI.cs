/*
 * Drives the in-game HUD: it turns touch buttons into player actions, drains and refills the
 * hunger, thirst, stamina and eat meters each frame, and keeps spell buttons, level, score and
 * currency text current. Init must run before play; it subscribes the slider events that OnDestroy
 * later removes. Spell buttons read and spend counts through MagicSpellButton's stored counts,
 * then UpdateUI hides any spell that reaches zero. Drink and eat presses set flags that Update
 * reads each frame, so a release must always follow a press, including when a button is hidden
 * while held.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : BaseUIPanel
{
    public GameObject inGameMiniMapCanvasObj;
    public UIMessagesPanel messagesPanel;
    public MenuUI menuUI;
    public KTSlider healthSlider;
    public KTSlider thirstSlider;
    public KTSlider hungerSlider;
    public ChatUIPanel chatPanel;

    public Text scoreText;
    public Text[] levelTexts;
    public Text currencyText;
    public Text leaderboardText;
    public Text timeText;

    public Button invincibilityButton;
    public Button iceBallButton;
    public Button fireballButton;
    public Button lighteningButton;
    public Button healthButton;
    public Button poisonButton;
    public Button plasmaButton;
    public Button superButton;

    public Button drinkButton;
    public Button eatButton;
    public Button runButton;
    public Button meResetBossesButton;
    public Button pickUpButton;
    public Button dropButton;
    public Button questsButton;
    public Button callButton;
    public Button gameQuitButton;
    public Button chatButton;

    public UIProgressBar eatProgressBar;
    public UIProgressBar staminaSlider;
    public UIProgressBar levelProgressSlider;

    public TwoButtonPopup twoButtonPopup;
    public GameQuit gameQuitPopup;

    /// <summary>
    /// Set by the drink button's press and release handlers; while true, CheckHungerCondition can
    /// refill thirst instead of draining it.
    /// </summary>
    private bool isDrinkButtonPressed = false;
    /// <summary>
    /// While true and the eat button is visible, UpdateEatBar fills the eat bar; cleared by
    /// EatButtonReleased.
    /// </summary>
    private bool isEatButtonPressed = false;
    /// <summary>
    /// Never set false in this class, so hunger and thirst always drain each frame.
    /// </summary>
    private bool canDecreaseMeters = true;

    public Text pointsCollectedUI;


    /// <summary>
    /// Refreshes spell buttons and level text each time the panel becomes active, because spells
    /// may have been bought or spent while it was hidden.
    /// </summary>
    private void OnEnable()
    {
        UpdateUI();
    }

    /// <summary>
    /// Undoes the six subscriptions made in Init; removing a handler that was never added does
    /// nothing, so this is harmless if Init never ran.
    /// </summary>
    void OnDestroy()
    {
        healthSlider.SliderEmpty -= SliderEmpty;
        healthSlider.SliderLessThan20 -= HealthSliderLessThan20;
        thirstSlider.SliderEmpty -= SliderEmpty;
        thirstSlider.SliderLessThan30 -= WaterSliderLessThan30;
        hungerSlider.SliderEmpty -= SliderEmpty;
        hungerSlider.SliderLessThan30 -= HungerSliderLessThan30;
    }

    /// <summary>
    /// Per-frame order: meters drain first, then stamina regenerates, then the eat bar advances.
    /// </summary>
    void Update()
    {
        CheckHungerCondition();

        IncreaseStamina();
        UpdateEatBar();
    }

    /// <summary>
    /// The eat bar fills at 0.5 per second, so a held button completes in about 2 seconds. On
    /// reaching 1 it reports completion and calls EatButtonReleased, which resets the bar to 0, so
    /// each fill completes only once.
    /// </summary>
    void UpdateEatBar()
    {
        if(eatButton.gameObject.activeSelf)
        {
            if(eatProgressBar.fillAmount < 1f && isEatButtonPressed)
            {
                eatProgressBar.fillAmount += Time.deltaTime * 0.5f;
            }

            if(eatProgressBar.fillAmount >= 1f)
            {
                GameController.SharedController().player.EatComplete(true);
                EatButtonReleased();
            }
        }
    }

    /// <summary>
    /// Stamina regenerates at 0.05 per second, about 20 seconds from empty to full, and is never
    /// pushed past 1 by this step's check.
    /// </summary>
    void IncreaseStamina()
    {
        if (staminaSlider.fillAmount < 1f)
        {
            staminaSlider.fillAmount += Time.deltaTime * 0.05f;
        }
    }

    /// <summary>
    /// Hunger and thirst drop by 0.002 per second: a full meter lasts about 500 seconds. While
    /// the drink button is held and the player drinks, thirst fills at 0.5 per second instead.
    /// </summary>
    void CheckHungerCondition()
    {
        if(canDecreaseMeters)
        {
            hungerSlider.DecrementSliderValue(Time.deltaTime * 0.002f);
            // Thirst refills only when the button is held and the player is actually drinking;
            // holding the button without drinking still drains thirst.
            if (isDrinkButtonPressed && GameController.SharedController().player.isDrinking)
            {
                thirstSlider.IncrementCurrentHealth(Time.deltaTime * 0.5f);
            }
            else
            {
                thirstSlider.DecrementSliderValue(Time.deltaTime * 0.002f);
            }
        }
    }

    /// <summary>
    /// Each of the three sliders' empty events funnels into this one handler, so any meter running
    /// out has the same effect.
    /// </summary>
    void SliderEmpty()
    {
        GameController.SharedController().SliderEmpty();
    }

    void QueenSliderEmpty()
    {
        SliderEmpty();
        GameController.SharedController().ShowTipText("Your King is out of energy. Game over!", 5);
    }


    void HealthSliderLessThan20()
    {
        GameController.SharedController().SliderLessThan20("Energy Low,\nHunt Now!");
    }
    void QueenHealthSliderLessThan20()
    {
        GameController.SharedController().SliderLessThan20("Your King is getting hungry!");
    }
    /// <summary>
    /// The message names the current main character, so the text follows whichever character
    /// Controller holds.
    /// </summary>
    void WaterSliderLessThan30()
    {
        GameController.SharedController().SliderLessThan20("Your " + Controller.mainCharacter + " is getting thirsty!");
    }
    void HungerSliderLessThan30()
    {
        GameController.SharedController().SliderLessThan20("Your " + Controller.mainCharacter + " is getting hungry!");
    }

    /// <summary>
    /// Spends a charge only when the player is not already invincible, so pressing again during the
    /// effect costs nothing.
    /// </summary>
    void InvincibilityPressed()
    {
        if (!GameController.SharedController().player.isInvincible)
        {
            // The count is lowered before UpdateUI runs, so the button hides right away when the
            // last charge is used.
            MagicSpellButton.UpdateMagicSpellCount(MagicType.kInvincibility, -1);
            UpdateUI();
            GameController.SharedController().player.ApplyInvincibility();
        }
    }

    void IceBallPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kIceBall, -1);
        UpdateUI();
        GameController.SharedController().player.ThrowIceBall();
    }

    void FireballPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kFireball, -1);
        UpdateUI();
        GameController.SharedController().player.ThrowFireball();
    }

    void LighteningPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kLightening, -1);
        UpdateUI();
        GameController.SharedController().player.ApplyThunderbolt();
    }

    void HealthPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kHealth, -1);
        UpdateUI();
        GameController.SharedController().player.ApplyHealth();
    }

    void PoisonPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kPoison, -1);
        UpdateUI();
        GameController.SharedController().player.ApplyPoison();
    }

    void PlasmaPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kPlasma, -1);
        UpdateUI();
        GameController.SharedController().player.ApplyPlasma();
    }

    void SuperPressed()
    {
        MagicSpellButton.UpdateMagicSpellCount(MagicType.kSuper, -1);
        UpdateUI();
        GameController.SharedController().player.ApplySuper();
    }

    #region OnButton Pressed
    /// <summary>
    /// Hides the HUD and minimap, opens the game menu, and keeps a persistent press counter. An
    /// interstitial ad shows on every third press: presses 3, 6 and 9 show one, and presses 1, 2, 4
    /// and 5 do not.
    /// </summary>
    public void OnMenuPressed()
    {
        gameObject.SetActive(false);
        inGameMiniMapCanvasObj.SetActive(false);
        menuUI.OnGameMenuPressed();

        int adCount = KTPlayerPrefs.GetInt("MenuPressCount");
        adCount++;
        KTPlayerPrefs.SetInt("MenuPressCount", adCount);

        if (adCount > 0 && adCount % 3 == 0)
        {
            AdManager.ShowInterstial();
        }

        GameController.SharedController().MenuPressed();
        PlayButtonClickSound();
    }

    /// <summary>
    /// Attack, jump and each spell handler below act only when the controller allows input and the
    /// game has started; otherwise the press is ignored.
    /// </summary>
    public void OnAttackPressed()
    {
        if(GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            GameController.SharedController().player.Attack();
        }
    }

    /// <summary>
    /// Double-run start and end are not gated, so a release always reaches the player even if input
    /// was blocked after the press.
    /// </summary>
    public void OnDoubleRunPressed()
    {
        GameController.SharedController().player.StartDoubleRun();
    }

    public void OnDoubleRunReleased()
    {
        GameController.SharedController().player.EndDoubleRun();
    }

    public void OnJumpPressed()
    {
        if(GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            GameController.SharedController().player.Jump();
        }
    }

    public void OnInvincibilityPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            InvincibilityPressed();
            PlayButtonClickSound();
        }
    }

    public void OnIceBallPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            IceBallPressed();
            PlayButtonClickSound();
        }
    }

    public void OnFireballPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            FireballPressed();
            PlayButtonClickSound();
        }
    }

    public void OnLighteningPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            LighteningPressed();
            PlayButtonClickSound();
        }
    }

    public void OnHealthPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            HealthPressed();
            PlayButtonClickSound();
        }
    }

    public void OnPoisonPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            PoisonPressed();
            PlayButtonClickSound();
        }
    }

    public void OnPlasmaPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            PlasmaPressed();
            PlayButtonClickSound();
        }
    }

    public void OnSuperPressed()
    {
        if (GameController.SharedController().CanInteract && GameController.SharedController().HasGameStarted)
        {
            SuperPressed();
            PlayButtonClickSound();
        }
    }

    public void OnCallPressed()
    {
        GameController.SharedController().AskForHelp();
    }

    public void OnSpecialAttackPressed()
    {

    }

    /// <summary>
    /// Touch-event entry points that forward to the public press and release methods, which other
    /// code can also call directly.
    /// </summary>
    public void OnDrinkButtonPressed()
    {
        DrinkButtonPressed();
    }

    public void OnDrinkButtonReleased()
    {
        DrinkButtonReleased();
    }

    public void OnEatPressed()
    {
        EatButtonPressed();
    }

    public void OnEatReleased()
    {
        EatButtonReleased();
    }

    public void OnPickUpPressed()
    {
        PickUpPressed();
    }

    public void OnDropDownPressed()
    {
        DropDownPressed();
    }

    public void OnChatPressed()
    {
        chatPanel.Show(true);
    }

    #endregion

    /// <summary>
    /// Shows each spell button only when its stored count is above zero, then refreshes the level
    /// labels.
    /// </summary>
    public void UpdateUI()
    {
        invincibilityButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kInvincibility) > 0);
        iceBallButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kIceBall) > 0);
        fireballButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kFireball) > 0);
        lighteningButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kLightening) > 0);
        healthButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kHealth) > 0);
        poisonButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kPoison) > 0);
        plasmaButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kPlasma) > 0);
        superButton.gameObject.SetActive(MagicSpellButton.GetMagicSpellCount(MagicType.kSuper) > 0);

        UpdateGamePlayLevel();
    }

    /// <summary>
    /// Every entry in levelTexts gets the same level value.
    /// </summary>
    public void UpdateGamePlayLevel()
    {
        for (int i = 0; i < levelTexts.Length; i++)
        {
            levelTexts[i].text = Controller.GetLevel().ToString();
        }
    }

    /// <summary>
    /// Acts only while input is blocked, so it unpauses a paused game and is a no-op during normal
    /// play.
    /// </summary>
    public void OnResumePressed()
    {
        if (!GameController.SharedController().CanInteract)
        {
            GameController.SharedController().PauseGame(false);
            PlayButtonClickSound();
        }
    }

    /// <summary>
    /// Offline games hide the score; other modes show it reset to "Score: 0".
    /// </summary>
    public void SetupScoreText()
    {
        if (Controller.gameModeType == GameModeType.kOffline)
        {
            scoreText.gameObject.SetActive(false);
        }
        else
        {
            scoreText.text = "Score: 0";
            scoreText.gameObject.SetActive(true);
        }
    }

    public void UpdateScore(int score)
    {
        scoreText.text = "Score: " + score;
    }

    /// <summary>
    /// Eating starts through the player's StartDrink with true, while drinking passes false. If an
    /// enemy is being eaten, ownership is checked for online play and that enemy is marked so it
    /// cannot be eaten by others while held.
    /// </summary>
    public void EatButtonPressed()
    {
        isEatButtonPressed = true;
        GameController.SharedController().player.StartDrink(true);

        if (GameController.SharedController().player.eatingEnemy)
        {
            GameController.SharedController().player.CheckForOwnershipForOnlineGame();
            GameController.SharedController().player.SetEatingEnemyBeEaten(false);
        }
    }

    /// <summary>
    /// Resets the eat bar to 0, so partial progress is lost whenever the button is let go early,
    /// and hands a held enemy back so it can be eaten again.
    /// </summary>
    public void EatButtonReleased()
    {
        isEatButtonPressed = false;
        eatProgressBar.fillAmount = 0f;
        GameController.SharedController().player.EndDrink();

        if (GameController.SharedController().player.eatingEnemy)
        {
            GameController.SharedController().player.SetEatingEnemyBeEaten(true);
        }
    }

    /// <summary>
    /// Hiding the button while it is held releases it, since its release event would never
    /// arrive; the bar cannot keep filling when the button returns.
    /// </summary>
    public void ShowEatButton(bool show)
    {
        // Null check on the Unity object: a missing or destroyed button skips the whole call.
        if (eatButton)
        {
            if (show)
            {
                // Showing the button always starts a fresh bar at 0.
                eatProgressBar.fillAmount = 0f;
            }
            else if (isEatButtonPressed)
            {
                EatButtonReleased();
            }
            eatButton.gameObject.SetActive(show);
        }
    }

    public void DrinkButtonPressed()
    {
        isDrinkButtonPressed = true;
        GameController.SharedController().soundManager.PlayDrinkSound();
        GameController.SharedController().player.StartDrink(false);
    }

    /// <summary>
    /// Unlike the press handler, this guards against a missing controller or player, because it
    /// also runs from ShowDrinkButton and Init and not only from a touch.
    /// </summary>
    public void DrinkButtonReleased()
    {
        isDrinkButtonPressed = false;

        if (GameController.SharedController())
        {
            GameController.SharedController().soundManager.StopDrinkSound();
            if (GameController.SharedController().player)
            {
                GameController.SharedController().player.EndDrink();
            }
        }
    }

    /// <summary>
    /// Pick-up and drop buttons change only in offline mode; in other modes these calls have no
    /// effect.
    /// </summary>
    public void ShowPickUpButton(bool show)
    {
        if (Controller.gameModeType == GameModeType.kOffline)
        {
            pickUpButton.gameObject.SetActive(show);
        }
    }

    public void ShowDropDownButton(bool show)
    {
        if (Controller.gameModeType == GameModeType.kOffline)
        {
            dropButton.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Hiding the drink button also runs the release path, stopping the drink sound and the
    /// player's drinking even if no press happened.
    /// </summary>
    public void ShowDrinkButton(bool show)
    {
        if (drinkButton)
        {
            drinkButton.gameObject.SetActive(show);
            if (!show)
            {
                DrinkButtonReleased();
            }
        }
    }

    /// <summary>
    /// Picking up food hides the eat button, releasing it if held, and swaps the pick-up button for
    /// the drop button before telling the player.
    /// </summary>
    public void PickUpPressed()
    {
        ShowEatButton(false);
        ShowPickUpButton(false);
        ShowDropDownButton(true);
        GameController.SharedController().player.PickedUpFood();
    }

    public void DropDownPressed()
    {
        ShowDropDownButton(false);
        GameController.SharedController().player.DroppedFood();
    }

    public void EnableCallButton()
    {
        callButton.gameObject.SetActive(true);
    }

    public void DisableCallButton()
    {
        callButton.gameObject.SetActive(false);
    }

    public void DisableGameQuitButton()
    {
        gameQuitButton.gameObject.SetActive(false);
    }

    public void EnableGameQuitButton()
    {
        gameQuitButton.gameObject.SetActive(true);
    }

    public void SetupChatItems(bool isChatAvailable)
    {
        chatButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both meters are initialized with 1 and then lowered by 0.2, so play begins below full. The
    /// event subscriptions are added here, so calling Init twice would add each handler twice. All
    /// context buttons start hidden.
    /// </summary>
    public void Init()
    {
        messagesPanel.Init();

        thirstSlider.Init(1f);
        thirstSlider.DecrementSliderValue(0.2f);
        hungerSlider.Init(1f);
        hungerSlider.DecrementSliderValue(0.2f);

        healthSlider.SliderEmpty += SliderEmpty;
        healthSlider.SliderLessThan20 += HealthSliderLessThan20;
        thirstSlider.SliderEmpty += SliderEmpty;
        thirstSlider.SliderLessThan30 += WaterSliderLessThan30;
        hungerSlider.SliderEmpty += SliderEmpty;
        hungerSlider.SliderLessThan30 += HungerSliderLessThan30;

        ShowDrinkButton(false);
        ShowEatButton(false);
        ShowDropDownButton(false);
        ShowPickUpButton(false);
        DisableCallButton();
        chatPanel.Show(false);
    }

    public void InitializeHealth(int health)
    {
        healthSlider.Init(health);
    }

    /// <summary>
    /// Progress is measured inside the current level band. With a current level value of 100, a
    /// next level value of 300 and a total of 200, the fill is (200 - 100) / (300 - 100) = 0.5.
    /// </summary>
    public void UpdateGameplayCurrencyText(int collectedCurrency)
    {
        int totalCurrency = Controller.GetTotalCurrency();
        int nextLevelValue = Controller.GetNextLevelValue();
        currencyText.text = totalCurrency + "/" + nextLevelValue;

        float currentLevelValue = Controller.GetCurrentLevelValue();
        float nextValue = nextLevelValue;
        float totalValue = totalCurrency;
        levelProgressSlider.fillAmount = (totalValue - currentLevelValue) / (nextValue - currentLevelValue);

        UpdatePointsCollectedUI(collectedCurrency);
    }

    /// <summary>
    /// Returns whatever the health slider reports for the decrement, so callers can act on its
    /// result.
    /// </summary>
    public bool ReduceHealth(int decValue)
    {
        return healthSlider.DecrementSliderValue(decValue);
    }

    public void RefillHealth()
    {
        healthSlider.Refill();
    }

    public void RefillWater()
    {
        thirstSlider.Refill();
    }

    public void RefillHunger()
    {
        hungerSlider.Refill();
    }

    public void RefillStamina()
    {
        staminaSlider.fillAmount = 1f;
    }

    public void HealPlayerHealth(float healVal)
    {
        healthSlider.IncrementCurrentHealth(healVal);
    }

    /// <summary>
    /// Drains stamina at 0.15 per second, about 6.7 seconds from full to empty, and returns false
    /// once the bar is at or below zero so the caller can stop the action.
    /// </summary>
    public bool DepleteStaminaBar()
    {
        staminaSlider.fillAmount -= Time.deltaTime * 0.15f;
        if (staminaSlider.fillAmount <= 0f)
        {
            return false;
        }
        return true;
    }

    public void DepleteHunger()
    {
        // Halves the current value: a hunger of 0.8 drops to 0.4. The same applies to water below.
        hungerSlider.DecrementSliderValue(hungerSlider.CurrentValue / 2f);
    }

    public void DepleteWater()
    {
        thirstSlider.DecrementSliderValue(thirstSlider.CurrentValue / 2f);
    }

    void UpdatePointsCollectedUI(int points)
    {
        pointsCollectedUI.text = "Points: " + points;
    }

}
