/*
 * Spins a child body and blinks the shield sprite the same way as the armored asteroid, but
 * CanApproachFrom refuses every position. TargetingBomb records which Bomb has claimed this
 * asteroid.
 */
using Impeller;
using UnityEngine;

class FullyShieldedAsteroid : MonoBehaviour
{
    const float ShieldFlashDuration = 0.1f;

    // We can't rotate the root object because it owns the enable/disable behavior.
    public Transform ObjectToRotate;
    public GameObject ShieldSprite;

    /// <summary>
    /// A Bomb sets this when it claims the asteroid. Bombs skip any asteroid whose value is not
    /// Nothing, so at most one bomb targets it.
    /// </summary>
    public Maybe<Bomb> TargetingBomb = Maybe.Nothing;
    float flashShieldUntil;

    void Start()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
    }

    void Update()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, ObjectToRotate.localEulerAngles.z + 10 * Time.deltaTime * Time2.IndependentTimeScale);

        // While the number is prime, the shield is hidden on every frame, regardless of any
        // countdown.
        if (GetComponent<Number>().IsPrime)
        {
            ShieldSprite.SetActive(false);
        }
        else if (flashShieldUntil > 0)
        {
            ShieldSprite.SetActive(true);
            flashShieldUntil -= Time.deltaTime * Time2.IndependentTimeScale;
            if (flashShieldUntil > 0 && ((int)(flashShieldUntil / ShieldFlashDuration) & 1) == 1)
            {
                ShieldSprite.SetActive(false);
            }
        }
    }

    public bool CanApproachFrom(Vector3 position)
    {
        // No one can approach FullyShieldedAsteroid.
        return false;
    }
}
