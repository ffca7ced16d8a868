/*
 * Runs the tutorial step that walks the player through attacking a dummy opponent. EnterState
 * subscribes to popup, interface and battle events, and LeaveState removes the same handlers. Each
 * event either re-checks completion or shows the next hint. Hints follow the player's path: world
 * map, then the opponent's scout popup, then unit selection, then launching the attack. The
 * `completed` flag, set by CheckDone or on entry, stops further hints.
 */
using System;
using Engine;
using UnityEngine;

public class BattleTutorialState : TutorialState
{
    public BattleTutorialState(RWTutorialManager tutorialMgr) : base(tutorialMgr) { }

    private RWGameState gs { get { return GameState.InstanceAs<RWGameState>(); } }
    public override void CheckDone()
    {
        // The step counts as done once any battle has been fought, any army is marching, or a
        // battle popup is queued, so it passes whether the attack has landed or not.
        completed = GameStats.InstanceAs<RWGameStats>().BattlesFought > 0 || MarchingArmyManager.Instance.OutGoingArmies.Count > 0 || RWBattlePopupManager.Instance.WantsToShowBattle;
    }

    public override void EnterState()
    {
        // Without the dummy opponent there is nothing to attack, so the step is marked done at
        // once.
        if (!FakeOpponent.DummyIsKnownToBattleManager)
        {
            completed = true;
        }
        SelectUnitsController selectUnitsController = PopupManager.Instance.FindOpenPopup<SelectUnitsController>();
        // If the unit selection popup is already open on entry, advice is shown for it straight
        // away, with an empty army as the previous selection.
        if (selectUnitsController != null)
        {
            OnSelectionChanged(selectUnitsController, MapVector<RWArmy, RWEnums.UnitType>.Zero);
        }

        PopupManager.Instance.AllPopupsClosedEvent += ShowInstructions;
        PopupManager.Instance.PopupOpenedEvent += OnPopupOpened;
        PopupManager.Instance.PopupClosedEvent += OnPopupClosed;
        InterfaceManager.Instance.InterfacesSwitchingEvent += HideStuff;
        InterfaceManager.Instance.InterfacesSwitchedEvent += OnInterfacesSwitched;
        RWBattleManager.Instance.ArmySentMarchingEvent += OnArmySent;

        RWBattleManager.Instance.NewBattleLogEvent += OnArmyArrived;
    }

    public override void LeaveState()
    {
        PopupManager.Instance.AllPopupsClosedEvent -= ShowInstructions;
        PopupManager.Instance.PopupOpenedEvent -= OnPopupOpened;
        PopupManager.Instance.PopupClosedEvent -= OnPopupClosed;
        InterfaceManager.Instance.InterfacesSwitchingEvent -= HideStuff;
        InterfaceManager.Instance.InterfacesSwitchedEvent -= OnInterfacesSwitched;
        RWBattleManager.Instance.ArmySentMarchingEvent -= OnArmySent;

        RWBattleManager.Instance.NewBattleLogEvent -= OnArmyArrived;

        // Drops any pending overlay-click callback so a queued step of the attack explanation
        // cannot run after this state is left.
        ClearOverlayClickAction();
    }

