/*
 * Spins a child body slowly and, while the number on the same object is not prime, blinks a shield
 * sprite after the ship hits it. HitByShip arms a countdown that Update drains in independent
 * time. CanApproachFrom admits positions only inside two cones along the rotating body's axis.
 */
using UnityEngine;

class ArmoredAsteroid : MonoBehaviour
{
    const float ShieldFlashDuration = 0.1f;

    // We can't rotate the root object because it owns the enable/disable behavior.
    public Transform ObjectToRotate;
    public GameObject SheildSprite;
    float flashShieldUntil;

    void Start()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
    }

    void Update()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, ObjectToRotate.localEulerAngles.z + 10 * Time.deltaTime * Time2.IndependentTimeScale);

        if (GetComponent<Number>().IsPrime)
        {
            SheildSprite.SetActive(false);
        }
        else if (flashShieldUntil > 0)
        {
            SheildSprite.SetActive(true);
            flashShieldUntil -= Time.deltaTime * Time2.IndependentTimeScale;
            // Dividing the remaining time by the flash duration gives a band index, and odd bands
            // hide the sprite. For example, 0.35 gives 3 (hidden), 0.25 gives 2 (shown) and 0.15
            // gives 1 (hidden).
            if (flashShieldUntil > 0 && ((int)(flashShieldUntil / ShieldFlashDuration) & 1) == 1)
            {
                SheildSprite.SetActive(false);
            }
        }
    }

    public void HitByShip()
    {
        flashShieldUntil = ShieldFlashDuration * 4;
    }
    public bool CanApproachFrom(Vector3 position)
    {
        // Allow collisions only from the top and bottom where the shield sprite is visible.
        var direction = position - ObjectToRotate.position;
        // The body's axis is its z angle minus 90. With z = 90, a point to the right gives 0 and
        // is allowed, while a point above gives 90 and is refused.
        var angle = Mathf.Abs(Mathf.DeltaAngle(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, ObjectToRotate.eulerAngles.z - 90));
        return angle <= 40 || angle >= 140;
    }
}
