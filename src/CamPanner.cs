/*
 * Moves this object back and forth between two inspector positions without end. Each lerp
 * coroutine, on reaching its end point, calls RestartCameraLerping, which swaps the endpoints and
 * starts the next leg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CamPanner : MonoBehaviour
{   
    [SerializeField] Vector3 _startPosition;
    private Vector3 _startPos;

    [SerializeField] Vector3 _endPosition;
    private Vector3 _endPos;
    [SerializeField] float duration;

    public void RestartCameraLerping(bool isDone) {
        if(isDone) {
            // While _startPos still differs from _startPosition (as on the first call, unless that
            // position is zero), it takes _startPosition and _endPos takes _endPosition. The next
            // call finds them equal and swaps them, reversing direction.
            _startPos = _startPos != _startPosition ? _startPosition : _endPosition;
            _endPos = _endPos != _endPosition ? _endPosition : _startPosition;
            StartCoroutine(LerpCamera(RestartCameraLerping));
        }
    }

    void Start() {
        RestartCameraLerping(true);
    }

    IEnumerator LerpCamera(System.Action<bool> callback) {
        float timeElapsed = 0;

        while(timeElapsed < duration) {
            transform.position = Vector3.Lerp(_startPos, _endPos, timeElapsed / duration);
            timeElapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact end point, since the last lerp step stops short of t = 1.
        transform.position = _endPos;
        callback(true);
    }
}
