/*
 * Acts as a limb socket on a character. It holds the attached LimbGrabbable, exposes its side and
 * joints for attaching, and grows a highlight while it can take a limb. SetReplaceable adds it to
 * or removes it from GrabbableManager and sets whether its limb can be grabbed; Start turns this
 * off.
 */
using UnityEngine;

public class LimbConnector : MonoBehaviour
{
    [Header("LimbSlot")]
    [SerializeField]
    private LimbSide _side;
    [SerializeField]
    private float _connectionRadius = 1.5f;

    public LimbSide Side
    {
        get { return _side; }
    }

    [SerializeField]
    private Transform[] _joints;

    public Transform[] Joints
    {
        get { return _joints; }
    }
    public void Flip(bool flip)
    {
        if (flip)
        {
            transform.localScale = new Vector3(1, 1, -1);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    public float ConnectionRadius
    {
        get { return _connectionRadius; }
    }

    [Header("LimbConnector")]
    public LimbGrabbable Limb;
    [SerializeField]
    private GameObject _highlight;

    bool _limbReplaceable;
    public bool LimbInRange;

    void Start()
    {
        SetReplaceable(false);
    }

    public void SetReplaceable(bool value)
    {
        if (value)
        {
            GrabbableManager.Instance.Add(this);
        }
        else
        {
            GrabbableManager.Instance.Remove(this);
        }

        _limbReplaceable = value;

        if (Limb != null)
        {
            Limb.Available = value;
        }
    }

    void Update()
    {
        float t = _highlight.transform.localScale.x;
        // The highlight grows toward scale 1 at 2.5 per second, so a full fade takes 0.4 s. It
        // grows only while the socket is replaceable, empty and flagged by a nearby limb;
        // otherwise it shrinks toward 0.
        if (_limbReplaceable && LimbInRange && Limb == null)
        {
            t += Time.deltaTime * 2.5f;
            t = Mathf.Clamp01(t);
            _highlight.transform.localScale = Vector3.one * t;
        }
        else
        {
            t -= Time.deltaTime * 2.5f;
            t = Mathf.Clamp01(t);
            _highlight.transform.localScale = Vector3.one * t;
        }
        // Cleared every frame, so the highlight holds only while a limb keeps setting the flag
        // again.
        LimbInRange = false;
    }

    public void RemoveFromGame()
    {
        SetReplaceable(false);
        if (Limb != null)
        {
            Limb.RemoveFromGame();
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(this.transform.position, _connectionRadius);
    }
}
