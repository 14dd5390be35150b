/*
 * Destroys its own GameObject once its renderer is visible to no camera.
 */
using UnityEngine;

public class BecameInvisible : MonoBehaviour {
    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
}
