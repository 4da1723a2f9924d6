// Stand-in for Energy Bar Toolkit: the bundled Mad2D panel that draws the bars (only switched on and off here).
using UnityEngine;

namespace EnergyBarToolkit
{
    public class MadPanel : MonoBehaviour
    {
    }
}
