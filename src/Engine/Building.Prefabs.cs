using UnityEngine;

namespace Engine
{
	/// <summary>
	/// The part of Building its game fills in: the data and the objects shown while it is being
	/// built, upgraded or demolished.
	/// </summary>
	public abstract partial class Building
	{
		public abstract IBuildingProperties Props { get; }

		[field: SerializeField]
		public GameObject ConstructionPrefab { get; set; }

		[field: SerializeField]
		public GameObject UpgradeIconPrefab { get; set; }

		[field: SerializeField]
		public GameObject DemolishIconPrefab { get; set; }
	}
}
