using UnityEngine;

/// <summary>
/// One option of an object's click menu, a component on the clicked object: while OptionPossible
/// the menu shows it as a button with its image, and that button's click runs OnClick.
/// </summary>
public abstract class UnemiButton : MonoBehaviour
{
	public UnusEtSemiClickManager unemiManager { get { return UnusEtSemiClickManager.Instance; } }

	/// <summary>
	/// The sprite of its menu button.
	/// </summary>
	public abstract string image { get; }

	public abstract bool OptionPossible();

	/// <summary>
	/// Runs when its menu button (clickedObject) is clicked; this base closes the menu.
	/// </summary>
	public virtual void OnClick(GameObject clickedObject)
	{
		unemiManager.CloseIfOpenOn(GetComponent<OverlayController>(), false);
	}
}
