/*
 * Abstract button base that requires RWBuilding and RWBuildingType on the same object and exposes
 * both through self-reference fields.
 */
using Engine;
using IXBERO.Core;
using UnityEngine;

[RequireComponent(typeof(RWBuilding), typeof (RWBuildingType))]
public abstract class UnemiBuildingButton : UnemiButton {
	[SelfReference(true)]
	public RWBuilding buildingComponent;
	[SelfReference(true)]
	public RWBuildingType buildingtypeComponent;
}
