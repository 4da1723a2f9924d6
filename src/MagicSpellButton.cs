/*
 * Handles one magic spell's shop button and stores every spell's owned count and unlock flag in
 * PlayerPrefs, keyed by a fixed prefix followed by the MagicType name. The static methods are the
 * shared store that GameUI also uses when spells are spent. A spell can be bought once the
 * player's level reaches unlockLevel or its unlock flag has been set, and each purchase adds
 * purchaseCount charges.
 */
using UnityEngine;
using UnityEngine.UI;


public class MagicSpellButton : MonoBehaviour
{
    public CraftItemsUI craftItemsUI;
    public MagicType magicType;
    public Text priceText;

    public Text countText;
    public Text unlockLevelText;

    public int unlockLevel;
    public int purchasePrice;
    public int purchaseCount = 1;

    private const string magicSpellKey = "purchasedMagicSpell";
    private const string magicSpellUnlockKey = "magicSpellUnlock";


    /// <summary>
    /// Either condition unlocks it: reaching the level, or any nonzero stored flag such as the one
    /// Unlock writes.
    /// </summary>
    private bool IsUnlocked()
    {
        if(Controller.GetLevel() >= unlockLevel || PlayerPrefs.GetInt(magicSpellUnlockKey + magicType, 0) != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A locked spell shows its required level and hides the count. An unlocked one hides the lock
    /// and shows the count only when it is above zero.
    /// </summary>
    void OnEnable()
    {
        if(IsUnlocked())
        {
            unlockLevelText.transform.parent.gameObject.SetActive(false);
            UpdateCount();
        }
        else
        {
            unlockLevelText.text = "Level " + unlockLevel;
            unlockLevelText.transform.parent.gameObject.SetActive(true);
            countText.transform.parent.gameObject.SetActive(false);
        }

        priceText.text = purchasePrice + "AP";
    }

    void UpdateCount()
    {
        int count = GetMagicSpellCount(magicType);
        if(count > 0)
        {
            countText.text = count.ToString();
            countText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            countText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Three outcomes: unlocked but too poor shows the low-currency popup; unlocked and affordable
    /// spends purchasePrice and adds purchaseCount; locked shows the required level. With a
    /// purchasePrice of 50 and a balance of 40, the first branch runs.
    /// </summary>
    public void OnPurchasePressed()
    {
        if(IsUnlocked() && Controller.GetCurrency() < purchasePrice)
        {
            GameController.SharedController().soundManager.PlayButtonClickSound();
            craftItemsUI.menuUI.upgradesUI.ShowLowCurrencyPopup();
        }
        else if(IsUnlocked())
        {
            GameController.SharedController().soundManager.PlayMagicPurchaseSound();
            Controller.UpdateCurrency(-purchasePrice);
            PurchaseMagicSpell(magicType, purchaseCount);
            UpdateCount();
            craftItemsUI.UpdateUI();
        }
        else
        {
            GameController.SharedController().soundManager.PlayButtonClickSound();

            
            craftItemsUI.menuUI.popup.Init("You must achieve level " + unlockLevel + " to purchase this item.",
                () =>
                {
                    craftItemsUI.menuUI.popup.Hide();
                },
                true);
        }


    }

    public static void Unlock(MagicType magicType)
    {
        PlayerPrefs.SetInt(magicSpellUnlockKey + magicType, 1212);
        PlayerPrefs.Save();
    }

    public static void PurchaseMagicSpell(MagicType mType, int count)
    {
        UpdateMagicSpellCount(mType, count);
    }

    public static int GetMagicSpellCount(MagicType mType)
    {
        return PlayerPrefs.GetInt(magicSpellKey + mType, 0);
    }

    /// <summary>
    /// Adds count to the stored value and clamps at zero: a count of 0 with -1 stays 0, and 2 with
    /// -1 becomes 1. Each change is saved right away.
    /// </summary>
    public static void UpdateMagicSpellCount(MagicType mType, int count)
    {
        int newCount = GetMagicSpellCount(mType) + count;
        if (newCount < 0)
        {
            newCount = 0;
        }
        PlayerPrefs.SetInt(magicSpellKey + mType, newCount);
        PlayerPrefs.Save();
    }
}
