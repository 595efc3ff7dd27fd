/*
 * Drives a patrolling enemy that walks at a constant horizontal speed and turns around whenever a
 * trigger contact ends. Arrow hits arrive through ProcessShot, making the enemy redder and faster
 * when hurt, or playing death effects before it removes itself. Enemies that start with more than
 * one shot to die use the angry scream.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 3f;
    [SerializeField] private int shotsToDie = 1;
    Rigidbody2D myRigidBody;
    BoxCollider2D myBumperCollider;
    CircleCollider2D myBodyCollider;
    SpriteRenderer spriteRenderer;
    private bool isDying = false;
    private bool isAngryEnemy = false;
    private AudioManager audioManager;
    private Animator bloodVFX;

    void Start()
    {   
        myRigidBody = GetComponent<Rigidbody2D>();
        myBumperCollider = GetComponent<BoxCollider2D>();
        myBodyCollider = GetComponent<CircleCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioManager = FindObjectOfType<GameSession>().GetAudioManager();
        // Expects the first child to carry the Animator for the blood effects.
        bloodVFX = transform.GetChild(0).GetComponent<Animator>();
        
        isAngryEnemy = (shotsToDie > 1);
    }

    void Update()
    {   
        // Overwrites x every frame while keeping y, so gravity still acts but horizontal forces
        // have no lasting effect.
        myRigidBody.velocity = new Vector2(moveSpeed, myRigidBody.velocity.y);
    }

    /// <summary>
    /// The end of any trigger contact reverses direction, not only that of one particular collider.
    /// </summary>
    void OnTriggerExit2D(Collider2D collider){
        moveSpeed = -moveSpeed;
        FlipEnemyFacing();
    }

    void FlipEnemyFacing() {
        
        // Mirrors the x scale; y is reset to 1.
        transform.localScale = new Vector2(-1f * transform.localScale.x, 1f);
    }

    public void ProcessShot()
    {   
        audioManager.Play("enemyHit", transform.position);
        --shotsToDie;
        // isDying stops further arrows that land in the 0.2 s before Destroy from repeating the
        // death effects or hurting the dying enemy.
        if(shotsToDie <= 0 && !isDying) 
        {   
            bloodVFX.SetTrigger("isDead");
            audioManager.Play("enemyDie", transform.position);
            if (isAngryEnemy){
                audioManager.Play("angryEnemyScream", transform.position);
            } 
            else {
                audioManager.Play("enemyScream", transform.position);
            }
            isDying = true;
            // Disabling the body collider stops further collisions during the 0.2 s before the
            // object is removed.
            myBodyCollider.enabled = false;
            Destroy(gameObject, 0.2f);
        } 
        else if (!isDying) {
            bloodVFX.SetTrigger("isHurt");
            ReddenColor();
            SpeedUp();
        }
    }

    private void ReddenColor(){
        Color orig = spriteRenderer.color;
        // From white, the first hit gives (1.2, 0.1, 0.5) and a second gives (1.4, 0.01, 0.0);
        // Color does not clamp these values.
        spriteRenderer.color = new Color(orig.r + 0.2f, orig.g * .1f, orig.b - 0.5f);
    }
    
    private void SpeedUp(){
        // Multiplying keeps the current direction: 3 becomes 3.9, then 5.07.
        moveSpeed *= 1.3f;
    }
}
