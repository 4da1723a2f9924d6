using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's way to the HUD: forwards to the UIHandler's GameUI and keeps the online score list.
/// </summary>
public class UIController : MonoBehaviour
{
    public UIHandler uIHandler;

    /// <summary>
    /// Name and kills of each online player, by unique id.
    /// </summary>
    private readonly Dictionary<string, KeyValuePair<string, int>> playerScores = new Dictionary<string, KeyValuePair<string, int>>();

    public ChatUIPanel chatPanel
    {
        get { return uIHandler.gameUI.chatPanel; }
    }

    public KTSlider healthSlider
    {
        get { return uIHandler.gameUI.healthSlider; }
    }

    public bool DepleteStaminaBar()
    {
        return uIHandler.gameUI.DepleteStaminaBar();
    }

    public bool ReduceHealth(int damage)
    {
        return uIHandler.gameUI.ReduceHealth(damage);
    }

    public void InitializeHealth(int health)
    {
        uIHandler.gameUI.InitializeHealth(health);
    }

    public void RefillHunger()
    {
        uIHandler.gameUI.RefillHunger();
    }

    public void ShowDrinkButton(bool show)
    {
        uIHandler.gameUI.ShowDrinkButton(show);
    }

    public void ShowDropDownButton(bool show)
    {
        uIHandler.gameUI.ShowDropDownButton(show);
    }

    public void ShowEatButton(bool show)
    {
        uIHandler.gameUI.ShowEatButton(show);
    }

    public void ShowPickUpButton(bool show)
    {
        uIHandler.gameUI.ShowPickUpButton(show);
    }

    public void EnableCallButton()
    {
        uIHandler.gameUI.EnableCallButton();
    }

    public void DisableCallButton()
    {
        uIHandler.gameUI.DisableCallButton();
    }

    /// <summary>
    /// Eating stopped without the button (the player moved or the enemy left): the eat progress
    /// is dropped as on a release.
    /// </summary>
    public void EnemyEatReleased()
    {
        uIHandler.gameUI.EatButtonReleased();
    }

    public void UpdateScore(int score)
    {
        uIHandler.gameUI.UpdateScore(score);
    }

    public void AddPlayerScore(string playerName, int kills, string uniqueId)
    {
        playerScores[uniqueId] = new KeyValuePair<string, int>(playerName, kills);
        UpdateLeaderboardText();
    }

    public void RemovePlayerScore(string uniqueId)
    {
        playerScores.Remove(uniqueId);
        UpdateLeaderboardText();
    }

    /// <summary>
    /// One line per player, most kills first.
    /// </summary>
    void UpdateLeaderboardText()
    {
        uIHandler.gameUI.leaderboardText.text = string.Join("\n", playerScores.Values.OrderByDescending(s => s.Value).Select(s => s.Key + ": " + s.Value));
    }
}
