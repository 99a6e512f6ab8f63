/*
 * Base behaviour for objects that can be picked up, thrown or dropped. Each object registers
 * itself with GrabbableManager once. Its rigidbody is kinematic while held and simulated while
 * free, and free objects are parented under the manager's transform.
 */
using UnityEngine;

public class Grabbable : MonoBehaviour
{

    [Header("Grabable")]
    [SerializeField]
    protected Rigidbody _rigidbody;

    public bool Available;
    public bool Held;
    protected bool _setup;

    void Start()
    {
        // _setup lets code call Setup before Start without the object registering twice.
        if (!_setup)
        {
            Setup();
        }
    }

    public virtual void Setup()
    {
        _setup = true;
        GrabbableManager.Instance.Add(this);
        Available = true;
    }

    public virtual void PickUp(Transform parent)
    {
        SetPhysics(false);
        Debug.Log("!! Pickup " + gameObject.name);
        transform.position = parent.position;
        transform.SetParent(parent, true);
        // Snaps the object to the holder's origin, whatever world position SetParent kept.
        transform.localPosition = Vector3.zero;
        Held = true;
    }

    public void Throw(Vector3 dir, float force)
    {
        transform.SetParent(GrabbableManager.Instance.transform, true);
        SetPhysics(true);
        Debug.Log("force::" + force);
        // A fixed upward component is set before normalising, e.g. dir (1,0,0) becomes about
        // (0.96, 0.29, 0), so throws arc upward.
        dir.y = 0.3f;
        _rigidbody.AddForce(dir.normalized * force, ForceMode.Impulse);
        Held = false;
    }

    public virtual void Drop()
    {
        transform.SetParent(GrabbableManager.Instance.transform, true);
        SetPhysics(true);
        Held = false;
    }

    protected virtual void SetPhysics(bool enabled)
    {
        if (_rigidbody != null)
        {
            _rigidbody.isKinematic = !enabled;
            if(!enabled)
            {
                // Clears leftover motion so the object holds still while kinematic and starts from
                // rest when physics is turned back on.
                _rigidbody.angularVelocity = _rigidbody.velocity = Vector3.zero;
            }
        }
    }

    public virtual void RemoveFromGame()
    {
        // Unregisters the object before destroying it, so the manager's list drops the object
        // along with it.
        GrabbableManager.Instance.Remove(this);
        Destroy(gameObject);
    }
}
