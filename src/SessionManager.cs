/*
 * Holds the scene's sound effect volume, 1 unless set.
 */
using UnityEngine;

public class SessionManager : MonoBehaviour
{
    [SerializeField] private float sfxVolume = 1f;

    public float GetSfxVolume()
    {
        return sfxVolume;
    }
}
