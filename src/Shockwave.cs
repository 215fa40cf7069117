/*
 * Expands a shockwave and fades its rings until it destroys itself. Each frame, elapsed time grows
 * by Time2.IndependentTimeDelta and sets the scale directly, so at 2 seconds it is twice its base
 * size. Rings keep BaseColor until one second before MaximumLife, then darken toward black.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shockwave : MonoBehaviour
{
    public HashSet<Number> AffectedNumbers;
    public Ship Ship;
    public int Value;
    public SpriteRenderer[] Rings;
    public static float MaximumLife = 2.5f;

    private float elapsedTime = 0f;
    internal Color BaseColor;

    void Start()
    {
        this.AffectedNumbers = new HashSet<Number>();
    }

    void Update()
    {
        this.elapsedTime += Time2.IndependentTimeDelta;
        this.transform.localScale = Vector3.one * this.elapsedTime;

        if(this.elapsedTime >= Shockwave.MaximumLife - 1)
        {
            for (int i = 0; i < this.Rings.Length; i++)
            {
                // Weight runs from 1 at 1.5 s to 0 at 2.5 s, e.g. half BaseColor at 2 s.
                this.Rings[i].color = Color.Lerp(UnityEngine.Color.black, this.BaseColor, Shockwave.MaximumLife - this.elapsedTime);
            }

            if (this.elapsedTime >= Shockwave.MaximumLife)
            {
                DestroyObject(this.gameObject);
            }
        }
        else
        {
            for (int i = 0; i < this.Rings.Length; i++)
            {
                this.Rings[i].color = this.BaseColor;
            }
        }
    }
}
