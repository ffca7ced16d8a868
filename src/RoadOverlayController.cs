/// <summary>
/// The overlay of a road tile: its click menu only, nothing in progress.
/// </summary>
public class RoadOverlayController : OverlayController
{
}
