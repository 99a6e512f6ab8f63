/*
 * Moves one NavMesh agent between the room and the exits. GoToRoom sends it to a release spot, and
 * Update detects arrival, drops any carried item and heads for a random exit from ScavengerHub.
 * Reaching the exit sets OutOfRoom so the hub can dispatch it again. It registers with
 * ScavengerHub.Instance in Start.
 */
using UnityEngine;
using UnityEngine.AI;

public class Scavenger : MonoBehaviour
{
    /// <summary>
    /// Starts true so the hub can send it on its first turn.
    /// </summary>
    [SerializeField] private bool _outOfRoom = true;

    public bool OutOfRoom { get { return _outOfRoom; } }

    // References
    [SerializeField] NavMeshAgent _agent;
    [SerializeField] Transform _itemHolder;
    [SerializeField] AnimatorWrapper _anim;

    // Debug
    [Header("Debug")]
    [SerializeField] Grabbable _holdingItem;
    [SerializeField] bool _goToRoom;
    [SerializeField] bool _traveling;

    private void Start()
    {
        ScavengerHub.Instance.Add(this);
    }

    public void Stop()
    {
        _agent.isStopped = true;
    }

    public void GoToRoom(Vector3 pos)
    {
        _outOfRoom = false;

        _traveling = true; _goToRoom = true;
        _agent.destination = pos;
        _agent.isStopped = false;
    }

    public void GoToExit(Vector3 pos)
    {
        Debug.Log("GoToExit");
        _traveling = true; _goToRoom = false;
        _agent.SetDestination(pos);
    }

    private void Update()
    {
        // Arrival means being within 0.4 units or having no path. The pathPending check keeps a
        // just-issued destination, which has no path yet, from counting as arrival.
        bool stoppingCriteria = _agent.remainingDistance < 0.4f;
        stoppingCriteria |= !_agent.hasPath;

        if (_traveling && !_agent.pathPending && stoppingCriteria)
        {
            _traveling = false;

            if (_goToRoom)
            {
                ReleaseItem();
                GoToExit(ScavengerHub.Instance.GetExit());
            }
            else
            {
                _outOfRoom = true;
            }
        }

        _anim.Speed = _agent.velocity.magnitude;
        _anim.Holding = _holdingItem != null;
    }

    public void GetItem(Grabbable item)
    {
        _holdingItem = item;
        _holdingItem.PickUp(_itemHolder);
    }

    public void ReleaseItem()
    {
        if (_holdingItem != null)
        {
            _holdingItem.Drop();
            _holdingItem = null;
        }
    }
}
