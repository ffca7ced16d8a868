using UnityEngine;

/// <summary>
/// A step that has a building built. The arrow walks from the HUD's shop button to the building's
/// category (the only one the shop then opens), its item and, while it is placed, the confirm
/// button; it starts over when the player turns away.
/// </summary>
public abstract class BuildingTutorialState : TutorialState
{
	protected abstract RWTutorialUIElement BuildingCategoryElement { get; }
	protected abstract RWTutorialUIElement BuildingItemElement { get; }
	protected abstract int BuildingsCount { get; }

	protected virtual RWEnums.ShopType? _buildingShopType
	{
		get { return null; }
	}

	protected RWBuildingsManager buildingManager
	{
		get { return RWBuildingsManager.Instance; }
	}

	private HUDView hud
	{
		get { return Object.FindObjectOfType<HUDView>(); }
	}

	public BuildingTutorialState(RWTutorialManager tutorialMgr) : base(tutorialMgr)
	{
	}

	public override void EnterState()
	{
		PopupManager.Instance.PopupOpenedEvent += OnPopupOpened;
		PopupManager.Instance.AllPopupsClosedEvent += StartBuildArrowSequence;
		hud.ConfirmShowingEvent += OnConfirmShowing;
		hud.PlacingMovedEvent += StartedDragging;
	}

	public override void LeaveState()
	{
		PopupManager.Instance.PopupOpenedEvent -= OnPopupOpened;
		PopupManager.Instance.AllPopupsClosedEvent -= StartBuildArrowSequence;
		hud.ConfirmShowingEvent -= OnConfirmShowing;
		hud.PlacingMovedEvent -= StartedDragging;
		StopHideRoutine();
	}

	/// <summary>
	/// Points at the confirm button while a building is placed, else at the shop button.
	/// </summary>
	protected void StartBuildArrowSequence()
	{
		if (!completed)
		{
			_tutorialManager.UIController.ShowArrowAtElement(hud.builder.Placing != null ? RWTutorialUIElement.ConfirmBuildingButton : RWTutorialUIElement.ShopButton);
		}
	}

	/// <summary>
	/// Shown when the confirm button shows for the building placed.
	/// </summary>
	protected virtual void OnBuildingConfirmOpened()
	{
	}

	/// <summary>
	/// Whether the popup is the building's preview, which the arrow leaves alone.
	/// </summary>
	protected virtual bool PreviewWindowOpened(Popup p)
	{
		return false;
	}

	/// <summary>
	/// The building placed was moved: the overlay goes so the city shows.
	/// </summary>
	protected virtual void StartedDragging()
	{
		_tutorialManager.UIController.HideOverlay();
	}

	private void OnPopupOpened(Popup p)
	{
		if (completed)
		{
			return;
		}
		ShopController shop = p.GetControllerAs<ShopController>();
		if (shop != null)
		{
			shop.OnlyShopAllowed = _buildingShopType;
			_tutorialManager.UIController.ShowArrowAtElement(BuildingCategoryElement);
		}
		else if (p.HasControllerOfType(typeof(ShopItemsController)))
		{
			_tutorialManager.UIController.ShowArrowAtElement(BuildingItemElement);
		}
		else if (PreviewWindowOpened(p))
		{
			_tutorialManager.UIController.HideArrow();
		}
	}

	private void OnConfirmShowing(bool showing)
	{
		StartBuildArrowSequence();
		if (showing && !completed)
		{
			OnBuildingConfirmOpened();
		}
	}
}
