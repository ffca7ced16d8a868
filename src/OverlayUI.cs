using UnityEngine;

/// <summary>
/// A UI element over an object: under menuContainer its titles and, while the object works, a
/// progress bar with the time left and a speed-up button with its costs.
/// </summary>
public class OverlayUI : MonoBehaviour
{
	public GameObject menuContainer;
	public UILabel title;
	public UILabel subtitle;
	public UIProgressBar progressBar;
	public UILabel timeLabel;
	public UIButton speedupButton;
	public UILabel speedupLabel;

	/// <summary>
	/// The z it is drawn at; lower is in front.
	/// </summary>
	protected virtual float ZPos { get { return -4; } }

	/// <summary>
	/// A new T on a child of parent, with menuContainer holding a child for each of its widget fields
	/// (the time label below the progress bar, the speed-up label below its button).
	/// </summary>
	public static T Build<T>(Transform parent, string name) where T : OverlayUI
	{
		T ui = PopupView.AddChild<T>(parent.gameObject, name);
		ui.menuContainer = PopupView.AddChild<Transform>(ui.gameObject, "menuContainer").gameObject;
		ui.progressBar = PopupView.AddChild<UIProgressBar>(ui.menuContainer, "progressBar");
		ui.timeLabel = PopupView.AddChild<UILabel>(ui.progressBar.gameObject, "timeLabel");
		ui.speedupButton = PopupView.AddChild<UIButton>(ui.menuContainer, "speedupButton");
		ui.speedupLabel = PopupView.AddChild<UILabel>(ui.speedupButton.gameObject, "speedupLabel");
		PopupView.AddFieldChildren(ui.menuContainer, ui);
		return ui;
	}

	public void SetTitles(string titleText, string subtitleText)
	{
		title.text = titleText;
		subtitle.text = subtitleText;
	}

	public void ShowProgress(float progress, bool speedup)
	{
		progressBar.value = progress;
		progressBar.gameObject.SetActive(true);
		speedupButton.gameObject.SetActive(speedup);
	}

	/// <summary>
	/// Empties the titles and hides the progress and speed-up.
	/// </summary>
	public virtual void ClearOverlay()
	{
		SetTitles(string.Empty, string.Empty);
		progressBar.gameObject.SetActive(false);
		speedupButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves it over a world position, at its own depth.
	/// </summary>
	public void Place(Vector3 position)
	{
		transform.position = new Vector3(position.x, position.y, ZPos);
	}
}
