using UnityEngine;

namespace LanvoRix.QuanoTro
{
    /// <summary>
    /// Superseded by IPlayernameController, which reports typed errors through tasks.
    /// </summary>
    [System.Obsolete]
    public interface IQuanoTroController
    {
        /// <summary>
        /// Returns the obsolete task type; check it with CheckForException once done.
        /// </summary>
        ICoroutineTask CreatePlayerName(string playername, string password);
        ICoroutineTask LinkToPlayerName(string playername, string password);
        ICoroutineTask RegisterInstall();

        void ClearInstall();
        void LogOutPlayer();

        string PlayerName { get; }
        string PlayerUuid { get; }
        string InstallUuid { get; }
        string InstallSecret { get; }
        bool IsLinkedToPlayerName { get; }
        bool IsPlayerLoggedIn { get; }
        bool IsInstallRegistered { get; }

        /// <summary>
        /// Check if the supplied playername has a valid lenth and format for future and current accounts.
        /// </summary>
        bool IsValidPlayername(string playername);

        /// <summary>
        /// Check if the supplied password has a valid length and format for future and current accounts.
        /// </summary>
        bool IsValidPassword(string password);
    }
}
