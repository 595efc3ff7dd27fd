/*
 * Tracks how close the player is to drowning and shows it with post-processing. On starts the
 * timer; Update then raises a drown factor that drives vignette intensity and, once it reaches 1,
 * calls the player's Drown. Off stops the timer and lets the factor drain. While drowning, lens
 * distortion pulses around the player's screen position and a gurgle sound repeats; after drowning
 * ends, the distortion eases back toward zero. A PostProcessVolume with Vignette and
 * LensDistortion settings on this object and a main camera are required.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Drowning : MonoBehaviour
{   
    private readonly float _epsilon = 0.0001f;
    [SerializeField] private float timeToDrown;
    private float _drownFactor;
    [SerializeField] private float _gaspLimit;

    [SerializeField] private bool _drowning;
    private AudioManager audioManager;
    private PlayerMovement _player;

    // post processing
    Vignette _vignette;

    [SerializeField] private float _distortionIntensity = 20f;
    private float _distortionDuration = 0.9f;

    LensDistortion _distortion;

    private float _distortionLerpValue;
    private float _distortionLerpTime;
    private float _elapsedLerpTime;
    private float _distortionLerpBegin;
    private float _distortionLerpTarget;
    private int _distortionLerpDirection;

    void Awake()
    {
        _drownFactor = 0f;
        _drowning = false;

        // retrieve post fx components
        _vignette = GetComponent<PostProcessVolume>().profile.GetSetting<Vignette>();
        _distortion = GetComponent<PostProcessVolume>().profile.GetSetting<LensDistortion>();
        audioManager = FindObjectOfType<GameSession>().GetAudioManager();
    }

    /// <summary>
    /// Ignored while already drowning. Otherwise it stores the player, restarts the factor at zero
    /// and resets the distortion pulse to ramp upward.
    /// </summary>
    public void On(PlayerMovement pm)
    {
        if(!_drowning)
        {
            _player = pm;
            _drowning = true;
            _drownFactor = 0f;

            _elapsedLerpTime = 0f;

            _distortionLerpValue = 0f;
            _distortionLerpTime = 0f;
            _distortionLerpBegin = 0f;
            _distortionLerpDirection = 1;
            _distortionLerpTarget = _distortionIntensity;

            StartCoroutine(PlayDrownSoundFX());
        }
    }

    public void Off() 
    {
        // Gasps only when the player leaves the water past _gaspLimit. For example, with a limit
        // of 0.5 the player must be more than halfway to drowning.
        if(_drownFactor > _gaspLimit && audioManager)
        {
            audioManager.Play("gasp", _player.transform.position);
        }
        _drowning = false;
        StopAllCoroutines();
    }

    void Update()
    {   
        if (_drowning)
        {   
            // With timeToDrown 4, the factor gains 0.25 per second and reaches 1 after 4 seconds
            // underwater.
            _drownFactor += Time.deltaTime / timeToDrown;
            _distortionLerpTime += Time.deltaTime;
            _elapsedLerpTime += Time.deltaTime;

            AdjustVignette();
            AdjustDistortion();

            // if we have reached the break, then the player has drowned
            if (1 - _drownFactor < Mathf.Epsilon)
            {
                // Stopping the coroutines ends the gurgle loop before Drown is called.
                StopAllCoroutines();
                _drowning = false;
                _player.Drown();
            }
        }
        else if(_drownFactor > Mathf.Epsilon)
        {
            // Out of the water, the factor drains at 1 per second whatever timeToDrown is, fading
            // the vignette.
            _drownFactor -= Time.deltaTime;
            AdjustVignette();
        }
        // This also runs on the frame drowning ends, so the distortion starts easing down at once.
        if(!_drowning) {
            ResolveDistortion();
        }
    }

    private void AdjustVignette()
    {
        _drownFactor = Mathf.Clamp(_drownFactor, 0f, 1.5f);
        _vignette.intensity.value = _drownFactor;

        // Centering the vignette on the player's viewport position (0 to 1 on each axis) keeps the
        // clear spot around the player.
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(_player.transform.position);
        _vignette.center.value = viewportPosition;
    }

    private void AdjustDistortion()
    {   
        // For the first 0.9 s the value lerps from 0 up to _distortionIntensity. After that it
        // lerps from its current value back to 0 over another 0.9 s. When it drops below _epsilon,
        // the timers reset and the next frame starts a new rise, giving about 1.8 s per pulse.
        if (_elapsedLerpTime + Mathf.Epsilon < _distortionDuration)
        {
            if (_distortionLerpDirection == -1)
            {
                _distortionLerpDirection = 1;
                _distortionLerpTime = 0f;
                _distortionLerpBegin = 0f;
                _distortionLerpTarget = _distortionIntensity;  
            }
        }
        else
        {
            if (_distortionLerpDirection == 1)
            {   
                _distortionLerpDirection = -1;
                _distortionLerpTime = 0f;
                _distortionLerpBegin = _distortionLerpValue;
                _distortionLerpTarget = 0f;
            }
        }

        UpdateDistortion(_distortionDuration);

        if(_distortionLerpValue < _epsilon && _distortionLerpDirection == -1)
        {
            _elapsedLerpTime = 0f;
            _distortionLerpTime = 0f;
        }

    }

    /// <summary>
    /// Begin is reset to the current value every frame, and _distortionLerpTime does not advance
    /// while not drowning. Each frame therefore moves a fixed fraction, _distortionLerpTime / 2, of
    /// the remaining way toward zero; a frozen time of 0.4 gives 20% per frame.
    /// </summary>
    void ResolveDistortion()
    {   
        if(_distortionLerpValue > _epsilon)
        {
            _distortionLerpBegin = _distortionLerpValue;
            _distortionLerpTarget = 0f;
            UpdateDistortion(2f);
        }
        else
        {
            _distortion.intensity.value = 0f;
        }
    }

    void UpdateDistortion(float duration)
    {   
        // convert world coordinates to view port and subtract coordinates of center
        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(_player.transform.position) - new Vector3(0.5f, 0.5f);
        // Subtracting 0.5 measures the center from the middle of the screen, so a player at screen
        // center gives (0, 0).
        _distortion.centerX.value = viewportPoint.x;
        _distortion.centerY.value = viewportPoint.y;

        _distortionLerpValue = Mathf.Lerp(_distortionLerpBegin, _distortionLerpTarget, _distortionLerpTime / duration);
        // The upper bound is the value itself, so this only floors the value at _epsilon / 10.
        // That floor stays below _epsilon, so the reset test in AdjustDistortion can still pass.
        _distortionLerpValue = Mathf.Clamp(_distortionLerpValue, _epsilon / 10, _distortionLerpValue);
        _distortion.intensity.value = _distortionLerpValue;
    }

    IEnumerator PlayDrownSoundFX()
    {   
        if(audioManager)
        {
            while (_drowning)
            {
                // After each 1.8 s wait, a gurgle is scheduled another 0.5 s later. The loop ends
                // when _drowning turns false or the coroutines are stopped.
                yield return new WaitForSeconds(1.8f);
                audioManager.Play("gurgle", transform.position, 0.5f);
            }   
        }
    }
}
