/*
 * StartDrink and EndDrink switch the ripple object on and off.
 */
using UnityEngine;

public class Water : MonoBehaviour {

    public GameObject rippleEffect;

    public void StartDrink()
    {
        rippleEffect.SetActive(true);
    }

    public void EndDrink()
    {
        rippleEffect.SetActive(false);
    }
}
