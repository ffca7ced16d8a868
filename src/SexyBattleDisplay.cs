using Engine;
using UnityEngine;

/// <summary>
/// One side of the bar battle: name, side, units, points and a bar that fills to its share over its
/// duration once started.
/// </summary>
public class SexyBattleDisplay : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel sideLabel;
	public UILabel unitsLabel;
	public UILabel pointsLabel;
	public UIProgressBar bar;
	public float duration;
	public float share;
	private float startedAt = -1;

	public void Init(string name, RWArmy army, RWArmy armyPoints, RWDefense defenses, RWDefense defensePoints, bool attacking, float duration, float share)
	{
		nameLabel.text = name;
		sideLabel.text = Localization.Get(attacking ? "battle.attacker" : "battle.defender");
		long points = armyPoints.TotalAttackPoints;
		if (defensePoints != null)
		{
			defensePoints.ForAll((type, n) => points += n);
		}
		unitsLabel.text = army.ToString();
		pointsLabel.text = Formatter.Instance.Display(points, "N0");
		this.duration = duration;
		this.share = share;
		bar.value = 0;
		startedAt = -1;
	}

	public void StartTween()
	{
		startedAt = Time.time;
	}

	private void Update()
	{
		if (startedAt >= 0)
		{
			bar.value = share * (duration > 0 ? Mathf.Clamp01((Time.time - startedAt) / duration) : 1);
		}
	}
}
