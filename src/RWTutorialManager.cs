using System.Collections.Generic;
using System.Linq;
using IXBERO.Storage;
using UnityEngine;

/// <summary>
/// Runs the tutorial's steps in order: enters a step, checks it, shows its instructions, and once it
/// is completed leaves it for the next. The step reached is saved, so a restart resumes it; after
/// the last one the tutorial is finished.
/// </summary>
public class RWTutorialManager : MonoBehaviour
{
	private const string StepKey = "Tutorial.step";
	private const string FinishedKey = "TutorialFinished";

	public RWTutorialUIController UIController;
	private TutorialState[] steps;
	private int step;

	private static Dictionary<string, object> Saved
	{
		get { return Storage.Get(StorageLifecycle.Game).Root; }
	}

	public static bool TutorialFinished
	{
		get { return (bool)Saved.Get(FinishedKey, (object)false); }
		set { Saved[FinishedKey] = value; }
	}

	/// <summary>
	/// The practice battle is over: its opponent leaves (unless an army still marches on it, then it
	/// leaves as opponents do once their time on the map is up).
	/// </summary>
	public static void SetBattleDone()
	{
		Opponent practice = RWBattleManager.Instance.GetOpponentFromUID(FakeOpponent.fake_UID);
		if (practice != null && !RWBattleManager.Instance.Orders.ContainsKey(practice.UID))
		{
			RWBattleManager.Instance.ReleaseOpponent(practice);
		}
	}

	/// <summary>
	/// Makes the practice opponent known to the battle manager and puts it on a slot of the world
	/// map (an empty one if there is one; the slot's opponent, with no army marching on it, leaves).
	/// </summary>
	private static void PlacePracticeOpponent()
	{
		RWBattleManager battles = RWBattleManager.Instance;
		if (!FakeOpponent.DummyIsKnownToBattleManager)
		{
			battles.CleanUpExpiredOpponents();
			battles.AddFakeOpponent(new FakeOpponent());
		}
		if (FakeOpponent.DummyWorldMapItem == null)
		{
			OpponentContainer slot = InterfaceManager.Instance.worldmapController.worldGrid.Items
				.Where(i => i.itemType == WorldMapItem.ItemType.Opponent && !battles.Orders.ContainsKey(i.GetComponent<OpponentContainer>().OpponentUID ?? ""))
				.Select(i => i.GetComponent<OpponentContainer>()).OrderBy(c => c.HasOpponent).FirstOrDefault();
			if (slot != null && slot.HasOpponent)
			{
				battles.ReleaseOpponent(slot.CurrentOpponent);
			}
			if (slot != null)
			{
				slot.SetOpponent(FakeOpponent.fake_UID);
			}
		}
	}

	/// <summary>
	/// The step running, or null once the tutorial is finished.
	/// </summary>
	public TutorialState CurrentState
	{
		get { return step < steps.Length ? steps[step] : null; }
	}

