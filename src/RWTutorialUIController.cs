/*
 * Shows and hides the tutorial's on-screen guides: a character with a speech bubble, an arrow on
 * HUD elements, an arrow on the world map, arrows on grid tiles and a dimming overlay. Tutorial
 * states call these methods directly, and each Show method reparents one shared scene object, or a
 * clone for tile arrows, and mirrors it through sprite pivot and flip. ShowArrowAtElement raises
 * the depth of the target element's widgets and HideArrow lowers them again, with _raisedWidgets
 * recording what must be restored. Clicks on the overlay run a replaceable action, which by
 * default hides the character and the overlay.
 */
using Engine;
using UnityEngine;

public class RWTutorialUIController : MonoBehaviour
{
	public GameObject anchorBottomLeft;
	public GameObject anchorBottomRight;
	public GameObject characterGameObject;
	public UISprite characterSprite;
	public GameObject speechGameObject;
	public UISprite speechSprite;
	public UILabel speechLabel;
	public GameObject characterAnchorLeft;
	public GameObject characterAnchorRight;
	public GameObject arrowGameObject;
	public UISprite arrowSprite;
	public GameObject worldMapArrowGameObject;
	public UISprite worldmapArrowSprite;
	public GameObject overlayGameObject;
	/// <summary>
	/// Serialized per-element targets for the HUD arrow; HudElement maps each RWTutorialUIElement
	/// value to one of these.
	/// </summary>
	public ArrowLocation shopButtonLocation;
	public ArrowLocation housingButtonLocation;
	public ArrowLocation houseButtonLocation;
	public ArrowLocation militaryButtonLocation;
	public ArrowLocation barracksButtonLocation;
	public ArrowLocation commercialButtonLocation;
	public ArrowLocation coinBuildingButtonLocation;
	public ArrowLocation confirmBuildingLocation;
	public ArrowLocation recruitAxemanButton;
	public ArrowLocation trainingUpspeed;
	public ArrowLocation openBarracksButton;
	public ArrowLocation toWorldMapButton;
	public ArrowLocation toCityView;
	public ArrowLocation attackEnemyButton;
	public ArrowLocation sendScoutButton;
	public ArrowLocation selectAxemenButton;
	public ArrowLocation attackStrengthLocation;
	public ArrowLocation defenseStrengthLocation;
	public ArrowLocation launchAttackButton;
	public ArrowLocation cityHallInfoButton;
	public ArrowLocation cityHallUpgradeButton;
	public ArrowLocation upgradeBuildingButton;

	/// <summary>
	/// Run by OverlayClicked; Awake sets the default, and SetOverlayClickAction can replace it,
	/// including with null.
	/// </summary>
	private System.Action _overlayClickAction;

	/// <summary>
	/// Widgets whose depth was raised by 150, kept so UnraiseWidgets can undo exactly those
	/// changes.
	/// </summary>
	private System.Collections.Generic.List<UIWidget> _raisedWidgets = new System.Collections.Generic.List<UIWidget>();

	public bool CharacterShowing { get; private set;}

	protected void Awake() {
		_overlayClickAction = () => {
			HideCharacter();
			HideOverlay();
		};
		CharacterShowing = false;
	}
	
	protected void Start() {
	}

