/*
 * Removes from the game any grabbable that stays in the trigger while not held, and plays a short
 * wave animation on the acid material.
 */
using System.Collections;
using UnityEngine;

public class TrashCompactor : MonoBehaviour {

    [SerializeField] MeshRenderer _acid;
    [SerializeField] AnimationCurve _curve;

    Vector4 _acidWaveValues;
    Vector4 _acidWaveValues_Animated;

    private void Awake()
    {
        _acidWaveValues = _acid.material.GetVector("_waveSpeed_Scale_Spread");
    }

    private void OnTriggerStay(Collider collider)
    {
        var grabbable = collider.gameObject.GetComponent<Grabbable>();

        if (grabbable != null && !grabbable.Held)
        {
            grabbable.RemoveFromGame();

            // Restarting cancels a running animation, so overlapping disposals don't both write
            // the material.
            StopAllCoroutines();
            StartCoroutine(PlaneAnimate());
        }
    }

    IEnumerator PlaneAnimate()
    {
        _acidWaveValues_Animated = _acidWaveValues;

        var progress = 0.0f;
        while (progress < 1.0f)
        {
            // Lasts about 1.43 seconds (1 / 0.7) and changes only the y component, scaled by the
            // curve. After the loop the material keeps the last value it was set to.
            progress += Time.deltaTime * 0.7f;
            _acidWaveValues_Animated.y = _acidWaveValues.y * _curve.Evaluate(progress);

            _acid.material.SetVector("_waveSpeed_Scale_Spread", _acidWaveValues_Animated);
            yield return null;
        }
    }
}
