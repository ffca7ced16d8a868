/*
 * Keeps a temporary, persisted set of leaderboard entries that are returned ahead of the cloud
 * leaderboards, and lets callers look up one player by id across both. The entries and their
 * expiry time live in the game-lifecycle storage root under two fixed keys. Each public read or
 * add first calls CheckExpireTime, which empties the set and opens a new random window once the
 * stored time has passed. Lookups search the overrides first, then four leaderboards from the
 * services object, and return the first match.
 */
using System;
using System.Collections.Generic;
using LanvoRix.QuanoTro;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

public static class LeaderboardOverride {
    public const string OverridesStorageKey = "LeaderboardOverrides.Entries";
    public const string ExpireTimeStorageKey = "LeaderboardOverrides.ExpireTime";
    
    public const int MinExpireMinutes = 60;
    public const int MaxExpireMinutes = 180;

    /// <summary>
    /// Closed generic type used both when the dictionary is stored and in the as-cast that reads it
    /// back.
    /// </summary>
    private class StorableLeaderboardEntryDictionary : StorableDictionary<LanvoRix.QuanoTro.LeaderboardEntry> { }

    private static StorableLeaderboardEntryDictionary _leaderboardOverrides;

    /// <summary>
    /// Loads lazily and caches the result in the static field. A stored value of exactly this
    /// dictionary type is reused, while a missing key or a value of another type is replaced by a
    /// new empty dictionary written back under the key.
    /// </summary>
    private static StorableLeaderboardEntryDictionary LeaderboardOverrides {
        get {
            if(_leaderboardOverrides == null) {
                if(StorageRoot.ContainsKey(OverridesStorageKey)) {
                    _leaderboardOverrides = StorageRoot[OverridesStorageKey] as StorableLeaderboardEntryDictionary;
                }

                if(_leaderboardOverrides == null) {
                    _leaderboardOverrides = new StorableLeaderboardEntryDictionary();

                    StorageRoot[OverridesStorageKey] = _leaderboardOverrides;
                }
            }

            return _leaderboardOverrides;
        }
    }

    private static Dictionary<string, object> StorageRoot {
        get { return Storage.Get(StorageLifecycle.Game).Root; }
    }

    /// <summary>
    /// A missing key reads as the earliest time, so the first check treats the overrides as expired
    /// and starts a fresh window.
    /// </summary>
    private static DateTime OverrideExpireTime {
        // Ticks are stored as a long and read back as UTC, matching the DateTime.UtcNow values
        // written by ClearLeaderboardOverrides.
        get { return StorageRoot.ContainsKey(ExpireTimeStorageKey) ? new DateTime((long) StorageRoot[ExpireTimeStorageKey], DateTimeKind.Utc) : DateTime.MinValue; }
        set { StorageRoot[ExpireTimeStorageKey] = value.Ticks; }
    }

    /// <summary>
    /// With includingself true, the local player's entry comes first when CreateSelf can build one;
    /// stored values that fail the type check are logged and skipped rather than returned.
    /// </summary>
    public static List<IXBERO.Cloud.LeaderboardEntry> GetLeaderboardOverrides(bool includingself) {
        CheckExpireTime();
        List<IXBERO.Cloud.LeaderboardEntry> toreturn = new List<IXBERO.Cloud.LeaderboardEntry>();
        if(includingself) {
            var self = CreateSelf();
            if (self != null) {
                toreturn.Add(self);
            }
        }

        foreach (object o in LeaderboardOverrides.Values) {
            if(o is IXBERO.Cloud.LeaderboardEntry) {
                toreturn.Add((IXBERO.Cloud.LeaderboardEntry)o);
            } else {
                Debug.LogWarning("object in storage not of type LeaderboardOverride: " + o);
            }
        }

        return toreturn;
    }

    /// <summary>
    /// The override lookup also runs the expiry check, so a lookup can clear expired overrides. The
    /// boards are then tried in the order global top, global local, country top, country local, and
    /// null means no source has the id.
    /// </summary>
    public static IXBERO.Cloud.LeaderboardEntry GetLeaderboardEntryBySagId(RWQuanotroServices quanotro, string sagId) {
        foreach(var l in GetLeaderboardOverrides(false)) {
            if(l.Sagid.Equals(sagId)) {
                return l;
            }
        }

        var e = FindLeaderboardEntryIn(quanotro.GetGlobalTop(), sagId);
        if(e != null) {
            return e;
        }
        e = FindLeaderboardEntryIn(quanotro.GetGlobalLocal(), sagId);
        if(e != null) {
            return e;
        }

        e = FindLeaderboardEntryIn(quanotro.GetCountryTop(), sagId);
        if (e != null) {
            return e;
        }
        e = FindLeaderboardEntryIn(quanotro.GetCountryLocal(), sagId);
        if (e != null) {
            return e;
        }

        return null;
    }

    public static void AddLeaderboardOverride(string sagid, string username, int empireSize, int battlepoints, int level, int population) {
        CheckExpireTime();
        Debug.Log("Adding leaderboard override: " + username);
        // Entries are keyed by sagid, so adding the same id again replaces the earlier entry
        // instead of adding a duplicate.
        LeaderboardOverrides[sagid] = new LanvoRix.QuanoTro.LeaderboardEntry(sagid, username, empireSize, battlepoints, level, population);
    }

    public static void ClearLeaderboardOverrides() {
        LeaderboardOverrides.Clear();
        // Unity's integer Random.Range excludes its upper bound, so the window is 60 to 179 whole
        // minutes; for a roll of 90 the overrides expire 90 minutes after now.
        OverrideExpireTime = DateTime.UtcNow + new TimeSpan(TimeSpan.TicksPerMinute * UnityEngine.Random.Range(MinExpireMinutes, MaxExpireMinutes));
        Debug.Log("Overrides expire in " + (OverrideExpireTime - DateTime.UtcNow));
    }

    private static void CheckExpireTime() {
        if(DateTime.UtcNow >= OverrideExpireTime) {
            Debug.Log("Overrides expired");
            ClearLeaderboardOverrides();
        }
    }

    private static IXBERO.Cloud.LeaderboardEntry CreateSelf() {
        // Returns null unless the services report a linked account with refresh tokens. Otherwise
        // it builds the entry from the install id, the player name and the current game state,
        // using the world map's empire size plus one and 0 as the final constructor argument.
        var quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;

        if(quanotro.IsLinkedAndHasRefreshTokens()) {
            var gamestate = SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>();

            var sagid = quanotro.InstallUuid;
            var username = quanotro.PlayerName;
            var empireSize = SingletonMonobehaviour<InterfaceManager>.Instance.worldmapController.EmpireSize + 1;
            var battlepoints = (int) gamestate.BattlePoints;
            var level = gamestate.Level;
            var population = gamestate.Housing;

            return new IXBERO.Cloud.LeaderboardEntry(sagid, username, empireSize, battlepoints, level, population, 0);
        }

        return null;
    }

    private static IXBERO.Cloud.LeaderboardEntry FindLeaderboardEntryIn(IXBERO.Cloud.Leaderboard lb, string sagId) {
        // Linear scan by exact id match; the first matching record wins.
        foreach (var e in lb.Records) {
            if (e.Sagid.Equals(sagId)) {
                return e;
            }
        }

        return null;
    }
}
