/*
 * Holds whether the player lives; Die sets it false, and nothing resets it.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    private bool isAlive = true;

    public bool IsAlive()
    {
        return isAlive;
    }

    public void Die()
    {
        isAlive = false;
    }
}
