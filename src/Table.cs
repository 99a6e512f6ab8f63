/*
 * When an NPC's collider enters or leaves the trigger, its Table is set to this table or cleared.
 * Add and Remove track the occupant and switch its limb replacing on and off, acting on the stored
 * NPC. Available needs no occupant and _busy false.
 */
using UnityEngine;

public class Table : MonoBehaviour
{
    public Transform Handle;

    protected bool _busy;

    protected NPC _npc;

    public bool Available()
    {
        return !_busy && _npc == null;
    }

    public virtual void Add(NPC npc)
    {
        _npc = npc;
        _npc.EnableLimbReplacing(true);
    }

    public virtual void Remove(NPC npc)
    {
        _npc.EnableLimbReplacing(false);
        _npc = null;
    }

    public void OnTriggerEnter(Collider collider)
    {
        var npc = collider.gameObject.GetComponent<NPC>();

        if (npc != null)
        {
            npc.Table = this;
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        var npc = collider.gameObject.GetComponent<NPC>();

        if (npc != null)
        {
            npc.Table = null;
        }
    }
}
