/*
 * Shows one battle level's number and saved star count on a button and passes clicks to a callback
 * with that level number. Stars are stored in PlayerPrefs under a fixed prefix followed by the
 * level number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BattleButton : MonoBehaviour
{
    public Text levelText;
    const string battleModeKey = "battleModeKey";
    int levelNumber;
    public StarGroup[] stars;

    public static int GetStars(int levelNumber)
    {
        // Levels never saved read as 0 stars. Level 3, for example, reads the key
        // "battleModeKey3".
        return PlayerPrefs.GetInt(battleModeKey + levelNumber, 0);
    }

    public static void SetStars(int levelNumber, int stars)
    {
        PlayerPrefs.SetInt(battleModeKey + levelNumber, stars);
        PlayerPrefs.Save();
    }

    public void Init(int levelNumber, Action<int> OnClick)
    {
        levelText.text = levelNumber.ToString();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClick(levelNumber);
        });
        // Must be set before UpdateStars runs, because UpdateStars reads it.
        this.levelNumber = levelNumber;
        UpdateStars();
    }

    public void UpdateStars()
    {
        int numberOfStars = GetStars(levelNumber);
        for (int i = 0; i < stars.Length; i++)
        {
            // Star i is lit when i is below the saved count. With 2 saved stars, stars[0] and
            // stars[1] fill and every later star is hidden.
            if (i+1 <= numberOfStars)
            {
                stars[i].filledStar.gameObject.SetActive(true);
            }
            else
            {
                stars[i].filledStar.gameObject.SetActive(false);
            }
        }
    }

    public int LevelNumber { get { return levelNumber; } }
}
