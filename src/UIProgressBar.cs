using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar holding a 0..1 fill, shown on its image when it has one.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public Image fillImage;

    private float fill = 1f;

    public float fillAmount
    {
        get { return fill; }
        set
        {
            fill = Math.Clamp(value, 0f, 1f);
            if (fillImage)
            {
                fillImage.fillAmount = fill;
            }
        }
    }
}
