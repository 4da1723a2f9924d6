// Stand-in for Energy Bar Toolkit: the bar's renderer, holding the bar colour.
using UnityEngine;

namespace EnergyBarToolkit
{
    public class FilledRendererUGUI : MonoBehaviour
    {
        public Color spriteBarColor = Color.white;
    }
}
