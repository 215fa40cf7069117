/*
 * Raises a pillar into its resting spot. Start records the resting local position, and
 * PrepareToDeploy moves the pillar five units below it. Deploy then has Update ease the pillar
 * back up, after an optional delay. An approach sound plays 0.45 seconds after the movement
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class MothershipPillar : MonoBehaviour
{
    Vector3 velocity;
    Vector3 deployedPosition;
    float deployDelay = 0f;
    bool isDeploying = false;

    #region playmaker

    /// <summary>
    /// The test compares a squared distance, so 0.001 means within about 0.032 units. isDeploying
    /// is never cleared once arrival happens, so after arrival this result depends on the distance
    /// test.
    /// </summary>
    public bool HasFinishedDeploying { get { return !this.isDeploying || (this.transform.localPosition - this.deployedPosition).sqrMagnitude < 0.001f; } }

    #endregion

    void Start()
    {
        this.deployedPosition = this.transform.localPosition;
    }

    void Update()
    {
        if(this.isDeploying)
        {
            if(this.deployDelay > 0f)
            {
                this.deployDelay -= Time.deltaTime;
                if(this.deployDelay <= 0f)
                {
                    StartCoroutine(PlayApproachSound());
                }
            }

            if(this.deployDelay <= 0f)
                this.transform.localPosition = Vector3.SmoothDamp(this.transform.localPosition, this.deployedPosition, ref this.velocity, 0.5f);
        }
    }

    public void PrepareToDeploy()
    {
        // Start must have run first, because the offset is taken from the recorded
        // deployedPosition.
        this.transform.localPosition = this.deployedPosition + new Vector3(0, -5, 0);
        this.isDeploying = false;
        this.deployDelay = 0f;
    }

    public void Deploy(float delay)
    {
        this.isDeploying = true;
        this.deployDelay = delay;

        // A zero delay never passes through Update's countdown, so the sound starts here. A
        // negative delay moves at once and plays no sound.
        if(this.deployDelay == 0f)
        {
            StartCoroutine(PlayApproachSound());
        }
    }

    IEnumerator PlayApproachSound()
    {
        yield return new WaitForSeconds(0.45f);
        Utility.Play(GetComponent<AudioSource>(), "BaseApproach", 1f);
    }
}
