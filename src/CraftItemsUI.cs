/*
 * Shows the currency total with group separators and no decimals each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftItemsUI : MonoBehaviour {
    public MenuUI menuUI;
    public Text totalAdventurePointsText;

    private void OnEnable()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        totalAdventurePointsText.text = Controller.GetCurrency().ToString("n0");
    }
}
