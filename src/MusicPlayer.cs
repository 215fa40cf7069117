/*
 * Loads the clip "Music/Track" plus the track number (track 2 gives Music/Track2) from Resources
 * and plays it looping on this object's AudioSource.
 */
using UnityEngine;

internal sealed class MusicPlayer : MonoBehaviour
{
    public void Play(int track)
    {
        var source = this.GetComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Music/Track" + track);
        source.loop = true;
        source.Play();
    }
}
