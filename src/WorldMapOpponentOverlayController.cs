using UnityEngine;

/// <summary>
/// The overlay of a world map slot: its menu is titled with the opponent's name and level.
/// </summary>
[RequireComponent(typeof(OpponentContainer))]
public class WorldMapOpponentOverlayController : OverlayController
{
	protected override void SetText(OverlayUI UI_element)
	{
		Opponent op = GetComponent<OpponentContainer>().CurrentOpponent;
		if (op == null)
		{
			UI_element.SetTitles(Localization.Get(GetComponent<WorldMapItem>().IsClaimed ? "worldmap.own_land" : "worldmap.no_opponent"), string.Empty);
		}
		else
		{
			UI_element.SetTitles(op.Name, LocalizationFormat.Get("level", op.Level));
		}
	}
}