	/// <summary>
	/// Any character value other than Caesar uses the general's sprite.
	/// </summary>
	public void DisplayCharacter(RWTutorialUICharacter character, RWTutorialUIPosition position, string text) {
		string _spriteName = "tutorial general";
		if (character == RWTutorialUICharacter.Caesar) _spriteName = "turorial caesar";
		characterSprite.spriteName = _spriteName;

		// TopLeft and Left put the character at the bottom-left anchor, facing unmirrored, with
		// the bubble on its right side; every other position mirrors the character and bubble at
		// the bottom-right with the bubble on the left and swapped anchor offsets.
		if (IsLeft(position)) {
			characterSprite.pivot = UIWidget.Pivot.BottomLeft;
			characterSprite.flip = UISprite.Flip.Nothing;
			speechSprite.flip = UISprite.Flip.Nothing;
			speechSprite.leftAnchor.absolute = -60;
			speechSprite.rightAnchor.absolute = 20;
			characterGameObject.transform.parent = anchorBottomLeft.transform;
			speechGameObject.transform.parent = characterAnchorRight.transform;
		} else {
			characterSprite.pivot = UIWidget.Pivot.BottomRight;
			characterSprite.flip = UISprite.Flip.Horizontally;
			speechSprite.flip = UISprite.Flip.Horizontally;
			speechSprite.leftAnchor.absolute = -20;
			speechSprite.rightAnchor.absolute = 60;
			characterGameObject.transform.parent = anchorBottomRight.transform;
			speechGameObject.transform.parent = characterAnchorLeft.transform;
		}

		// hack to adjust for large textures
		characterGameObject.transform.localPosition = (position == RWTutorialUIPosition.TopLeft ? 
		                                               new Vector3(-250, 0, 0) :
		                                               Vector3.zero);
		// The bubble sits exactly on the character-side anchor chosen above.
		speechGameObject.transform.localPosition = Vector3.zero;

		speechLabel.text = text;

		characterGameObject.SetActive(true);

		CharacterShowing = true;
	}

	/// <summary>
	/// Deactivates the character object and clears CharacterShowing.
	/// </summary>
	public void HideCharacter(bool animated = true) {
		TurnOffCharacterObject();
		CharacterShowing = false;
	}

	/// <summary>
	/// Moves the overlay under the HUD view when one exists, so it draws with the HUD; otherwise it
	/// keeps its current parent.
	/// </summary>
	public void  ShowOverlay(bool setupCollider, float alpha=0.5f) {
		HUDView hudView = FindObjectOfType<HUDView>();
		if (hudView != null) {
			overlayGameObject.transform.parent = hudView.transform;
		}

		UISprite sprite = overlayGameObject.GetComponent<UISprite>();
		if (sprite != null) {
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}

		overlayGameObject.SetActive(true);
		
		Collider col = overlayGameObject.GetComponent<Collider>();
		
		// A collider added here is sized once from the sprite's width and height with zero depth;
		// later calls only enable or disable it and do not resize it.
		if (setupCollider) {
			if (col == null) {
				BoxCollider bcol = overlayGameObject.AddComponent<BoxCollider>();
				if (sprite != null) {
					bcol.size = new Vector3(sprite.width, sprite.height, 0);
				}
			} else {
				col.enabled = true;
			}
		} else if (col != null) {
			col.enabled = false;
		}
	}

	public void SetOverlayClickAction(System.Action action) {
		_overlayClickAction = action;
	}

	public void HideOverlay() {
		overlayGameObject.SetActive(false);
	}

	/// <summary>
	/// Road tiles get no arrow. Each call clones the world map arrow as a child of the tile, named
	/// so HideTileArrow can find it.
	/// </summary>
	public void ShowTileArrow(GridTile tile, bool flipped) {
		Road road = tile.GetComponent<Road>();

		if (road != null) {
			return;
		}

		GameObject obj = Instantiate(worldMapArrowGameObject);
		UISprite sprite = obj.GetComponent<UISprite>();

		// Assigning the parent keeps the world transform and changes localScale, so the original
		// local scale is restored afterwards.
		Vector3 scale = obj.transform.localScale;
		obj.transform.parent = tile.transform;
		obj.transform.localScale = scale;

		Vector3 offset = new Vector3();
		// Offsets scale with the tile's larger side, e.g. originalSize 2 by 3, elementSize (1,
		// 0.5) and a 100 by 100 sprite give x = 3·1·0.25 + 50 = 50.75 and y = 3·0.5·0.75 + 75 =
		// 76.125; flipping negates x.
		offset.x = (float) System.Math.Max(tile.originalSize.u, tile.originalSize.v) * tile.grid.elementSize.x * 0.25f + 0.5f * sprite.localSize.x;
		offset.y = (float) System.Math.Max(tile.originalSize.u, tile.originalSize.v) * tile.grid.elementSize.y * 0.75f + 0.75f * sprite.localSize.y;

		if(flipped) {
			offset.x = -offset.x;
		}

		obj.transform.localPosition = offset;
		sprite.pivot = flipped ? UIWidget.Pivot.BottomLeft : UIWidget.Pivot.BottomRight;
		sprite.flip = flipped ? UISprite.Flip.Horizontally : UISprite.Flip.Nothing;
		obj.name = "TutorialArrow";
		obj.SetActive(true);
	}

