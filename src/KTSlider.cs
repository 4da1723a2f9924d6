using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD meter shown by an image fill; raises its events when the value drops below 30 %, 20 % and
/// when it reaches zero.
/// </summary>
public class KTSlider : MonoBehaviour
{
    public Image fillImage;

    public event Action SliderEmpty;
    public event Action SliderLessThan20;
    public event Action SliderLessThan30;

    private float maxValue = 1f;
    private float currentValue = 1f;

    public float CurrentValue
    {
        get { return currentValue; }
    }

    public void Init(float maxValue)
    {
        this.maxValue = maxValue;
        SetValue(maxValue);
    }

    /// <summary>
    /// Returns true when the meter is empty after the decrement.
    /// </summary>
    public bool DecrementSliderValue(float value)
    {
        float previousValue = currentValue;
        SetValue(Math.Max(currentValue - value, 0f));

        if (HasCrossed(previousValue, 0.3f) && SliderLessThan30 != null)
        {
            SliderLessThan30();
        }
        if (HasCrossed(previousValue, 0.2f) && SliderLessThan20 != null)
        {
            SliderLessThan20();
        }
        if (previousValue > 0f && currentValue <= 0f && SliderEmpty != null)
        {
            SliderEmpty();
        }
        return currentValue <= 0f;
    }

    public void IncrementCurrentHealth(float value)
    {
        SetValue(Math.Min(currentValue + value, maxValue));
    }

    public void Refill()
    {
        SetValue(maxValue);
    }

    bool HasCrossed(float previousValue, float fraction)
    {
        return previousValue >= maxValue * fraction && currentValue < maxValue * fraction;
    }

    void SetValue(float value)
    {
        currentValue = value;
        fillImage.fillAmount = currentValue / maxValue;
    }
}
