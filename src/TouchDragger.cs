using Impeller;
using UnityEngine;

/// <summary>
/// Tracks up to two fingers by fingerId: the first down is primary, the next secondary, and a
/// lifted finger frees its role. With no touches, the left mouse button counts as the first finger.
/// </summary>
public class TouchDragger : MonoBehaviour
{
    Maybe<int> primaryFingerId;
    Maybe<int> secondaryFingerId;

    /// <summary>
    /// The point on the playfield under the first finger held.
    /// </summary>
    public Maybe<Vector3> PrimaryActiveTouchPosition
    {
        get
        {
            if (Input.touchCount == 0 && Input.GetMouseButton(0))
            {
                return ToPlayfield(Input.mousePosition);
            }
            return FindTouch(this.primaryFingerId).Apply(touch => ToPlayfield(touch.position));
        }
    }

    /// <summary>
    /// The point on the playfield under the second finger held.
    /// </summary>
    public Maybe<Vector3> SecondaryActiveTouchPosition
    {
        get { return FindTouch(this.secondaryFingerId).Apply(touch => ToPlayfield(touch.position)); }
    }

    void Update()
    {
        if (!FindTouch(this.primaryFingerId).HasValue)
        {
            this.primaryFingerId = Maybe.Nothing;
        }
        if (!FindTouch(this.secondaryFingerId).HasValue)
        {
            this.secondaryFingerId = Maybe.Nothing;
        }
        foreach (var touch in Input.touches)
        {
            if (touch.phase != TouchPhase.Began)
            {
                continue;
            }
            if (!this.primaryFingerId.HasValue)
            {
                this.primaryFingerId = touch.fingerId;
            }
            else if (!this.secondaryFingerId.HasValue)
            {
                this.secondaryFingerId = touch.fingerId;
            }
        }
    }

    public void MakeSecondaryTouchPrimary()
    {
        this.primaryFingerId = this.secondaryFingerId;
        this.secondaryFingerId = Maybe.Nothing;
    }

    /// <summary>
    /// The held touch of that finger; a touch that has just ended counts as lifted.
    /// </summary>
    static Maybe<Touch> FindTouch(Maybe<int> fingerId)
    {
        foreach (var touch in Input.touches)
        {
            if (fingerId.ValueEquals(touch.fingerId) && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
            {
                return touch;
            }
        }
        return Maybe.Nothing;
    }

    static Vector3 ToPlayfield(Vector2 screenPosition)
    {
        // The camera follows the current stage at this distance.
        return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Platform.CameraOffsetFromPlayfield));
    }
}
