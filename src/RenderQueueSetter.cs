/*
 * Applies the configured RenderQueue to this object's renderer material once, in Awake.
 */
using UnityEngine;

class RenderQueueSetter : MonoBehaviour
{
    public int RenderQueue;

    void Awake()
    {
        GetComponent<Renderer>().material.renderQueue = this.RenderQueue;
    }
}
