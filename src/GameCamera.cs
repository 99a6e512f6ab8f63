/*
 * Chase camera. It keeps the offset from the player captured at Start and turns smoothly toward a
 * point ahead of the player along its velocity. It also adds a lagging heading offset that trails
 * that same look-ahead.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    [SerializeField]
    private Rect _camOnTargetBounds;
    [SerializeField]
    private Rect _camPosBounds;

    [SerializeField]
    private float _turnSpeed = 1;
    [SerializeField]
    private float _moveSpeed = 1f;
    [SerializeField]
    private float _maxDist = 4f;
    [SerializeField]
    private float _pow = 1;
    [SerializeField]
    private float _playerHeadingScaler = 1;

    [SerializeField]
    private Player _player;

    private Vector3 _headingOffset;
    private Vector3 _targetPosOffset;

    private void Start()
    {
        _targetPosOffset = transform.position - _player.transform.position;
    }

    void LateUpdate()
    {
        var cachedRot = transform.rotation;
        var moveHeading = _player.Velocity * _player.MoveSpeed * _playerHeadingScaler;
        transform.LookAt(_player.transform.position + moveHeading);
        var nextRotation = transform.rotation;

        // Slerp by deltaTime × turnSpeed covers that fraction of the remaining turn each frame, so
        // the turn eases out.
        transform.rotation = Quaternion.Slerp(cachedRot, nextRotation, Time.deltaTime * _turnSpeed);

        transform.position = _player.transform.position + _targetPosOffset;

        float normDist = Mathf.Clamp01(Vector3.Distance(_headingOffset, moveHeading) / _maxDist);
        // The offset catches up faster the further behind it is. A gap of 2 with _maxDist 4 and
        // _pow 2 gives a factor of 0.25; gaps of 4 or more give 1.
        var moveSpeedFactor = Mathf.Pow(normDist, _pow);
        _headingOffset = Vector3.MoveTowards(_headingOffset, moveHeading, Time.deltaTime * _moveSpeed * moveSpeedFactor);
        transform.position += _headingOffset;
    }

}
