using System;
using System.Collections.Generic;
using Engine;
using IXBERO.Core;

/// <summary>
/// The player's empire: balance, army, research levels, defences, shield, credentials, level and
/// housing. A new game starts with the data file's "newGame" balance and army, and every unit at level 1.
/// </summary>
public class RWGameState : GameState
{
	private const string BalanceKey = "Balance";
	private const string ArmyKey = "Army";
	private const string ArmyTrainingKey = "ArmyTraining";
	private const string ArmyResearchLevelKey = "ArmyResearchLevel";
	private const string ShieldEndsAtKey = "ShieldEndsAt";
	private const string EmpireIdKey = "EmpireId";
	private const string EmpireNameKey = "EmpireName";
	private const string EmpireSecretKey = "EmpireSecret";

	protected override void OnNewGameState()
	{
		var balance = SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("newGame.balance", new Dictionary<string, long>());
		SetValue(BalanceKey, new Currencies(balance));
		foreach (KeyValuePair<string, long> unit in SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("newGame.army", new Dictionary<string, long>()))
		{
			Army += new RWArmy(Enum.Parse<RWEnums.UnitType>(unit.Key, true), unit.Value);
		}
		RWArmy levels = RWArmy.Zero;
		foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
		{
			levels += new RWArmy(type, 1L);
		}
		SetValue(ArmyResearchLevelKey, levels);
	}

	public Currencies Balance
	{
		get { return GetValue(BalanceKey, Currencies.Zero); }
		private set { SetValue(BalanceKey, value); }
	}

	/// <summary>
	/// The units at home.
	/// </summary>
	public RWArmy Army
	{
		get { return GetValue(ArmyKey, RWArmy.Zero); }
		set { SetValue(ArmyKey, value); }
	}

	public RWArmy ArmyTraining
	{
		get { return GetValue(ArmyTrainingKey, RWArmy.Zero); }
	}

	/// <summary>
	/// Each unit type's research level.
	/// </summary>
	public RWArmy ArmyResearchLevel
	{
		get { return GetValue(ArmyResearchLevelKey, RWArmy.Zero); }
		set { SetValue(ArmyResearchLevelKey, value); }
	}

	/// <summary>
	/// Defence items by type, counted from the buildings built ("&lt;building&gt;.built") that the
	/// data file's "defense" section names.
	/// </summary>
	public RWDefense DefenseItemCount
	{
		get { return DefenseVector(d => GetValue(DefenseProperty(d, "building", string.Empty) + ".built", 0)); }
	}

	/// <summary>
	/// Defence points by type: the items of a type times the points of one ("defense.&lt;type&gt;.points").
	/// </summary>
	public RWDefense DefensePerItem
	{
		get
		{
			RWDefense count = DefenseItemCount;
			return DefenseVector(d => count.GetValue(d) * DefenseProperty(d, "points", 0L));
		}
	}

	public bool IsShieldActive
	{
		get { return GetValue(ShieldEndsAtKey, 0.0) > Timing.time; }
	}

	public void RemoveShield()
	{
		SetValue(ShieldEndsAtKey, 0.0);
	}

	/// <summary>
	/// Lengthens the shield by seconds, from its end while one is active, else from now.
	/// </summary>
	public void AddShield(long seconds)
	{
		SetValue(ShieldEndsAtKey, Math.Max(GetValue(ShieldEndsAtKey, 0.0), Timing.time) + seconds);
	}

	public string EmpireId { get { return GetValue<string>(EmpireIdKey, null); } }

	public string EmpireName { get { return GetValue(EmpireNameKey, string.Empty); } }

	public string EmpireSecret { get { return GetValue<string>(EmpireSecretKey, null); } }

	/// <summary>
	/// Keeps the id the battle server gave the new empire, with a new secret of its own.
	/// </summary>
	public void SetNewEmpireCredentials(string id)
	{
		SetValue(EmpireIdKey, id);
		SetValue(EmpireSecretKey, Guid.NewGuid().ToString("N"));
	}

	public void ClearEmpireCredentials()
	{
		SetValue(EmpireIdKey, null);
		SetValue(EmpireSecretKey, null);
	}

	public int Level { get { return GetValue("Level", 1); } }

	public int Housing { get { return GetValue("Housing", 0); } }

	/// <summary>
	/// Won attacks and defences times their points in the data file ("battle.pointsPerAttackVictory",
	/// "battle.pointsPerDefenseVictory").
	/// </summary>
	public long BattlePoints
	{
		get
		{
			var stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();
			var props = SingletonMonobehaviour<PropertiesManager>.Instance;
			return stats.AttacksWon * props.GetProperty("battle.pointsPerAttackVictory", 0L)
				+ stats.DefensesWon * props.GetProperty("battle.pointsPerDefenseVictory", 0L);
		}
	}

	/// <summary>
	/// The army leaves home.
	/// </summary>
	public void SetArmyMarching(RWArmy army)
	{
		Army = Army - army;
	}

	/// <summary>
	/// The survivors come home.
	/// </summary>
	public void ReturnArmyMarching(RWArmy army)
	{
		Army = Army + army;
	}

	public void GiveCurrencies(Currencies currencies)
	{
		Balance = Balance + currencies;
	}

	/// <summary>
	/// Pays cost and runs onSuccess when the balance covers all of it. Otherwise nothing is paid,
	/// onFailure runs, and with showShortagePopup a popup names what is missing. With
	/// askConfirmation (and a cost) the player is asked first; Cancel counts as failure.
	/// </summary>
	public void SpendCurrencies(Currencies cost, Action onSuccess, Action onFailure = null, bool showShortagePopup = false, bool askConfirmation = false)
	{
		var labels = SingletonMonobehaviour<SpriteLabelManager>.Instance;
		if (askConfirmation && !cost.IsZero)
		{
			GenericPopup.OKCancelPopup(Localization.Get("spend.confirm.title"),
				LocalizationFormat.Get("spend.confirm.body", labels.FormatCurrencies(cost)),
				() => SpendCurrencies(cost, onSuccess, onFailure, showShortagePopup), onFailure).Show();
			return;
		}
		Currencies shortage = (cost - Balance).ClampZero();
		if (!shortage.IsZero)
		{
			if (onFailure != null)
			{
				onFailure();
			}
			if (showShortagePopup)
			{
				GenericPopup.OKPopup(Localization.Get("spend.shortage.title"),
					LocalizationFormat.Get("spend.shortage.body", labels.FormatCurrencies(shortage))).Show();
			}
			return;
		}
		Balance = Balance - cost;
		if (onSuccess != null)
		{
			onSuccess();
		}
	}

	private static T DefenseProperty<T>(RWEnums.DefenseUnitType type, string name, T defaultValue)
	{
		return SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("defense." + type + "." + name, defaultValue);
	}

	private static RWDefense DefenseVector(Func<RWEnums.DefenseUnitType, long> value)
	{
		RWDefense result = RWDefense.Zero;
		foreach (RWEnums.DefenseUnitType type in Enum.GetValues(typeof(RWEnums.DefenseUnitType)))
		{
			result += new RWDefense(type, value(type));
		}
		return result;
	}
}
