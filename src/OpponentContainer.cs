using UnityEngine;

/// <summary>
/// The opponent on a world map slot, saved with the slot. While the slot is unclaimed and holds no
/// opponent (or only an expired one), it takes a new one from the battle manager's cached opponents.
/// </summary>
[RequireComponent(typeof(WorldMapItem))]
public class OpponentContainer : MonoBehaviour
{
	public string OpponentUID { get; private set; }

	/// <summary>
	/// The opponent, while the battle manager holds it and it has not expired.
	/// </summary>
	public Opponent CurrentOpponent
	{
		get { return RWBattleManager.Instance.GetOpponentFromUID(OpponentUID); }
	}

	public bool HasOpponent
	{
		get { return CurrentOpponent != null; }
	}

	/// <summary>
	/// Puts the opponent on this slot (placing it on the map if it was not yet); null empties it.
	/// </summary>
	public void SetOpponent(string uid)
	{
		OpponentUID = uid;
		Opponent op = CurrentOpponent;
		if (op != null && !op.PlacedOnMap)
		{
			op.PlaceOnMap();
		}
		GetComponent<Serializing>().Serialize();
	}

	/// <summary>
	/// Replaces the opponent with a new one.
	/// </summary>
	public void BuyOff()
	{
		Opponent next = RWBattleManager.Instance.ReplaceOpponent(CurrentOpponent);
		SetOpponent(next == null ? null : next.UID);
	}

	/// <summary>
	/// A slot whose opponent expired lets it go here, before any slot draws in LateUpdate, so an
	/// opponent drawn back from the cache never stands on two slots.
	/// </summary>
	private void Update()
	{
		if (OpponentUID != null && !HasOpponent)
		{
			SetOpponent(null);
		}
	}

	private void LateUpdate()
	{
		RWBattleManager battles = RWBattleManager.Instance;
		if (GetComponent<WorldMapItem>().itemType == WorldMapItem.ItemType.Opponent && !HasOpponent && battles.CachedOpponentsLeft)
		{
			SetOpponent(battles.GetNewOpponent().UID);
		}
	}

	private void OnSerialize(System.Collections.Generic.Dictionary<string, object> dict)
	{
		dict["opponent"] = OpponentUID;
	}

	private void OnDeserialize(System.Collections.Generic.Dictionary<string, object> dict)
	{
		OpponentUID = (string)dict["opponent"];
	}
}
