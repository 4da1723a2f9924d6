using UnityEngine;

public class Water : MonoBehaviour {

    public GameObject rippleEffect;
    public bool isBeingDrunk;

    public void StartDrink()
    {
        isBeingDrunk = true;
        rippleEffect.SetActive(true);
    }

    public void EndDrink()
    {
        isBeingDrunk = false;
        rippleEffect.SetActive(false);
    }
}