	public void HideTileArrow(GridTile tile) {
		// Finds only a direct child with that name and removes the first one found.
		Transform lookingFor = tile.transform.Find("TutorialArrow");
		if (lookingFor != null) {
			Destroy(lookingFor.gameObject);
		}
	}

	/// <summary>
	/// Hides any previous placement first, which also removes the earlier event subscription, so at
	/// most one subscription exists; the arrow then hides itself the next time the click manager's
	/// menu opens.
	/// </summary>
	public void ShowWorldMapArrowUnder(Transform parent, Vector3 newLocalPosition, bool flipped) {
		HideWorldMapArrow();
		IXBERO.Core.SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.UnemiOpenedEvent += HideWorldMapArrow;

		// The given position is shifted 50 units sideways, e.g. (-115, 130) flipped becomes (-165,
		// 130).
		Vector3 offset = flipped ? new Vector3(-50, 0) : new Vector3(50, 0);

		worldMapArrowGameObject.transform.parent = parent;
		worldMapArrowGameObject.transform.localPosition = newLocalPosition + offset;

		worldmapArrowSprite.pivot = flipped ? UIWidget.Pivot.BottomLeft : UIWidget.Pivot.BottomRight;
		worldmapArrowSprite.flip = flipped ? UISprite.Flip.Horizontally : UISprite.Flip.Nothing;

		worldMapArrowGameObject.SetActive(true);
	}

	/// <summary>
	/// The target element's widgets are raised so they stay clickable and visible, and any earlier
	/// raise is undone first.
	/// </summary>
	public void ShowArrowAtElement(RWTutorialUIElement element) {
		ArrowLocation loc = HudElement(element);
		if (loc.actualElement != null)
			RaiseChildrenOf(loc.actualElement);
		
		arrowGameObject.transform.parent = loc.positionToUse;
		arrowGameObject.GetComponent<UISprite>().pivot = loc.flippedArrow?UIWidget.Pivot.BottomLeft:UIWidget.Pivot.BottomRight;
		// Places the arrow 64 units up and 64 to the right of the target, or to the left when
		// flipped.
		arrowGameObject.transform.localPosition = loc.flippedArrow ? new Vector3(-64, 64) : new Vector3(64, 64);
		arrowSprite.flip = loc.flippedArrow ? UISprite.Flip.Horizontally : UISprite.Flip.Nothing;
		arrowGameObject.SetActive(true);
	}

	/// <summary>
	/// Without the click manager it logs and returns without unsubscribing or deactivating the
	/// arrow.
	/// </summary>
	public void HideWorldMapArrow() {
		UnusEtSemiClickManager mgr = IXBERO.Core.SingletonMonobehaviour<UnusEtSemiClickManager>.InstanceIfAvailable;
		if (mgr == null) {
			Debug.LogError("UnusEtSemiClickManager.Instance not available");
			return;
		}
		mgr.UnemiOpenedEvent -= HideWorldMapArrow;

		if (worldMapArrowGameObject == null) {
			Debug.LogError("worldMapArrowGameObject == null");
			return;
		}
		worldMapArrowGameObject.SetActive(false);
	}

