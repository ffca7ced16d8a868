using System;
using UnityEngine;

/// <summary>
/// The bar battle on the world map ("Battles"): plays the first unseen battle log with its linker,
/// then marks it seen, tells BarbattleSeenEvent and has the battle popup manager show the results.
/// </summary>
public class SexyBattlesOverlay : MonoBehaviour
{
	public static event Action<BattleLog> BarbattleSeenEvent;

	public BattleDisplayLinker linker;
	private BattleLog playing;
	private float endsAt;

	private void Awake()
	{
		linker = PopupView.AddChild<BattleDisplayLinker>(gameObject, "Linker");
		linker.us = PopupView.AddChild<SexyBattleDisplay>(linker.gameObject, "us");
		linker.them = PopupView.AddChild<SexyBattleDisplay>(linker.gameObject, "them");
		PopupView.AddFieldChildren(linker.us.gameObject, linker.us);
		PopupView.AddFieldChildren(linker.them.gameObject, linker.them);
	}

	private void Update()
	{
		if (playing == null)
		{
			playing = RWBattlePopupManager.Instance.GetLogToShowOnMap();
			if (playing != null)
			{
				linker.SetDisplays(playing);
				linker.StartAnimation();
				endsAt = Time.time + linker.tweenDuration;
			}
		}
		else if (Time.time >= endsAt)
		{
			BattleLog seen = playing;
			playing = null;
			seen.SeenBarBattle = true;
			if (BarbattleSeenEvent != null)
			{
				BarbattleSeenEvent(seen);
			}
			RWBattlePopupManager.Instance.SendMessage("ShowPopup", seen);
		}
	}
}
