/*
 * Collection effect for a factron coin. It flies from its spawn point to the PrimeCounter while
 * shrinking from double size to normal, fades once near it, and removes itself after one second.
 */
using UnityEngine;

internal class PrimeCoin : MonoBehaviour
{
    private Vector3 destination;

    private Vector3 velocity;
    private Vector3 scaleVelocity;
    private float timeLeft = 1;

    // Use this for initialization
    private void Start()
    {
        // The target is sampled once, so a counter that moves later is not followed.
        this.destination = FindObjectOfType<PrimeCounter>().transform.position;
        this.transform.localScale = new Vector3(2f,2f,2f);

    }

    // Update is called once per frame
    private void Update()
    {
        this.transform.position = Vector3.SmoothDamp(this.transform.position, this.destination, ref this.velocity, 0.3f);
        this.transform.localScale = Vector3.SmoothDamp(this.transform.localScale, Vector3.one, ref this.scaleVelocity, 0.3f);

        // A squared distance of 0.1 means within about 0.32 units, and from there alpha drops by 6
        // per second.
        if ((this.transform.position - this.destination).sqrMagnitude < 0.1f)
        {
            this.GetComponent<Renderer>().material.color = this.GetComponent<Renderer>().material.color.WithAlpha(this.GetComponent<Renderer>().material.color.a - Time.deltaTime * 6);

        }

        // Destroyed after one second whether or not it has arrived.
        if ((this.timeLeft -= Time.deltaTime) <= 0)
            Destroy(this.gameObject);
    }
}
