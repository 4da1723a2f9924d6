using UnityEngine;

/// <summary>
/// An enemy carrying a harmful effect object (tagged SpecialEffect); Stop switches it off.
/// </summary>
public class SpecialEffectEnemy : MonoBehaviour
{
	public GameObject effect;

	public void Stop()
	{
		effect.SetActive(false);
	}
}
