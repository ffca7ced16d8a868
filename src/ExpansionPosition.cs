using UnityEngine;

/// <summary>
/// Linear bulding positioning on isometric grid
/// </summary>
public class ExpansionPosition : MonoBehaviour {
    /// <summary>
    /// x-axis is always U, otherwise x is defined by x
    /// </summary>
    public bool xIsAlwaysU;
    /// <summary>
    /// x is used only when xIsAlwaysU is false.
    /// </summary>
    public int x;
    public int y;
}
