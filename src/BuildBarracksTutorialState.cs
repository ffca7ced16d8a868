/*
 * Configures the shared building tutorial flow for the military category, the barracks item and
 * the army shop type. The step is complete once at least one military building exists. EnterState
 * hooks CheckDone to building count changes and runs it once, and LeaveState removes those hooks
 * before the base cleanup.
 */
using System.Linq;
using Engine;

public class BuildBarracksTutorialState : BuildingTutorialState
{
    protected override RWTutorialUIElement BuildingCategoryElement { get { return RWTutorialUIElement.MilitaryButton; } }
    protected override RWTutorialUIElement BuildingItemElement { get { return RWTutorialUIElement.BarracksButton; } }
    public BuildBarracksTutorialState(RWTutorialManager tutorialMgr) : base(tutorialMgr) { }

    /// <summary>
    /// Counts every RWMilitary building, not only ones built during the tutorial.
    /// </summary>
    protected override int BuildingsCount { get { return buildingManager.BuildingsByType<RWMilitary>().ToList().Count; } }
    protected override RWEnums.ShopType? _buildingShopType { get { return RWEnums.ShopType.Army; } }
    private RWGameState gs { get { return GameState.InstanceAs<RWGameState>(); } }
    
    public override void EnterState()
    {
        base.EnterState();
        RWBuildingsManager.Instance.BuildingCountChangedEvent += CheckDone;
        PopupManager.Instance.PopupClosedEvent += OnPopupClosed;
        CheckDone();
    }

    public override void LeaveState()
    {
        RWBuildingsManager.Instance.BuildingCountChangedEvent -= CheckDone;
        PopupManager.Instance.PopupClosedEvent -= OnPopupClosed;
        base.LeaveState();
    }

    public override void ShowInstructions()
    {
        if (!completed)
        {
            _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Left, Localization.Get("tutorial.new_general"));
            _tutorialManager.UIController.ShowOverlay(true);
            StartBuildArrowSequence();
        }
    }

    public override void CheckDone()
    {
        // Completion is recomputed both ways, so it clears again if the count falls back to zero.
        if (BuildingsCount >= 1)
        {
            completed = true;
        }
        else
        {
            completed = false;
        }
    }

    protected override void OnBuildingConfirmOpened()
    {
        StopHideRoutine();
        _tutorialManager.UIController.HideCharacter(true);
        _tutorialManager.UIController.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.Left, Localization.Get("tutorial.barracks_info"));
        // Replaces the current hint with the barracks text, which hides again after 8 seconds.
        HideAfterSeconds(8, null);
    }

    protected override bool PreviewWindowOpened(Popup p)
    {
        return p.HasControllerOfType(typeof(BarracksController));
    }

    void OnPopupClosed(Popup dontCare)
    {
        // Closing any popup cancels the pending timed hide.
        StopHideRoutine();
    }

    protected override void StartedDragging()
    {
        base.StartedDragging();
        _tutorialManager.UIController.HideCharacter(true);
    }
}
