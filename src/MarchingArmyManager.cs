using System.Collections.Generic;
using System.Linq;
using Engine;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;

/// <summary>
/// The armies on the world map ("Army1", "Army2"... on its grid): one marches out for each order the
/// battle manager sends and, when the battle log comes, turns home with the survivors. The armies'
/// names and targets are kept in Game storage, so they are rebuilt and restored when the manager wakes,
/// ready for a battle that the battle manager's Start fights.
/// </summary>
public class MarchingArmyManager : SingletonMonobehaviour<MarchingArmyManager>
{
	private const string StorageKey = "MarchingArmies";

	/// <summary>
	/// The armies marching to attack, by opponent id.
	/// </summary>
	public Dictionary<string, MarchingArmy> OutGoingArmies { get; private set; }

	private readonly List<MarchingArmy> returning = new List<MarchingArmy>();

	/// <summary>
	/// Army name to the opponent it attacks ("" once returning).
	/// </summary>
	private Dictionary<string, object> Saved
	{
		get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
	}

	protected override void Awake()
	{
		base.Awake();
		OutGoingArmies = new Dictionary<string, MarchingArmy>();
		RWBattleManager battles = RWBattleManager.Instance;
		battles.ArmySentMarchingEvent += OnArmySent;
		battles.NewBattleLogEvent += OnBattleLog;
		foreach (KeyValuePair<string, object> army in Saved.ToList())
		{
			string uid = (string)army.Value;
			MarchingArmy restored = Create(army.Key);
			restored.serializing.Reload();
			if (battles.Orders.ContainsKey(uid))
			{
				OutGoingArmies[uid] = restored;
			}
			else
			{
				returning.Add(restored);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RWBattleManager battles = RWBattleManager.InstanceIfAvailable;
		if (battles != null)
		{
			battles.ArmySentMarchingEvent -= OnArmySent;
			battles.NewBattleLogEvent -= OnBattleLog;
		}
	}

	private MarchingArmy Create(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		MarchingArmy army = go.AddComponent<MarchingArmy>();
		SelfReference.Resolve(go);
		go.transform.parent = InterfaceManager.Instance.worldmapController.worldGrid.transform;
		go.SetActive(true);
		return army;
	}

	/// <summary>
	/// The army marches on the slot holding the opponent (the city's cell when none does).
	/// </summary>
	private void OnArmySent(AttackOrder order)
	{
		WorldMapInterfaceController world = InterfaceManager.Instance.worldmapController;
		WorldMapItem target = world.worldGrid.Items.FirstOrDefault(i => i.GetComponent<OpponentContainer>() != null
			&& i.GetComponent<OpponentContainer>().OpponentUID == order.Opponent.UID) ?? world.ownCity;
		int number = 1;
		while (Saved.ContainsKey("Army" + number))
		{
			number++;
		}
		MarchingArmy army = Create("Army" + number);
		army.Init(order, target.gridIndex);
		army.serializing.Serialize();
		OutGoingArmies[order.Opponent.UID] = army;
		Saved[army.name] = order.Opponent.UID;
	}

	/// <summary>
	/// After an attack the survivors turn home; without an army on the map they are home at once.
	/// </summary>
	private void OnBattleLog(BattleLog log)
	{
		if (!log.IsAttackAction)
		{
			return;
		}
		MarchingArmy army;
		if (OutGoingArmies.TryGetValue(log.Defender.UID, out army))
		{
			army.ReturnToEmpire(log.SurvivingArmy);
		}
		else
		{
			SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().ReturnArmyMarching(log.SurvivingArmy);
		}
	}

	public void SetArmyReturning(string uid, MarchingArmy army)
	{
		OutGoingArmies.Remove(uid);
		returning.Add(army);
		Saved[army.name] = string.Empty;
	}

	public void RemoveMarchingArmy(MarchingArmy army)
	{
		string uid = OutGoingArmies.FirstOrDefault(pair => pair.Value == army).Key;
		if (uid != null)
		{
			OutGoingArmies.Remove(uid);
		}
		returning.Remove(army);
		Saved.Remove(army.name);
	}
}
