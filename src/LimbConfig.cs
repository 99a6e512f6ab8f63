/*
 * Attaches a limb to a LimbSlot and keeps it there. Attaching parents the limb to the parent of
 * the slot's first joint and copies that joint's pose. When the limb and slot sides differ, it
 * mirrors both. It then pairs each limb joint with the slot joint at the same index. Each
 * LateUpdate copies every slot joint's world pose onto its paired limb joint and applies the
 * uniform _swole scale. Awake attaches to the serialized slot, and Release undoes the parenting
 * and the pairing.
 */
using UnityEngine;
using System;

public class LimbConfig : MonoBehaviour
{
    [SerializeField]
    private LimbSide _side;

    [Range(0.5f, 2f)]
    [SerializeField]
    private float _swole = 1.0f;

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
    JointLink[] _jointLinks;

    [SerializeField]
    private LimbSlot _limbSlot;
    [SerializeField]
    private Transform[] _joints;
    private Transform _swoleTransform;

    private void Awake()
    {
        if (_limbSlot!= null)
        {
            AttachTo(_limbSlot);
        }

        // Taken from the first joint after attaching; LateUpdate rescales it every frame, e.g.
        // _swole 1.5 gives localScale (1.5, 1.5, 1.5).
        _swoleTransform = _joints[0];
    }

    [ContextMenu("Attach")]
    void Attach()
    {
        AttachTo(_limbSlot);
    }

    [ContextMenu("Release")]
    void Release()
    {
        transform.SetParent(null, true);
        _limbSlot = null;
        _jointLinks = new JointLink[0];
    }

    private void AttachTo(LimbSlot limbSlot)
    {
        transform.parent = limbSlot.Joints[0].parent;
        transform.position = limbSlot.Joints[0].position;
        transform.rotation = limbSlot.Joints[0].rotation;

        if (limbSlot.Side != _side)
        {
            transform.localScale = Vector3.one * -1;
            limbSlot.Flip(true);
        }
        else
        {
            transform.localScale = Vector3.one;
            limbSlot.Flip(false);
        }

        _jointLinks = new JointLink[Math.Min(_joints.Length, limbSlot.Joints.Length)];
        for (int i = 0; i < _joints.Length; i++)
        {
            // This checks the serialized _limbSlot, not the argument, so the two must be the same
            // slot; joints past the slot's count stay unlinked.
            if (i < _limbSlot.Joints.Length)
            {
                _jointLinks[i] = new JointLink(_joints[i], limbSlot.Joints[i]);
            }
        }
    }


    void LateUpdate()
    {
        if (_limbSlot != null && _jointLinks.Length > 0)
        {
            for (int i = 0; i < _jointLinks.Length; i++)
            {
                _jointLinks[i].Update();
            }
        }

        _swoleTransform.localScale = Vector3.one * _swole;
    }
}
