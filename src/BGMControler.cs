/*
 * Plays this object's AudioSource as looping background music 0.1 seconds after Start, at a volume
 * read from saved preferences, or 0.5 if nothing has been saved yet.
 */
using UnityEngine;

public class BGMControler : MonoBehaviour {

    public float sndBGMVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("sndBGMVolume", 0.5f);
        }
        set
        {
            // Saving a new value does not change the volume of music that is already playing.
            PlayerPrefs.SetFloat("sndBGMVolume", value);
        }
    }

    AudioSource bgmSource;

    void Start()
    {
        bgmSource = GetComponent<AudioSource>();
        Invoke("PlayBGM", 0.1f);
    }

    void PlayBGM()
    {
        bgmSource.volume = sndBGMVolume;
        bgmSource.loop = true;
        bgmSource.Play();
    }
}
