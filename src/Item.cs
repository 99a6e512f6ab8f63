/*
 * Consumable grabbable. When it touches an NPC while not held, it plays a break effect; for a
 * living NPC it also plays a heal effect and stops the bleeding. It then removes itself from the
 * game.
 */
using UnityEngine;

public class Item : Grabbable
{
    private Vector3 _explosionPoint;

    [SerializeField]
    private ParticleSystem _breakEffect;
    [SerializeField]
    private ParticleSystem _healEffect;

    public override void Setup()
    {
        base.Setup();
        // Free items sit under the manager's transform, the same as thrown objects.
        transform.SetParent(GrabbableManager.Instance.transform, true);
    }

    public void OnCollisionStay(Collision collision)
    {
        if (!Held)
        {
            NPC npc = collision.collider.GetComponent<NPC>();
            if (npc != null)
            {
                // The effects are moved onto the NPC so they outlive the item, and DeleteSelf
                // clears them after 5 seconds.
                _breakEffect.transform.SetParent(npc.transform, false);
                _breakEffect.gameObject.AddComponent<DeleteSelf>().SetTimeout(5f);
                _breakEffect.gameObject.SetActive(true);
                if (!npc.Dead)
                {
                    _healEffect.transform.SetParent(npc.transform, false);
                    _healEffect.gameObject.AddComponent<DeleteSelf>().SetTimeout(5f);
                    _healEffect.gameObject.SetActive(true);
                    npc.StopBleeding();
                }
                RemoveFromGame();
            }
        }
    }
}
