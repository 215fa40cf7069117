/*
 * On-screen factron total that polls PlayerData every frame. A change updates the text and starts
 * a half-second pulse of the icon's scale and color, timed with Time2.RealtimeDelta. A pulseTime
 * of -1 means no pulse has started yet. Once pulseTime reaches PulseDuration, the icon is held at
 * the base scale 0.16.
 */
using Impeller;
using UnityEngine;

internal class PrimeCounter : MonoBehaviour
{
    private const float PulseDuration = 0.5f;

    private static readonly Color DefaultColor = Color.white;
    private static readonly Color FlashColor = Color.white;

    public Transform FaktronIcon;

    private TextMesh textMesh;

    private int lastCount;

    private float pulseTime = -1;

    private void Start()
    {
        this.textMesh = this.GetComponent<TextMesh>();
        this.textMesh.text = PlayerData.Instance.Factrons.ToString();
        this.lastCount = PlayerData.Instance.Factrons;
    }

   

    private void Update()
    {
        var newCount = PlayerData.Instance.Factrons;
        if (newCount != this.lastCount)
        {
            this.textMesh.text = newCount.ToString();
            this.lastCount = newCount;
            this.pulseTime = 0;
        }

        if (this.pulseTime >= 0 && this.pulseTime < PulseDuration)
        {
            this.pulseTime += Time2.RealtimeDelta;
            // Normalized pulse progress; for example, 0.25 s in gives t = 0.5.
            var t = this.pulseTime / PulseDuration;
            var scale = Interpolate.Ease(0.16f, 0.5f, t, InterpFuncs.SmoothCycle);
            var flash = Interpolate.Ease(DefaultColor, FlashColor, t, InterpFuncs.SmoothCycle);

            this.FaktronIcon.localScale = new Vector3(scale, scale, scale);
            // Keeps the material's current alpha and replaces only the tint.
            this.FaktronIcon.GetComponent<Renderer>().material.color = flash.WithAlpha(this.FaktronIcon.GetComponent<Renderer>().material.color.a);
        }
        else
        {
            this.FaktronIcon.localScale = new Vector3(0.16f, 0.16f, 0.16f);
            this.FaktronIcon.GetComponent<Renderer>().material.color = DefaultColor.WithAlpha(this.FaktronIcon.GetComponent<Renderer>().material.color.a);
        }
    }
}
