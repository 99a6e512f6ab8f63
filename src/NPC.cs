/*
 * Controls a patient that can be carried, laid on a table, healed and sent into battle. Its health
 * is the x scale of the HP bar, which Update drains while bleeding and refills once StopBleeding
 * is called; at zero the patient dies. After healing, an NPC that is neither dead nor held leaves
 * its table and walks by NavMeshAgent to a battle position. Limb connectors are locked at setup
 * and can be opened with EnableLimbReplacing. GoToBattle reads them to compute stats.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPC : Grabbable
{
    [Header("NPC")]
    [SerializeField]
    AnimatorWrapper _anim;
    [SerializeField]
    SkinnedMeshRenderer _skinnedMeshRenderer;
    [SerializeField]
    Transform[] _eyes;

    [Header("Limbs")]
    [SerializeField]
    private LimbConnector[] _limbHolders;

    [Header("Other")]
    [SerializeField]
    private float _bleedOutRate;
    [SerializeField]
    private ParticleSystem _bleedOutEffect;
    [SerializeField]
    private RectTransform _hpBar;
    [SerializeField]
    private NavMeshAgent _agent;
    public Table Table;
    public bool _layingDown;

    [SerializeField]
    private NPCStats _stats;
    public NPCStats Stats { get { return _stats; } }
    private bool _dead;
    public bool Dead { get { return _dead; } }

    public override void Setup()
	{
        base.Setup();

        SetPhysics(false);

        EnableLimbReplacing(false);
    }

    public override void Drop()
    {
        base.Drop();
        // Drop runs first. If a table is set and available, the NPC is then placed on its handle
        // with physics off.
        if (Table != null && Table.Available())
        {
            LayOnTable();
            SetPhysics(false);
        }
    }

    public override void PickUp(Transform parent)
    {
        base.PickUp(parent);
        if (_layingDown)
        {
            _layingDown = false;
            Table.Remove(this);
        }
        StopAgent();
    }

    void LayOnTable()
    {
        _layingDown = true;
        Table.Add(this);
        transform.position = Table.Handle.position;
        transform.rotation = Table.Handle.rotation;
    }

    public void EnableLimbReplacing(bool value)
    {
        for (int i = 0; i < _limbHolders.Length; i++)
        {
            _limbHolders[i].SetReplaceable(value);
        }
    }

    public void ReleaseLimbs()
    {
        for (int i = 0; i < _limbHolders.Length; i++)
        {
            if (_limbHolders[i].Limb != null)
            {
                _limbHolders[i].Limb.Release();
            }
        }
    }

    bool _bleeding = true;
    public void StopBleeding()
    {
        _bleeding = false;
    }

    public void EnterMedBay(Vector3 pos)
    {
        _bleeding = true;
        transform.position = pos;
        _hpBar.transform.localScale = Vector3.one;
        for (int i = 0; i < _limbHolders.Length; i++)
        {
            // Each attached limb has an independent 25% chance of removal. With four limbs, about
            // one patient in three keeps them all (0.75^4 ≈ 0.32).
            if (Random.value < 0.25f && _limbHolders[i].Limb != null)
            {
                _limbHolders[i].Limb.RemoveFromGame();
            }
        }


        Available = true;
        SetPhysics(true);
    }

    public void GoToBattle()
    {
        _stats.ToBattle(_limbHolders);

        BattleField.Instance.Add(this);
        Available = false;
        SetPhysics(false);

        StopAgent();
    }

    public void StopAgent()
    {
        if (_agent.enabled)
        {
            _agent.isStopped = true;
            _agent.enabled = false;
        }
    }

    public void GoTo(Vector3 pos)
    {
        _agent.enabled = true;
        _agent.destination = pos;
        _agent.isStopped = false;

        if (_layingDown)
        {
            _layingDown = false;
            Table.Remove(this);
        }
    }

    private void Update()
    {
        float t = _hpBar.transform.localScale.x;
        if (_bleeding)
        {
            // Health falls by _bleedOutRate per second, so 0.05 empties a full bar in 20 s; when
            // not bleeding it rises at 1 per second.
            t -= Time.deltaTime * _bleedOutRate;
        }
        else
        {
            t += Time.deltaTime;
        }
        t = Mathf.Clamp01(t);
        _hpBar.transform.localScale = new Vector3(t, 1, 1);

        // Die runs again every frame while health stays at zero.
        if (t <= 0)
        {
            Die();
        }

        if (!_bleeding && !_dead && !Held)
        {
            if (_layingDown)
            {
                _layingDown = false;
                Table.Remove(this);
            }
            // This check stops the destination being reset every frame once the walk has started.
            if (!_agent.enabled)
            {
                GoTo(BattleField.Instance.GetToBattlePos());
            }
        }

        if (!_agent.enabled ||_agent.pathPending)
        {
            _anim.Speed = 0;
        }
        else
        {
            _anim.Speed = _agent.velocity.magnitude;
        }

        _anim.Laying = _layingDown;
        _anim.Dead = _dead;
        // True only while laying on a table that is a LaserCutterTable.
        _anim.LayingOnSaw = _layingDown && Table as LaserCutterTable != null;
    }

    public override void RemoveFromGame()
    {
        // Connectors go first, so attached limbs are removed along with the NPC.
        for (int i = 0; i < _limbHolders.Length; i++)
        {
            _limbHolders[i].RemoveFromGame();
        }
        base.RemoveFromGame();
    }

    public void Die()
    {
        _dead = true;
        _hpBar.parent.gameObject.SetActive(false);
        // Reading material gives this renderer its own copy, so only this NPC turns black.
        _skinnedMeshRenderer.material.SetColor("_Tint", Color.black);
        for (int i = 0; i < _eyes.Length; i++)
        {
            _eyes[i].localScale = Vector3.zero;
        }
    }
}
