/*
 * Plays short sounds loaded from Resources, keeping one hidden GameObject per clip that holds an
 * AudioSource and a VSound. Creating an instance runs Awake at once. Awake registers the instance
 * in two static maps, by clip and by clip name, and applies the saved volume and mute; OnDestroy
 * removes both entries. Play reuses a registered instance by name, or else loads "sound/<name>"
 * and creates one. Each play counts its voice for the clip's length, and the mute and volume
 * setters save to PlayerPrefs and update every registered source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VSound : MonoBehaviour
{

    // Resources 
    private const string RESOURCES_SOUND_PATH = "sound";
    // Options 
    private const string PREFS_NAME_MUTE = "soundmute";
    private const string PREFS_NAME_VOLUME = "soundvolume";

    /// <summary>
    /// Tap loads the clip from "sound/click".
    /// </summary>
    private const string TAP_CLIP_NAME = "click";

    public static void Tap()
    {
        Play(TAP_CLIP_NAME);
    }

    private AudioSource source;

    /// <summary>
    /// Currently active sounds indexed by clip and by name
    /// </summary>
    static Dictionary<AudioClip, VSound> clips = new Dictionary<AudioClip, VSound>();
    /// <summary>
    /// Keyed by clip.name, which for a loaded clip is its file name, so Play("click") finds the
    /// instance after its first load.
    /// </summary>
    static Dictionary<string, VSound> clipsName = new Dictionary<string, VSound>();

    /// <summary>
    /// Number of sounds currently playing
    /// </summary>
    static int voices = 0;

    public static bool mute
    {
        get
        {
            // A missing key reads as 0, so sound starts unmuted.
            return PlayerPrefs.GetInt(PREFS_NAME_MUTE) == 1;
        }
        set
        {
            foreach (var clip in clips)
                clip.Value.source.mute = value;
            PlayerPrefs.SetInt(PREFS_NAME_MUTE, value ? 1 : 0);
        }
    }

    public static float volume
    {
        get
        {
            // A missing key reads as full volume 1.
            return PlayerPrefs.GetFloat(PREFS_NAME_VOLUME, 1f);
        }
        set
        {
            foreach (var clip in clips)
                clip.Value.source.volume = value;
            PlayerPrefs.SetFloat(PREFS_NAME_VOLUME, value);
        }
    }

    /// <summary>
    /// Loads numbered variants "sound/&lt;name&gt;1", "sound/&lt;name&gt;2" and so on, stopping at
    /// the first gap. It also adds "&lt;name&gt;" from the Resources root, without the "sound/"
    /// prefix. Example: step1, step2 and step4 yield only step1 and step2, plus step if present.
    /// </summary>
    public static VSound[] NewRandom(string clipName)
    {
        AudioClip clip;
        List<VSound> sounds = new List<VSound>();
        int i = 1;
        do
        {
            clip = Resources.Load<AudioClip>(RESOURCES_SOUND_PATH + "/" + clipName + i);
            if (clip != null)
            {
                sounds.Add(VSound.New(clip));
                i++;
            }
            else
            {
                break;
            }
        }
        while (clip != null);
        clip = Resources.Load<AudioClip>(clipName);
        if (clip != null)
            sounds.Add(VSound.New(clip));

        return sounds.ToArray();
    }

    public static void PlayRandom(VSound[] vsounds)
    {
        // The upper bound is exclusive, so any index can be picked; vsounds must not be empty.
        var r = Random.Range(0, vsounds.Length);
        vsounds[r].play();
    }

    private static VSound New(string clipName) // возвращает объект по названия файла
    {
        var clip = Resources.Load<AudioClip>(RESOURCES_SOUND_PATH + "/" + clipName); 
        return VSound.New(clip);
    }

    private static VSound New(AudioClip clip)
    {
        if (clips.ContainsKey(clip))
            return clips[clip];

        var go = new GameObject();
        // The AudioSource and its clip must exist before VSound is added, because AddComponent
        // runs Awake at once and Awake reads them.
        go.AddComponent<AudioSource>().clip = clip; 
        go.GetComponent<AudioSource>().playOnAwake = false;
        go.name = clip.name;
        return go.AddComponent<VSound>();
    }

    void Awake()
    {
        source = GetComponent<AudioSource>(); 
        // Dictionary.Add throws if this clip, or another clip with the same name, is already
        // registered.
        clips.Add(source.clip, GetComponent<VSound>());
        source.volume = volume;
        source.mute = mute;
        clipsName.Add(source.clip.name, this);
    }

    void OnDestroy()
    {
        clips.Remove(source.clip);
        clipsName.Remove(source.clip.name);
    }

    static public void Play(string clipName) // проиграть звук по названия файла
    {
        if (clipsName.ContainsKey(clipName))
        {
            clipsName[clipName].play();
        }
        else
        {
            VSound sound = VSound.New(clipName);
            sound.play();
        }
    }

    public Coroutine play()
    {
        return StartCoroutine(PlayRoutine());
    }

    public void stop()
    {
        // Stopping does not shorten the running PlayRoutine, so the voice stays counted until the
        // clip's full length has passed.
        source.Stop();
    }

    /// <summary>
    /// Routine to play sound & wait until finished
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayRoutine()
    {
        // voices is one count shared by all clips. An extra overlapping one-shot plays only while
        // fewer than 10 are counted; otherwise the request is dropped and not counted.
        if (source.isPlaying)
        {
            //если уже воспроизводится, больше 10 звуков запрещаю
            if (voices < 10)
            {
                source.PlayOneShot(source.clip);
                ++voices;
            }
            else
                yield break;
        } else
        {
            //воспроизвести
            source.Play();
            ++voices;
        }
        //уменьшить счетчик после окончания трека
        yield return new WaitForSeconds(source.clip.length);
        --voices;
    }
		
}
