using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Parent of the surprise-object spawn points; also hands out the starting magic spell of an
/// online game.
/// </summary>
public class SurpriseObjectController : MonoBehaviour
{
    public MagicType startingMagicType = MagicType.kFireball;

    /// <summary>
    /// uniqueCount different indexes from 0 to count - 1, in random order.
    /// </summary>
    public int[] GetRandomUniqueIndexes(int count, int uniqueCount)
    {
        List<int> indexes = Enumerable.Range(0, count).ToList();
        int[] result = new int[uniqueCount];
        for (int i = 0; i < uniqueCount; i++)
        {
            int pick = Random.Range(0, indexes.Count);
            result[i] = indexes[pick];
            indexes.RemoveAt(pick);
        }
        return result;
    }

    /// <summary>
    /// One charge of the starting spell; the HUD shows its button at once.
    /// </summary>
    public void SetupStartingMagicItem(KTPlayer player)
    {
        MagicSpellButton.UpdateMagicSpellCount(startingMagicType, 1);
        GameController.SharedController().uiController.uIHandler.gameUI.UpdateUI();
    }
}
