using IXBERO.Scheduling;
using IXBERO.Storage;
using System;

namespace IXBERO.Cloud
{

    public interface IPlayernameController
    {
        event Action LogoutEvent;

        /// <summary>
        /// Both calls take credentials; use IsValidPlayername and IsValidPassword before calling
        /// them.
        /// </summary>
        ICoroutineTask<PlayernameErrors?> CreatePlayerName(string playername, string password);
        ICoroutineTask<PlayernameErrors?> LinkToPlayerName(string playername, string password);
        ICoroutineTask<PlayernameErrors?> RegisterInstall();

        /// <summary>
        /// Player tokens need a linked playername; install tokens need only a registered install.
        /// </summary>
        ICoroutineTask<IAccessToken, PlayernameErrors?> RequestPlayerAccessToken(string resourceName);
        ICoroutineTask<IAccessToken, PlayernameErrors?> RequestInstallAccessToken(string resourceName);

        /// <summary>
        /// ClearInstall drops the install identity; LogOutPlayer drops only the player session.
        /// </summary>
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

    /// <summary>
    /// 401 to 411 look like server codes, while 0 to 2 are client-side failures.
    /// </summary>
    public enum PlayernameErrors
    {
        DuplicatePlayername = 401,
        ProfanePlayername = 402,
        PlayernameNotFound = 410,
        IncorrectPassword = 411,
        None = -1,
        NoInternet = 0,
        GeneralError = 1,
        LostValidRefreshToken = 2
    }
}