    public override void ShowInstructions()
    {
        if (completed)
        {
            return;
        }

        // In the city view, the player is pointed to the world map button first.
        if (InterfaceManager.Instance.CurrentInterface == InterfaceManager.Interfaces.CITY_INTERFACE)
        {
            _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.ToWorldMap);
            _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Left, Localization.Get("tutorial.loot_cities"));
        }
        else
        {
            ScoutController scoutController = PopupManager.Instance.FindOpenPopup<ScoutController>();
            // The scout popup for an opponent gets the attack advice unless unit selection is open
            // above it.
            if (scoutController != null && PopupManager.Instance.FindOpenPopup<SelectUnitsController>() == null) // don't display if select units controller is on top
            {
                BeatAdvice();
            }
            else if (!PopupManager.Instance.ShowingPopups && MarchingArmyManager.Instance.OutGoingArmies.Values.Count == 0) // don't display if player is scouting or if something is already marching
            {
                _tutorialManager.UIController.HideOverlay();
                _tutorialManager.UIController.HideArrow();

                if (FakeOpponent.DummyWorldMapItem != null)
                {
                    // Selecting the dummy's map item opens its menu and centres the camera on it,
                    // which gives the arrow below a target.
                    UnusEtSemiClickManager.Instance.OnClick(FakeOpponent.DummyWorldMapItem.GetComponent<OverlayController>());
                    InterfaceManager.Instance.empireController.input.CenterViewOn(FakeOpponent.DummyWorldMapItem.gameObject);
                }

                // The arrow is placed at a fixed offset of (144, 90) under that map item's menu
                // container.
                _tutorialManager.UIController.ShowWorldMapArrowUnder(UnusEtSemiClickManager.Instance.UnemiUIElement.menuContainer.transform, new Vector3(144.0f, 90.0f, 0.0f), false);
                _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.city_attack"));
                HideOnClickInvisibleOverlay(null, 2.0);
            }
        }
    }

    public void RegisterSelectUnitsController(Popup p)
    {
        SelectUnitsController selectUnitsController = p.GetControllerAs<SelectUnitsController>();
        // Selection advice is hooked up only for the dummy opponent, matched by UID; other targets
        // get no hints.
        if (selectUnitsController.Opponent.UID == FakeOpponent.fake_UID)
        {
            selectUnitsController.SelectionChangedEvent += OnSelectionChanged;
            SelectUnitsAdvice(selectUnitsController);
        }
    }

    void OnArmyArrived(BattleLog log)
    {
        CheckDone();
    }

    private void OnInterfacesSwitched(InterfaceManager.Interfaces whoGivesAFuck)
    {
        ShowInstructions();
    }

    private void HideStuff(InterfaceManager.Interfaces IcertainlyDont = InterfaceManager.Interfaces.CITY_INTERFACE)
    {
        _tutorialManager.UIController.HideWorldMapArrow();
        _tutorialManager.UIController.HideArrow();
        _tutorialManager.UIController.HideCharacter(true);

        _tutorialManager.UIController.HideOverlay();
    }

    private void OnPopupOpened(Popup p)
    {
        // Completion is checked before any hint, so a popup that finishes the step, such as a
        // queued battle, shows no more advice.
        CheckDone();

        if (completed)
        {
            return;
        }

        if (p.HasControllerOfType(typeof(ScoutController)))
        {
            if (p.GetControllerAs<ScoutController>()._opponent.UID == FakeOpponent.fake_UID)
            {
                BeatAdvice();
            }
        }
        else if (p.HasControllerOfType(typeof(SelectUnitsController)))
        {
            RegisterSelectUnitsController(p);
        }
        else if (p.HasControllerOfType(typeof(MilitaryController)))
        {
            _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.train"));
            _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.RecruitAxemanButton);
            HideOnClickInvisibleOverlay(null, 2.0);
        }
    }

    private void OnPopupClosed(Popup p)
    {
        if (p.HasControllerOfType(typeof(SelectUnitsController)))
        {
            SelectUnitsController selectUnitsController = p.GetControllerAs<SelectUnitsController>();
            // Removing the handler is harmless for controllers that never had it added.
            selectUnitsController.SelectionChangedEvent -= OnSelectionChanged;
        }
    }

    private void OnArmySent(AttackOrder order)
    {
        CheckDone();
    }

    void BeatAdvice()
    {
        _tutorialManager.UIController.HideWorldMapArrow();
        _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.AttackEnemyButton);
        _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.pityful_defense"));
        HideOnClickInvisibleOverlay(null, 2.0);
    }

    void SelectUnitsAdvice(SelectUnitsController controller)
    {
        _tutorialManager.UIController.HideWorldMapArrow();
        _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.SelectAxemenButton);
        _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.select_axemen"));
    }

    void OnSelectionChanged(SelectUnitsController controller, RWArmy oldSelection)
    {
        // Only axemen count here. For example, attack 5 at the unit's level times 3 chosen gives
        // 15, which beats a defense of 12 and starts the explanation chain.
        RWMilitaryUnit unit = RWMilitaryState.Instance.GetUnit(RWEnums.UnitType.Axeman);
        Int64 axemanAttackPoints = unit.Props.AttackValue(unit.Level);
        Int64 chosenAxemen = controller.chosenUnits.GetValue(RWEnums.UnitType.Axeman);
        if (axemanAttackPoints * chosenAxemen > controller.Opponent.DefenseInclStatues)
        {
            _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.AttackStrengthLabel);
            _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.explain_attack_strength"));

            HideOnClickInvisibleOverlay(() => { ExplainDefensePoints(controller);}, 2.0);
            // The running timer is stopped before a new one starts, so only one timed hide is
            // active.
            StopHideRoutine();
            HideAfterSeconds(7f, () => { ExplainDefensePoints(controller);});
        }
        else
        {
            // With too few axemen, any pending chain callback is cleared and the selection hint
            // comes back.
            ClearOverlayClickAction();
            SelectUnitsAdvice(controller);
        }
    }

    void ExplainDefensePoints(SelectUnitsController controller)
    {
        // The next step is reached by an overlay click or by the 7 second timer, whichever comes
        // first. Stopping the routine here keeps the other trigger from running the step again.
        StopHideRoutine();
        _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.DefenseStrengthLabel);
        _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.explain_defense_strength"));

        HideOnClickInvisibleOverlay(() => { LetsAttack(controller);}, 2.0);
        HideAfterSeconds(7f, () => { LetsAttack(controller);});
    }

    void LetsAttack(SelectUnitsController controller)
    {
        // This is the end of the chain: the leftover timer is stopped and no further action
        // follows.
        StopHideRoutine();
        _tutorialManager.UIController.ShowArrowAtElement(RWTutorialUIElement.LaunchAttackButton);
        _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Right, Localization.Get("tutorial.launch_attack"));
        HideOnClickInvisibleOverlay(null, 2.0);        
    }
}
