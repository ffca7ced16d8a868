/*
 * A debug-build button that claims an opponent's world-map item directly. It closes any menu open
 * on the item's overlay, lowers that opponent's cached leaderboard primary score by one, and asks
 * the world map to claim the item. It only appears when show is set and the build is a debug
 * build.
 */
using UnityEngine;
using Engine;

[RequireComponent(typeof(WorldMapItem))]
public class UnemiClaimCheat : UnemiButton
{
    [SelfReference] public WorldMapItem worldMapItem;

    public bool show = false;

    public override string image
    {
        get
        {
            return "button destroy";
        }
    }

    public override bool OptionPossible()
    {
        return show && Debug.isDebugBuild;
    }

    /// <summary>Press this button to claim the item</summary>
    public override void OnClick(GameObject clickedObject)
    {
        var overlay = worldMapItem.GetComponent<WorldMapOpponentOverlayController>();
        // The menu is closed before the type check, so it closes even when the item cannot be
        // claimed.
        unemiManager.CloseIfOpenOn(overlay, false);

        // only claim enemy's, not own city or ruins
        if (overlay == null || worldMapItem.itemType != WorldMapItem.ItemType.Opponent)
            return;

        // adjust cached leaderboard's primary score
        var leaderboard = LeaderboardOverride.GetLeaderboardEntryBySagId(IXBERO.Core.SingletonMonobehaviour<RWQuanotroServices>.Instance, worldMapItem.GetComponent<OpponentContainer>().CurrentOpponent.UID);
        // The entry is looked up by the opponent's UID. Without an entry the score override is
        // skipped, but the claim still goes ahead.
        if (leaderboard!=null)
        {
            // Reduce primary score by 1
            LeaderboardOverride.AddLeaderboardOverride(leaderboard.Sagid, leaderboard.Username, leaderboard.PrimaryScore-1, leaderboard.SecondaryScore, leaderboard.TertiaryScore, leaderboard.QuaternaryScore);
        }

        worldMapItem.WorldMap.ClaimWorldMapItem(worldMapItem);
    }
}
