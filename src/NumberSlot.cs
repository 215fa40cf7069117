/*
 * Holds one Number as a child and refills itself when empty if SpawnWhenEmpty is set. Each frame
 * it eases its own scale toward Size. It also hands that scale to an occupant that is not being
 * dragged and pulls the occupant to its centre.
 */
using UnityEngine;

class NumberSlot : MonoBehaviour 
{
    public int SpawnedNumberValue = 1;
    public NumberTags SpawnedNumberTags;
    public bool SpawnWhenEmpty = true;

    float sizeVelocity;
    float timeSinceDrag = 0f;

    public bool CanDrag = true;
    public bool AlreadyFactored;

    bool isInitialized;

    public float Size = 1f;

    public Number Occupant
    {
        // Searched again on each access. It returns the first Number found in the hierarchy below
        // this slot.
        get { return this.transform.GetComponentInChildren<Number>(); }
    }    

    void Start()
    {
        if (!this.isInitialized)
        {
            // Slots placed in a scene rest at two-thirds of their placed scale. Slots from Create
            // skip this and keep Size at 1.
            this.Size = this.transform.localScale.x * 0.666f;
            this.isInitialized = true;
        }
    }

    public static NumberSlot Create(bool spawnWhenEmpty, int spawnedNumberValue = 1, NumberTags spawnedNumberTags = NumberTags.None)
    {
        NumberSlot newSlot = (Instantiate(Resources.Load("NumberSlot")) as GameObject).GetComponent<NumberSlot>();
        newSlot.SpawnedNumberValue = spawnedNumberValue;
        newSlot.SpawnedNumberTags = spawnedNumberTags;
        newSlot.SpawnWhenEmpty = spawnWhenEmpty;
        // Marking the slot as initialized stops Start from scaling Size down.
        newSlot.isInitialized = true;
        return newSlot;
    }

    void Update()
    {
        float size = Mathf.SmoothDamp(this.transform.localScale.x, this.Size, ref this.sizeVelocity, 0.15f);
        this.transform.localScale = new Vector3(size, size, size);

        if(this.Occupant == null)
        {
            if(this.SpawnWhenEmpty)
            {
                Number spawned = Number.Create(this.SpawnedNumberValue, this.SpawnedNumberTags);
                // The spawned number becomes the Occupant straight away, so only one is created.
                spawned.transform.parent = this.transform;
                spawned.transform.localPosition = Vector3.zero;
            }
        }
        else if(this.Occupant.IsDragging)
        {
            // Dragging resets the timer, so the pull restarts slow after each release.
            this.timeSinceDrag = 0f;
        }
        else
        {
            this.timeSinceDrag += Time.deltaTime;

            Number number = this.Occupant;

            // Number treats Size as a world-scale target, and here it is given this slot's
            // smoothed local scale.
            number.Size = size;

            // The rigidbody velocity, in slot space, acts as SmoothDamp's velocity state and is
            // written back afterward. For spawning slots, the smooth time is 0.6 at release, 0.3
            // after 0.5 seconds, and 0.2 from about 0.67 seconds on. Other slots use 0.15.
            Vector3 velocity = this.transform.InverseTransformDirection(number.GetComponent<Rigidbody>().velocity);
            number.transform.localPosition = Vector3.SmoothDamp(number.transform.localPosition, new Vector3(0, 0, 0.01f), 
                ref velocity, this.SpawnWhenEmpty ? Mathf.Clamp(Mathf.Clamp01(1 - this.timeSinceDrag) * 0.6f, 0.2f, 0.6f) : 0.15f);

            number.GetComponent<Rigidbody>().velocity = this.transform.TransformDirection(velocity);
        }
    }
}
