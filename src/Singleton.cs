using UnityEngine;

/// <summary>
/// The GameMusic object's background music, kept across scene loads.
/// </summary>
public class Singleton : MonoBehaviour
{
    public AudioSource audioLoop;
    public AudioSource audioStart;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Sets both sources together, so the music keeps one volume whichever part is playing.
    /// </summary>
    public void setAudioVolume(float volume)
    {
        audioLoop.volume = volume;
        audioStart.volume = volume;
    }
}
