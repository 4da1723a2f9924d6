/*
 * Coordinates the menu pages and popups. UpdateUI refreshes all four pages. A purchase result from
 * the IAP controller turns into a popup and, on success, a currency grant. PlayOfflineGame hides
 * the menu before the offline game starts. The purchase subscription is added in Start and removed
 * in OnDestroy.
 */
using System;
using UnityEngine;

/// <summary>
/// Menu root: holds the menu pages and popups, opens the in-game menu and starts the offline game.
/// </summary>
public class MenuUI : MonoBehaviour
{
    public CharacterEditor characterEditor;
    public MainPageUI mainPageUI;
    public UpgradesUI upgradesUI;
    public CraftItemsUI craftItemsUI;
    public GetPointsUI getPointsUI;
    public Popup popup;
    public TwoButtonPopup twoButtonPopup;
    public GameObject menuAObj;

    void Start()
    {
        IAPController.SharedController().OnPurchaseComplete += OnPurchaseComplete;
    }

    void OnDestroy()
    {
        IAPController.SharedController().OnPurchaseComplete -= OnPurchaseComplete;
    }

    /// <summary>
    /// Ends the "Please Wait..." of a purchase or restore: a bought pack adds its points.
    /// </summary>
    void OnPurchaseComplete(bool success, string productId, string error)
    {
        if (success)
        {
            // An unmatched product id leaves points at 0, yet the success popup is still shown.
            int points = 0;
            switch (productId)
            {
                case IAPController.PACK_1: points = Controller.inApp1Points; break;
                case IAPController.PACK_2: points = Controller.inApp2Points; break;
                case IAPController.PACK_3: points = Controller.inApp3Points; break;
                case IAPController.VALUE_PACK: points = Controller.inAppSpecialPoints; break;
            }
            Controller.UpdateCurrency(points);
            // n0 adds group separators and drops decimals, e.g. 10000 shows as 10,000 in an en-US
            // culture.
            ShowPopup("Purchase complete!\nYou got " + points.ToString("n0") + " points.", HidePopup, true);
            UpdateUI();
        }
        else
        {
            ShowPopup("The purchase did not complete.\n" + error, HidePopup, true);
        }
    }

    public void ShowPopup(string text, Action okCallback, bool showButton)
    {
        popup.Init(text, okCallback, showButton);
    }

    public void HidePopup()
    {
        popup.Hide();
    }

    public void OnGameMenuPressed()
    {
        menuAObj.SetActive(true);
        gameObject.SetActive(true);
        // Keeps the character editor hidden so the menu page shows on opening.
        characterEditor.gameObject.SetActive(false);
        UpdateUI();
    }

    public void PlayOfflineGame()
    {
        // Menu is hidden first; StartOfflineGame then switches to the game UI.
        menuAObj.SetActive(false);
        gameObject.SetActive(false);
        GameController.SharedController().StartOfflineGame();
    }

    public void UpdateUI()
    {
        mainPageUI.UpdateUI();
        upgradesUI.UpdateUI();
        craftItemsUI.UpdateUI();
        getPointsUI.UpdateUI();
    }
}
