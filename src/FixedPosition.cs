using UnityEngine;

/// <summary>
/// Absolute positioning on isometric grid
/// </summary>
public class FixedPosition : MonoBehaviour {
    /// <summary>
    /// Absolute cell coordinates on the grid's U and V axes.
    /// </summary>
    public int u;
    public int v;
}
