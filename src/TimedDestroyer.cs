/*
 * Destroys its game object TimeDelay seconds after the component starts.
 */
using UnityEngine;

class TimedDestroyer : MonoBehaviour
{
    public float TimeDelay = 3f;

    void Start()
    {
        Destroy(gameObject, TimeDelay);
    }
}
