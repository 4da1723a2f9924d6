/*
 * Drives a floating health bar. Init sets the range and full value and captures the bar's starting
 * colour. SetCurrentValue updates the value, tints the bar and hides it at zero. SetDefaultColor
 * restores the captured colour, and Update keeps the bar turned toward the main camera.
 */
using UnityEngine;

public class NetworkHealth : MonoBehaviour {

	public EnergyBar energyBar;
	private Color defaultColor = Color.white;

	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf) {
            energyBar.transform.LookAt(Camera.main.transform);
		}
	}

	public void Init(int health) {
		energyBar.SetValueMax (health);
		energyBar.SetValueMin (0);
		energyBar.SetValueCurrent (health);

		// White doubles as "not yet captured", so normally only the first Init reads the
		// renderer's colour. A bar whose own colour is white is read again on every Init.
		if (defaultColor == Color.white) {
            EnergyBarToolkit.FilledRendererUGUI rendererUGUI = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();
            defaultColor = rendererUGUI.spriteBarColor;
        }
    }

    public void SetDefaultColor()
    {
        EnergyBarToolkit.FilledRendererUGUI rendererUGUI = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();
        rendererUGUI.spriteBarColor = defaultColor;
    }

	public void SetCurrentValue(int updatedHealth) {
		energyBar.SetValueCurrent (updatedHealth);

        EnergyBarToolkit.FilledRendererUGUI rendererUGUI = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();

        // For example, 25 turns the bar yellow and 8 turns it red. A value of 50 leaves the
        // current tint unchanged; only SetDefaultColor restores it.
        if (updatedHealth <= 10)
        {
            if (rendererUGUI.spriteBarColor != Color.red) {
                rendererUGUI.spriteBarColor = Color.red;
            }
        } else if (updatedHealth <= 30) {
            if (rendererUGUI.spriteBarColor != Color.yellow)
            {
                rendererUGUI.spriteBarColor = Color.yellow;
            }
        }

        if (updatedHealth <= 0) {
			energyBar.gameObject.SetActive (false);
		}
	}
}
