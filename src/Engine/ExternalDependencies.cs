using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Interface for an object that can act as input receiver/controller.
    /// The functions of this object are called from Input. This object also
    /// exposes constraints on the camera.
    /// </summary>
    public interface IInputReceiver
    {
        void OnOpeningInterface();
        void OnClosingInterface();
        /// <summary>
        /// When false, implementations are expected to ignore input, for example while an interface
        /// is open.
        /// </summary>
        bool ProcessInput { get; }
        float PixelsPerUnit { get; }
        /// <summary>
        /// MinCameraSize and MaxCameraSize bound camera zoom and should satisfy Min &lt;= Max.
        /// </summary>
        float MinCameraSize { get; }
        float MaxCameraSize { get; }

        Camera GetCamera();
        Bounds GetCameraBounds();

        Builder GetBuilder ();
        Destroyer GetDestroyer ();
        Grid GetGrid ();
    }

    /// <summary>
    /// Pretty much an IDictionary<string, long> implementation.
    /// </summary>
    public interface IMapVectorStringKeys
    {
        /// <summary>
        /// Lookup from a string key to a long value, in the manner of a dictionary indexer.
        /// </summary>
        long GetValueByString(string key);
    }
}