	/// <summary>
	/// The tutorial ("Tutorial" under uiRoot) with its UI: the character (its sprite, the speech
	/// bubble and label), the arrows, the overlay (a click on it runs OverlayClicked) and the places
	/// the arrow points at: the HUD's buttons, and fixed places for the popups' elements.
	/// </summary>
	public static RWTutorialManager Build(GameObject uiRoot, HUDView hud)
	{
		RWTutorialManager manager = PopupView.AddChild<RWTutorialManager>(uiRoot, "Tutorial");
		GameObject go = manager.gameObject;
		RWTutorialUIController ui = manager.UIController = go.AddComponent<RWTutorialUIController>();
		ui.anchorBottomLeft = PopupView.AddChild<Transform>(go, "anchorBottomLeft").gameObject;
		ui.anchorBottomRight = PopupView.AddChild<Transform>(go, "anchorBottomRight").gameObject;
		ui.characterSprite = PopupView.AddChild<UISprite>(ui.anchorBottomLeft, "character");
		ui.characterGameObject = ui.characterSprite.gameObject;
		ui.characterAnchorLeft = PopupView.AddChild<Transform>(ui.characterGameObject, "anchorLeft").gameObject;
		ui.characterAnchorRight = PopupView.AddChild<Transform>(ui.characterGameObject, "anchorRight").gameObject;
		ui.speechSprite = PopupView.AddChild<UISprite>(ui.characterAnchorRight, "speech");
		ui.speechGameObject = ui.speechSprite.gameObject;
		ui.speechLabel = PopupView.AddChild<UILabel>(ui.speechGameObject, "label");
		ui.arrowSprite = PopupView.AddChild<UISprite>(go, "arrow");
		ui.arrowGameObject = ui.arrowSprite.gameObject;
		ui.worldmapArrowSprite = PopupView.AddChild<UISprite>(go, "worldMapArrow");
		ui.worldMapArrowGameObject = ui.worldmapArrowSprite.gameObject;
		ui.overlayGameObject = PopupView.AddButton(go, "overlay", ui, "OverlayClicked").gameObject;
		ui.overlayGameObject.AddComponent<UISprite>().SetDimensions(Screen.width, Screen.height);
		foreach (GameObject hidden in new[] { ui.characterGameObject, ui.arrowGameObject, ui.worldMapArrowGameObject, ui.overlayGameObject })
		{
			hidden.SetActive(false);
		}
		ui.shopButtonLocation = Location(hud.shopButton.gameObject, true);
		ui.toWorldMapButton = Location(hud.worldMapButton.gameObject, true);
		ui.toCityView = Location(hud.cityButton.gameObject, true);
		ui.confirmBuildingLocation = Location(hud.confirmBuildingButton.gameObject, true);
		GameObject places = PopupView.AddChild<Transform>(go, "places").gameObject;
		ui.militaryButtonLocation = Location(places, "militaryButton");
		ui.barracksButtonLocation = Location(places, "barracksButton");
		ui.openBarracksButton = Location(places, "openBarracksButton");
		ui.recruitAxemanButton = Location(places, "recruitAxemanButton");
		ui.attackEnemyButton = Location(places, "attackEnemyButton");
		ui.selectAxemenButton = Location(places, "selectAxemenButton");
		ui.attackStrengthLocation = Location(places, "attackStrength");
		ui.defenseStrengthLocation = Location(places, "defenseStrength");
		ui.launchAttackButton = Location(places, "launchAttackButton");
		return manager;
	}

	private static ArrowLocation Location(GameObject go, bool hudElement)
	{
		ArrowLocation location = go.AddComponent<ArrowLocation>();
		location.positionToUse = go.transform;
		location.actualElement = hudElement ? go.transform : null;
		return location;
	}

	private static ArrowLocation Location(GameObject places, string name)
	{
		return Location(PopupView.AddChild<Transform>(places, name).gameObject, false);
	}

	private void Start()
	{
		steps = new TutorialState[] { new BuildBarracksTutorialState(this), new BattleTutorialState(this), new ArmyUpspeedTutorialState(this) };
		step = TutorialFinished ? steps.Length : (int)Saved.Get(StepKey, (object)0);
		Enter();
	}

	private void Update()
	{
		TutorialState state = CurrentState;
		if (state is BattleTutorialState)
		{
			PlacePracticeOpponent();
		}
		if (state == null || !state.completed)
		{
			return;
		}
		state.LeaveState();
		UIController.HideArrow();
		UIController.HideWorldMapArrow();
		UIController.HideCharacter();
		UIController.HideOverlay();
		Saved[StepKey] = ++step;
		TutorialFinished = CurrentState == null;
		Enter();
	}

	private void Enter()
	{
		TutorialState state = CurrentState;
		if (state is BattleTutorialState)
		{
			PlacePracticeOpponent();
		}
		if (state != null)
		{
			state.EnterState();
			state.CheckDone();
			state.ShowInstructions();
		}
	}
}
