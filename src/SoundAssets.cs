using UnityEngine;

public enum AudioType { MUSIC, SOUNDEFFECT, COMMENTARY, LOCAL }

/// <summary>
/// One named sound of the SoundManager: its clip, base volume and kind; the source is made for it
/// when the manager wakes.
/// </summary>
[System.Serializable]
public class SoundAssets
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public bool loopAudio;
    public bool finishAudioPlayback;
    public AudioType audioType;
    [HideInInspector] public AudioSource source;
}
