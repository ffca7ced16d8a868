using UnityEngine;

/// <summary>
/// The game view's tool for removing tiles (Engine.IGameInterface.GetDestroyer); buildings are
/// demolished through their own StartDemolishing.
/// </summary>
public class Destroyer : MonoBehaviour
{
}
