/*
 * Keeps the music, sound and voice volumes as static values shared across the game. They are
 * loaded from JSONPlayerPrefs when the component wakes and written back only when SaveAudioOptions
 * is called.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioOptionsControl : MonoBehaviour
{
    public AudioOptionsControl() 
    {
    }
    [NonSerialized]
    public static float musicVolume = 1;
    [NonSerialized]
    public static float soundsVolume = 1;
    [NonSerialized]
    public static float voicesVolume = 1;
    public virtual void Awake() 
    {
        // Each volume takes its stored key when one exists; otherwise the key is seeded with 1 and
        // the static keeps its current value. Save is not called here.
        if (JSONPlayerPrefs.HasKey("audio_music")) AudioOptionsControl.musicVolume = JSONPlayerPrefs.GetFloat("audio_music"); else JSONPlayerPrefs.SetFloat("audio_music", 1);
        if (JSONPlayerPrefs.HasKey("audio_sounds")) AudioOptionsControl.soundsVolume = JSONPlayerPrefs.GetFloat("audio_sounds"); else JSONPlayerPrefs.SetFloat("audio_sounds", 1);
        if (JSONPlayerPrefs.HasKey("audio_voices")) AudioOptionsControl.voicesVolume = JSONPlayerPrefs.GetFloat("audio_voices"); else JSONPlayerPrefs.SetFloat("audio_voices", 1);
    }
    /// <summary>
    /// Writes all three current statics and then calls Save, so changes to the volumes are stored
    /// only after this runs.
    /// </summary>
    public static void SaveAudioOptions() 
    {
        JSONPlayerPrefs.SetFloat("audio_music", AudioOptionsControl.musicVolume);
        JSONPlayerPrefs.SetFloat("audio_sounds", AudioOptionsControl.soundsVolume);
        JSONPlayerPrefs.SetFloat("audio_voices", AudioOptionsControl.voicesVolume);
        JSONPlayerPrefs.Save();
    }
    public virtual void Main()
    {
    }
}
