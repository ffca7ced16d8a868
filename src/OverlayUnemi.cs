/*
 * Overlay that hands out buttons from a fixed pool in order. SetButtonsVisible sets how many are
 * active and resets the used count, GetNextUnusedButton returns the next slot and advances the
 * count, and CenterButtons shifts the container by that count. ClearOverlay hides all buttons and
 * disables the arrows.
 */
using UnityEngine;
using Engine;
using LanvoRix;
using Object = UnityEngine.Object;


public class OverlayUnemi : OverlayUI {
	
	public GameObject[] buttons;
	public GameObject buttonContainer;
	public int ButtonsUsed { get; private set; }
	public BuildingArrows arrows;
	
	public override void ClearOverlay() {
		base.ClearOverlay();
		SetButtonsVisible(0);
		if (arrows != null) {
			arrows.SetEnabled(false);
		}
	}
	
	// Set the number of visible buttons
	public virtual void SetButtonsVisible(int num) {
		if (buttons == null) {
			Debug.LogError("buttons == null, this has probably been destroyed.");
			ButtonsUsed = 0;
			return;
		}
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i] == null) {
				Debug.LogError("Null button in OverlayUnemi");
				continue;
			}
			buttons[i].SetActive(i < num);
		}
		ButtonsUsed = num;
	}

	// Adjust the centre of the visible buttons
	public virtual void CenterButtons() {
		Vector3 pos = buttonContainer.transform.localPosition;
		// Each used button beyond the first moves the container 55 units left: 1 button gives 0, 3
		// give -110, and 0 gives 55.
		pos.x = (ButtonsUsed - 1)*-55; // Center the buttons
		buttonContainer.transform.localPosition = pos;
	}
	
	// Get the next button which should be displayed
	public virtual GameObject GetNextUnusedButton() {
		if (ButtonsUsed >= buttons.Length) {
			Debug.LogError(string.Format("OverlayUnemi does not refer to enough Buttons. Buttons used: {0} / {1}", ButtonsUsed, buttons.Length));
			return null;
		}
		// The button is returned but not activated here.
		return buttons[ButtonsUsed++];
	}

    protected override float ZPos { get { return -5; } }
}
