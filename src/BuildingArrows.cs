using UnityEngine;

/// <summary>
/// The arrows drawn around a building in the click menu, shown or hidden as a whole.
/// </summary>
public class BuildingArrows : MonoBehaviour
{
	public void SetEnabled(bool enabled)
	{
		gameObject.SetActive(enabled);
	}
}
