using System;
using Engine;
using UnityEngine;

/// <summary>
/// The HUD over the city and the world map ("/UIRoot/HUD"), built in code: the shop, world map, city
/// and social buttons, and the confirm button, shown while the builder places a building.
/// </summary>
public class HUDView : MonoBehaviour
{
	public Builder builder;
	public UIButton shopButton;
	public UIButton worldMapButton;
	public UIButton cityButton;
	public SocialMenuButton socialButton;
	public UIButton confirmBuildingButton;

	/// <summary>
	/// Fired when the confirm button shows (true) or hides (false), and when the building being
	/// placed is moved.
	/// </summary>
	public event Action<bool> ConfirmShowingEvent;
	public event Action PlacingMovedEvent;

	private GridIndex placedAt = GridIndex.Invalid;

	public static HUDView Build(GameObject uiRoot, Builder builder)
	{
		HUDView hud = PopupView.AddChild<HUDView>(uiRoot, "HUD");
		hud.builder = builder;
		hud.shopButton = hud.AddButton("shopButton", "OpenShop");
		hud.worldMapButton = hud.AddButton("worldMapButton", "ToWorldMap");
		hud.cityButton = hud.AddButton("cityButton", "ToCity");
		hud.socialButton = PopupView.AddChild<SocialMenuButton>(hud.gameObject, "socialButton");
		hud.socialButton.gameObject.AddComponent<UISprite>();
		hud.confirmBuildingButton = hud.AddButton("confirmBuildingButton", "ConfirmBuilding");
		hud.confirmBuildingButton.gameObject.SetActive(false);
		return hud;
	}

	private UIButton AddButton(string name, string method)
	{
		UIButton button = PopupView.AddButton(gameObject, name, this, method);
		button.gameObject.AddComponent<UISprite>();
		return button;
	}

	private void Update()
	{
		GridTile placing = builder.Placing;
		if ((placing != null) != confirmBuildingButton.gameObject.activeSelf)
		{
			confirmBuildingButton.gameObject.SetActive(placing != null);
			placedAt = placing != null ? placing.index : GridIndex.Invalid;
			if (ConfirmShowingEvent != null)
			{
				ConfirmShowingEvent(placing != null);
			}
		}
		else if (placing != null && !placing.index.Equals(placedAt))
		{
			placedAt = placing.index;
			if (PlacingMovedEvent != null)
			{
				PlacingMovedEvent();
			}
		}
	}

	public void OpenShop()
	{
		PopupManager.Instance.CreatePopup<ShopView>().Show();
	}

	public void ToWorldMap()
	{
		InterfaceManager.Instance.SwitchTo(InterfaceManager.Interfaces.WORLDMAP_INTERFACE);
	}

	public void ToCity()
	{
		InterfaceManager.Instance.SwitchTo(InterfaceManager.Interfaces.CITYVIEW_INTERFACE);
	}

	public void ConfirmBuilding()
	{
		builder.ConfirmPlacing();
	}
}
