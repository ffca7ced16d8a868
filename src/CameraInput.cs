using UnityEngine;

/// <summary>
/// Moves the view: its object is where the view looks.
/// </summary>
public class CameraInput : MonoBehaviour
{
	public void CenterViewOn(GameObject target)
	{
		Vector3 position = target.transform.position;
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}
}
