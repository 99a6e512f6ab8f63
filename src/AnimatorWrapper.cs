/*
 * Copies the public pose flags and the speed into Animator parameters every frame, and separately
 * fires one of two pain-jolt triggers at random intervals. Other code sets the fields. Update
 * clears the lying and holding poses whenever Victory or Dead is set, so those two states override
 * them.
 */
using UnityEngine;

public class AnimatorWrapper : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    public float Speed;
    public bool Victory;
    public bool Dead;
    public bool Laying;
    public bool LayingOnSaw;
    public bool Holding;

    // Cached Hashes
    private int _bHoldingStuff = Animator.StringToHash("bHoldingStuff");
    private int _bLyingDown = Animator.StringToHash("bLyingDown");
    private int _tPainJolt = Animator.StringToHash("tPainJolt");
    private int _tPainJolt2 = Animator.StringToHash("tPainJolt2");
    private int _tBlink = Animator.StringToHash("tBlink");
    private int _bSquirm = Animator.StringToHash("bSquirm");
    private int _bVictory = Animator.StringToHash("bVictory");
    private int _fSpeed = Animator.StringToHash("fSpeed");

    void Start()
    {
        // Random.Range with floats includes both ends, so jolts come every 0.5 to 2 seconds.
        Invoke("PainJolt", Random.Range(0.5f,2));
    }

    void PainJolt()
    {
        if (!Dead)
        {
            if (Random.value > 0.5f)
            {
                _animator.SetTrigger(_tPainJolt);
            }
            else
            {
                _animator.SetTrigger(_tPainJolt2);
            }
        }
        // This reschedules even while Dead, so the loop never stops; a dead character only skips
        // the trigger.
        Invoke("PainJolt", Random.Range(0.5f, 2));
    }

    // Update is called once per frame
    void Update()
    {
        if (Victory || Dead)
        {
            LayingOnSaw = false;
            Laying = false;
            Holding = false;
        }

        _animator.SetBool(_bVictory, Victory);
        _animator.SetBool(_bSquirm, LayingOnSaw);
        // Dead forces the lying-down pose even though Laying was just cleared.
        _animator.SetBool(_bLyingDown, Laying || Dead);
        _animator.SetBool(_bHoldingStuff, Holding);
        _animator.SetFloat(_fSpeed, Speed);
    }
}
