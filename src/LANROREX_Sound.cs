using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// gestion des sons
/// gestion des musiques
/// </summary>
public class LANROREX_Sound : MonoBehaviour
{
    public AudioClip[] acSounds;
    public Delegates.FunctionCallBackBenchmark fctDelegate;

    private Dictionary<string, AudioClip> dAudioClips;
    [HideInInspector]
    public float fGlobaleSoundVolume;
    [HideInInspector]
    public float fGlobaleMusicVolume;

    private List<AdditionnalCollection.Sound> alPausableSound;
    private List<AdditionnalCollection.Sound> alMutableMusic;
    private List<AdditionnalCollection.Sound> alDeletedPausableSound;

    private void Awake()
    {
        dAudioClips = new Dictionary<string, AudioClip>();
        alPausableSound = new List<AdditionnalCollection.Sound>();
        alDeletedPausableSound = new List<AdditionnalCollection.Sound>();
        alMutableMusic = new List<AdditionnalCollection.Sound>();
        for (int i = 0; i < acSounds.Length; i++)
        {
            // Clip names are the lookup keys; two clips with the same name make Add throw and
            // abort Awake.
            dAudioClips.Add(acSounds[i].name, acSounds[i]);
        }

        // The saved setting is an int, normally 1 (on, the default) or 0 (off), so the global
        // volume acts as a multiplier of 0 or 1.
        fGlobaleSoundVolume = PlayerPrefs.GetInt("CfgSound", 1);
        fGlobaleMusicVolume = PlayerPrefs.GetInt("CfgMusic", 1);
    }

    private void Update()
    {
        // Skipped while the game is frozen, so paused sources, which report isPlaying false, are
        // not taken for finished and dropped.
        if (Time.timeScale != 0)
        {
            alDeletedPausableSound.Clear();
            foreach (AdditionnalCollection.Sound asSound in alPausableSound)
            {
                if (!asSound.asSource.isPlaying)
                {
                    asSound.asSource.Stop();
                    alDeletedPausableSound.Add(asSound);
                }
            }
            // Removal happens in a second pass because a List cannot be modified while foreach
            // enumerates it.
            foreach (AdditionnalCollection.Sound asSound in alDeletedPausableSound)
            {
                alPausableSound.Remove(asSound);
            }
        }
    }

    public void MuteSoundChanged()
    {
        fGlobaleSoundVolume = PlayerPrefs.GetInt("CfgSound", 1);
    }

    public void MuteMusicChanged()
    {
        fGlobaleMusicVolume = PlayerPrefs.GetInt("CfgMusic", 1);
        foreach (AdditionnalCollection.Sound asMusic in alMutableMusic)
        {
            // Only music registered through AddMutableMusic follows the setting; a music at
            // fVolume 0.8 plays at 0.8 when on and 0 when off.
            asMusic.asSource.volume = asMusic.fVolume * fGlobaleMusicVolume;
        }
    }

    public void AddMutableMusic(AdditionnalCollection.Sound asMusic)
    {
        alMutableMusic.Add(asMusic);
    }

    /// <summary>
    /// Retourne le clip audio correspondant à l'id.
    /// </summary>
    /// <param name="_sSoundName">Sound to get.</param>
    /// <returns>Sound chosen</returns>
    public AudioClip GetSoundByName(string _sSoundName)
    {
        if (dAudioClips.ContainsKey(_sSoundName))
        {
            return dAudioClips[_sSoundName];
        }
        else
        {
            Debug.LogWarning("SOUND NOT REGISTERED : " + _sSoundName);
            // Falls back to the clip named "_default", so a missing name only logs a warning; if
            // no clip has that name, the indexer throws KeyNotFoundException.
            return dAudioClips["_default"];
        }
    }

    public bool Contains(string _sSoundName)
    {
        return dAudioClips.ContainsKey(_sSoundName);
    }

    /// <summary>
    /// Change the sound pitch.
    /// </summary>
    /// <param name="_fTimeScale">Value of the pitch</param>
    public void TimeScaleChange(float _fTimeScale)
    {
        foreach (AdditionnalCollection.Sound asSound in alPausableSound)
        {
            asSound.asSource.pitch = _fTimeScale;
        }
    }

    /// <summary>
    /// Add a sound to the list of pausable sound.
    /// </summary>
    /// <param name="_asSound">Sound to add</param>
    public void AddSoundToPausable(AdditionnalCollection.Sound _asSound)
    {
        // Duplicates are ignored, so each sound is paused or resumed once.
        if (!alPausableSound.Contains(_asSound))
        {
            alPausableSound.Add(_asSound);
        }
    }

    /// <summary>
    /// Remove a sound of the list of poausable sound.
    /// </summary>
    /// <param name="_asSound">Sound to remove</param>
    public void RemoveSoundFromPausable(AdditionnalCollection.Sound _asSound)
    {
        alPausableSound.Remove(_asSound);
    }

    /// <summary>
    /// Stop all sound.
    /// Remove all sound from the pausable sound list.
    /// </summary>
    public void StopAllSound()
    {
        foreach (AdditionnalCollection.Sound asSound in alPausableSound)
        {
            asSound.asSource.Stop();
        }
        // Stopped sounds are forgotten, so a later UnpauseAllSound will not restart them.
        alPausableSound.Clear();
    }

    /// <summary>
    /// Pause all sound that are playing.
    /// </summary>
    public void PauseAllSound()
    {
        foreach (AdditionnalCollection.Sound asSound in alPausableSound)
        {
            asSound.asSource.Pause();
        }
    }

    /// <summary>
    /// Unpause all sound that are pausing.
    /// if the sound is already playing do not do anything.
    /// </summary>
    public void UnpauseAllSound()
    {
        float fTime;
        foreach (AdditionnalCollection.Sound asSound in alPausableSound)
        {
            fTime = asSound.asSource.time;
            // Play restarts the clip from the beginning, so the position is saved first and
            // restored after; the volume takes the current sound setting here.
            asSound.asSource.Play();
            asSound.asSource.volume = asSound.fVolume * fGlobaleSoundVolume;
            asSound.asSource.time = fTime;
            // Resets the pitch to the sound's own value, discarding any pitch set by
            // TimeScaleChange.
            asSound.asSource.pitch = asSound.fPitch;
        }
    }

    /// <summary>
    /// Mute All Sound.
    /// </summary>
    public void MuteSound()
    {
        // Toggles between 0 and 1 in memory only; the saved preference is not written here.
        if (fGlobaleSoundVolume == 1)
            fGlobaleSoundVolume = 0;
        else
            fGlobaleSoundVolume = 1;
    }

    /// <summary>
    /// Mute the music.
    /// </summary>
    public void MuteMusic()
    {
        if (fGlobaleMusicVolume == 1)
            fGlobaleMusicVolume = 0;
        else
            fGlobaleMusicVolume = 1;
    }

    public void DisableSound(bool _bDisabled)
    {
        // Acts on the global listener, silencing sound and music together on top of the separate
        // settings.
        AudioListener.volume = _bDisabled ? 0 : 1;
    }
}
