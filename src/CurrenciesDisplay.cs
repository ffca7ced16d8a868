/*
 * Fills a table of cost rows from a Currencies value. For each of five named currencies it writes
 * the amount into a label and shows that row only when the amount is positive. It then resets each
 * row's position and has the table lay out the visible rows again.
 */
using UnityEngine;

[RequireComponent(typeof(UITable))]
public class CurrenciesDisplay : MonoBehaviour 
{
	[Engine.SelfReference]
	public UITable _table;

	public GameObject stoneCostDisplay;
	public UILabel stoneCostValue;
	public GameObject woodCostDisplay;
	public UILabel woodCostValue;
	public GameObject ironCostDisplay;
	public UILabel ironCostValue;
	public GameObject coinsCostDisplay;
	public UILabel coinsCostValue;
	public GameObject goldCostDisplay;
	public UILabel goldCostValue;

	/// <summary>
	/// Rows with zero or negative amounts are hidden, so a cost of 50 Stone and 0 Wood shows only
	/// the Stone row. The label text is still written for hidden rows.
	/// </summary>
	public void Init(Engine.Currencies currencyValue)
	{
		var stoneValue = currencyValue.GetValue("Stone");
		stoneCostValue.text = stoneValue.ToString();
		stoneCostDisplay.SetActive(stoneValue > 0);

		var woodValue = currencyValue.GetValue("Wood");
		woodCostValue.text = woodValue.ToString();
		woodCostDisplay.SetActive(woodValue > 0);

		var ironValue = currencyValue.GetValue("Iron");
		ironCostValue.text = ironValue.ToString();
		ironCostDisplay.SetActive(ironValue > 0);

		var coinsValue = currencyValue.GetValue("Coins");
		coinsCostValue.text = coinsValue.ToString();
		coinsCostDisplay.SetActive(coinsValue > 0);

		var goldValue = currencyValue.GetValue("Gold");
		goldCostValue.text = goldValue.ToString();
		goldCostDisplay.SetActive(goldValue > 0);

		stoneCostDisplay.transform.localPosition = Vector3.zero; // avoid the movement
		woodCostDisplay  .transform.localPosition = Vector3.zero;
		ironCostDisplay  .transform.localPosition = Vector3.zero;
		coinsCostDisplay .transform.localPosition = Vector3.zero;
		goldCostDisplay  .transform.localPosition = Vector3.zero;

		_table.Reposition();
	}

}
