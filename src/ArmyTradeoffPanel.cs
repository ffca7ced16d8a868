/*
 * Shows three army figures (attack, defense and marching time) as a progress bar plus a text label
 * each, and forwards info-button presses to callbacks that callers can assign. Each figure keeps a
 * value and a maximum, and every property setter updates the matching label and bar right away.
 * The maximum is never below 1, so the percentage can always be divided out. Because Awake already
 * writes to the bars, the bar and label fields must be assigned before the component wakes.
 */
using System;
using UnityEngine;
using Engine;

public class ArmyTradeoffPanel : MonoBehaviour {

	public UIProgressBar attackBar;
	public UIProgressBar defenseBar;
	public UIProgressBar marchingBar;
	public UILabel attackLabel;
	public UILabel defenseLabel;
	public UILabel marchingLabel;
	public UIButton attackInfoButton;
	public UIButton defenseInfoButton;
	public UIButton marchingInfoButton;

	private long _attackValue;
	private long _defenseValue;
	private long _marchingValue;

	private long _attackMax = 1L;
	private long _defenseMax = 1L; 
	private long _marchingMax = 1L; 

	protected virtual void Awake()
	{
		// Setting through the properties, not the fields, also resets the labels and bars so the
		// panel starts showing zero.
		AttackValue = 0L;
		DefenseValue = 0L;
		MarchingTimeValue = 0L;
	}
	
	protected virtual void Start()
	{
	}


    /// <summary>
    /// Optional handlers; when one is null, the matching Info method does nothing.
    /// </summary>
    public Action InfoAttackAction { get; set; }
    public Action InfoDefenseAction { get; set; }
    public Action InfoMarchingTimeAction { get; set; }


	public long AttackMax
	{
		get { return this._attackMax; }
		set { 
			// A maximum of zero or less is stored as 1, which keeps the percentage getter from
			// dividing by zero.
			if (value < 1L)
				this._attackMax = 1L;
			else
				this._attackMax = value;
			// The value is capped by the incoming argument rather than the stored maximum, so for
			// 7 it drops from 10 to 7, and for 0 it drops to 0 while the maximum stays 1.
			this._attackValue = Math.Min(value, this._attackValue);

			UpdateAttackBar();
		}
	}
	public long AttackValue
	{
		get { return this._attackValue; }
		set { 
			// Values are capped only from above, so any value past the maximum shows as a full
			// bar, and negative values pass through.
			this._attackValue = Math.Min(value, this._attackMax); 

			UpdateAttackBar();
		}
	}
	public float AttackPercentage {
		get { return ((float) this.AttackValue) / ((float) this.AttackMax); }
		// The product is truncated toward zero: 0.5 with a maximum of 7 gives 3.5, stored as 3.
		set { this.AttackValue = (long) (value * this.AttackMax); }
	}

	public long DefenseMax
	{
		get { return this._defenseMax; }
		set { 
			if (value < 1L)
				this._defenseMax = 1L;
			else
				this._defenseMax = value;
			this._defenseValue = Math.Min(value, this._defenseValue);

			UpdateDefenseBar();
		}
	}
	public long DefenseValue
	{
		get { return this._defenseValue; }
		set { 
			this._defenseValue = Math.Min(value, this._defenseMax);

			UpdateDefenseBar();
		}
	}
	public float DefensePercentage {
		get { return ((float) this.DefenseValue) / ((float) this.DefenseMax); }
		set { this.DefenseValue = (long) (value * this.DefenseMax); }
	}

	public long MarchingTimeMax
	{
		get { return this._marchingMax; }
		set { 
			if (value < 1L)
				this._marchingMax = 1L;
			else
				this._marchingMax = value;
			this._marchingValue = Math.Min(value, this._marchingValue);

			UpdateMarchingBar();
		}
	}
	public long MarchingTimeValue
	{
		get { return this._marchingValue; }
		set { 
			this._marchingValue = Math.Min(value, this._marchingMax);

			UpdateMarchingBar();
		}
	}
	public float MarchingTimePercentage {
		get { return ((float) this.MarchingTimeValue) / ((float) this.MarchingTimeMax); }
		set { this.MarchingTimeValue = (long) (value * this.MarchingTimeMax); }
	}

	public void InfoAttack()
	{
		if (this.InfoAttackAction != null)
			this.InfoAttackAction();
	}

	public void InfoDefense()
	{
		if (this.InfoDefenseAction != null)
			this.InfoDefenseAction();
	}

	public void InfoMarchingTime()
	{
		if (this.InfoMarchingTimeAction != null)
			this.InfoMarchingTimeAction();
	}

	private void UpdateAttackBar()
	{
		this.attackLabel.text = Formatter.Instance.Display (AttackValue, "N0");
		this.attackBar.value = this.AttackPercentage;
	}

	private void UpdateDefenseBar()
	{
		this.defenseLabel.text = Formatter.Instance.Display (DefenseValue, "N0");
		this.defenseBar.value = this.DefensePercentage;
	}

	private void UpdateMarchingBar()
	{
		// Marching time is shown as formatted time, while the other two figures use whole-number
		// "N0" formatting.
		this.marchingLabel.text = Formatter.Instance.FormatTime (MarchingTimeValue); 
		this.marchingBar.value = this.MarchingTimePercentage;
	}
}
