/*
 * Launches an arrow along the player's facing at Start. Once the arrow loses horizontal speed or
 * gains vertical motion, it marks itself spent and moves to the "Interactables" layer. On
 * collision it either damages an enemy or plays a twang and, on moving platforms, rides along with
 * them.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    [SerializeField] float speed = 1f;

    private Rigidbody2D myRigidbody;
    private BoxCollider2D myCollider;
    private PlayerMovement player;
    private float arrowSpeed;
    private AudioManager audioManager;
    private bool spent = false;

    void Start()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
        myCollider = GetComponent<BoxCollider2D>();
        player = FindObjectOfType<PlayerMovement>();
        audioManager = FindObjectOfType<GameSession>().GetAudioManager();

        // The sign of the player's x scale gives the facing. With a scale of -1 and speed 10, the
        // arrow flies at -10 and its sprite is mirrored below.
        arrowSpeed = player.transform.localScale.x * speed;
        float originalScale = transform.localScale.x;
        float playerFacing = player.transform.localScale.x;
        transform.localScale = new Vector2(Mathf.Sign(playerFacing) * originalScale, 1); // shoot in the direction that the player faces
        myRigidbody.velocity = new Vector2(arrowSpeed, 0f);
    }

    // Update is called once per frame
    void Update()
    {
        var velocity = myRigidbody.velocity;
        // does not consider drag
        if (speed - Mathf.Abs(velocity.x) > Mathf.Epsilon || Mathf.Abs(velocity.y) > Mathf.Epsilon)
        {
            // With speed 10, a horizontal velocity of 9.5 or any vertical drift counts as slowed.
            // The flag makes the layer switch happen only once per arrow.
            if (!spent)
            {
                spent = true;
                gameObject.layer = LayerMask.NameToLayer("Interactables");
            }
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Enemy")
        {
            // Unity defers Destroy to the end of the frame, so the ProcessShot call below still
            // runs.
            Destroy(gameObject);
            other.gameObject.GetComponent<EnemyMovement>().ProcessShot();
        }
        else if (other.gameObject.tag != "Player")
        {
            audioManager.Play("arrowTwang", transform.position);
            if (other.gameObject.tag == "MovingPlatform")
            {
                // Taking the same parent as the platform makes the arrow move along with that
                // object.
                transform.SetParent(other.transform.parent);
            }
        }
    }
}
