/*
 * Plays the saw animation trigger and its particle effect together, either when Saw is called or
 * when Space is pressed.
 */
using UnityEngine;

public class AltarSaw : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private ParticleSystem _particleSystem;

    private int _trigger = Animator.StringToHash("tSaw");

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Saw();
        }
    }

    public void Saw()
    {
        _animator.SetTrigger(_trigger);
        _particleSystem.Play();
    }
}
