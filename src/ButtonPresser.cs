using System;
using UnityEngine;

/// <summary>
/// A button press must go down and come up on this collider without leaving it in between.
/// </summary>
public class ButtonPresser : MonoBehaviour
{
    public Action OnPressCallback = () => { };
    public bool Pressable = true;
    /// <summary>
    /// Presses count only while this is UILayers.Current.
    /// </summary>
    public UILayer Layer;

    /// <summary>
    /// Idle while a press rests on the button, Released when no press is under way.
    /// </summary>
    PressStatus status = PressStatus.Released;

    void OnMouseDown()
    {
        this.status = PressStatus.Idle;
    }

    void OnMouseExit()
    {
        // Coming back before release does not renew the press.
        this.status = PressStatus.LeftBounds;
    }

    void OnMouseUpAsButton()
    {
        if (this.status == PressStatus.Idle && this.Pressable && this.Layer == UILayers.Current)
        {
            this.OnPressCallback();
        }
        this.status = PressStatus.Released;
    }
}
