/*
 * Keeps the boss shielded while any orbiter added through AddOrbiter still exists. While shielded,
 * three shield transforms spin about different axes. Once every orbiter is gone, it sets the label
 * to "1", enables the broken-state objects a single time and stretches the shields along local z
 * each frame. Separately, while IsGlitching is set, it alternates between hiding the rotating body
 * with one random glitch sprite shown and restoring the body with all glitch sprites hidden.
 */
using System.Collections.Generic;
using UnityEngine;

class FinalBoss : MonoBehaviour
{
    const float ShieldBreakSpeed = 20;

    // We can't rotate the root object because it owns the enable/disable behavior.
    public Transform ObjectToRotate;
    public TextMesh Label;
    public GameObject[] ObjectsToEnableWhenBroken;
    public GameObject[] GlitchSprites;
    public Transform Shield1;
    public Transform Shield2;
    public Transform Shield3;

    List<GameObject> orbitingShooters = new List<GameObject>();
    float nextGlitchTime;
    public bool IsGlitching;

    public bool IsShielded
    {
        get
        {
            // Destroyed orbiters compare equal to null under Unity's object equality, so they stay
            // in the list but stop counting. An empty list means unshielded.
            foreach (var shooter in orbitingShooters)
            {
                if (shooter != null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void Start()
    {
        GetComponent<Number>().OverrideActive = true;
    }

    void Update()
    {
        // Testing the first broken-state object's activeSelf makes this block run only once,
        // provided that object starts inactive.
        if (!IsShielded && !ObjectsToEnableWhenBroken[0].activeSelf)
        {
            Label.text = "1";
            foreach (var go in ObjectsToEnableWhenBroken)
            {
                go.SetActive(true);
            }
        }

        if (IsShielded)
        {
            Shield1.localRotation *= Quaternion.AngleAxis(Time2.IndependentTimeDelta * 300, new Vector3(1, 0, 0));
            Shield2.localRotation *= Quaternion.AngleAxis(Time2.IndependentTimeDelta * 360, new Vector3(0, 1, 0));
            Shield3.localRotation *= Quaternion.AngleAxis(Time2.IndependentTimeDelta * 240, new Vector3(1, -1, 0));
        }
        else
        {
            // The stretch has no upper limit and keeps growing every frame after the shield
            // breaks.
            Shield1.localScale += new Vector3(0, 0, Time2.IndependentTimeDelta * ShieldBreakSpeed);
            Shield2.localScale += new Vector3(0, 0, Time2.IndependentTimeDelta * ShieldBreakSpeed);
            Shield3.localScale += new Vector3(0, 0, Time2.IndependentTimeDelta * ShieldBreakSpeed);
        }

        if (IsGlitching)
        {
            // This timer uses Time.deltaTime without Time2.IndependentTimeScale, unlike the other
            // timers in this class.
            nextGlitchTime -= Time.deltaTime;
            if (nextGlitchTime <= 0)
            {
                if (ObjectToRotate.gameObject.activeSelf)
                {
                    // Hidden phases last 0.04 to 0.12 seconds and visible phases 0.1 to 0.3
                    // seconds.
                    nextGlitchTime = UnityEngine.Random.Range(0.04f, 0.12f);
                    ObjectToRotate.gameObject.SetActive(false);
                    GlitchSprites[UnityEngine.Random.Range(0, GlitchSprites.Length)].SetActive(true);
                }
                else
                {
                    nextGlitchTime = UnityEngine.Random.Range(0.1f, 0.3f);
                    ObjectToRotate.gameObject.SetActive(true);
                    foreach (var go in GlitchSprites)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
    }

    public void AddOrbiter(Number number)
    {
        // Since numbers with equal values are fungible, do not worry about index collisions.
        float angle = Mathf.PI / 2 + Mathf.PI / 3 * orbitingShooters.Count;
        number.transform.parent = ObjectToRotate;
        number.transform.localPosition = new Vector3(Mathf.Cos(angle),
                                                     Mathf.Sin(angle)) * 1.5f;
        // Zeroing the local rotation aligns the number with the rotating body it now belongs to.
        number.transform.localEulerAngles = new Vector3();
        number.DrawLineTarget = transform;
        orbitingShooters.Add(number.gameObject);
    }
}
