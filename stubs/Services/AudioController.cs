// Stand-in for the audio toolkit's AudioController: logs what it would play and the category volumes.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    private static readonly Dictionary<string, float> _volumes = new Dictionary<string, float>();

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return _volumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        _volumes[name] = volume;
        Debug.Log("Audio: " + name + " volume " + volume);
    }

    /// <summary>
    /// Only logs the ID; no sound plays, unlike the toolkit's Play, which plays the audio item.
    /// </summary>
    public static void Play(string audioID)
    {
        Debug.Log("Audio: play " + audioID + " (SFX volume " + GetCategoryVolume("SFX") + ")");
    }

    public static void StopCategory(string name)
    {
        Debug.Log("Audio: stop " + name);
    }

    public static void PlayMusic(string audioID)
    {
        Debug.Log("Audio: music " + audioID + " (BGM volume " + GetCategoryVolume("BGM") + ")");
    }
}
