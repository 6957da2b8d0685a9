// Stands in for ClockStone Audio Toolkit: no AudioController instance exists, so sound is absent.
using UnityEngine;

public class AudioCategory
{
    public float Volume { get; set; } = 1f;
}

public class AudioController : MonoBehaviour
{
    public static AudioController DoesInstanceExist() { return null; }
    public static void Play(string audioID) { }
    public static void PlayMusicPlaylist() { }
    public static void StopMusic() { }
    public static object GetCurrentMusic() { return null; }
    public static AudioCategory GetCategory(string name) { return null; }
}
