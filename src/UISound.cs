/*
 * Plays interface sounds through one AudioSource, swapping the clip each time. Only the validation
 * sound waits, through a coroutine, for the current clip to finish. The other sounds replace
 * whatever is playing at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISound : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake, so all play methods need an AudioSource on the same object.
    /// </summary>
    private AudioSource uiSound_Source;
    public AudioClip validationSoundClip;
    public AudioClip alertSoundClip;
    public AudioClip respawnSoundClip;
    public AudioClip winSoundClip;
    public AudioClip loseSoundClip;
    public AudioClip scoreSoundClip;

    private void Awake()
    {
        uiSound_Source = GetComponent<AudioSource>();
    }

    public void PlayValidationSound()
    {
        StartCoroutine(WaitIfSoundIsPlaying());
    }

    /// <summary>
    /// Polls once per frame until the source is silent, then starts the validation clip.
    /// </summary>
    IEnumerator WaitIfSoundIsPlaying()
    {
        while (uiSound_Source.isPlaying)
        {
            yield return null;
        }
        uiSound_Source.clip = validationSoundClip;
        uiSound_Source.Play();
    }

    public void PlayAlertSound()
    {
        uiSound_Source.clip = alertSoundClip;
        uiSound_Source.Play();
    }

    public void PlayRespawnSound()
    {
        uiSound_Source.clip = respawnSoundClip;
        uiSound_Source.Play();
    }

    public void PlayWinSound()
    {
        uiSound_Source.clip = winSoundClip;
        uiSound_Source.Play();
    }

    public void PlayLoseSound()
    {
        uiSound_Source.clip = loseSoundClip;
        uiSound_Source.Play();
    }

    public void PlayScoreSound()
    {
        uiSound_Source.clip = scoreSoundClip;
        uiSound_Source.Play();
    }
}
