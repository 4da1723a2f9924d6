/*
 * Builds three AudioSources on its own object in Awake: looping music, one-shot effects and a
 * looping drink channel. Start applies the volumes from Controller and starts the music, so the
 * sources must exist before Start runs. ApplyVolume can be called again to push changed settings
 * and tells AdjustVolume listeners the new effects volume. Effect sounds go through PlayOneShot on
 * the shared effects source, so several can overlap.
 */
using System;
using UnityEngine;

/// <summary>
/// Background music and the game's interface sounds; volumes follow the settings in Controller.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the sound-effects volume whenever the settings are applied.
    /// </summary>
    public event Action<float> AdjustVolume;

    public AudioClip backgroundClip;
    public AudioClip buttonClickClip;
    public AudioClip allBossesDefeatClip;
    public AudioClip allClanBossesDefeatClip;
    public AudioClip clanBossDefeatClip;
    public AudioClip drinkClip;
    public AudioClip foodEatenClip;
    public AudioClip healthRefillClip;
    public AudioClip invincibilityClip;
    public AudioClip logTouchClip;
    public AudioClip magicPurchaseClip;
    public AudioClip newItemPurchaseClip;
    public AudioClip upgradeClip;

    private AudioSource backgroundSource;
    private AudioSource sfxSource;
    private AudioSource drinkSource;

    /// <summary>
    /// Awake runs before any Start, so the sources exist when this object's Start and other
    /// objects' Start methods use them.
    /// </summary>
    void Awake()
    {
        backgroundSource = GetAudioSource(true);
        sfxSource = GetAudioSource(false);
        // The drink sound loops until StopDrinkSound, so it gets its own looping source apart from
        // the effects source.
        drinkSource = GetAudioSource(true);
    }

    void Start()
    {
        ApplyVolume();
        backgroundSource.clip = backgroundClip;
        backgroundSource.Play();
    }

    AudioSource GetAudioSource(bool loop)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        return source;
    }

    public void ApplyVolume()
    {
        float sfxVolume = Controller.GetSFXValue();
        backgroundSource.volume = Controller.GetMusicValue();
        sfxSource.volume = sfxVolume;
        // The drink channel follows the effects volume, not the music volume.
        drinkSource.volume = sfxVolume;
        if (AdjustVolume != null)
        {
            AdjustVolume(sfxVolume);
        }
    }

    /// <summary>
    /// Sets the music volume directly without changing the stored settings; the next ApplyVolume or
    /// MuteBackgroundSource(false) restores Controller's value.
    /// </summary>
    public void AdjustBackgroundVolume(float volume)
    {
        backgroundSource.volume = volume;
    }

    public void MuteBackgroundSource(bool mute)
    {
        backgroundSource.volume = mute ? 0f : Controller.GetMusicValue();
    }

    public void StopBackgroundMusic()
    {
        backgroundSource.Stop();
    }

    public void PlayDrinkSound()
    {
        // Restarting is skipped while the clip plays, because Play on a playing source would
        // restart the loop from its beginning.
        if (!drinkSource.isPlaying)
        {
            drinkSource.clip = drinkClip;
            drinkSource.Play();
        }
    }

    public void StopDrinkSound()
    {
        drinkSource.Stop();
    }

    public void PlayButtonClickSound()
    {
        sfxSource.PlayOneShot(buttonClickClip);
    }

    public void PlayAllBossesDefeatSound()
    {
        sfxSource.PlayOneShot(allBossesDefeatClip);
    }

    public void PlayAllClanBossesDefeatSound()
    {
        sfxSource.PlayOneShot(allClanBossesDefeatClip);
    }

    public void PlayClanBossDefeatSound()
    {
        sfxSource.PlayOneShot(clanBossDefeatClip);
    }

    public void PlayFoodEatenSound()
    {
        sfxSource.PlayOneShot(foodEatenClip);
    }

    public void PlayHealthRefillSound()
    {
        sfxSource.PlayOneShot(healthRefillClip);
    }

    public void PlayInvincibilitySound()
    {
        sfxSource.PlayOneShot(invincibilityClip);
    }

    public void PlayLogTouchSound()
    {
        sfxSource.PlayOneShot(logTouchClip);
    }

    public void PlayMagicPurchaseSound()
    {
        sfxSource.PlayOneShot(magicPurchaseClip);
    }

    public void PlayNewItemPurchaseSound()
    {
        sfxSource.PlayOneShot(newItemPurchaseClip);
    }

    public void PlayUpgradeSound()
    {
        sfxSource.PlayOneShot(upgradeClip);
    }
}
