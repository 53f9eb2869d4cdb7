using UnityEngine;

/// <summary>
/// Sound effects: each plays its clip once on this object's AudioSource.
/// </summary>
public class Cs_Audio : MonoBehaviour
{
    public static Cs_Audio instance;

    public AudioSource audioSource;
    public AudioClip clipBuy, clipCrush, clipCrush_DS, clipDrag, clipGold, clipGold_DS, clipMerge, clipOpen, clipPopup;
    // 0 for a tap on the event creature, 1 for the tap that kills it.
    public AudioClip[] clipEvent_Touch;

    void Awake()
    {
        instance = this;
    }

    public void AudioBuy() { audioSource.PlayOneShot(clipBuy); }
    public void AudioCrush() { audioSource.PlayOneShot(clipCrush); }
    public void AudioCrush_DS() { audioSource.PlayOneShot(clipCrush_DS); }
    public void AudioDrag() { audioSource.PlayOneShot(clipDrag); }
    public void AudioGold() { audioSource.PlayOneShot(clipGold); }
    public void AudioGold_DS() { audioSource.PlayOneShot(clipGold_DS); }
    public void AudioMerge() { audioSource.PlayOneShot(clipMerge); }
    public void AudioOpen() { audioSource.PlayOneShot(clipOpen); }
    public void AudioPopup() { audioSource.PlayOneShot(clipPopup); }
    public void AudioEvent_Touch(int i) { audioSource.PlayOneShot(clipEvent_Touch[i]); }
}
