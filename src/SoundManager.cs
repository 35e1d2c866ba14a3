/*
 * Plays sound effects and music by SoundName, looking each clip up in musicsAndSounds. One
 * instance survives scene loads. BGM, MenuLoop and ResultLoop go to two music sources that take
 * turns, fading the old one out and the new one in. Every other name goes to the first idle effect
 * source of four. The PlayerPrefsX flags "SOUNDON" and "FXON", both on by default, silence each
 * group before a clip is chosen.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Keeps track of sound effects and background music and plays the appropriate clip
/// </summary>
public class SoundManager : MonoBehaviour
{
    //Singleton 
    public static SoundManager Instance = null;

    //Audio Sources 
    [HideInInspector]
    public AudioSource audioSourceFX1;
    [HideInInspector]
    public AudioSource audioSourceFX2;
    [HideInInspector]
    public AudioSource audioSourceFX3;
    [HideInInspector]
    public AudioSource audioSourceFX4;
    [HideInInspector]
    public AudioSource audioSourceBackgroundMusic1;
    [HideInInspector]
    public AudioSource audioSourceBackgroundMusic2;

    [SerializeField]
    public MyDictionary musicsAndSounds;

    /// <summary>
    /// Holds the last name given to the delayed overload, which the parameterless overload replays.
    /// </summary>
    SoundName soundname;
    /// <summary>
    /// Null until the first music request and again after MuteBackgroundMusic; it is checked so
    /// that a repeat of the current clip is skipped.
    /// </summary>
    AudioSource audioSourceBackgroundMusic;

    public float maximunFXSoundVolume = 0.6f;
    public float maximunMusicSoundVolume = 0.8f;

    void Awake()
    {
        // The first instance claims Instance and sets the starting effect volume, so the four
        // effect sources must already be assigned.
        if (Instance == null)
        {
            Instance = this;
            audioSourceFX1.volume = maximunFXSoundVolume;
            audioSourceFX2.volume = maximunFXSoundVolume;
            audioSourceFX3.volume = maximunFXSoundVolume;
            audioSourceFX4.volume = maximunFXSoundVolume;
        }
        else
        {
            // A later copy destroys its whole GameObject, which keeps the first instance as the
            // one reached through Instance.
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void PlaySoundMusicOf(SoundName soundName, float delay)
    {
        // Stored at once, not when the delay ends.
        soundname = soundName;
        // Each delayed request keeps its own sound, so a second one made before the first fires
        // does not replace it.
        StartCoroutine(PlaySoundMusicOfAfter(soundName, delay));
    }

    System.Collections.IEnumerator PlaySoundMusicOfAfter(SoundName soundName, float delay)
    {
        // WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the sound waits.
        yield return new WaitForSeconds(delay);
        PlaySoundMusicOf(soundName);
    }

    public void PlaySoundMusicOf()
    {
        PlaySoundMusicOf(soundname);
    }

    public void PlaySoundMusicOf(SoundName soundName)
    {
        PlaySoundMusicOf(soundName, false, false);
    }

    public void PlaySoundMusicOf(SoundName soundName, bool noBlend, bool isLoop)
    {
        AudioClip clip = null;
        bool isFX = true;

        // noBlend and isLoop only matter on the music path; effects ignore them.
        if (soundName == SoundName.BGM || soundName == SoundName.MenuLoop || soundName == SoundName.ResultLoop)
        {
            if (!PlayerPrefsX.GetBool("SOUNDON", true))
                return;

            isFX = false;
        }
        else
        {
            if (!PlayerPrefsX.GetBool("FXON", true))
                return;
        }

        //Pick the right audio clip
        clip = musicsAndSounds[soundName];

        if (isFX)
        {
            //If FX1 is being used, try FX2, try FX3, or use FX4 regardless 
            if (!audioSourceFX1.isPlaying)
            {
                audioSourceFX1.volume = maximunFXSoundVolume;
                audioSourceFX1.clip = clip;
                audioSourceFX1.Play();
            }
            else if (!audioSourceFX2.isPlaying)
            {
                audioSourceFX2.volume = maximunFXSoundVolume;
                audioSourceFX2.clip = clip;
                audioSourceFX2.Play();
            }
            else if (!audioSourceFX3.isPlaying)
            {
                audioSourceFX3.volume = maximunFXSoundVolume;
                audioSourceFX3.clip = clip;
                audioSourceFX3.Play();
            }
            else
            {
                audioSourceFX4.volume = maximunFXSoundVolume;
                audioSourceFX4.clip = clip;
                audioSourceFX4.Play();
            }
        }
        else
        {
            PlayMusicOnUnUsedBackgroudnMusicSource(clip, noBlend, isLoop);
        }
    }

    void PlayMusicOnUnUsedBackgroudnMusicSource(AudioClip currentClip, bool noBlend, bool isLoop)
    {
        // A request for the clip already on the current source does nothing, even while paused,
        // because PauseBackgroundMusic keeps the reference.
        if(audioSourceBackgroundMusic != null && audioSourceBackgroundMusic.clip == currentClip){
            return;
        }

        // On the first call neither source plays, so source 2 is faded and source 1 takes the
        // clip; on the next call source 1 is playing, so it fades out and source 2 takes over.
        // SetUpdate(true) runs the fades on unscaled time.
        if (audioSourceBackgroundMusic1.isPlaying)
        {
            audioSourceBackgroundMusic1.DOFade(0f, 0.5f).SetUpdate(true).OnComplete(() => 
            {
                audioSourceBackgroundMusic1.Stop();
            });

            audioSourceBackgroundMusic = audioSourceBackgroundMusic2;
        }
        else
        {
            audioSourceBackgroundMusic2.DOFade(0f, 0.5f).SetUpdate(true).OnComplete(() => 
            {
                audioSourceBackgroundMusic2.Stop();
            });
            audioSourceBackgroundMusic = audioSourceBackgroundMusic1;
        }

        // Without blending the clip starts at full music volume; otherwise it rises from silence
        // over the same 0.5 s as the outgoing fade.
        if (noBlend)
        {
            audioSourceBackgroundMusic.clip = currentClip;
            audioSourceBackgroundMusic.volume = maximunMusicSoundVolume;
            audioSourceBackgroundMusic.loop = isLoop;
            audioSourceBackgroundMusic.Play();
        }
        else
        {
            audioSourceBackgroundMusic.volume = 0;
            audioSourceBackgroundMusic.clip = currentClip;
            audioSourceBackgroundMusic.Play();
            audioSourceBackgroundMusic.loop = isLoop;
            audioSourceBackgroundMusic.DOFade(maximunMusicSoundVolume, 0.5f).SetUpdate(true);
        }
    }

    /// <summary>
    /// Stops the sources rather than muting them, so each is idle for the next effect.
    /// </summary>
    public void MuteAllFXSound()
    {
        audioSourceFX1.Stop();
        audioSourceFX2.Stop();
        audioSourceFX3.Stop();
        audioSourceFX4.Stop();
    }

    public void MuteBackgroundMusic()
    {
        audioSourceBackgroundMusic1.Stop();
        audioSourceBackgroundMusic2.Stop();
        // Clearing this lets the next request for the same clip play again.
        audioSourceBackgroundMusic = null;
    }

    public void PauseBackgroundMusic()
    {
        audioSourceBackgroundMusic1.Pause();
        audioSourceBackgroundMusic2.Pause();
    }

    public void UnPauseBackgroundMusic()
    {
        audioSourceBackgroundMusic1.UnPause();
        audioSourceBackgroundMusic2.UnPause();
    }
}
