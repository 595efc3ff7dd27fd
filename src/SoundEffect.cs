/*
 * Pairs an audio clip with its volume, 1 unless set.
 */
using UnityEngine;

[System.Serializable]
public class SoundEffect
{
    public AudioClip clip;
    public float volume = 1f;
}
