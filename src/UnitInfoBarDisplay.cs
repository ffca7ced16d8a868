/*
 * Shows a unit's name, count and relative bar value, hiding itself when the count is zero or less;
 * the labels are set either way.
 */
using UnityEngine;

public class UnitInfoBarDisplay : MonoBehaviour {
	public UILabel displayName;
	public UIProgressBar displayBar;
	public UILabel displayNumber;
	
	public void Init(string name, long count, float relativeInfluence){
		gameObject.SetActive(count > 0);
		displayName.text  = name;
		displayNumber.text = count+"";
		displayBar.value = relativeInfluence;
	}
}
