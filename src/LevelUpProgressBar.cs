/*
 * Holds the level-number and percentage text references for an object that must also carry a
 * UIProgressBar.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(UIProgressBar))]
public class LevelUpProgressBar : MonoBehaviour {

    public Text levelNumberText;
    public Text percantageText;

}
