/*
 * Marks a socket for LimbConfig. It exposes its side and joint transforms, and mirrors itself
 * along local z when the attached limb's side differs.
 */
using UnityEngine;

public class LimbSlot : MonoBehaviour
{
    [SerializeField]
    private LimbSide _side;

    [SerializeField]
    private Transform[] _joints;

    public LimbSide Side
    {
        get { return _side; }
    }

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
}
