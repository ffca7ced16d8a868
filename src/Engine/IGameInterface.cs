using UnityEngine;

namespace Engine
{

/// <summary>
/// A game view exposes its camera limits and the building, destroying and grid tools.
/// </summary>
public interface IGameInterface
{
	void OnOpeningInterface();
	void OnClosingInterface();

	// Returns the pixels per unit value that the input image should
	// be sized into.
	float PixelsPerUnit { get; }
	
	float MinCameraSize { get; }
	float MaxCameraSize { get; }
	Camera GetCamera();
	Bounds GetCameraBounds();

	Builder GetBuilder();
	Destroyer GetDestroyer();
	Grid GetGrid();
}

}
