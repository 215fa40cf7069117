/*
 * Drives a pip-based health and shield display. Health pips are the first maxHealth entries of
 * PipsObjects, and shield pips are separate objects moved onto the slots right after them.
 * CurrentHealth and CurrentShields clamp the value and redraw when it changes. MaxHealth,
 * MaxShields and Shields only store values, so the display waits for Start or the next changed
 * write to redraw. Start also moves and shrinks the bar on narrow portrait screens before the
 * first redraw.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public GameObject[] PipsObjects;

    public GameObject[] ShieldPips;
    /// <summary>
    /// Shield slots follow the health slots, so PipsObjects needs at least maxHealth + maxShields
    /// entries.
    /// </summary>
    private int maxShields = 0;
    private int shields = 0;
    private int maxHealth = 3;
    private int health = 3;
    public int MaxHealth
    {
        get
        {
            return this.maxHealth;
        }
        set
        {
            // Refills health to the new maximum without redrawing.
            this.maxHealth = value;
            this.health = value;
        }
    }
    public int MaxShields
    {
        get
        {
            return this.maxShields;
        }
        set
        {
            this.maxShields = value;
            this.shields = value;
        }
    }
    public int Shields
    {
        get
        {
            return this.shields;
        }
        set
        {
            this.shields = value;
        }
    }

    public int CurrentHealth
    {
        get
        {
            return this.health;
        }
        set
        {
            // Clamped to 0..maxHealth, and an unchanged result skips the redraw; for example,
            // writing 5 with max 3 and health already 3 does nothing.
            value = Mathf.Clamp(value, 0, this.maxHealth);
            if (value != this.health)
            {
                this.health = value;
                this.UpdateState();
            }
        }
    }

    public int CurrentShields
    {
        get
        {
            return this.shields;
        }
        set
        {
            value = Mathf.Clamp(value, 0, this.maxShields);
            if (value != this.shields)
            {
                this.shields = value;
                this.UpdateState();
            }
        }
    }

    // Use this for initialization
    private void Start()
    {
        
        if(Platform.Current.Platform == GamePlatform.iOS)
        {
            float x = UnityEngine.Screen.width;
            float y = UnityEngine.Screen.height;
            // Width over height, so portrait screens give values below 1; for example, 1125/2436 ≈
            // 0.46 passes the iOS test below.
            float ratio = x/y;
            if(ratio < 0.6f)
            {
                Vector3 pos = gameObject.transform.localPosition;
                Vector3 size = gameObject.transform.localScale;
                pos.x = 2.25f;
                pos.z = 0;
                size.x = 0.75f;
                size.y = 0.75f;
                gameObject.transform.localPosition = pos;
                gameObject.transform.localScale = size;
            }
        }

        if(Platform.Current.Platform == GamePlatform.Android)
        {
            float x = UnityEngine.Screen.width;
            float y = UnityEngine.Screen.height;
            float ratio = x/y;
            // Android picks a scale by aspect: 1080/1920 = 0.5625 gets 0.75 and anything under 0.5
            // gets 0.55, while exactly 0.5, or 0.7 and wider, keeps the scene layout.
            if(ratio > 0.5f && ratio < 0.7f)
            {
                Vector3 pos  = gameObject.transform.localPosition;
                Vector3 size = gameObject.transform.localScale;
                pos.x = 2.75f;
                pos.z = 0;
                size.x = 0.75f;
                size.y = 0.75f;
                gameObject.transform.localPosition = pos;
                gameObject.transform.localScale = size;
            }else if(ratio < 0.5f)
            {
                Vector3 pos  = gameObject.transform.localPosition;
                Vector3 size = gameObject.transform.localScale;
                pos.x = 2.75f;
                pos.z = 0;
                size.x = 0.55f;
                size.y = 0.55f;
                gameObject.transform.localPosition = pos;
                gameObject.transform.localScale = size;
            }
        }
        this.UpdateState();
    }

    private void UpdateState()
    {
        for (var i = 0; i < this.PipsObjects.Length; i++)
        {
            // Slot frames (the pip parents) show for every health and shield slot; for example,
            // maxHealth 3 and maxShields 2 show frames 0 to 4.
            this.PipsObjects[i].transform.parent.gameObject.SetActive(i < maxHealth+maxShields);
        }

        for (var i = 0; i < this.PipsObjects.Length; i++)
        {
            // Filled health pips run from slot 0 up to, but not including, the current health.
            this.PipsObjects[i].gameObject.SetActive(i < health);
        }

        for (var i = 0; i < this.ShieldPips.Length; i++)
        {
            if(i < this.shields)
            {
                this.ShieldPips[i].gameObject.SetActive(true);
                // Shield pip i sits on slot maxHealth + i, so with maxHealth 3 the first shield
                // pip covers slot 3.
                this.ShieldPips[i].transform.position = this.PipsObjects[i+this.maxHealth].transform.position;
            }
            else
            {
                this.ShieldPips[i].gameObject.SetActive(false);
            }
        }
    }
}
