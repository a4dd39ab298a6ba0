/*
 * Plays short one-shot sound effects through the AudioSource on the same object and keeps a sound
 * on/off preference in PlayerPrefs. Start copies the stored preference into a cached flag, gets
 * the AudioSource and builds the clip table. PlaySound checks that flag, and EnableDisableSound
 * flips it, saves it and tells listeners the new value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AudioManager : Singleton<AudioManager>
{
    public enum SoundType
    {
        UiTap = 0,
        BallMove = 1,
        PassPortal = 2,
        GetDiamond = 3,
        Crush = 4,

    }

    private const string kSoundEnabledKey = "SoundEnabled";

    /// <summary>
    /// Filled by InitSounds. PlaySound indexes it directly, so a SoundType with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<SoundType, AudioClip> sounds;

    public AudioClip uiTapSound;
    public AudioClip ballMoveSound;
    public AudioClip passPortalSound;
    public AudioClip getDiamondSound;
    public AudioClip crushSound;

    private bool soundEnabled;

    public event Action<bool> soundEnableDisable;

    AudioSource audioSource;

    void Start()
    {
        soundEnabled = SoundEnabled;
        audioSource = GetComponent<AudioSource>();

        InitSounds();
    }

    public void InitSounds()
    {
        sounds = new Dictionary<SoundType, AudioClip>();
        sounds.Add(SoundType.UiTap, uiTapSound);
        sounds.Add(SoundType.BallMove, ballMoveSound);
        sounds.Add(SoundType.PassPortal, passPortalSound);
        sounds.Add(SoundType.GetDiamond, getDiamondSound);
        sounds.Add(SoundType.Crush, crushSound);
    }

    public bool SoundEnabled        
    {
        get
        {
            // A missing key counts as enabled: the default of 1 means a fresh install plays sound.
            return PlayerPrefs.GetInt(kSoundEnabledKey, 1) == 1;
        }
        set
        {
            soundEnabled = value;
            PlayerPrefs.SetInt(kSoundEnabledKey, (value) ? 1 : 0);
        }
    }

    public void EnableDisableSound()
    {
        SoundEnabled = !soundEnabled;
        if (soundEnableDisable != null)
            soundEnableDisable(soundEnabled);
    }

    public void PlaySound(SoundType soundType)
    {
        if (soundEnabled)
        {
            audioSource.PlayOneShot(sounds[soundType]);
        }
    }
}
