/*
 * Builds twelve level buttons the first time the panel is enabled and only refreshes their stars
 * on later enables. A click opens the level through BattlesController only if it is at most one
 * past the highest cleared level; otherwise a popup explains that the level is locked.
 */
using UnityEngine;

public class BattleItems : MonoBehaviour
{
    public BattleButton battleButtonPrefab;
    public Transform buttonsParentTransform;

    private void OnEnable()
    {
        // The child count tells whether the buttons already exist, so the buttons are created once
        // and each later enable only redraws their stars.
        if (buttonsParentTransform.childCount == 0)
        {
            for (int i = 0; i < 12; i++)
            {
                BattleButton battleButton = Instantiate(battleButtonPrefab, buttonsParentTransform);
                battleButton.transform.localScale = battleButtonPrefab.transform.localScale;
                battleButton.Init(i + 1, OnClickBattleButton);
            }
        }
        else
        {
            for (int i = 0; i < buttonsParentTransform.childCount; i++)
            {
                buttonsParentTransform.GetChild(i).GetComponent<BattleButton>().UpdateStars();
            }
        }
    }

    int GetMaximumUnlockedLevel()
    {
        int maxLevelNumer = 0;
        for (int i = 0; i < buttonsParentTransform.childCount; i++)
        {
            if (buttonsParentTransform.GetChild(i).GetComponent<BattleButton>())
            {
                BattleButton battleButton = buttonsParentTransform.GetChild(i).GetComponent<BattleButton>();
                // A level counts as cleared only with more than one star. The method returns 0
                // when no level qualifies.
                if (BattleButton.GetStars(battleButton.LevelNumber) > 1)
                {
                    if (battleButton.LevelNumber > maxLevelNumer)
                    {
                        maxLevelNumer = battleButton.LevelNumber;
                    }
                }
            }
        }
        return maxLevelNumer;
    }

    private void OnClickBattleButton(int levelNumber)
    {
        int unlockedLevelNumber = GetMaximumUnlockedLevel();
        // Level 1 is always playable. Otherwise the level after the highest cleared one is
        // unlocked, so clearing up to level 3 unlocks level 4.
        if (unlockedLevelNumber == 0)
        {
            unlockedLevelNumber = 1;
        }
        else
        {
            unlockedLevelNumber++;
        }

        if (levelNumber <= unlockedLevelNumber)
        {
            FindObjectOfType<BattlesController>().Init(levelNumber);
        }
        else
        {
            GameController.SharedController().uiController.uIHandler.menuUI.popup.Init("Clear previous level to unlock this one.", delegate () { GameController.SharedController().uiController.uIHandler.menuUI.popup.Hide(); }, true);
        }
    }
}
