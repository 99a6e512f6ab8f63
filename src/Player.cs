/*
 * Moves the player through a CharacterController with eased, cubed input, and turns the model to
 * face its motion. The E key grabs, drops and throws. A short press grabs the nearest available
 * item or drops the held one. Holding past the minimum time and releasing throws the item toward
 * the ground point under the mouse, harder the longer it was held, and a bar shows that progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private CharacterController _controller;
    [Header("Movement")]
    [SerializeField]
    private float _moveSpeed = 4;
    [SerializeField]
    private float _accel = 4;
    [SerializeField]
    private float _grabRadius = 1;
    [SerializeField]
    private float _turnSpeed = 1;
    [Header("Other")]
    [SerializeField]
    private Transform _itemHolder;
    [SerializeField]
    private AnimatorWrapper _anim;
    [Header("Actions")]
    [SerializeField]
    private Vector2 _minMaxThrowStrength = Vector2.right;
    [SerializeField]
    private Vector2 _minMaxThrowHoldTime = Vector2.right;

    [Header("UI")]
    [SerializeField]
    private RectTransform _throwBar;

    [Header("Debug")]

    [SerializeField]
    private Vector3 _velocity;
    public Vector3 Velocity => _velocity;
    public float MoveSpeed => _moveSpeed;
    [SerializeField]
    private Transform _modelHolder;
    [SerializeField]
    private Grabbable _holdingItem;
    float _throwButtonTime;

    float GiveProgress(float min, float max, float value)
    {
        // Maps value into 0..1 between min and max, e.g. min 0.2, max 1.2 and value 0.7 give 0.5.
        return Mathf.Clamp01((value - min) / (max - min));
    }

    float _key_E_DownTimeStart;
    void Update()
    {
        // Velocity eases toward the raw input at _accel per second, so with _accel 4 it reaches
        // full in 0.25 s.
        _velocity.x = Mathf.MoveTowards(_velocity.x, Input.GetAxisRaw("Horizontal"), _accel * Time.deltaTime);
        _velocity.z = Mathf.MoveTowards(_velocity.z, Input.GetAxisRaw("Vertical"), _accel * Time.deltaTime);

        Vector3 v = _velocity;
        // Cubing keeps the sign but softens low values: 0.5 becomes 0.125.
        v.x = Mathf.Pow(Mathf.Abs(_velocity.x), 3) * (_velocity.x > 0 ? 1 : -1);
        v.z = Mathf.Pow(Mathf.Abs(_velocity.z), 3) * (_velocity.z > 0 ? 1 : -1);

        var oldPos = transform.position;
        // Clamping to full speed keeps a diagonal from going faster, and leaves the slow start.
        var motion = (v.magnitude > 1 ? v.normalized : v) * Time.deltaTime * _moveSpeed;
        if (!_controller.isGrounded)
        {
            // Off the ground the player falls at a fixed 9.8 units per second, with no
            // acceleration.
            motion.y = -9.8f * Time.deltaTime;
        }
        _controller.Move(motion);

        // Faces the last frame's movement; below 0.001 of movement the model keeps its current
        // facing.
        var lookPos = transform.position + (transform.position - oldPos);
        lookPos.y = transform.position.y;
        if (Vector3.Distance(lookPos, transform.position) < 0.001f)
        {
            lookPos = transform.position + _modelHolder.forward;
        }

        _modelHolder.LookAt(lookPos);

        if (Input.GetKeyDown(KeyCode.E))
        {
            _key_E_DownTimeStart = Time.time;
        }
        if (Input.GetKey(KeyCode.E))
        {
            _throwButtonTime = Time.time - _key_E_DownTimeStart;
        }
        if (Input.GetKeyUp(KeyCode.E))
        {
            // Holding longer than the minimum throws. A long hold with nothing held, or with no
            // Ground hit under the mouse, does nothing.
            if (_throwButtonTime > _minMaxThrowHoldTime.x)
            {
                if (_holdingItem && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("Ground"))))
                {
                    Vector3 v2 = hit.point - this.transform.position;
                    v2.y = 0;
                    float holdTimeProgress = GiveProgress(_minMaxThrowHoldTime.x, _minMaxThrowHoldTime.y, _throwButtonTime);
                    float throwstrength = Mathf.Lerp(_minMaxThrowStrength.x, _minMaxThrowStrength.y, holdTimeProgress);

                    _holdingItem.Throw(v2.normalized, throwstrength);
                    _holdingItem = null;
                }
            }
            else if (_holdingItem != null)
            {
                _holdingItem.Drop();
                _holdingItem = null;
            }
            else
            {
                Grab();
            }
            // Reset so the throw bar empties after release.
            _throwButtonTime = 0;
        }
        float p = GiveProgress(_minMaxThrowHoldTime.x, _minMaxThrowHoldTime.y, _throwButtonTime);
        _throwBar.localScale = new Vector3(p, 1, 1);

        _anim.Speed = _velocity.magnitude;
        _anim.Holding = _holdingItem != null;
    }

    private void Grab()
    {
        List<Grabbable> options = new List<Grabbable>();
        Grabbable result = null;
        for (int i = 0; i < GrabbableManager.Instance.Items.Count; i++)
        {
            var item = GrabbableManager.Instance.Items[i];
            // Skips items marked unavailable, such as limbs on locked connectors or NPCs in
            // battle.
            if (!item.Available)
            {
                continue;
            }

            Vector3 v = (transform.position - item.transform.position);
            v.y *= 0.2f;
            if (v.magnitude < _grabRadius)
            {
                options.Add(item);
            }
            v.y = 0;

            // The first item within _grabRadius starts the search, and a later one replaces it
            // only if nearer. The pick therefore always lies inside the radius and is the nearest
            // available item.
            if (result == null)
            {
                if (transform.position.DistanceXZ(item.transform.position) < _grabRadius)
                    result = item;
            }
            else if (transform.position.DistanceXZ(item.transform.position) < transform.position.DistanceXZ(result.transform.position))
            {
                result = item;
            }
        }
        if (result != null)
        {
            _holdingItem = result;
            _holdingItem.PickUp(_itemHolder);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, _grabRadius);
    }
}
