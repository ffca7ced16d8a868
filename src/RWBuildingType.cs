using System.Collections;
using Engine;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// What kind of building its object is; the base of the type components (military, storage,
/// armor factory, statue).
/// </summary>
[RequireComponent(typeof(RWBuilding))]
public class RWBuildingType : MonoBehaviour
{
	[SelfReference]
	public RWBuilding building;

	/// <summary>
	/// The type's running Scheduler routine, stopped when the building goes.
	/// </summary>
	protected IEnumerator routine;

	/// <summary>
	/// Hands this building to the controller of its popup (its RegisterSource); upgrade tells that
	/// the popup opens for an upgrade.
	/// </summary>
	public virtual void InitPopup(PopupController controller, bool upgrade = false)
	{
		controller.SendMessage("RegisterSource", this, SendMessageOptions.DontRequireReceiver);
	}

	private void OnDestroy()
	{
		Scheduler scheduler = Scheduler.InstanceIfAvailable;
		if (routine != null && scheduler != null)
		{
			scheduler.StopRoutine(routine);
		}
	}
}
