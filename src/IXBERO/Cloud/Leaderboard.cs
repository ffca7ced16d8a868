/*
 * Declares the leaderboard contracts: a board of entries with rank lookup, a controller that
 * fetches country and global boards and sends scores and votes, and the entry and score records
 * they exchange. Network operations return ICoroutineTask or IYieldStatement values, which can be
 * yielded from a coroutine.
 */
using System;
using System.Collections.Generic;
using IXBERO.Scheduling;

namespace IXBERO.Cloud
{
    public interface ILeaderboard
    {
        IList<ILeaderboardEntry> Entries { get; }
        int GetRank(ILeaderboardEntry entry);
        /// <summary>
        /// UpdateEntry and ShrinkBoardAround both return an ILeaderboard, so calls can be chained,
        /// as in board.UpdateEntry(e).ShrinkBoardAround(e, 2).
        /// </summary>
        ILeaderboard UpdateEntry(ILeaderboardEntry entry);
        ILeaderboard ShrinkBoardAround(ILeaderboardEntry entry, int paddingSize);
    }

    public interface ILeaderboardController
    {
        /// <summary>
        /// The Obsolete attribute makes code using this event, or the other marked members, compile
        /// with a warning quoting its message.
        /// </summary>
        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        event Action LoginLostEvent;

        Leaderboard GetCountryLocal();
        Leaderboard GetCountryTop();
        Leaderboard GetGlobalLocal();
        Leaderboard GetGlobalTop();

        bool InCountryTop { get; }
        DateTime VotesResetAt { get; }
        int VotesLeft { get; }
        bool InGlobalTop { get; }
        int CountryRank { get; }
        int GlobalRank { get; }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames for all login features.")]
        bool IsLoggedIn { get; }

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames to get access tokens.")]
        void LogOut();

        /// <summary>
        /// Synchronous, unlike the network operations: the string is returned at once.
        /// </summary>
        string SignRecord(IScoreRecord record, string leaderboardSecret);

        [Obsolete("No longer needed! Leaderboard Controller now uses IPlayernames to get access tokens.")]
        ICoroutineTask<LeaderboardErrors?> Login(string username, string password, string installUuid);

        /// <summary>
        /// The error is a nullable LeaderboardErrors, so a finished task can carry no error value
        /// at all.
        /// </summary>
        ICoroutineTask<LeaderboardErrors?> Vote(string installUuid, bool upVote);
        IYieldStatement UpdateScore(IScoreRecord record);
        IYieldStatement UpdateLeaderboards();
    }

    public interface ILeaderboardEntry
    {
        string Playername { get; }
        string InstallUuid { get; }
        int PrimaryScore { get; }
        int SecondaryScore { get; }
        int TertiaryScore { get; }
        int QuaternaryScore { get; }
        int Votes { get; }
    }

    public interface IScoreRecord
    {
        string Username { get; }
        string Sauid { get; }
        string Sagid { get; }
        bool IsCheater { get; }
        string GameUuid { get; }
        string CountryCode { get; }
        string Signature { get; }
        string Data { get; }
        int PrimaryScore { get; }
        int SecondaryScore { get; }
        int TertiaryScore { get; }
        int QuaternaryScore { get; }
        int RankPage { get; }
        int CountryRankPage { get; }
        int Rank { get; }
        int CountryRank { get; }
    }

    /// <summary>
    /// No explicit values: PlayernameNotFound is 0 through GeneralError at 3, so inserting a member
    /// renumbers those after it.
    /// </summary>
    public enum LeaderboardErrors
    {
        PlayernameNotFound,
        IncorrectPassword,
        NoInternet,
        GeneralError
    }
}
