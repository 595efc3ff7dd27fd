/*
 * Drown plays the drown sound at the player, then marks the player dead.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public void Drown()
    {
        FindObjectOfType<GameSession>().GetAudioManager().Play("drown", transform.position);
        GetComponent<PlayerHealth>().Die();
    }
}
