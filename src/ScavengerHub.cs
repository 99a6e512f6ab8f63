/*
 * Keeps the scavengers, which register themselves through the static Instance set in Awake. It
 * dispatches them one at a time, in round-robin order, at random intervals between
 * _nextScavangerMinMax.x and .y seconds. A scavenger is sent only if it is out of the room, and
 * either way the turn passes to the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScavengerHub : MonoBehaviour
{
    public static ScavengerHub Instance;

    [SerializeField] private float _itemChance = 0.33f;
    [SerializeField] private int _maxNoItemCount = 3;

    [SerializeField] private Transform _exitsHolder;
    [SerializeField] private Transform _releasesHolder;

    [SerializeField] private Vector2 _nextScavangerMinMax;
    [SerializeField] private Grabbable[] _itemPrefabs;

    [Header("Debug")]
    [SerializeField] private List<Scavenger> _scavangers = new List<Scavenger>();

    private float _nextSendTime;
    private int _currentIndex;

    private int _noItemCounter;


    private void Awake()
    {
        Instance = this;
    }

    public void Add(Scavenger value)
    {
        _scavangers.Add(value);
        value.transform.position = GetExit();
    }

    private void Update()
    {
        // _nextSendTime starts at zero, so the first check runs on an early frame and needs at
        // least one registered scavenger.
        if (Time.time > _nextSendTime)
        {
            if (_scavangers[_currentIndex].OutOfRoom)
            {
                // The counter forces an item after a run of empty sends. With _maxNoItemCount 3,
                // three empty sends in a row guarantee an item on the fourth.
                if (Random.value < _itemChance || _noItemCounter >= _maxNoItemCount)
                {
                    _scavangers[_currentIndex].GetItem(CreateRandomItem());
                    _noItemCounter = 0;
                }
                else
                {
                    _noItemCounter++;
                }
                _scavangers[_currentIndex].GoToRoom(GetReleaseSpot());
            }
            _currentIndex = (_currentIndex + 1) % _scavangers.Count;

            CalcNextSendTime();
        }
    }

    private void CalcNextSendTime()
    {
        _nextSendTime = Time.time + Mathf.Lerp(_nextScavangerMinMax.x, _nextScavangerMinMax.y, Random.value);
    }

    public Vector3 GetExit()
    {
        return _exitsHolder.GetChild(Random.Range(0, _exitsHolder.childCount)).position;
    }

    public Vector3 GetReleaseSpot()
    {
        return _releasesHolder.GetChild(Random.Range(0, _releasesHolder.childCount)).position;
    }

    private Grabbable CreateRandomItem()
    {
        var newItem = Instantiate(_itemPrefabs[Random.Range(0, _itemPrefabs.Length)], Vector3.up * 100, Quaternion.identity);
        newItem.Setup();
        return newItem;
    }
}
