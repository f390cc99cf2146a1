/*
 * Loops an object's local position from startPositionValue to resetPositionValue over duration
 * seconds, then jumps back and repeats. With isStartPart set, the first pass starts from wherever
 * the object sits and gets a proportionally shorter time, so it keeps the same speed as later
 * loops.
 */
using UnityEngine;

public class CloudMover : MonoBehaviour
{
    Transform _transform;
    public float duration = 3.0F;
    public float startPartDuration = 3.0F;

    public Vector3 resetPositionValue;
    public Vector3 startPositionValue;
    public bool isStartPart;
    Vector3 startPosition;

    float timer;

    void Start()
    {
        _transform = transform;
        if (isStartPart)
        {
            startPosition = _transform.localPosition;
            // Scales duration by the share of the full path still left. For example, starting
            // halfway with duration 3 gives 1.5 seconds.
            startPartDuration = Vector3.Distance(startPosition, resetPositionValue) / Vector3.Distance(startPositionValue, resetPositionValue) * duration;
        }
        else
            startPosition = startPositionValue;
        timer = 0f;
    }

    void Update()
    {
        timer += Time.deltaTime;

        if (isStartPart)
            if (_transform.localPosition == resetPositionValue)
            {
                _transform.position = startPositionValue;
                isStartPart = false;
                timer = 0f;
            }

        if (isStartPart)
            _transform.localPosition = Vector3.Lerp(startPosition, resetPositionValue, timer / startPartDuration);
        else
            _transform.localPosition = Vector3.Lerp(startPositionValue, resetPositionValue, Mathf.Repeat(timer / duration, 1));
    }
}
