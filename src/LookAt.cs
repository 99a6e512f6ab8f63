/*
 * Turns an object each LateUpdate to face a target, optionally away from it and optionally only
 * about the up axis.
 */
using UnityEngine;

public class LookAT : MonoBehaviour
{
    [SerializeField]
    bool lookATCam = true;
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private bool _flip;
    [SerializeField]
    private bool _remainHorizontal;

    private void Awake()
    {
        if (lookATCam)
        {
            // Replaces any target set in the Inspector with the main camera.
            _target = Camera.main.transform;
        }
    }

    void LateUpdate()
    {
        var fwd = (_target.position - transform.position);
        if (_remainHorizontal)
        {
            // Zeroing the height keeps the object upright, turning only about the up axis.
            fwd.y = 0;
        }
        if (_flip)
        {
            fwd = -fwd;
        }
        transform.LookAt(transform.position + fwd, Vector3.up);
    }
}