	/// <summary>
	/// Puts the arrow back under this controller at its origin, so it does not move or stay with
	/// the element it pointed at.
	/// </summary>
	public void HideArrow() {
		UnraiseWidgets();
		arrowGameObject.transform.parent = gameObject.transform;
		arrowGameObject.transform.localPosition = Vector3.zero;
		arrowGameObject.SetActive(false);
	}

	public void OverlayClicked() {
		if (_overlayClickAction != null) {
			_overlayClickAction();
		}
	}

	public void ResetArrowSize() {
		arrowSprite.SetDimensions(100, 100);
	}

	/// <summary>
	/// Only TopLeft and Left count as left-hand positions.
	/// </summary>
	static bool IsLeft(RWTutorialUIPosition p) {
		return p == RWTutorialUIPosition.TopLeft || p == RWTutorialUIPosition.Left;
	}	

	/// <summary>
	/// Subtracts the same 150 that RaiseChildrenOf added, then forgets the widgets so a second call
	/// changes nothing.
	/// </summary>
	void UnraiseWidgets() {
		foreach (UIWidget w in _raisedWidgets) {
			w.depth -= 150;
		}
		_raisedWidgets.Clear();
	}

	/// <summary>
	/// GetComponentsInChildren also returns a widget on the parent itself; unraising first keeps
	/// depths from stacking over repeated calls.
	/// </summary>
	void RaiseChildrenOf(Transform parent) {
		UnraiseWidgets();
		foreach(UIWidget widget in parent.GetComponentsInChildren<UIWidget>()) {
			widget.depth += 150;
			_raisedWidgets.Add(widget);
		}
	}

	void TurnOffCharacterObject() {
		characterGameObject.SetActive(false);
	}

	/// <summary>
	/// Unknown values log an error and return null.
	/// </summary>
	ArrowLocation HudElement(RWTutorialUIElement elementID) {
		switch(elementID) {
		case RWTutorialUIElement.ShopButton:
			return shopButtonLocation;
		case RWTutorialUIElement.HousingButton:
			return housingButtonLocation;
		case RWTutorialUIElement.HouseButton:
			return houseButtonLocation;
		case RWTutorialUIElement.MilitaryButton:
			return militaryButtonLocation;
		case RWTutorialUIElement.BarracksButton:
			return barracksButtonLocation;
		case RWTutorialUIElement.CommercialButton:
			return commercialButtonLocation;
		case RWTutorialUIElement.CoinBuildingButton:
			return coinBuildingButtonLocation;
		case RWTutorialUIElement.ConfirmBuildingButton:
			return confirmBuildingLocation;
		case RWTutorialUIElement.RecruitAxemanButton:
			return recruitAxemanButton;
		case RWTutorialUIElement.TrainingUpspeed:
			return trainingUpspeed;
		case RWTutorialUIElement.OpenBarracks:
			return openBarracksButton;
		case RWTutorialUIElement.ToWorldMap:
			return toWorldMapButton;
		case RWTutorialUIElement.ToCityView:
			return toCityView;
		case RWTutorialUIElement.AttackEnemyButton:
			return attackEnemyButton;
		case RWTutorialUIElement.SendScoutButton:
			return sendScoutButton;
		case RWTutorialUIElement.SelectAxemenButton:
			return selectAxemenButton;
		case RWTutorialUIElement.AttackStrengthLabel:
			return attackStrengthLocation;
		case RWTutorialUIElement.DefenseStrengthLabel:
			return defenseStrengthLocation;
		case RWTutorialUIElement.LaunchAttackButton:
			return launchAttackButton;
		case RWTutorialUIElement.CityHallInfoButton:
			return cityHallInfoButton;
		case RWTutorialUIElement.CityHallUpgradeButton:
			return cityHallUpgradeButton;
		case RWTutorialUIElement.UpgradeBuildingButton:
			return upgradeBuildingButton;
		default:
			Debug.LogError("RWTutorialUIController has no gameobject for "+elementID.ToString());
			return null;
		}
	}
}
