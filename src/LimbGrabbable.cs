/*
 * Makes a limb that can be carried, dropped onto the nearest free connector and torn back off.
 * While loose, Update searches GrabbableManager's exposed connectors each frame and flags the
 * closest one so it shows its highlight. Drop attaches to that connector, or falls back to a plain
 * drop. Attach records the link on both sides, matches pose and side, and links joints so
 * LateUpdate keeps them on the connector's joints. RippedOff, called by PickUp, Release and
 * RemoveFromGame, clears the connector's reference and the links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LimbGrabbable : Grabbable
{
    [Header("LimbConfig")]

    [SerializeField]
    private LimbSide _side;

    [Range(0.5f, 2f)]
    [SerializeField]
    private float _swole = 1.0f;

    JointLink[] _jointLinks;

    [SerializeField]
    private Transform[] _joints;
    private Transform _swoleTransform;

    [Header("LimbGrabbable")]
    public TypeEnum Type;
    public SizeEnum Size;
    List<Collider> _colliders = new List<Collider>();

    [Header("Debug")]

    [SerializeField]
    private LimbConnector _connectorParent;

    [SerializeField]
    private LimbConnector _closestConnector;

    public override void Setup()
	{
		base.Setup();

        // Captured once here; SetPhysics toggles only these colliders, so colliders added later
        // are not switched.
        _colliders = gameObject.GetComponentsInChildren<Collider>().ToList();

        // A limb placed under a connector in the scene starts attached to it.
        if (transform.parent != null)
        {
            var connector = transform.parent.GetComponent<LimbConnector>();
            if (connector != null)
            {
                Attach(connector);
            }
        }
    }

    private void Update()
    {
        FindClosestConnector();
        if (_closestConnector != null)
        {
            _closestConnector.LimbInRange = true;
        }
    }

    public override void PickUp(Transform parent)
    {
        SetPhysics(false);

        // Runs before _connectorParent is cleared, since it needs the old connector to free its
        // slot.
        RippedOff();

        _connectorParent = null;

        transform.position = parent.position;
        transform.SetParent(parent, true);

        this.transform.localPosition = Vector3.zero;
    }

    public override void Drop()
    {
        if (_closestConnector != null)
        {
            Attach(_closestConnector);
        }
        else
        {
            base.Drop();
        }
    }

    void FindClosestConnector()
    {
        LimbConnector result = null;
        // An attached limb searches nothing, so its closest connector is cleared.
        if (_connectorParent == null)
        {
            for (int i = 0; i < GrabbableManager.Instance.ExposedLimbConnectors.Count; i++)
            {
                var limbConnector = GrabbableManager.Instance.ExposedLimbConnectors[i];
                var pos = limbConnector.Joints[0].position;
                // Skips occupied connectors and those farther from their first joint than their
                // own ConnectionRadius.
                if (limbConnector.Limb != null || this.transform.position.DistanceXZ(pos) > limbConnector.ConnectionRadius)
                    continue;

                // Keeps the nearest: candidates at 1.0 and 0.6 inside a 1.5 radius give the one at
                // 0.6, and on a tie the earlier one stays.
                if (result == null)
                {
                    result = limbConnector;
                }
                else if (this.transform.position.DistanceXZ(pos) < this.transform.position.DistanceXZ(result.Joints[0].position))
                {
                    result = limbConnector;
                }
            }
        }
        _closestConnector = result;
    }

    public void Release()
    {
        RippedOff();
        _connectorParent = null;
        base.Drop();
        // A released limb lies loose, free to be grabbed whatever its socket allowed.
        Available = true;
    }
    void RippedOff()
    {
        if (_connectorParent != null)
        {
            _connectorParent.Limb = null;
        }

        _jointLinks = new JointLink[0];
    }

    public void Attach(LimbConnector connector)
    {
        _connectorParent = connector;
        _connectorParent.Limb = this;

        transform.parent = _connectorParent.Joints[0].parent;
        transform.position = _connectorParent.Joints[0].position;
        transform.rotation = _connectorParent.Joints[0].rotation;

        if (_connectorParent.Side != _side)
        {
            transform.localScale = Vector3.one * -1;
            _connectorParent.Flip(true);
        }
        else
        {
            transform.localScale = Vector3.one;
            _connectorParent.Flip(false);
        }

        // Joints past the connector's count stay unlinked.
        _jointLinks = new JointLink[Math.Min(_joints.Length, _connectorParent.Joints.Length)];
        for (int i = 0; i < _joints.Length; i++)
        {
            if (i < _connectorParent.Joints.Length)
            {
                _jointLinks[i] = new JointLink(_joints[i], _connectorParent.Joints[i]);
            }
        }

        // Grabbable only while the connector is in the exposed list; otherwise the limb stays
        // locked on.
        Available = GrabbableManager.Instance.ExposedLimbConnectors.Contains(_connectorParent);

        // Also disables every collected child collider while the limb is attached.
        SetPhysics(false);
    }


    void LateUpdate()
    {
        if (_connectorParent != null && _jointLinks.Length > 0)
        {
            for (int i = 0; i < _jointLinks.Length; i++)
            {
                _jointLinks[i].Update();
            }
        }
    }

    public override void RemoveFromGame()
    {
        // Clears the connector's reference before the base removal, so the connector no longer
        // points at this limb.
        RippedOff();
        base.RemoveFromGame();
    }


    protected override void SetPhysics(bool enabled)
    {
        base.SetPhysics(enabled);

        for (int i = 0; i < _colliders.Count; i++)
        {
            _colliders[i].enabled = enabled;
        }
    }

    /// <summary>
    /// NPCStats counts Arm and Leg limbs separately.
    /// </summary>
    public enum TypeEnum
    {
        Arm = 0,
        Leg = 1
    }
    public enum SizeEnum
    {
        Small = 0,
        Large = 1,
    }

    [Serializable]
    public class JointLink
    {
        [SerializeField]
        private Transform _joint;
        [SerializeField]
        private Transform _parent;
        public void Update()
        {
            _joint.position = _parent.position;
            _joint.rotation = _parent.rotation;
        }

        public JointLink(Transform joint, Transform parent)
        {
            _joint = joint;
            _parent = parent;
            Update();
        }

    }
}
