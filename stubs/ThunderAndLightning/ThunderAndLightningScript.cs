// Stand-in for Thunder and Lightning: counts and prints the strikes it is asked for.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class ThunderAndLightningScript : MonoBehaviour
    {
        public int strikeCount;

        public void CallIntenseLightning()
        {
            strikeCount++;
            Debug.Log("Lightning strike " + strikeCount);
        }
    }
}
