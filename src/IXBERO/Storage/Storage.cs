using System.Collections.Generic;

namespace IXBERO.Storage
{
    public interface IStorable
    {
        /// <summary>
        /// FromStorage must accept what ToStorage produces, so keys and types of both sides must
        /// stay in step.
        /// </summary>
        void FromStorage(IDictionary<string, object> dict);
        IDictionary<string, object> ToStorage();
    }

    /// <summary>
    /// Forever and Purchases outlast Player and Game; Session ends when the user session closes.
    /// </summary>
    public enum StorageLifecycle
    {
        /// Data is preserved until explicitly removed
        Forever,

        /// Data is preserved until the user explicitly removes it
        Player,

        /// Data is preserved until the game explicitly removes it
        Game,

        /// Data is preserved until the active user session is closed
        Session,

        /// Purchases are safely stored even after uninstallation
        Purchases
    }
}
