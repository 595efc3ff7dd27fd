/*
 * Maps short string keys to inspector-assigned SoundEffect entries and plays them as one-shot
 * positional sounds. Play starts a coroutine that optionally waits, creates a throwaway GameObject
 * with an AudioSource at the given point, scales the effect's volume by the session's SFX volume,
 * and destroys the object when the clip ends. Awake must fill the dictionary, and fetch the
 * SessionManager from the same GameObject, before any Play or GetEffect call. Callers such as
 * Arrow and Coin pass the exact keys registered here, like "arrowTwang" or "bigcoin".
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    // setup a dictionary for audio effects
    Dictionary<string, SoundEffect> audioClips = new Dictionary<string, SoundEffect>();
    [Header("Player")]
    [SerializeField] public SoundEffect jumpSFX;
    [SerializeField] private SoundEffect climbSFX;
    [SerializeField] private SoundEffect runSFX;
    [SerializeField] private SoundEffect dieSFX;
    [SerializeField] private SoundEffect shootSFX;
    [SerializeField] private SoundEffect twangSFX;
    [SerializeField] private SoundEffect gurgleSFX;
    [SerializeField] private SoundEffect gaspSFX;
    [SerializeField] private SoundEffect drownSFX;

    [Header("Enemy")]
    [SerializeField] private SoundEffect enemyHitSFX;
    [SerializeField] private SoundEffect enemyDieSFX;
    [SerializeField] private SoundEffect enemyScreamSFX;
    [SerializeField] private SoundEffect angryEnemyScreamSFX;
    [SerializeField] private SoundEffect enemyMoveSFX;

    [Header("Environment")]
    [SerializeField] private SoundEffect splashInSFX;
    [SerializeField] private SoundEffect splashOutSFX;
    [SerializeField] private SoundEffect bounceSFX;
    [SerializeField] private SoundEffect instaDeathSFX;
    [SerializeField] private SoundEffect impaledSFX;
    [SerializeField] private SoundEffect arrowTwangSFX;

    [SerializeField] private SoundEffect successSFX;
    [SerializeField] private SoundEffect wompWompSFX;
    [SerializeField] private SoundEffect loserSFX;
    [SerializeField] private SoundEffect victorySFX;
    [Header("Collectibles")]
    [SerializeField] private SoundEffect coinPickupSFX;
    [SerializeField] private SoundEffect bigCoinPickupSFX;
    [SerializeField] private SoundEffect arrowPickupSFX;


    [Header("Parameters")]
    SessionManager _sessionManager;

    // additional audio
    AudioSource sfxAudioSource;
    Coroutine runningSfxCoroutine = null;

    void Awake()
    {
        // retrieve the session manager
        _sessionManager = GetComponent<SessionManager>();

        // add the sound effects
        // player
        audioClips.Add("jump", jumpSFX);
        // Dictionary.Add throws on a repeated key, so each key string here must stay unique. Keys
        // are case-sensitive, so callers must spell "wompwomp" and "bigcoin" exactly this way.
        audioClips.Add("climb", climbSFX);
        audioClips.Add("run", runSFX);
        audioClips.Add("die", dieSFX);
        audioClips.Add("shoot", shootSFX);
        audioClips.Add("twang", twangSFX);
        audioClips.Add("gurgle", gurgleSFX);
        audioClips.Add("gasp", gaspSFX);
        audioClips.Add("drown", drownSFX);
        // enemy
        audioClips.Add("enemyHit", enemyHitSFX);
        audioClips.Add("enemyDie", enemyDieSFX);
        audioClips.Add("enemyScream", enemyScreamSFX);
        audioClips.Add("angryEnemyScream", angryEnemyScreamSFX);
        audioClips.Add("enemyMove", enemyMoveSFX);

        // environment
        audioClips.Add("splashIn", splashInSFX);
        audioClips.Add("splashOut", splashOutSFX);
        audioClips.Add("bounce", bounceSFX);
        audioClips.Add("instaDeath", instaDeathSFX);
        audioClips.Add("impaled", impaledSFX);
        audioClips.Add("arrowTwang", arrowTwangSFX);

        audioClips.Add("success", successSFX);
        audioClips.Add("wompwomp", wompWompSFX);
        audioClips.Add("loser", loserSFX);
        audioClips.Add("victory", victorySFX);

        // collectibles
        audioClips.Add("coin", coinPickupSFX);
        audioClips.Add("bigcoin", bigCoinPickupSFX);
        audioClips.Add("arrow", arrowPickupSFX);

    }

    /// <summary>
    /// Returns null instead of throwing for an unknown key, so callers can test whether an effect
    /// exists.
    /// </summary>
    public SoundEffect GetEffect(string name)
    {
        try
        {
            return audioClips[name];
        }
        catch (KeyNotFoundException)
        {
            return null;
        }
    }

    public void Play(string soundeffect, Vector2 position, float delay = 0f) // accepts delay in seconds
    {
        // Each call runs its own coroutine, so overlapping calls give independent, simultaneous
        // sounds. These coroutines stop if this GameObject is deactivated or destroyed.
        StartCoroutine(PlayEffect(soundeffect, position, delay));
    }
    // instantiates a new game object solely to play a sound effect
    IEnumerator PlayEffect(string soundeffect, Vector2 position, float delay)
    {
        // A delay at or below Mathf.Epsilon yields null, which still postpones the sound by one
        // frame. A delay of 0.5 waits half a second of scaled time.
        yield return delay > Mathf.Epsilon ? new WaitForSeconds(delay) : null; // deciding to wait for delay
        GameObject sfxObject = new GameObject();
        AudioSource source = sfxObject.AddComponent<AudioSource>();
        sfxObject.transform.position = position;

        try
        {
            source.clip = audioClips[soundeffect].clip;
            // Final volume is the product of the two: an effect volume of 0.8 with SFX volume 0.5
            // plays at 0.4.
            source.volume = (audioClips[soundeffect].volume * _sessionManager.GetSfxVolume());
            source.Play();
            // Destroying after exactly the clip length lets the sound finish before its object is
            // removed. Only a missing key is handled by the catch below.
            Destroy(sfxObject, audioClips[soundeffect].clip.length);
        }
        catch (KeyNotFoundException)
        {
            // An unknown key logs a warning and removes the empty object at once rather than
            // leaving it in the scene.
            Debug.LogWarning("No audioclip found for '" + soundeffect + "'");
            Destroy(sfxObject);
        }
    }


}
