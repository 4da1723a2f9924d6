/*
 * Upgrade shop for strength, attack and stamina, paid with the currency Controller keeps. Each
 * press handler calls an upgrade step that charges the price through CanPurchase, raises the stat,
 * refreshes the menu and plays the upgrade sound. If the price can't be paid, it shows the
 * low-currency popup instead, and the click sound plays in both cases. UpdateUI runs on every
 * enable and redraws the balance, the bars and the prices. It fills each bar as points out of 10
 * and hides the upgrade button of any stat at the cap.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradesUI : BaseUIPanel
{
	public MenuUI menuUI;
	public GameUI gameUI;
    public Text adventurePointsText;
    public UIProgressBar strengthSlider;
    public UIProgressBar attackSlider;
    public UIProgressBar staminaSlider;
    public Text attackUpgradeText;
    public Text strengthUpgradeText;
    public Text staminaUpgradeText;

    private void OnEnable()
    {
        UpdateUI();
    }

    /// <summary>
    /// Takes the price when the points cover it; otherwise says no and the low-currency popup
    /// shows.
    /// </summary>
    bool CanPurchase(int price)
    {
        // Having exactly the price is enough: with 50 points and a price of 50 the check passes
        // and the balance drops to 0.
        if (Controller.GetCurrency() < price)
        {
            return false;
        }
        // The charge happens here, so a true result means the currency is already spent before the
        // stat rises.
        Controller.UpdateCurrency(-price);
        return true;
    }

    void UpdateMenuUI()
    {
        menuUI.UpdateUI();
	}

	void UpdateGameUI()
	{
		gameUI.UpdateUI ();
	}

    void PlayUpgradeSound()
    {
        GameController.SharedController().soundManager.PlayUpgradeSound();
    }

    public void ShowLowCurrencyPopup()
    {
        menuUI.ShowPopup("Not enough Adventure\nPoints to purchase this item.",menuUI.HidePopup,true);
    }

    void ShowVideoNotAvailablePopup()
    {
        menuUI.ShowPopup("No Video Available\nTry Again Later.",menuUI.HidePopup,true);
    }

    void ShowVideoCompletePopup()
    {
        menuUI.ShowPopup("Video Complete.\nYou earned " + Controller.GetRewardVideoValue() + ".",menuUI.HidePopup,true);
    }

    void UpgradeStength()
    {
        if (CanPurchase(Controller.GetStrengthUpgradePrice()))
        {
            Controller.UpdateStrength();
            // This refreshes the menu, not this panel; the bars and prices here are redrawn by
            // UpdateUI.
            UpdateMenuUI();
            PlayUpgradeSound();
        }
        else
        {
            ShowLowCurrencyPopup();
        }
    }

    void UpgradeAttack()
    {
        if (CanPurchase(Controller.GetAttackUpgradePrice()))
        {
            Controller.UpdateAttack();
            UpdateMenuUI();
            PlayUpgradeSound();
        }
        else
        {
            ShowLowCurrencyPopup();

        }
    }

    void UpgradeStamina()
    {
        if (CanPurchase(Controller.GetStaminaUpgradePrice()))
        {
            Controller.UpdateStamina();
            UpdateMenuUI();
            PlayUpgradeSound();
        }
        else
        {
            ShowLowCurrencyPopup();
        }
    }

    public void PurchaseInvicibility(bool isForced = false)
    {
    }

    public void PurchaseIceBall(bool isForced = false)
    {
    }

    public void PurchaseFireball(bool isForced = false)
    {
    }

    public void PurchaseLightening(bool isForced = false)
    {
  
    }

   

    

    
    public void UpdateUI()
    {
        // "n0" prints a whole number with group separators, e.g. 12345 as "12,345" under an
        // English culture.
        adventurePointsText.text = Controller.GetCurrency().ToString("n0");

        // Points are read against a cap of 10: 4 points fill 0.4 of the bar, and 10 points fill
        // it.
        attackSlider.fillAmount = (float)Controller.GetAttackPoints () / 10;
        strengthSlider.fillAmount = (float)Controller.GetStrengthPoints () / 10;
        staminaSlider.fillAmount = (float)Controller.GetStaminaPoints () / 10;

        strengthUpgradeText.text = Controller.GetStrengthUpgradePrice().ToString() + " AP";
        attackUpgradeText.text = Controller.GetAttackUpgradePrice().ToString() + " AP";
        staminaUpgradeText.text = Controller.GetStaminaUpgradePrice().ToString() + " AP";

        // A full bar hides the parent of the price label; this method never shows it again.
        if (attackSlider.fillAmount >= 1)
        {
            attackUpgradeText.transform.parent.gameObject.SetActive(false);
        }
        if (strengthSlider.fillAmount >= 1)
        {
            strengthUpgradeText.transform.parent.gameObject.SetActive(false);
        }
        if (staminaSlider.fillAmount >= 1)
        {
            staminaUpgradeText.transform.parent.gameObject.SetActive(false);
        }

        // Damage is refreshed only when GameController has a player.
        if (GameController.SharedController().player)
        {
            GameController.SharedController().player.UpdateDamageValue();
        }
    }

    public void OnUpgradeStrengthPressed()
    {
        UpgradeStength();

        PlayButtonClickSound();
    }

    public void OnUpgradeAttackPressed()
    {
        UpgradeAttack();

        PlayButtonClickSound();
    }

    public void OnUpgradeStaminaPressed()
    {
        UpgradeStamina();
        PlayButtonClickSound();
    }

    public void OnInvincibilityPurchasePressed()
    {
        PurchaseInvicibility();
        PlayButtonClickSound();
    }

    public void OnIceBallPurchasePressed()
    {
        PurchaseIceBall();

        PlayButtonClickSound();
    }

    public void OnFireballPurchasePressed()
    {
        PurchaseFireball();
        PlayButtonClickSound();
    }

    public void OnLighteningPurchasePressed()
    {

        PurchaseLightening();
		PlayButtonClickSound();
	}

    public void Init()
    {
    }

}
