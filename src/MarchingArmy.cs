/*
 * Moves one army across the world map, either toward an attacked opponent (an AttackOrder is set)
 * or back home (no order). Init, deserialization, ReturnToEmpire and ShowAfterBarbattle set a
 * start time, and ResetMarchingRoutine then schedules MarchingRoutine, which calls MarchingDone at
 * the end time. MarchingDone hands a returning army back to the game state and destroys it. Every
 * frame, Update places the sprite between the endpoints that InitWalkLine picks, using the
 * overlay's Progress. ReturnToEmpire keeps the army hidden until BarbattleSeenEvent delivers the
 * battle log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Scheduling;

[RequireComponent(typeof(Serializing), typeof(Clickable), typeof(ArmyOverlayController))]
public class MarchingArmy : MonoBehaviour
{   
	[SelfReference] 
    public Serializing serializing;
    [SelfReference]
    public Clickable clickable;
    [SelfReference]
    public ArmyOverlayController overlay;

    #region Serialization Keys
    private const string marchingStartTimeKey = "marchingStartTime";
    private const string armyKey = "army";
    private const string opponentKey = "opponent";
    private const string enemyIndexUKey = "enemyIndexU";
    private const string enemyIndexVKey = "enemyIndexV";
    private const string marchingDurationKey = "marchDuration";
    #endregion

	#region Private fields
	private AttackOrder _attackOrder;
    private GridIndex _enemyIndex;
    
    private RWArmy _army;

	private double _marchDuration;
    /// <summary>
    /// A negative value means no march is timed: ResetMarchingRoutine then schedules nothing, and a
    /// returning army reports zero time left.
    /// </summary>
    private double _marchingStartTime = -1.0;

    /// <summary>
    /// While false, SetPosition parks the sprite below the map until ShowAfterBarbattle runs.
    /// </summary>
    private bool visibleOnMap = true;


    /// <summary>
    /// The coroutine that is handling the delay of the marching and the gui updates
    /// </summary>
    private IEnumerator _marchingRoutine;
	#endregion


    protected virtual void Awake()
    {
        clickable.OnClickEvent += OnClick;
        WorldMap.WorldMapOpenedEvent += SetPosition;
    }

    private void OnDestroy()
    {
		if (_marchingRoutine != null) 
		{
			var scheduler = Scheduler.InstanceIfAvailable;
			if (scheduler != null)
			{
				scheduler.StopRoutine(_marchingRoutine);
			}
		}

        // Teardown uses the IfAvailable accessors and null checks, so managers that are already
        // gone are skipped instead of being required.
        var im = InterfaceManager.InstanceIfAvailable;
        if (im != null)
        {   im.worldmapController.WorldMapOpenedEvent -= SetPosition;
        }

        SexyBattlesOverlay.BarbattleSeenEvent -= ShowAfterBarbattle;
    }

    private void InitWalkLine()
    {
        WorldMapItem enemy = WorldMap.worldGrid[_enemyIndex];

        List<WorldMapItem> surroundings = new List<WorldMapItem>();
        // Looks in a 2x2 area around the enemy cell for the player's own items (Empire or Self). A
        // random one becomes the visual origin; if there are none, the own city is used.
        WorldMap.worldGrid.ForSurroundings(EnemyIndex, new GridSize(2, 2), (GridIndex idx) => 
        {
            WorldMapItem item = WorldMap.worldGrid[idx];
            if (item!=null && (item.itemType == WorldMapItem.ItemType.Empire || item.itemType==WorldMapItem.ItemType.Self))
            {
                surroundings.Add(item);
            }
        });


		if (surroundings.Count == 0) 
		{
			startPoint = WorldMap.ownCity.transform.localPosition;
		}
		else {
			startPoint = surroundings [UnityEngine.Random.Range (0, surroundings.Count)].transform.localPosition;
		}
        endPoint = enemy.transform.localPosition;

        // A returning army walks from the enemy back, so the endpoints are swapped.
        if (IsReturning)
        {
            Vector3 p = startPoint;
            startPoint = endPoint;
            endPoint = p;
        }

        // Mirrors the sprite when the target lies to the right, with 0.2 of slack. Example:
        // start.x 1.0, end.x 1.0 gives 0.8 < 1.0, so the X scale becomes -1.
        if (startPoint.x-0.2f < endPoint.x) {
            transform.localScale = new Vector3(-1, 1, 1);
        } else {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

	bool gotPositions = false;
    void Update()
    {
		// Endpoints stay at zero until the own city exists, so positioning waits for this first
		// InitWalkLine.
		if (!gotPositions && WorldMap.ownCity != null) 
		{
			InitWalkLine ();
			gotPositions = true;
		}

		if (gotPositions) 
		{
			SetPosition ();

			// Check for new battle report when overlay counter run down
			if (MarchingTimeLeft.TotalSeconds<=0) 
			{
				// This runs every frame for as long as the time left stays at or below zero, until
				// the army is removed or restarted.
				RWBattleManager bm = RWBattleManager.InstanceIfAvailable;
				if (bm != null)
				{
					bm.CheckForNewBattleLogs();
				}
			}
		}
    }

    #region Serialization

    private void OnSerialize(Dictionary<string, object> dict)
    {
        dict[marchingStartTimeKey] = _marchingStartTime;
        dict[marchingDurationKey] = _marchDuration;

        dict[armyKey] = _army;

		if(_attackOrder != null) 
		{
			// The opponent is stored only by UID; an empty string stands for a returning army.
			dict[opponentKey] = _attackOrder.Opponent.UID;
		} else {
			dict[opponentKey] = string.Empty;
		}

        dict[enemyIndexUKey] = _enemyIndex.u;
        dict[enemyIndexVKey] = _enemyIndex.v;
    }

    private void OnDeserialize(Dictionary<string, object> dict)
    {
        if (dict.ContainsKey(marchingStartTimeKey)) 
        {
			_marchingStartTime = (double)dict[marchingStartTimeKey];
            // A start time from the future is clamped to now, so the time left can never exceed
            // the duration.
            if (_marchingStartTime>Timing.time) { _marchingStartTime = Timing.time; }
		}

        if (dict.ContainsKey(armyKey)) 
        {
			_army = (RWArmy)dict[armyKey];
		}

        // Saves without a stored duration fall back to the army's own marching time.
        if (dict.ContainsKey(marchingDurationKey))
        {
            _marchDuration = (double)dict[marchingDurationKey];
        }
		else if (_army!=null)
        {
            _marchDuration = _army.MarchingTime.TotalSeconds;
		}

		if(dict.ContainsKey(opponentKey)) 
		{
			var UID = (string)dict[opponentKey];

            // The order is looked up in the battle manager by UID. An empty or unknown UID leaves
            // the army returning.
            if (!string.IsNullOrEmpty(UID) && bm.Orders.ContainsKey(UID))
            {
                _attackOrder = bm.Orders[UID];
            }
            else
            {
                _attackOrder = null;
            }
		} else {
			_attackOrder = null;
		}

        if (dict.ContainsKey(enemyIndexUKey))
        {
            // The V key is read on the assumption that it exists whenever the U key does.
            _enemyIndex.u = (int)dict[enemyIndexUKey];
            _enemyIndex.v = (int)dict[enemyIndexVKey];
        }
        else
        {
            Debug.LogError("Error deserializing MarchingArmy, could not find _enemyIndex saved");
        }
		
    }

    private void OnDeserialized()
    {
        // Runs after all fields are loaded, so the routine is scheduled from the restored start
        // time and duration.
        ResetMarchingRoutine();
        overlay.UpdateOverlay();
    }
    #endregion

    #region Properties

    RWBattleManager bm
	{
		get
		{
			return RWBattleManager.Instance;
		}
	}

	public RWArmy Army
	{
		get 
		{
			return _army;
		}
	}

    public double MarchingTime
    {
        get
        {
            return _marchDuration;
        }
    }

    public AttackOrder Order
    {
        get
        {
            return _attackOrder;
        }
    }

	public GridIndex EnemyIndex
	{
		get 
		{
			return _enemyIndex;
		}
	}

	public WorldMapInterfaceController WorldMap
	{
		get
		{
			return SingletonMonobehaviour<InterfaceManager>.Instance.worldmapController;
		}
	}

	public bool IsReturning
	{
		get
		{
            return (_attackOrder == null);
		}
	}

	public bool IsMarching
	{
		get
		{
			// True only while a routine is scheduled. MarchingRoutine clears the field before it
			// calls MarchingDone.
			return _marchingRoutine!=null;
		}
	}

	public long SpeedupCosts
    {
        get
        {
			return RWCurrencies.MarchingSpeedupCosts(MarchingTimeLeft.TotalSeconds).GetValue("Gold");
		}
	} 

	public TimeSpan MarchingTimeLeft 
	{
		get 
		{
            // An attacking army takes its remaining time from its order, not from its own start
            // time and duration.
            if (_attackOrder != null) return _attackOrder.MarchingTimeLeft;
            else if (_marchingStartTime < 0) return TimeSpan.Zero;

            // Example: start 1000, duration 300, now 1200 gives 100 s. The result turns negative
            // once the end time has passed.
            return TimeSpan.FromSeconds(_marchingStartTime + _marchDuration - Timing.time);
		}
	}
    #endregion


    public static long TotalUpspeedCosts(List<MarchingArmy> list)
    {
        long total = 0;
        foreach (MarchingArmy army in list)
        {
            total += army.SpeedupCosts;
        }

        // Apply bonus discount for Speeding up more than one army
        if (list.Count > 1) total /= 2;
        return total;
    }

	#region Overlay Handling 

    private Vector3 startPoint;

    private Vector3 endPoint;


	public void Init(AttackOrder attack, GridIndex placeattacked)
	{
		_attackOrder = attack;
        _army = attack.AttackArmy;
        _marchDuration = _army.MarchingTime.TotalSeconds;
        _enemyIndex = placeattacked;

		_marchingStartTime = Timing.time;

        SetPosition ();

        ResetMarchingRoutine();
		overlay.UpdateOverlay();
	}

    public void ReturnToEmpire(RWArmy remainingarmy)
    {
        if (remainingarmy.IsEmpty())
        {
            DestroySelf();
            return;
        }
        _army = remainingarmy;
        // The UID is captured before the order is cleared, because the manager needs it
        // afterwards.
        string UID = _attackOrder.Opponent.UID;
        _attackOrder = null;

        // Restarting the clock makes the way home take the army's full march duration, with
        // Progress starting again from 0.
        _marchingStartTime = Timing.time;
        
        ResetMarchingRoutine();
        serializing.Serialize();

        SingletonMonobehaviour<MarchingArmyManager>.Instance.SetArmyReturning(UID, this);
        
		// change direction
        InitWalkLine();

        overlay.HideUIOverlay();

        // Dont show overlay until after battle
        SexyBattlesOverlay.BarbattleSeenEvent += ShowAfterBarbattle;
        visibleOnMap = false;
    }

    public void MarchingDone()
    {
        // The start time is set to -1 before the reset so that no new routine is scheduled. An
        // attacking army just stops here and waits for ReturnToEmpire.
        _marchingStartTime = -1;
        ResetMarchingRoutine();

        if (IsReturning)
        {
            SingletonMonobehaviour<RWGameState>.Instance.ReturnArmyMarching(_army);
            DestroySelf();
        }
    }

    public void RequestSpeedup()
    {
        Currencies costs = RWCurrencies.MarchingSpeedupCosts(MarchingTimeLeft.TotalSeconds);
        // The callback runs once the gold is spent. A returning army finishes at once; an
        // attacking one lets the battle manager complete its order.
        SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().SpendCurrencies(costs, () =>
        {
            var gameStats = GameStats.InstanceAs<RWGameStats>();
            gameStats.IncrementSpeedupsUsedCount();
            gameStats.AddGoldSpend("dmnd_marching", costs);
            if (IsReturning)
            {
                MarchingDone();
            }
            else
            {
                bm.CompleteMarchingNow(Order);
            }
        }, null, true, true);
    }

    void ShowAfterBarbattle(BattleLog newLog)
    {
        UnityAssert.Assert(newLog.SeenBarBattle, "ShowAfterBarbattle but log not seen!");

        // The walk home restarts from now, so the time spent hidden during the battle is not
        // counted.
        _marchingStartTime = Timing.time;
        ResetMarchingRoutine();
        serializing.Serialize();

        visibleOnMap = true;
        overlay.UpdateOverlay();    
        SexyBattlesOverlay.BarbattleSeenEvent -= ShowAfterBarbattle;
    }
    
    private void DestroySelf()
    {
        if (_marchingRoutine != null)
        {
            // The routine is stopped first so that MarchingDone cannot fire for a destroyed army.
            Scheduler.Instance.StopRoutine(_marchingRoutine);
            _marchingRoutine = null;
        }

        SingletonMonobehaviour<MarchingArmyManager>.Instance.RemoveMarchingArmy(this);
        IXBERO.Core.SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.CloseIfOpenOn(overlay, false);

        SexyBattlesOverlay.BarbattleSeenEvent -= ShowAfterBarbattle;

        serializing.Delete();
        // Unity's overloaded null check also catches an object that has already been destroyed.
        if (this!=null && this.gameObject!=null) { GameObject.Destroy(this.gameObject); }
    }
    
    private void SetPosition()
    {
        // Vector3.Lerp clamps t to [0,1], so a Progress above 1 keeps the army at endPoint.
        Vector3 pos = Vector3.Lerp(startPoint, endPoint, overlay.Progress);
		pos.z = -2;

		// Don't show towards end of attack
        if (!visibleOnMap)
        {
            // Moves the sprite out of view instead of disabling it, so the overlay stays
            // repositioned.
            pos.y = -400;
        }

        this.transform.localPosition = pos;
        
        overlay.RepositionOverlay();
        overlay.RepositionUnemi();
    }
    
    private void OnClick(GameObject go)
    {
        SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.OnClick(overlay);
    }

    /// <summary>Makes sure the coroutine is correctly setup so that it starts when needed
    /// and stops when needed</summary>
	private void ResetMarchingRoutine()
	{
		if (_marchingRoutine != null) 
		{
			Scheduler.Instance.StopRoutine(_marchingRoutine);
            _marchingRoutine = null;
		}

        if (_marchingStartTime >= 0)
        {
            Scheduler.Instance.StartRoutine(_marchingRoutine = MarchingRoutine());
        }
	}

    IEnumerator MarchingRoutine()
    {
        // Yields the absolute end time, meaning start plus duration. The field is cleared before
        // MarchingDone so that its ResetMarchingRoutine does not stop this routine while it is
        // finishing.
        yield return _marchingStartTime + _marchDuration;
        _marchingRoutine = null;
		MarchingDone();
    }

	#endregion
}
