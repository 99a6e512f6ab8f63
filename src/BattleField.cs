/*
 * Runs a side-scrolling fight on a UI bar. NPCs added here vanish from the scene and become UI
 * markers that march right, while a boss marker marches left from the bar's right end. Three
 * endless coroutines share the _npcs queue and the _fightInProgress flag: the two marching ones
 * pause while the flag is set, and FightStep sets it when the front NPC reaches the boss. Rounds
 * repeat until the front NPC's HP runs out; it then returns to the med bay and the next NPC moves
 * to the front. All tweens carry this object as their id, so a fight can kill the marching ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BattleField : MonoBehaviour
{
    [SerializeField]
    private Transform _fromBattleFieldSpawns;

    [SerializeField]
    private Transform _toBattleField;

    /// <summary>
    /// Queue of NPCs on the field in arrival order; index 0 is the one that fights the boss.
    /// </summary>
    private List<NPC> _npcs = new List<NPC>();

    [SerializeField]
    private float _bossStepSize = 0.02f;
    [SerializeField]
    private float _npcStepSize = 0.01f;

    [SerializeField]
    private float _bossStepDuration = 5f;
    [SerializeField]
    private float _npcStepDuration = 1.5f;
    [SerializeField]
    private float _fightStepDuration = 1.5f;

    /// <summary>
    /// Reference UI size. The width scales every step and range distance, and the height is
    /// rescaled in Start.
    /// </summary>
    private float _UIBarWidth = 1920;
    private float _UIBarHeight = 1080;
    private float _npcInRange = 0.05f;

    public static BattleField Instance;

    [SerializeField]
    private NPCGraphic _characterGraphicPrefab;

    [SerializeField]
    private RectTransform _barRect;
    [SerializeField]
    private RectTransform _bossRect;
    [SerializeField]
    private RectTransform _bossHPImage;
    [SerializeField]
    private TextMeshProUGUI _bossHPText;

    [SerializeField]
    private int _bossHp = 200;
    [SerializeField]
    private int _bossMuscle = 6;

    [SerializeField]
    private CanvasGroup _lostCanvasGroup;
    [SerializeField]
    private CanvasGroup _wonCanvasGroup;

    /// <summary>
    /// Starting HP, kept for the current/max text and the HP bar ratio.
    /// </summary>
    private int _bossMaxHP;
    private bool _fightInProgress;

    private void Awake()
    {
        Instance = this;
        _bossMaxHP = _bossHp;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Becomes the bar's share of the screen height, e.g. 1080 × (0.1 − 0) = 108 for anchors
        // spanning 0 to 0.1. This value is used as the marker spacing and as the range offset.
        _UIBarHeight *= _barRect.anchorMax.y - _barRect.anchorMin.y;
        // The boss starts at the bar's right end, x = 1920.
        _bossRect.anchoredPosition = Vector2.right * _UIBarWidth;
        StartCoroutine(BossStep());
        StartCoroutine(NPCStep());
        StartCoroutine(FightStep());
    }

    public Vector3 GetEnterMedBaySpawn()
    {
        // Random.Range with ints excludes the upper bound, so any child can be picked; the holder
        // needs at least one child.
        return _fromBattleFieldSpawns.GetChild(Random.Range(0, _fromBattleFieldSpawns.childCount)).position;
    }

    public Vector3 GetToBattlePos()
    {
        return _toBattleField.position;
    }

    /// <summary>
    /// Called when the front NPC's HP is spent. The NPC re-enters the scene at a random med-bay
    /// spawn, and its UI marker is destroyed.
    /// </summary>
    private void Remove(NPC npc)
    {
        _npcs.Remove(npc);
        npc.EnterMedBay(GetEnterMedBaySpawn());
        npc.gameObject.SetActive(true);
        Destroy(npc.Stats.GraphicRef.gameObject);
    }

    private void OnTriggerStay(Collider collider)
    {
        NPC npc = collider.gameObject.GetComponent<NPC>();
        // Any living NPC that is not being carried is sent to battle on every physics step it
        // stays in this trigger.
        if (npc != null && !npc.Held && !npc.Dead)
        { 
            npc.GoToBattle();
        }
    }

    /// <summary>
    /// Appends the NPC to the back of the queue, hides its scene object and gives it a UI marker
    /// under the bar; Remove undoes all three.
    /// </summary>
    public void Add(NPC npc)
    {
        _npcs.Add(npc);
        npc.gameObject.SetActive(false);
        npc.Stats.GraphicRef = Instantiate(_characterGraphicPrefab, _barRect);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Advances the NPC markers one step at a time while no fight runs. With the defaults, each
    /// step moves a marker right by 1920 × 0.01 = 19.2 units over 1.5 seconds.
    /// </summary>
    private IEnumerator NPCStep()
    {
        while (true)
        {
            if (!_fightInProgress)
            {
                Sequence s = DOTween.Sequence().SetId(this);
                for (int i = 0; i < _npcs.Count; i++)
                {
                    NPCStats current = _npcs[i].Stats;
                    NPCGraphic graphic = current.GraphicRef;

                    if (!NPCInRangeForBattle(current))
                    {
                        // The front NPC's tween is appended and the others are joined to it, so
                        // the whole queue moves in one step.
                        if (i == 0)
                        {
                            var dotween = graphic.Rect.DOAnchorPos(
                                graphic.Rect.anchoredPosition +
                                Vector2.right * _UIBarWidth * _npcStepSize, _npcStepDuration)
                            .SetEase(Ease.InOutBounce);
                            s.Append(dotween);
                        }
                        else
                        {
                            // A follower moves only if it is at least the scaled bar height away
                            // from the NPC ahead, which keeps markers from stacking.
                            if (!OverlappingNPCs(current, _npcs[i - 1].Stats))
                            {
                                var dotween = graphic.Rect.DOAnchorPos(
                                    graphic.Rect.anchoredPosition +
                                    Vector2.right * _UIBarWidth * _npcStepSize, _npcStepDuration)
                                .SetEase(Ease.InOutBounce);
                                s.Join(dotween);
                            }
                        }
                    }
                }
                // The next step starts only after this one ends.
                yield return s.WaitForCompletion();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each frame this checks whether the front NPC has reached the boss. If so, it plays one
    /// exchange of blows and then settles the damage.
    /// </summary>
    private IEnumerator FightStep()
    {
        while (true)
        {
            if (_npcs.Count > 0)
            {
                NPCStats first = _npcs[0].Stats;
                RectTransform npcRect = first.GraphicRef.Rect;
                float npcX = npcRect.anchoredPosition.x;
                float bossX = _bossRect.anchoredPosition.x;
                if (NPCInRangeForBattle(first))
                {
                    _fightInProgress = true;
                    // Stops the marching tweens where they are so they do not move the markers
                    // during the lunge.
                    DOTween.Kill(this);
                    Sequence s = DOTween.Sequence().SetId(this);
                    // Both markers recoil 5% of the bar width (96 units) over 1.5 seconds, pause
                    // 0.3 seconds, then return to their saved positions in 0.6 seconds. The NPC
                    // therefore stays in range, and the fight repeats on the next frame.
                    s.Append(npcRect.DOAnchorPosX(npcRect.anchoredPosition.x - _UIBarWidth * 0.05f, _fightStepDuration).SetEase(Ease.OutExpo));
                    s.Join(_bossRect.DOAnchorPosX(_bossRect.anchoredPosition.x + _UIBarWidth * 0.05f, _fightStepDuration).SetEase(Ease.OutExpo));
                    s.AppendInterval(0.3f);
                    s.Append(npcRect.DOAnchorPosX(npcX, _fightStepDuration * 0.4f).SetEase(Ease.OutExpo));
                    s.Join(_bossRect.DOAnchorPosX(bossX, _fightStepDuration * 0.4f).SetEase(Ease.OutExpo));
                    yield return s.WaitForCompletion();

                    // A hit is possible only when Balance is above 5. E.g. with Balance 10, the
                    // NPC hits when Random.value > 0.5, half the time.
                    if (Random.value * first.Balance > 5f)
                    {
                        _bossHp -= first.Muscle;
                        _bossHPText.text = _bossHp.ToString() + "/" + _bossMaxHP.ToString();
                        // E.g. 150 of 200 HP shows 150/200 and scales the bar to 0.75 in x.
                        _bossHPImage.localScale = new Vector3((float)_bossHp / _bossMaxHP, 1f, 1f);
                    }
                    if (_bossHp <= 0)
                    {
                        // With SetSpeedBased, 0.33 is alpha per second, so a full fade from 0 to 1
                        // takes about 3 seconds.
                        _wonCanvasGroup.DOFade(1, 0.33f).SetSpeedBased(true);
                    }

                    if (Random.value > 0.4f)
                    {
                        // The boss hits 60% of the time for CeilToInt(value × 6) damage. That is 1
                        // to 6, or 0 when Random.value is exactly 0.
                        first.HP -= Mathf.CeilToInt(Random.value * _bossMuscle);
                        first.GraphicRef.HPUpdate(first.HP);
                    }

                    if (first.HP <= 0)
                    {
                        // Only a defeated NPC clears the flag. Until then the fight continues
                        // round after round, and both marching coroutines stay paused.
                        Remove(_npcs[0]);
                        _fightInProgress = false;
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Moves the boss left by 1920 × 0.02 = 38.4 units over 5 seconds per step. It moves whenever
    /// no fight runs and the front NPC, if there is one, is out of range.
    /// </summary>
    private IEnumerator BossStep()
    {
        while (true)
        {
            if (!_fightInProgress)
            {
                Sequence s = DOTween.Sequence().SetId(this);
                if (_npcs.Count <= 0)
                {
                    s.Append(_bossRect.DOAnchorPos(
                            _bossRect.anchoredPosition - Vector2.right * _UIBarWidth * _bossStepSize, _bossStepDuration).SetEase(Ease.InOutBounce)
                        );
                    yield return s.WaitForCompletion();
                }
                else
                {
                    NPCStats first = _npcs[0].Stats;
                    if (!NPCInRangeForBattle(first))
                    {
                        s.Append(_bossRect.DOAnchorPos(
                            _bossRect.anchoredPosition - Vector2.right * _UIBarWidth * _bossStepSize, _bossStepDuration).SetEase(Ease.InOutBounce)
                        );
                        yield return s.WaitForCompletion();
                    }
                }
                // The boss reaching the bar's left end means the battle is lost.
                if (_bossRect.anchoredPosition.x <= 0)
                {
                    _lostCanvasGroup.DOFade(1, 0.33f).SetSpeedBased(true);
                }
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// True when the NPC marker, shifted right by the scaled bar height, is within 5% of the bar
    /// width (96 units) of the boss. E.g. with height 108, NPC at 500 and boss at 650: |608 − 650|
    /// = 42 &lt; 96, so the NPC is in range.
    /// </summary>
    private bool NPCInRangeForBattle(NPCStats stats)
    {
        return Mathf.Abs(stats.GraphicRef.Rect.anchoredPosition.x + _UIBarHeight - _bossRect.anchoredPosition.x) < (_npcInRange * _UIBarWidth);
    }

    /// <summary>
    /// Markers closer together than the scaled bar height count as overlapping.
    /// </summary>
    private bool OverlappingNPCs(NPCStats A, NPCStats B)
    {
        return Mathf.Abs(A.GraphicRef.Rect.anchoredPosition.x - B.GraphicRef.Rect.anchoredPosition.x) < _UIBarHeight;
    }
}
