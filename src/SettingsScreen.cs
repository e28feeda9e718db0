using UnityEngine;

/// <summary>
/// The settings screen's shared values: its pause event, raised while it is open, and the music
/// volume the player chose.
/// </summary>
public class SettingsScreen : MonoBehaviour
{
    public static event System.Action<bool> Event_SetPause;

    public static float StoredMusicVolume
    {
        get { return PlayerPrefs.GetFloat("music_volume", 1.0f); }
    }
}
