using System;
using IXBERO.Core;

/// <summary>
/// Switches between the city and the world map. Builds, below itself, the view's camera ("Camera"),
/// the city's controller ("City") and the world map ("WorldMap").
/// </summary>
public class InterfaceManager : SingletonMonobehaviour<InterfaceManager>
{
	public enum Interfaces
	{
		CITYVIEW_INTERFACE,
		WORLDMAP_INTERFACE,
		CITY_INTERFACE = CITYVIEW_INTERFACE
	}

	public event Action<Interfaces> InterfacesSwitchingEvent;
	public event Action<Interfaces> InterfacesSwitchedEvent;

	public EmpireInterfaceController empireController;
	public WorldMapInterfaceController worldmapController;

	public Interfaces CurrentInterface { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		empireController = PopupView.AddChild<EmpireInterfaceController>(gameObject, "City");
		empireController.input = PopupView.AddChild<CameraInput>(gameObject, "Camera");
		worldmapController = PopupView.AddChild<WorldMapInterfaceController>(gameObject, "WorldMap");
	}

	/// <summary>
	/// What the HUD's city and world map buttons call; it closes the click menu, and opening the world
	/// map fires its opened event.
	/// </summary>
	public void SwitchTo(Interfaces target)
	{
		if (target == CurrentInterface)
		{
			return;
		}
		if (InterfacesSwitchingEvent != null)
		{
			InterfacesSwitchingEvent(target);
		}
		UnusEtSemiClickManager clickMenu = UnusEtSemiClickManager.Instance;
		clickMenu.CloseIfOpenOn(clickMenu.OpenOn, false);
		CurrentInterface = target;
		if (target == Interfaces.WORLDMAP_INTERFACE)
		{
			worldmapController.FireWorldMapOpenedEvent();
		}
		if (InterfacesSwitchedEvent != null)
		{
			InterfacesSwitchedEvent(target);
		}
	}
}
