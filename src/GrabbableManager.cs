/*
 * Scene-wide registry, reached through Instance, of all grabbable objects and of the limb
 * connectors currently exposed. The properties hand out the live lists, so callers see and can
 * change the same lists that Add and Remove edit.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrabbableManager : MonoBehaviour
{
    [Header("Debug")]
    [SerializeField]
    private List<Grabbable> _items = new List<Grabbable>();

    [SerializeField]
    private List<LimbConnector> _exposedLimbConnectors = new List<LimbConnector>();

    public static GrabbableManager Instance;

    public List<Grabbable> Items 
    { 
        get
        {
            return _items;
        } 
    }

    public List<LimbConnector> ExposedLimbConnectors
    {
        get
        {
            return _exposedLimbConnectors;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Add(Grabbable item)
    {
        // There is no duplicate check: adding twice keeps two entries, and one Remove drops only
        // the first.
        _items.Add(item);
    }

    public void Remove(Grabbable item)
    {
        if(_items.Contains(item))
        {
            _items.Remove(item);
        }
    }

    public void Add(LimbConnector item)
    {
        _exposedLimbConnectors.Add(item);
    }

    public void Remove(LimbConnector item)
    {
        if (_exposedLimbConnectors.Contains(item))
        {
            _exposedLimbConnectors.Remove(item);
        }
    }
}
