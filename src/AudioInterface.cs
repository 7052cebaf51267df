/*
 * Plays sound effects and background music through two AudioSources held by a singleton. A sound
 * effect is picked by indexing the clip list with an AUDIO_TYPE value. Each frame, Update picks
 * the music list from the current process state and restarts music when the category changes or
 * the track ends. The enable flags are stored in PlayerPrefs, where a missing key means enabled.
 */
using UnityEngine;

public class AudioInterface : MonoBehaviour
{
    public AudioClip[] audioClipList;
    public AudioClip[] musicMenuClipList;
    public AudioClip[] musicGameClipList;

    MUSIC_TYPE musicType;
    public static AudioInterface instance;
    public AudioSource audioSource;
    public AudioSource musicSource;

    public bool audioEnable = true;
    public bool musicEnable = true;

    //----------------------------------------------------------

    void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Not a null singleton!");
        }
        // A default of 1 means on, unless 0 was saved.
        audioEnable = PlayerPrefs.GetInt("audioEnable", 1) == 1;
        musicEnable = PlayerPrefs.GetInt("musicEnable", 1) == 1;
        instance = this;
    }

    //----------------------------------------------------------

    public bool SwitchAudio()
    {
        if (audioEnable)
        {
            audioEnable = false;
            PlayerPrefs.SetInt("audioEnable", 0);
            audioSource.Stop();
        }
        else
        {
            audioEnable = true;
            if (PlayerPrefs.HasKey("audioEnable"))
            {
                // Deleting the key, rather than saving 1, brings back the default of enabled.
                PlayerPrefs.DeleteKey("audioEnable");
            }
        }
        return audioEnable;
    }

    //----------------------------------------------------------

    public bool SwitchMusic()
    {
        if (musicEnable)
        {
            musicEnable = false;
            PlayerPrefs.SetInt("musicEnable", 0);
            musicSource.Stop();
        }
        else
        {
            musicEnable = true;
            if (PlayerPrefs.HasKey("musicEnable"))
            {
                PlayerPrefs.DeleteKey("musicEnable");
            }
        }
        return musicEnable;
    }

    //----------------------------------------------------------

    void Start()
    {
        PlayMusic(MUSIC_TYPE.MUSIC_MENU);
    }

    //----------------------------------------------------------

    void Update()
    {
        if (!musicEnable)
        {
            return;
        }

        if (Process.stateProcess == null)
        {
            return;
        }

        MUSIC_TYPE m;
        var type = Process.stateProcess.GetType();
        // The loading state counts as play, so the game music starts while the level loads.
        if (type == typeof(StatePlayLevel) || type == typeof(StateLoadLevel))
        {
            m = MUSIC_TYPE.MUSIC_PLAY;
        }
        else
        {
            m = MUSIC_TYPE.MUSIC_MENU;
        }
        // A stopped source also triggers this, so when a one-shot track ends, a new random track
        // of the same category follows.
        if (m != musicType || !musicSource.isPlaying)
        {
            PlayMusic(m);
        }
    }

    //----------------------------------------------------------

    public static void PlayAudio(AUDIO_TYPE audioType)
    {
        if (instance == null)
        {
            return;
        }
        if (instance.audioSource == null)
        {
            return;
        }
        if (instance.audioEnable)
        {
            // Guards against enum values that have no clip in the list.
            if ((int)audioType < 0 || (int)audioType >= instance.audioClipList.Length)
            {
                return;
            }

            instance.audioSource.PlayOneShot(instance.audioClipList[(int)audioType]);
        }
    }

    //----------------------------------------------------------

    public static void StopAudio()
    {
        if (instance == null)
        {
            return;
        }
        if (instance.audioSource == null)
        {
            return;
        }
        // The stop is skipped while effects are disabled.
        if (instance.audioEnable)
        {
            instance.audioSource.Stop();
        }
    }

    //----------------------------------------------------------

    public void PlayMusic(MUSIC_TYPE musicType)
    {
        if (musicSource == null)
        {
            return;
        }

        if (musicEnable)
        {
            this.musicType = musicType;

            AudioClip music = null;
            if (musicType == MUSIC_TYPE.MUSIC_MENU)
            {
                if (musicMenuClipList != null && musicMenuClipList.Length > 0)
                {
                    music = musicMenuClipList[Random.Range(0, musicMenuClipList.Length)];
                }
            }
            else
            {
                if (musicGameClipList != null && musicGameClipList.Length > 0)
                {
                    music = musicGameClipList[Random.Range(0, musicGameClipList.Length)];
                }
            }

            musicSource.Stop();
            // Played as a one-shot at 0.4 volume; isPlaying drops when the clip ends, which Update
            // relies on.
            musicSource.PlayOneShot(music, 0.4f);
        }
    }

    //----------------------------------------------------------
}
