/*
 * Runs weather and short-lived visual effects for one character. Rain and snow are started on
 * repeating timers given in minutes, and only one of them can be active at a time. Each ends after
 * its own duration, with lightning strikes every 5 seconds while it rains. Effect audio volumes
 * follow the SFX setting, first from Controller and then through the sound manager's AdjustVolume
 * event. Remote networked characters in record mode skip all of this setup.
 */
using UnityEngine;

public class EffectsHandler : MonoBehaviour
{
    public bool canSnow;

	public GameObject[] rainEffects;
	public GameObject[] snowEffects;

	public GameObject thunderboltEffect;
	public GameObject heartEffect;
    public GameObject floorEffect;
    public GameObject smokeEffect;
    public GameObject plasmaLaunchEffect;
    public GameObject poisonLaunchEffect;
    public GameObject[] superLaunchEffects;

    public Propeller electricityPropellerPrefab;

	public float firstRainTime;
	public float otherRainTime;
	public float rainDurationInMinutes;

	public float firstSnowTime;
	public float otherSnowTime;
	public float snowDurationInMinutes;
		
	DigitalRuby.ThunderAndLightning.ThunderAndLightningScript thunderAndLightening;

	int snowEffectIndex;
	AudioSource[] audioSources;

	private bool isRaining;
	private bool isSnowing;

	private void Start()
	{
		// A character in record mode whose photon view belongs to another client gets no weather
		// timers, so only the local instance runs them.
		if (Controller.gameModeType == GameModeType.kRecord && 
            transform.parent.GetComponent<NetworkCharacter>() && 
            !transform.parent.GetComponent<NetworkCharacter>().photonView.isMine) 
        {
			return;
		}

		thunderAndLightening = FindObjectOfType<DigitalRuby.ThunderAndLightning.ThunderAndLightningScript>();

		// Minutes are converted to seconds. For example, firstRainTime 2 and otherRainTime 10 give
		// the first rain at 120 s and later attempts every 600 s.
		InvokeRepeating("AddRain", this.firstRainTime * 60.0f, this.otherRainTime * 60.0f);

        if (this.canSnow)
        {
            InvokeRepeating("AddSnow", this.firstSnowTime * 60.0f, this.otherSnowTime * 60.0f);
        }

		thunderboltEffect.SetActive(false);
		heartEffect.SetActive(false);
        floorEffect.SetActive(false);

		float volume = Controller.GetSFXValue();
		HandleAdjustVolume(volume);

		Invoke("RegisterForVolumeEvents", 0.25f);
	}

	private void OnDestroy()
	{
		// This runs even if Start returned early. Removing a handler that was never added leaves
		// the event unchanged, and CancelInvoke stops every pending timer on this component.
		UnRegisterForVolumeEvents();
		CancelInvoke();
	}

	void RegisterForVolumeEvents()
	{
		GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
	}

	void UnRegisterForVolumeEvents()
	{
		GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
	}

	private void HandleAdjustVolume(float volume)
	{
		for (int i = 0; i < this.rainEffects.Length; i++)
		{
			if ( this.rainEffects[i].GetComponent<AudioSource>() )
			{
				this.rainEffects[i].GetComponent<AudioSource>().volume = volume;
			}
		}

		for (int i = 0; i < this.snowEffects.Length; i++)
		{
			if ( this.snowEffects[i].GetComponent<AudioSource>())
			{
				this.snowEffects[i].GetComponent<AudioSource>().volume = volume;
			}
		}

		if (thunderboltEffect.GetComponent<AudioSource>())
		{
			thunderboltEffect.GetComponent<AudioSource>().volume = volume;
		}

		if (heartEffect.GetComponent<AudioSource>())
		{
			heartEffect.GetComponent<AudioSource>().volume = volume;
		}

        if (floorEffect.GetComponent<AudioSource>())
        {
            floorEffect.GetComponent<AudioSource>().volume = volume;
        }

		if (thunderAndLightening.GetComponent<AudioSource>())
		{
			thunderAndLightening.GetComponent<AudioSource>().volume = volume;
		}
	}

    /// <summary>
    /// A rain attempt that falls during snow is skipped, and the next try comes on the following
    /// repeat.
    /// </summary>
    private void AddRain()
	{
		if (isSnowing == false)
		{
			Invoke("RemoveRain", this.rainDurationInMinutes * 60.0f);

			InvokeRepeating("AddLightening", 5.0f, 5.0f);

			// The int overload of Random.Range excludes its upper bound, so the index falls
			// between 0 and Length - 1. rainEffects must not be empty.
			int rainEffectIndex = Random.Range(0, this.rainEffects.Length);
			this.rainEffects[rainEffectIndex].SetActive(true);

			this.isRaining = true;
		}
			
	}

	private void AddSnow()
	{
		if (isRaining == false)
		{
			Invoke("RemoveSnow", this.snowDurationInMinutes * 60.0f);
            // The chosen index is kept so RemoveSnow can turn off that one effect. Rain does not
            // store its index, so RemoveRain turns off all rain effects.
            snowEffectIndex = UnityEngine.Random.Range(0, this.snowEffects.Length);
			this.snowEffects[snowEffectIndex].SetActive(true);
			GameController.SharedController().soundManager.MuteBackgroundSource(true);

			this.isSnowing = true;
		}
	}

	private void RemoveRain()
	{
		this.isRaining = false;

		for (int i = 0; i < this.rainEffects.Length; i++)
		{
            this.rainEffects[i].gameObject.SetActive(false);
        }

		CancelInvoke("AddLightening");
	}


	private void RemoveSnow()
	{
		this.isSnowing = false;

		CancelInvoke("RemoveSnow");
		this.snowEffects[this.snowEffectIndex].SetActive(false);
		GameController.SharedController().soundManager.MuteBackgroundSource(false);
	}

	private void AddLightening()
	{
		thunderAndLightening.CallIntenseLightning();
	}

	private void HideThunderBoltEffect()
	{
		thunderboltEffect.SetActive(false);
	}

	private void HideHeartEffect()
	{
		heartEffect.SetActive(false);
	}

    private void HideFloorEffect()
    {
        floorEffect.SetActive(false);
    }

    public void ShowThunderEffect(KTPlayer player)
    {
        // The propeller is spawned at the player's face position and given the player's transform
        // through Init.
        Propeller propeller = Instantiate(this.electricityPropellerPrefab, player.faceTransform.position, Quaternion.identity);
        propeller.Init(player.transform);
    }

    public void ShowHeartEffect()
	{
		// The effect is turned off and on again so its particles and sound restart when it is
		// retriggered, and an earlier hide timer is replaced by a new 4-second one.
		if (heartEffect.activeSelf)
		{
			heartEffect.SetActive(false);
		}

		heartEffect.SetActive(true);
		CancelInvoke("HideHeartEffect");
		Invoke("HideHeartEffect", 4.0f);
	}

    public void ShowFloorEffect()
    {
        if (this.floorEffect.activeSelf)
        {
            this.floorEffect.SetActive(false);
        }

        this.floorEffect.SetActive(true);
        CancelInvoke("HideFloorEffect");
        Invoke("HideFloorEffect", 4.0f);
    }
}
