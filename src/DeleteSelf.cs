/*
 * Destroys its own GameObject after the delay in seconds passed to SetTimeout.
 */
using UnityEngine;

public class DeleteSelf : MonoBehaviour
{
    public void SetTimeout(float value)
    {
        Invoke("RemoveFromGame", value);
    }

    private void RemoveFromGame()
    {
        Destroy(gameObject);
    }
}
