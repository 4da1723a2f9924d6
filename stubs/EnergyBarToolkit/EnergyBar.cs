// Stand-in for Energy Bar Toolkit: a bar that holds its current, minimum and maximum values.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueCurrent;
    public int valueMin;
    public int valueMax;

    public void SetValueCurrent(int valueCurrent)
    {
        this.valueCurrent = valueCurrent;
    }

    public void SetValueMin(int valueMin)
    {
        this.valueMin = valueMin;
    }

    public void SetValueMax(int valueMax)
    {
        this.valueMax = valueMax;
    }
}
