using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    [SerializeField]
    private Vector3 _rotateSpeed;

    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second per axis, scaled by frame time.
        transform.Rotate(_rotateSpeed * Time.deltaTime);
    }
}
