/*
 * Once, in Awake, places this object at the top-left corner of the current logical bounds, offset
 * right by ScreenOffset.x and down by ScreenOffset.y.
 */
using UnityEngine;

class UIAnchor : MonoBehaviour
{
    public Vector2 ScreenOffset;
	
	void Awake()
	{
        Align();
	}

    void Align()
    {
        transform.localPosition = new Vector3(Platform.Current.LogicalBounds.xMin + ScreenOffset.x, Platform.Current.LogicalBounds.yMax - ScreenOffset.y, transform.localPosition.z);
    }
}
