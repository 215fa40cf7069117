using UnityEngine;

/// <summary>
/// Root of one stage. Everything in the stage is parented here, and its events go to the stage's
/// rules.
/// </summary>
internal sealed class LevelState : MonoBehaviour
{
    /// <summary>
    /// The walls of the play area, Bounds_Top among them.
    /// </summary>
    public Collider[] Bounds;
    /// <summary>
    /// A trigger around the play area.
    /// </summary>
    public Collider ExtantBounds;
    /// <summary>
    /// A trigger in the middle of the play area.
    /// </summary>
    public Collider CentralCollider;

    internal GameModeState GameModeState;
    internal ILevelRules Rules;
    internal bool IsWon;
    internal bool IsLost;

    /// <summary>
    /// Includes inactive numbers, such as queued defense asteroids.
    /// </summary>
    public Number[] Numbers
    {
        get { return this.GetComponentsInChildren<Number>(true); }
    }

    void Update()
    {
        this.Rules.Update(this);
    }

    public GameObject AddPrefab(string path, Vector3 localPosition = default(Vector3))
    {
        var obj = (GameObject)Instantiate(Resources.Load(path));
        obj.transform.parent = this.transform;
        obj.transform.localPosition = localPosition;
        obj.transform.localEulerAngles = new Vector3();
        return obj;
    }

    public Number AddNumber(int value, NumberTags tags)
    {
        var number = Number.Create(value, tags);
        number.transform.parent = this.transform;
        return number;
    }

    public void OnNumberCollided(Number number, Collider collider)
    {
        var other = collider.GetComponent<Number>();
        if (other != null)
        {
            this.Rules.NumberCollidedWithNumber(this, number, other);
        }
        else
        {
            this.Rules.NumberCollidedWithOther(this, number, collider);
        }
    }

    public void OnBoundsExited(Number number)
    {
        this.Rules.OnBoundsExited(this, number);
    }

    public void OnBombExpired(Bomb bomb)
    {
        this.Rules.OnBombExpired(this, bomb);
    }
}
