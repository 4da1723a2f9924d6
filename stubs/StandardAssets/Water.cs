// Stand-in for Standard Assets Water: marks a water surface.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class Water : MonoBehaviour
    {
    }
}
