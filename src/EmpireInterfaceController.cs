using UnityEngine;

/// <summary>
/// The city view's controller: its view input.
/// </summary>
public class EmpireInterfaceController : MonoBehaviour
{
	public CameraInput input;
}
