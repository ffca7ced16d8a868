/*
 * Drives the tutorial step that gets the player to train more troops after the first attack on the
 * tutorial opponent. Entering the state subscribes four handlers for battle logs, popups and
 * interface switches, and leaving the state removes the same four and clears the tutorial arrows
 * and character. ShowInstructions, popup closing and interface switching all funnel into
 * RetrainInstructions, which points at the barracks in the city view or at the own city on the
 * world map. The step counts as completed once units ever trained plus units in training exceed 8.
 */
using Engine;
using IXBERO.Core;

public class ArmyUpspeedTutorialState : TutorialState
{
	/// <summary>
	/// Most recent battle log received while this state is active; it stays null until one arrives,
	/// and RetrainInstructions uses it to choose between the defence and the failed-attack message.
	/// </summary>
	private BattleLog _lastLogArrived;

	public ArmyUpspeedTutorialState(RWTutorialManager tutorialMgr) : base(tutorialMgr)
	{
	}

	RWGameState gs { get { return SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>(); } }
	long trained { get { return SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>().AllUnitsEverTrainedCount; } }
	long training { get { return gs.ArmyTraining.UnitCount; } }
	/// <summary>
	/// Counts finished and queued units together, e.g. 5 trained plus 4 in training gives 9 and
	/// completes the step, while 4 plus 4 does not.
	/// </summary>
	public override void CheckDone ()
	{
		completed = trained + training > 8;
	}

	public override void EnterState ()
	{
		SingletonMonobehaviour<RWBattleManager>.Instance.NewBattleLogEvent += OnArmyArrived;
		SingletonMonobehaviour<PopupManager>.Instance.AllPopupsClosedEvent += RetrainInstructions;
		SingletonMonobehaviour<PopupManager>.Instance.PopupOpenedEvent += OnPopupOpened;
		SingletonMonobehaviour<InterfaceManager>.Instance.InterfacesSwitchedEvent += OnInterfaceSwitched;
	}

	/// <summary>
	/// Unsubscribes exactly the handlers added in EnterState, so a later state gets no calls from
	/// this one.
	/// </summary>
	public override void LeaveState ()
	{
		_tutorialManager.UIController.HideArrow();
		_tutorialManager.UIController.HideWorldMapArrow();
		_tutorialManager.UIController.HideCharacter();

		SingletonMonobehaviour<RWBattleManager>.Instance.NewBattleLogEvent -= OnArmyArrived;
		SingletonMonobehaviour<PopupManager>.Instance.AllPopupsClosedEvent -= RetrainInstructions;
		SingletonMonobehaviour<PopupManager>.Instance.PopupOpenedEvent -= OnPopupOpened;
		SingletonMonobehaviour<InterfaceManager>.Instance.InterfacesSwitchedEvent -= OnInterfaceSwitched;

		RWTutorialManager.SetBattleDone();
	}

	/// <summary>
	/// Chooses between three cases: an order against the fake opponent is still active on the world
	/// map, a battle has already started or been fought, or neither, in which case nothing is
	/// shown.
	/// </summary>
	public override void ShowInstructions ()
	{
		if (SingletonMonobehaviour<InterfaceManager>.Instance.CurrentInterface == InterfaceManager.Interfaces.WORLDMAP_INTERFACE && 
		    SingletonMonobehaviour<RWBattleManager>.Instance.Orders.ContainsKey(FakeOpponent.fake_UID))
		{
			_tutorialManager.UIController.HideArrow();
			_tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.army_underway"));

			System.Collections.Generic.Dictionary<string, MarchingArmy> outgoingArmies = 
				SingletonMonobehaviour<MarchingArmyManager>.Instance.OutGoingArmies;
			if (outgoingArmies.ContainsKey(FakeOpponent.fake_UID)) {
				// Opens the marching army's menu through the click manager so the arrow can be
				// placed under that menu's container.
				SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.OnClick(outgoingArmies[FakeOpponent.fake_UID].GetComponent<OverlayController>());
				_tutorialManager.UIController.ShowWorldMapArrowUnder(SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.UnemiUIElement.menuContainer.transform, new UnityEngine.Vector3(-115, 130, 0), true);
			} else {
				UnityEngine.Debug.LogError("No marching army to fake opponent, but battlemanager says there should be");
			}
		} else if (SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>().BattlesFought > 0 ||
		           SingletonMonobehaviour<MarchingArmyManager>.Instance.OutGoingArmies.Count > 0 || 
		           SingletonMonobehaviour<RWBattlePopupManager>.Instance.WantsToShowBattle) 
		{
			// train some units
			if (trained + training <= 8) 
			{
				RetrainInstructions();
			} 
			else 
			{
				completed = true;
			}
		}
	}

	/// <summary>
	/// Clears the world map hints left by the previous interface before RetrainInstructions draws
	/// those for the new one.
	/// </summary>
	void OnInterfaceSwitched(InterfaceManager.Interfaces current) 
	{
		_tutorialManager.UIController.HideWorldMapArrow();
		_tutorialManager.UIController.HideCharacter();
		RetrainInstructions();
	}

	/// <summary>
	/// Hides the hints while a popup covers the screen; RetrainInstructions shows them again once
	/// all popups close.
	/// </summary>
	void OnPopupOpened(Popup p) {
		_tutorialManager.UIController.HideArrow();
		_tutorialManager.UIController.HideCharacter();
		CheckDone();
	}

	void OnArmyArrived(BattleLog _log) 
	{
		_lastLogArrived = _log;
		_tutorialManager.UIController.HideWorldMapArrow();
		_tutorialManager.UIController.HideCharacter();
	}

	/// <summary>
	/// Returns early until at least one battle has been fought, so none of the triggering events
	/// shows these hints before the first attack.
	/// </summary>
	void RetrainInstructions()
	{
		if (SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>().BattlesFought == 0)
			return;
		
		CheckDone();
		
		RWTutorialUIPosition pos = RWTutorialUIPosition.Right;
		if (SingletonMonobehaviour<InterfaceManager>.Instance.CurrentInterface == InterfaceManager.Interfaces.CITYVIEW_INTERFACE) {
			_tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.OpenBarracks);
			pos = RWTutorialUIPosition.Left;
		} else {
			_tutorialManager.UIController.HideArrow();
			WorldMapItem ownCity = SingletonMonobehaviour<InterfaceManager>.Instance.worldmapController.ownCity;
			OverlayController controller = ownCity.GetComponent<OverlayController>();
			// Opens the own city's menu so the arrow can be placed under it; on the world map the
			// character stands on the right.
			SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.OnClick(controller);
			
			_tutorialManager.UIController.ShowWorldMapArrowUnder(SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.UnemiUIElement.menuContainer.transform, new UnityEngine.Vector3(-168, 144, 0), true);
		}

		// A null log means no battle log has arrived in this state, which gets the same message as
		// a won battle.
		if (_lastLogArrived == null || _lastLogArrived.ViewingPlayerWon) {
			_tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, pos, Localization.Get("tutorial.train_defense"));
		} else {
			_tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, pos, Localization.Get("tutorial.army_failed"));
		}
	}
}
