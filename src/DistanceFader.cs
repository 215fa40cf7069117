/*
 * Fades this object's active descendants by their distance from the main camera. Start forces one
 * pass, and Update repeats it only when the alpha has moved by more than 0.01 from lastAlpha. Each
 * descendant goes to the first matching case: particle system, text mesh, sprite renderer, then
 * any other renderer's material.
 */
using System;
using UnityEngine;

class DistanceFader : MonoBehaviour
{
	float lastAlpha;

	void Start() => UpdateAlpha(true);
	void Update() => UpdateAlpha(false);

	public void UpdateAlpha(bool force)
	{
		var distance = (transform.position - Camera.main.transform.position).magnitude;
		// Fully opaque up to 12 units, then linear down to zero at 24; at 18 units alpha is 2 -
		// 1.5 = 0.5.
		var alpha = distance > 24 ? 0f : Mathf.Clamp01(2f - (distance / 12f));
		if (force || Math.Abs(alpha - lastAlpha) > 0.01f) {						
			foreach (var item in transform.GetSelfAndChildren()) {
				// Inactive objects are skipped and keep their old alpha until a later pass that
				// exceeds the threshold.
				if (!item.gameObject.activeInHierarchy)
					continue;
				
				var partSystem = item.GetComponent<ParticleSystem>();
				if (partSystem != null) {
					// Particle systems without "(Fade)" in their name keep their color, and the
					// continue still keeps them out of the renderer cases below.
					if (item.name.Contains("(Fade)")) {
						partSystem.startColor = partSystem.startColor.WithAlpha(alpha);
					}					
					continue;
				}

				var textMesh = item.GetComponent<TextMesh>();
				if (textMesh != null) {
					textMesh.color = textMesh.color.WithAlpha(alpha);					
					continue;
				}

				var spriteRenderer = item.GetComponent<SpriteRenderer>();
				if (spriteRenderer != null) {
					spriteRenderer.color = spriteRenderer.color.WithAlpha(alpha);
                    var lineRenderer = item.GetComponent<LineRenderer>();
                    if (lineRenderer != null) 
                        lineRenderer.SetColors(new Color(1f, 1f, 1f, alpha), new Color(1f, 1f, 1f, alpha));
					continue;
				}

				if (item.GetComponent<Renderer>() != null) {
					if (item.GetComponent<Renderer>().material.HasProperty("_TintColor")) {
						// Tinted materials get only half the computed alpha.
						item.GetComponent<Renderer>().material.SetColor("_TintColor", item.GetComponent<Renderer>().material.GetColor("_TintColor").WithAlpha(alpha * 0.5f));
						continue;
					}
					if (item.GetComponent<Renderer>().material.HasProperty("_Color")) {
						item.GetComponent<Renderer>().material.color = item.GetComponent<Renderer>().material.color.WithAlpha(alpha);
						continue;
					}
				}
				
			}
			lastAlpha = alpha;
		}
	}
}
