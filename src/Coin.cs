/*
 * Awards a coin when a living player enters its trigger. It plays a small or large pickup sound by
 * value, lowers the scene's collectible count, adds the value to the session score and removes
 * itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    [SerializeField] private int value = 10;
    private bool isTriggered;
    private AudioManager audioManager;
    private Animator animator;

    void Awake() {
        audioManager = FindObjectOfType<GameSession>().GetAudioManager();
        animator = GetComponent<Animator>();
        if(animator)
            animator.SetFloat("StartFrame", Random.Range(0f, 1f));
    }

    void OnTriggerEnter2D(Collider2D other) 
    {
        if(other.tag == "Player" && other.GetComponent<PlayerHealth>().IsAlive() && !isTriggered)
        {
            // The flag stops a second trigger contact, arriving before Destroy takes effect, from
            // scoring twice.
            isTriggered = true;
            // Values above 10 count as big coins; the default of 10 plays the regular sound.
            if(value > 10) 
            {
                audioManager.Play("bigcoin", transform.position);
            }
            else 
            {
                audioManager.Play("coin", transform.position);
            }
            FindObjectOfType<ScenePersist>().DecrementCollectibleCount();
            FindObjectOfType<GameSession>().IncrementScore(value);
            Destroy(gameObject);
        }
    }
}
