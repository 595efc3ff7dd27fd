using UnityEngine;

/// <summary>
/// Lives on the game session object beside the AudioManager and the SessionManager.
/// </summary>
public class GameSession : MonoBehaviour
{
    public AudioManager GetAudioManager()
    {
        return GetComponent<AudioManager>();
    }

    // The run's score is held and shown by FinalScores.
    public void IncrementScore(int points)
    {
        FindObjectOfType<FinalScores>().score += points;
    }
}
