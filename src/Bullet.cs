/*
 * Moves a spinning bullet in a straight line at 2 units per second of independent time. It is
 * destroyed once it leaves a ±6 by ±8 local box, hits any solid collider, or enters a ship's
 * trigger, which it damages.
 */
using UnityEngine;

class Bullet : MonoBehaviour
{
    const float Speed = 2;
    Vector3 velocity;

    void Start()
    {
        // Velocity is fixed here, so the spin applied each frame never changes the bullet's
        // direction.
        velocity = transform.right * Speed;
    }

    void Update()
    {
        transform.position += velocity * Time2.IndependentTimeDelta;
        transform.localEulerAngles += new Vector3(0, 0, 360 * 4 * Time2.IndependentTimeDelta);

        if (Mathf.Abs(transform.localPosition.x) > 6 ||
            Mathf.Abs(transform.localPosition.y) > 8)
        {
            Destroy(gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Destroy(gameObject);

        // The destroy sound plays only when the struck collider carries a Number.
        if (collision.collider.GetComponent<Number>() != null)
        {
            Utility.Play(collision.collider.GetComponent<AudioSource>(), "BulletDestroy");
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        var ship = collider.GetComponent<Ship>();
        if (ship != null)
        {
            ship.TakeDamage(false, "hit (bullet)");
            Destroy(gameObject);
        }
    }
}
