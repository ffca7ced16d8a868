using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static RWTutorialManager Manager { get { return Object.FindObjectOfType<RWTutorialManager>(); } }
	static RWTutorialUIController UI { get { return Manager.UIController; } }
	static GameObject Find(string path) { return GameObject.Find(path); }

	[Fact]
	public void TheUIPlacesCharactersOverlayAndArrows()
	{
		StartGame();
		RWTutorialUIController ui = UI;
		ui.DisplayCharacter(RWTutorialUICharacter.Caesar, RWTutorialUIPosition.Right, "Ave");
		Assert.Same(ui.anchorBottomRight.transform, ui.characterGameObject.transform.parent);
		Assert.Same(ui.characterAnchorLeft.transform, ui.speechGameObject.transform.parent);
		Assert.Equal(new object[] { "turorial caesar", UIWidget.Pivot.BottomRight, UISprite.Flip.Horizontally, -20, 60, "Ave" },
			new object[] { ui.characterSprite.spriteName, ui.characterSprite.pivot, ui.speechSprite.flip, ui.speechSprite.leftAnchor.absolute, ui.speechSprite.rightAnchor.absolute, ui.speechLabel.text });
		ui.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.TopLeft, "Hail");
		Assert.Same(ui.anchorBottomLeft.transform, ui.characterGameObject.transform.parent);
		Assert.Same(ui.characterAnchorRight.transform, ui.speechGameObject.transform.parent);
		Assert.Equal(new object[] { "tutorial general", UIWidget.Pivot.BottomLeft, UISprite.Flip.Nothing, -60, 20, -250f },
			new object[] { ui.characterSprite.spriteName, ui.characterSprite.pivot, ui.characterSprite.flip, ui.speechSprite.leftAnchor.absolute, ui.speechSprite.rightAnchor.absolute, ui.characterGameObject.transform.localPosition.x });

		ui.ShowOverlay(true);
		BoxCollider collider = ui.overlayGameObject.GetComponent<BoxCollider>();
		Assert.Equal(new Vector3(1280, 720, 0), collider.size);
		Assert.Same(Find("/UIRoot/HUD"), ui.overlayGameObject.transform.parent.gameObject);
		ui.ShowOverlay(false);
		Assert.False(collider.enabled);
		Find("/UIRoot/HUD/overlay").SendMessage("OnClick");
		Assert.False(ui.characterGameObject.activeSelf || ui.overlayGameObject.activeSelf);

		UISprite shop = Find("/UIRoot/HUD/shopButton").GetComponent<UISprite>();
		ui.ShowArrowAtElement(RWTutorialUIElement.ShopButton);
		Assert.Equal(150, shop.depth);
		Assert.Same(shop.transform, ui.arrowGameObject.transform.parent);
		ui.HideArrow();
		Assert.Equal(0, shop.depth);
		Assert.False(ui.arrowGameObject.activeSelf);

		GridTile hall = Find("/Empire/city_hall").GetComponent<GridTile>();
		GridTile road = RomanWars.Instance.empire.builder.StartPlacing("road");
		ui.ShowTileArrow(hall, true);
		ui.ShowTileArrow(road, false);
		Assert.NotNull(hall.transform.Find("TutorialArrow"));
		Assert.Null(road.transform.Find("TutorialArrow"));

		ui.ShowWorldMapArrowUnder(hall.transform, Vector3.zero, false);
		Assert.True(ui.worldMapArrowGameObject.activeSelf);
		UnusEtSemiClickManager.Instance.OnClick(road.GetComponent<RoadOverlayController>());
		Assert.False(ui.worldMapArrowGameObject.activeSelf);
	}
}
