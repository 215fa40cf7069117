/*
 * Shows, once at start, how many factrons were gained since the current mode began.
 */
using UnityEngine;

internal class FactronsCollectedSinceModeStart : MonoBehaviour
{
    public TextMesh textMesh;

    // Use this for initialization
    private void Start()
    {
        // Computed only in Start and never refreshed, so 57 now minus 40 at mode start shows 17.
        this.textMesh.text = (PlayerData.Instance.Factrons - GameModes.FactronCountAtStart).ToString();
    }
}
