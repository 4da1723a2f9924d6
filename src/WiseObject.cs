using UnityEngine;

public class WiseObject : MonoBehaviour {

    public string[] tips;

    public void PresentTip()
    {
        // Each touch shows the next tip, cycling through the list across games.
        GameController.SharedController().ShowTipText(tips[Controller.GetWiseIndex(tips.Length)], 5f);
    }
}
