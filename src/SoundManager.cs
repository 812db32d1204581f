/*
 * Plays sound effects through a single AudioSource that is created on first use, with clips loaded
 * lazily from Resources/Sounds by enum name. The on/off switch is stored in PlayerPrefs under
 * SoundState, and a missing key counts as on. Setting the switch also sets AudioListener.volume to
 * 1 or 0 through SoundValue, and Play does nothing while the switch is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound clips by type, loaded from Resources/Sounds, and the sound switch kept in PlayerPrefs, which sets
/// the global volume (AudioListener.volume).
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum SoundType
    {
        spin2,
        laser_activate1,
        laser_hum2,
        gong,
        gameover2,
        thump2,
        icebreaker2,
        levelcompleted2,
        click2,
        compliment,
        purchase_confirmation,
        birds,
        space,
    }

    static Dictionary<SoundType, AudioClip> sounds;
    static AudioSource source;

    public static Dictionary<SoundType, AudioClip> Sounds
    {
        get
        {
            if (sounds == null)
            {
                sounds = new Dictionary<SoundType, AudioClip>();
                foreach (SoundType t in Enum.GetValues(typeof(SoundType)))
                {
                    // Each enum name maps to a path under Sounds/, so gong loads Sounds/gong; an
                    // asset that is missing leaves null in the table.
                    sounds[t] = Resources.Load<AudioClip>("Sounds/" + t);
                }
            }
            return sounds;
        }
    }

    public static bool SoundState
    {
        get { return PlayerPrefs.GetInt("SoundState", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("SoundState", value ? 1 : 0);
            AudioListener.volume = SoundValue;
        }
    }

    public static float SoundValue
    {
        get { return SoundState ? 1f : 0f; }
    }

    public static void Play(SoundType type, float volume)
    {
        if (!SoundState)
        {
            return;
        }
        // Because only one source exists, each Play replaces its clip and cuts off whatever sound
        // was playing.
        if (source == null)
        {
            source = new GameObject("SoundManager").AddComponent<AudioSource>();
        }
        source.clip = Sounds[type];
        source.volume = volume;
        source.Play();
    }
}
