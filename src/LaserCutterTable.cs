/*
 * Table that disposes of an NPC. Placing one marks the table busy, locks the NPC against pickup
 * and limb swapping, and runs the saw. After 2 seconds it releases the NPC's limbs and removes the
 * NPC from the game. Its trigger sets or clears the NPC's Table reference as NPCs enter and leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserCutterTable : Table
{
    [SerializeField]
    private AltarSaw _saw;

    public override void Add(NPC npc)
    {
        base.Add(npc);
        _busy = true;
        _npc.Available = false;
        _npc.EnableLimbReplacing(false);
        StartCoroutine(LaserCutterRoutine());
    }

    public override void Remove(NPC npc)
    {
        base.Remove(npc);
        npc.RemoveFromGame();
    }

    private IEnumerator LaserCutterRoutine()
    {
        yield return null;
        _saw.Saw();
        yield return new WaitForSeconds(2f);
        _npc.ReleaseLimbs();
        Remove(_npc);
        _busy = false;
    }

    public void OnTriggerEnter(Collider collider)
    {
        NPC npc = collider.gameObject.GetComponent<NPC>();
        if (npc != null)
        {
            npc.Table = this;
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        NPC npc = collider.gameObject.GetComponent<NPC>();
        if (npc != null)
        {
            npc.Table = null;
        }
    }
}
