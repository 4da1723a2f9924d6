/*
 * One star slot; BattleButton toggles only filledStar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StarGroup
{
    public Image emptyStar;
    public Image filledStar;
}
