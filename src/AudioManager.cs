/*
 * Plays sound effects and looping music through two AudioSources, gating both on flags stored in
 * PlayerPrefs under "Sound" and "Music", where a missing key counts as on. OnOffSound and
 * OnOffMusic write a flag only when it changes and then raise the matching event. Start hooks the
 * music event so that turning music off stops it at once.
 */
using System;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public AudioClip[] sounds;
    public AudioClip music;

    [SerializeField]
    private AudioSource musicSource;
    [SerializeField] 
    private AudioSource soundSource;

    public float soundPower = 1.0f;
    public float musicPower = 0.5f;

    public event Action OnSounsStateChanged;
    public event Action OnMusicStateChanged;

    private void Start()
    {
        // Volumes come from the serialized power fields, and the fades below tween between
        // musicPower and zero.
        soundSource.volume = soundPower;
        musicSource.volume = musicPower;
        OnMusicStateChanged += () => { if (!GetOn("Music")) StopMusic(); };
    }

    public void PlaySound(SoundType sound)
    {
        PlaySound(sound, false);
    }

    public void PlaySound(SoundType sound, bool forced)
    {
        // With forced set, the clip plays even when sounds are switched off.
        if (!GetOn("Sound") && !forced)
        {
            return;
        }

        // The enum's integer value is the index, so sounds must have a slot for every SoundType
        // position; a null slot is logged instead of played.
        AudioClip audioClip = sounds[(int) sound];

        if (audioClip)
        {
            soundSource.PlayOneShot(audioClip);
        }
        else
        {
            Debug.LogError("Audio clip not found " + name);
        }
    }

    public void StartMusic()
    {
        // StartMusic reassigns the clip and restarts it from the beginning on each call.
        if (!GetOn("Music"))
        {
            return;
        }

        musicSource.clip = music;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();

    }

    public void ResumeMusic()
    {
        if (!GetOn("Music"))
        {
            return;
        }
        musicSource.UnPause();
    }

    public void PauseMusic()
    {
        if (musicSource.isPlaying)
        {
            musicSource.Pause();
        }
    }

    public bool GetOn(string musicOrSound)
    {
        return PlayerPrefs.GetInt(musicOrSound, 1) == 1;
    }

    public void OnOffSound(bool on)
    {
        if (GetOn("Sound") != on)
        {
            PlayerPrefs.SetInt("Sound", on ? 1 : 0);
            if (OnSounsStateChanged != null)
            {
                OnSounsStateChanged();
            }
        }
    }

    public void OnOffMusic(bool on)
    {
        if (GetOn("Music") != on)
        {
            PlayerPrefs.SetInt("Music", on ? 1 : 0);
            if (OnMusicStateChanged != null)
            {
                OnMusicStateChanged();
            }
        }
    }

    public void FadeInMusic(Action callback)
    {
        LeanTween.value(gameObject, (float value) => { musicSource.volume = value; }, musicPower, 0.0f, 0.1f).setOnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void FadeOutMusic()
    {
        LeanTween.value(gameObject, (float value) => { musicSource.volume = value; }, 0.0f, musicPower, 0.1f);
    }
}
