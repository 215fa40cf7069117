using System.Linq;
using UnityEngine;

/// <summary>
/// Defended in defense stages. Its pillars raise the primes into the stage.
/// </summary>
internal sealed class Mothership : MonoBehaviour
{
    const float DeployInterval = 0.2f;

    public void ResetForLevel(LevelState level)
    {
        // Sits at the bottom edge of the stage's play area.
        this.transform.parent = level.transform;
        this.transform.localPosition = new Vector3(0f, Platform.Current.LogicalBounds.yMin, 0f);
        this.transform.localEulerAngles = new Vector3();
        foreach (var pillar in this.GetComponentsInChildren<MothershipPillar>())
        {
            pillar.PrepareToDeploy();
        }
    }

    /// <summary>
    /// Raises the pillar nearest in x under each number, one after another.
    /// </summary>
    public void Deploy(Number[] numbers)
    {
        var pillars = this.GetComponentsInChildren<MothershipPillar>();
        for (int i = 0; i < numbers.Length; i++)
        {
            var number = numbers[i];
            var x = this.transform.InverseTransformPoint(number.transform.position).x;
            var pillar = pillars.OrderBy(p => Mathf.Abs(this.transform.InverseTransformPoint(p.transform.position).x - x)).First();
            // The pillar is 5 units below its rest spot, so the number starts 5 units lower too
            // and rides it up to where it was placed.
            var pillarParent = pillar.transform.parent;
            number.transform.position = pillarParent.TransformPoint(pillarParent.InverseTransformPoint(number.transform.position) + new Vector3(0f, -5f, 0f));
            number.transform.parent = pillar.transform;
            pillar.Deploy(i * DeployInterval);
        }
    }
}
