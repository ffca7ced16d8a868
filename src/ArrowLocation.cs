using UnityEngine;

/// <summary>
/// Where the tutorial's arrow goes for an element: under positionToUse, flipped or not; the widgets
/// under actualElement (a HUD button) are raised above the overlay while it points there.
/// </summary>
public class ArrowLocation : MonoBehaviour
{
	public Transform positionToUse;
	public Transform actualElement;
	public bool flippedArrow;
}
