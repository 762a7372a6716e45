using System;
using UnityEngine;

/// <summary>
/// The settings panel: its volume sliders and avatar choice set these values and tell the sound
/// manager, the HUD and the player's body through the events.
/// </summary>
public class SettingsController : MonoBehaviour
{
    public float masterVolume = 1f;
    public float musicVolume = 0.5f;
    public float soundEffectsVolume = 0.5f;
    public float commentaryVolume = 0.5f;
    // 0 is the male avatar, 1 the female one.
    public int selectedAvatar;

    public event Action onSoundSliderChange;
    public event Action onAvatarSelected;

    public void SetMasterVolume(float volume)
    {
        masterVolume = volume;
        onSoundSliderChange?.Invoke();
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        onSoundSliderChange?.Invoke();
    }

    public void SetSoundEffectsVolume(float volume)
    {
        soundEffectsVolume = volume;
        onSoundSliderChange?.Invoke();
    }

    public void SetCommentaryVolume(float volume)
    {
        commentaryVolume = volume;
        onSoundSliderChange?.Invoke();
    }

    public void SelectAvatar(int avatar)
    {
        selectedAvatar = avatar;
        DispatchAvatarSelected();
    }

    public void DispatchAvatarSelected()
    {
        onAvatarSelected?.Invoke();
    }

    public bool IsFemaleAvatar()
    {
        return selectedAvatar == 1;
    }
}
