using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using IXBERO;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.QuanoTro;
using UnityEngine;
using Random = UnityEngine.Random;

[PersistentManager]
public class RWBattleManager : AbstractState<RWBattleManager>
{
    #region Nested classes: Serialize bugfix
    // These classes are nessessary, otherwise Unity serializer is unable to serialize the member containers
    private class AttackOrdersUnique : StorableDictionary<AttackOrder> {}
    private class AttackOrders : StorableList<AttackOrder> {}
    private class DefenseLogs : StorableDictionary<DefenseLog> {}
    private class BattleLogs : StorableDictionary<BattleLog> {}
    private class Opponents : StorableDictionary<Opponent> {}
    private class Leaderboards : StorableList<Leaderboard> {}
    private class Secrets : StorableDictionary<string> {}
    #endregion

    #region Constants
    public const double MinTimeBetweenSessions = 10.0;
    public const double StartUpPhaseTime = 10.0;
    public const float BattleManagerInternalUpdateRate = 2f; // Don't go above 2! because of iteration checks
    public const string StorageKey = "BattleServer";
    public const float AccessTokenCheckRate = 14.0f;
    public const int UpdateWithServerRate = 20; //once every X minutes
    #endregion

    #region Events
    public event Action OpponentsChangedEvent;
    public event Action<Opponent, string> OpponentReplacedEvent;
    public event Action<BattleLog> NewBattleLogEvent;
    public event Action<List<BattleLog>> NewBattleLogsEvent;
    public event Action<int,int> GameOutOfDateEvent;
    public delegate void ArmySentMarchingEventHandler(AttackOrder order);
    public event ArmySentMarchingEventHandler ArmySentMarchingEvent;
    #endregion

    #region Private members
    private RWBattleServerManager _server;
    private RWQuanotroServices _quanotro;
    private RWGameState _gameState;
    private DateTime _pausedAt = DateTime.UtcNow;

    [Persistent] private BattleLogs battlelogs = new BattleLogs();
    [Persistent] private Opponents opponents = new Opponents();
    [Persistent] private Opponents cachedOpponents = new Opponents(); // Used for the fitness function when the game was closed and we can't match the player with new stupid/smart opponents like in original game
    [Persistent] private Leaderboards leaderboards = new Leaderboards();
    [Persistent] private Opponents removedOpponents = new Opponents();
    [Persistent] private DefenseLogs unprocessedDefenselogs = new DefenseLogs(); //An uniqueue list
    [Persistent] private AccessToken battleAccessToken = new AccessToken();
    [Persistent] private AttackOrdersUnique marchingOrders = new AttackOrdersUnique(); //An unique uniqueue list of orders
    [Persistent] private AttackOrders unsynchedOrders = new AttackOrders(); //Orders that have not been synched
    [Persistent] private Secrets toDelete = new Secrets();
    private bool _syncOpponentsSoon;
    
    #region "Verification" (log checking)
    [Persistent] private DefenseLogs processedDefenselogs = new DefenseLogs(); // Used to check for doublettes
    [Persistent] private AttackOrders processedAttackOrders = new AttackOrders(); // Used for checking amount of attack orders in time-range
    private int _defenseActionCountThisSession;
    #endregion
    #endregion

    #region Public properties/getters
    public static Currencies DefenseReward
    {
        get
        {
            var propsMan = SingletonMonobehaviour<PropertiesManager>.Instance;
            return RWCurrencies.Gold(propsMan.GetProperty<long>("scouting.defenseReward", 1, false));
        }
    }

    private void FireArmySentMarchingEvent(AttackOrder order)
    {
        if(ArmySentMarchingEvent!=null)
        {
            ArmySentMarchingEvent(order);
        }
    }

    protected virtual void FireGameOutOfDateEvent(int minimumBuild, int currentBuild)
    {
        if(GameOutOfDateEvent != null)
        {
            GameOutOfDateEvent(minimumBuild, currentBuild);
        }
    }

    protected virtual void FireOpponentsChangedEvent()
    {
        if(OpponentsChangedEvent != null)
        {
            OpponentsChangedEvent();
        }
    }

    protected virtual void FireOpponentReplacedEvent(Opponent newOp, string oldOpId)
    {
        if(OpponentReplacedEvent != null)
        {
            OpponentReplacedEvent(newOp, oldOpId);
        }
    }

    protected virtual void FireNewBattleLogEvent(BattleLog log)
    {
        if(NewBattleLogEvent != null)
        {
            NewBattleLogEvent(log);
        }
    }

    protected virtual void FireNewBattleLogsEvent(List<BattleLog> logs)
    {
        if(NewBattleLogsEvent != null)
        {
            NewBattleLogsEvent(logs);
        }
    }

    public bool CachedOpponentsLeft
    {
        get
        {
            return HiddenOpponents.Count > 0;
        }
    }

    public Dictionary<string, AttackOrder> Orders
    {
        get { return marchingOrders; }
    }

    public List<Opponent> CurrentOpponents
    {
        get { return new List<Opponent>(opponents.Values); }
    }

    public List<BattleLog> PlayerBattleLogs
    {
        get { return battlelogs.Values.ToList(); }
    }

    public List<BattleLog> UnseenBattleLogs
    {
        get { return PlayerBattleLogs.Where(i => !i.SeenBarBattle).ToList(); }
    }

    public List<Leaderboard> CurrentLeaderboards
    {
        get { return leaderboards; }
    }
    #endregion

    #region Other properties
    /// <summary>
    /// These are cached opponents not currently active. GetNewOpponent draws from this set, and the
    /// list is rebuilt on every access.
    /// </summary>
    private List<Opponent> HiddenOpponents // or cached opponents, used when player is going to attack new opponents, new opponents are fetched from this list
    {
        get
        {
            List<Opponent> temp = new List<Opponent>();
            foreach(var op in cachedOpponents.Values)
            {
                if(!opponents.ContainsKey(op.UID))
                {
                    temp.Add(op);
                }
            }
            return temp;
        }
    }
    #endregion

    #region Public methods
    protected override void OnNewGameState()
    {
        battlelogs = new BattleLogs();
        opponents = new Opponents();
        removedOpponents = new Opponents();
        leaderboards = new Leaderboards();
    }

    protected override void Awake()
    {
        base.Awake();
        _server = SingletonMonobehaviour<RWBattleServerManager>.Instance;
        _gameState = SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>();

        _server.OpponentsDoneEvent += OnOpponents;
        _server.NewEmpireDoneEvent += OnNewEmpire;
        _server.SyncEmpireDoneEvent += OnEmpireSync;
        _server.SyncBattleLogsDoneEvent += OnBattleSync;
        _server.EmpireNotFoundEvent += OnEmpireNotFound;
        _server.InvalidAccessTokenEvent += OnInvalidAccessToken;
        _server.VersionsEvent += OnVersionCheckSync;

        _server.oAuthController.InstallLoginEvent += OnLogin;
        _server.oAuthController.InstallLoginFailedEvent += OnLogFailed;

        _defenseActionCountThisSession = 0;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_server != null)
        {
            _server.OpponentsDoneEvent -= OnOpponents;
            _server.NewEmpireDoneEvent -= OnNewEmpire;
            _server.SyncEmpireDoneEvent -= OnEmpireSync;
            _server.SyncBattleLogsDoneEvent -= OnBattleSync;
            _server.EmpireNotFoundEvent -= OnEmpireNotFound;
            _server.InvalidAccessTokenEvent -= OnInvalidAccessToken;
            _server.VersionsEvent -= OnVersionCheckSync;

            _server.oAuthController.InstallLoginEvent -= OnLogin;
            _server.oAuthController.InstallLoginFailedEvent -= OnLogFailed;
        }
        // Unity: Unmanaged memory will *NOT* be released if a coroutine is running when you switch scenes. When loading level X next time, memory will be double the amount.
        // This is fixed by forcing all coroutines to be cancelled.
        // This often happens in the cheat menu as the battle manager will try to update the opponents and skip the level back and forth very fast..
        NoMoreInvoke.CancelInvoke(this);
    }
    protected override void Start()
    {
        base.Start();
        _quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
        CleanUpExpiredOpponents(); //No memory leaks!
        //Unity 4.6 wont run coroutines in awake. Probs a known bug..
        StartCoroutine(LateStart());
        // Battle logs are checked every BattleManagerInternalUpdateRate seconds, and the login
        // token every AccessTokenCheckRate seconds. Both start at once.
        NoMoreInvoke.RepeatingAction(this, CheckForNewBattleLogs, 0, BattleManagerInternalUpdateRate);
        NoMoreInvoke.RepeatingAction(this, CheckAccessToken, 0, AccessTokenCheckRate);
    }

    protected virtual void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            if(GameState.Instance.TimeBetweenSessions.TotalSeconds > MinTimeBetweenSessions)
            {
                // The per-session defense count resets only if the player was away longer than
                // MinTimeBetweenSessions seconds. A brief pause keeps the growing loss divisor.
                _defenseActionCountThisSession = 0;
            }

            // Pending battle log handling runs on every resume.
            CashBattleLogs();
            var freezeTime = new TimeSpan(0, 30, 0); //30 min
            // The periodic coroutine is restarted only after a pause longer than 30 minutes, which
            // runs the initial version, empire and opponent syncs again.
            if(_pausedAt < DateTime.UtcNow - freezeTime)
            {
                StopPeriodicUpdate();
                StartPeriodicUpdate();
            }
        }
        else
        {
            _pausedAt = DateTime.UtcNow;
        }
    }

    public int MaximumAttackDefenseDifference()
    {
        var propsMan = SingletonMonobehaviour<PropertiesManager>.Instance;
        float p = (float) propsMan.GetProperty<double>("matchmaking.a", .3, true);
        int l;
        if(InterfaceManager.Instance != null && InterfaceManager.Instance.worldmapController!=null)
        {
            l = InterfaceManager.Instance.worldmapController.EmpireSize + 1;
        }
        else
        {
            Debug.LogError("MaximumAttackDefenseDifference couldn't find worldmap, so all attacks are dropped.");
            l = 1;
        }
        // The allowed excess is the floor of matchmaking.a times (empire size + 1). With the
        // default 0.3 and empire size 9, that gives floor(3.0) = 3. Without a world map, l = 1
        // gives floor(0.3) = 0.
        return Mathf.FloorToInt(p*l);
    }

    public TimeSpan BackLogTimespan()
    {
        var propsMan = SingletonMonobehaviour<PropertiesManager>.Instance;
        int hours = propsMan.GetProperty<int>("matchmaking.W", 24, true);
        return new TimeSpan(hours, 0, 0);
    }

    public void Logout()
    {
        battleAccessToken = new AccessToken();
    }
    /// <summary>
    /// Schedule an empire for deletion
    /// </summary>
    public void DeleteEmpire()
    {
        // The empire is queued only when both the id and the secret are present. Adding an id that
        // is already queued throws.
        if(!String.IsNullOrEmpty(_gameState.EmpireId) && !String.IsNullOrEmpty(_gameState.EmpireSecret))
        {
            toDelete.Add(_gameState.EmpireId, _gameState.EmpireSecret);
        }
    }

    public void LoginBattleServer()
    {
        const string readwrite = "read-write";
        _server.oAuthController.LoginInstall(_quanotro.InstallUuid, _quanotro.InstallSecret, readwrite);
    }

    public void CompleteMarchingNow(AttackOrder order)
    {
        order.SpeedUpMarching = true;
        CheckForNewBattleLogs();
    }

    /// <summary>
    /// For the curious the last attacked/defended at is handled clientside, the reason is that 
    /// All release.remove requests has to be handled from the server. Otherwise
    /// A malicious user could constantly reroll his opponents instead of farming
    /// </summary>
    public bool ReleaseOpponent(Opponent op)
    {
        // An opponent with a marching army cannot be released. Otherwise the order would later
        // resolve against a removed opponent.
        if(marchingOrders.ContainsKey(op.UID))
        {
            Debug.LogError("You can not release an opponent while there is an active attack order (army still marching?).");
            return false;
        }
        op.Reset();

        opponents.Remove(op.UID);
        cachedOpponents.Remove(op.UID);
        // RemoveOpponent also records RemovedAt and queues the opponent in removedOpponents for
        // the next SyncOpponents. The fake UID is never queued.
        RemoveOpponent(op);

        return true;
    }

    public Opponent ReplaceOpponent(Opponent op)
    {
        if(ReleaseOpponent(op))
        {
            return GetNewOpponent();
        }
        return null;
    }

    public void SendArmy(Opponent opponent, RWArmy army)
    {
        // Only active opponents without a marching order can be attacked. There is one order per
        // opponent UID.
        if(!opponents.ContainsKey(opponent.UID))
        {
            Debug.LogError("You can't attack an unknown opponent!");
            return;
        }
        if(marchingOrders.ContainsKey(opponent.UID))
        {
            Debug.LogError("You can't attack the same opponent twice.");
            return;
        }
        // The order is created only when the player accepts. With an active shield it waits on the
        // popup, and accepting also removes the shield.
        System.Action onAccept = () => {
             AttackOrder order = CreateAttackOrder(opponent, army);
             marchingOrders.Add(opponent.UID, order);
             SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().SetArmyMarching(order.AttackArmy);
            _gameState.RemoveShield();
            FireArmySentMarchingEvent(order);
        };

        if(_gameState.IsShieldActive)
        {
            Popup shieldPopup = GenericPopup.OKCancelPopup(Localization.Get("discard_shield.title"),
                                                           Localization.Get("discard_shield.body"), onAccept, null);
            SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(shieldPopup);
        }
        else
        {
            onAccept();
        }
    }

    /// <summary>
    /// Get a new opponent. No random calls will be made if the latest ops were just fetched, thats why the call is named GetNew...
    /// </summary>
    public Opponent GetNewOpponent() //Cachedops -> opponents
    {
        Opponent o = null;
        var hidden = HiddenOpponents;
        if(hidden.Count > 0) //Is there cached ops, not used for attacks
        {
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Count-1 is valid.
            o = hidden[Random.Range(0, hidden.Count)];
            opponents.Add(o.UID, o);
            FireOpponentsChangedEvent();
            // Reset is called after the event fires, so listeners may still see the opponent's
            // previous state.
            o.Reset();
            return o;
        }
        return null;
    }

    public void AddFakeOpponent(Opponent fake)
    {
        opponents.Add(fake.UID, fake);
    }

    public void CheckForNewBattleLogs()
    {
        // Being called through a repeating action, this may run after the object was destroyed.
        // Unity's overloaded == reports a destroyed object as null.
        if(this==null)
        {
            return;
        }

        var logs = new List<BattleLog>();

        // Collect attack records from this session
        foreach(var log in PlayerBattleLogs)
        {
            // Every log newer than the end of the previous session is raised again on each check,
            // not only new ones.
            if(log.ExecutedAt > GameState.Instance.PreviousSessionEndedAt)
            {
                logs.Add(log);
            }
        }

        if(logs.Count > 0)
        {
            FireNewBattleLogsEvent(logs);
        }

        ProcessAttackOrders();

        // Object may be deleted if WMC was not ernnected
        if(this==null)
        {
            return;
        }

        ProcessDefenselogs();
    }


    #region Cheat methods
    public void CreateFakeDefenseLog(RWArmy army, RWArmy points)
    {
        var uid = Guid.NewGuid().ToString();
        var opList = CurrentOpponents;
        opList.AddRange(HiddenOpponents); //CurrentOpponents AND HiddenOpponents

        if(opList.Count == 0)
        {
            Debug.LogWarning("Sorry cant make a fake attack. There are no opponents.");
            return;
        }

        Opponent o = opList[Random.Range(0, opList.Count)];
        Opponent att = new Opponent();
        att.UID = o.UID;
        att.Name = o.Name;
        att.Level = o.Level;
        att.update(o);

        Debug.LogWarning("Creating fake attack! " + att.Name + " is going to attack with: " + army.ToString());
        DefenseLog log = new DefenseLog(uid, att, army, points, DateTime.UtcNow, DateTime.UtcNow);
        unprocessedDefenselogs.Add(log.Uid, log);

    }
    #endregion

    public void CashBattleLogs()
    {
        foreach(BattleLog log in PlayerBattleLogs)
        {
            log.HandleNecessary();
        }
    }

    #endregion

    #region Private methods

    public Opponent GetOpponentFromUID(string uid)
    {
        if(string.IsNullOrEmpty(uid))
        {
            return null;
        }
        var op = opponents.Get(uid); //gets null or the value at key/uid
        if(op == null || op.HasExpired())
        {
            return null;
        }
        return op;
    }

    public void CleanUpExpiredOpponents()
    {
        Opponents newOps = new Opponents();
        foreach(var op in opponents.Values)
        {
            if(!op.HasExpired())
            {
                newOps.Add(op.UID, op);
            }
        }
        opponents = newOps;
    }

    #endregion
    #region Server method overloads
    public bool CanLogIn {
        get {
            return !String.IsNullOrEmpty(_quanotro.InstallUuid) &&
                   !String.IsNullOrEmpty(_quanotro.InstallSecret);
        }
    }
    #endregion
    #region State checkers
    private bool IsLogedIn
    {
        // A null or expired token counts as logged out, and CheckAccessToken logs in again every
        // 14 seconds.
        get { return !(battleAccessToken == null || battleAccessToken.hasExpired); }
    }
    private void CheckAccessToken ()
    {
        if(!IsLogedIn && CanLogIn)
        {
            LoginBattleServer();
        }
    }
    #endregion

    #region Sync methods
    private void StartPeriodicUpdate()
    {
        // It is started and stopped by its string name, because StopCoroutine by name only works
        // for coroutines started by name.
        StartCoroutine("periodicUpdate");
    }

    private void StopPeriodicUpdate()
    {
        StopCoroutine("periodicUpdate");
    }

    public void SyncEmpireNow()
    {
        if (IsLogedIn)
        {
            _server.SyncEmpire(_quanotro.InstallUuid, battleAccessToken);
        }
    }

    IEnumerator periodicUpdate()
    {
        //60min. Needs to be far enough from the maximum time limit (an hour) to differ. It will get fine!
        int minutes = 60;
        _server.GetVersions(); //Don't sync with id, the ClientVersionManager Should do this initially syncing is really dirty for that purpose
        //First empire and battle syncs with the server.
        if(IsLogedIn)
        {
            // Like the ones in the loop, this first battle log sync requires a login.
            _server.SyncBattleLogs(_quanotro.InstallUuid, battleAccessToken, unsynchedOrders);
        }
        yield return new WaitForSeconds(3.0f);

        if(IsLogedIn)
        {
            _server.SyncEmpire(_quanotro.InstallUuid, battleAccessToken);
        }
        yield return new WaitForSeconds(3.0f);

        if(IsLogedIn)
        {
            _server.SyncOpponents(_quanotro.InstallUuid, battleAccessToken, removedOpponents.Values.ToList()); //Syncronizes op.RemovedAt during SyncOpponents
        }

        while(true)
        {
            // Each loop takes about 66 seconds: a 60 second wait plus two 3 second gaps that space
            // out the server calls.
            yield return new WaitForSeconds(60.0f); //every 60s. Update server of new battle data.
            if(IsLogedIn)
            {
                _server.SyncBattleLogs(_quanotro.InstallUuid, battleAccessToken, unsynchedOrders);
            }

            yield return new WaitForSeconds(3.0f);

            if(IsLogedIn)
            {
                _server.SyncEmpire(_quanotro.InstallUuid, battleAccessToken);
            }

            yield return new WaitForSeconds(3.0f);

            if(IsLogedIn)
            {
                // The opponent sync runs when the countdown reaches zero, when fewer than 2 cached
                // opponents are left, or when incoming attacks were received. The countdown
                // decreases once every loop.
                if(--minutes <= 0 || HiddenOpponents.Count < 2 || _syncOpponentsSoon) //Sync if there is 'nothing in cache to use' too
                {
                    _syncOpponentsSoon = false;
                    minutes = 60;
                    //only remove synched opponents, sync op removal time
                    _server.SyncOpponents(_quanotro.InstallUuid, battleAccessToken, removedOpponents.Values.ToList());

                }
            }
            else
            {
                minutes--;
            }

            _server.GetVersions();
        }
    }      
    
    #endregion
    #region Overrides
    protected override string GetStorageKey()
    {
        return StorageKey;
    }

    protected override StorageLifecycle GetLifecycle()
    {
        return StorageLifecycle.Game;
    }
    #endregion

    #region Attack processing

    private void ProcessAttackOrders()
    {
        RemovedOldAttackOrders();
        List<AttackOrder> toRemove = new List<AttackOrder>();
        foreach(var order in marchingOrders.Values)
        {
            BattleLog battleLog = ExecuteAttackAction(order);
            if(battleLog != null)
            {
                toRemove.Add(order);
                // Finished attacks are kept for the backlog window. Their count raises the number
                // of incoming attacks allowed through TruncateToSize.
                processedAttackOrders.Add(order); // Used for checking amount of attack orders
                AddUnsentAttackOrder(order);

                battleLog.HandleNecessary();
                AddBattleLog(battleLog);
            }
        }

        // Same pattern: marching orders are removed only after the loop over marchingOrders.Values
        // ends.
        foreach(var order in toRemove)
        {
            marchingOrders.Remove(order.Opponent.UID);
        }
    }


    private void AddBattleLog(BattleLog battleLog)
    {
        battlelogs.Add(battleLog.Uid, battleLog);
        FireNewBattleLogEvent(battleLog);
    }
    private void AddUnsentAttackOrder(AttackOrder order)
    {
        // Fake opponent orders are resolved locally but never synced.
        if(order.Opponent.UID != FakeOpponent.fake_UID)
        {
            unsynchedOrders.Add(order);
        }
    }

    private void RemoveOldDefenselogs(ref DefenseLogs defenseLogs)
    {
        defenseLogs.RemoveByValue(log => log.ExcutedAt < DateTime.UtcNow.Subtract(BackLogTimespan()));
    }

    private void RemoveCheaterAttacks(ref DefenseLogs defenseLogs)
    {
        defenseLogs.RemoveByValue(log => !CheatChecker.HasReasonableValues(log.Opponent) || log.Opponent.IsCheater);
    }

    private void TruncateToSize(ref DefenseLogs defenseLogs, int max)
    {
        int amount = 0;
        // The counter is bumped for every entry visited, so all entries after the first max in
        // iteration order are removed. A max of 0 or less removes all of them.
        defenseLogs.RemoveByValue(log =>
                                  {
                                      amount++;
                                      return amount > max;
                                  });
    }

    private void RemovedOldAttackOrders()
    {
        List<AttackOrder> toRemove = new List<AttackOrder>();
        foreach(var order in processedAttackOrders)
        {
            // Orders older than the BackLogTimespan window, 24 hours by default, are pruned, which
            // lowers the allowed incoming attack count.
            if(order.OrderCreatedAt < DateTime.UtcNow.Subtract(BackLogTimespan())) //if it has expired
            {
                toRemove.Add(order);
            }
        }

        foreach(var order in toRemove)
        {
            processedAttackOrders.Remove(order);
        }
    }

    private bool CheckDropShield()
    {
        if(_gameState.IsShieldActive)
        {
            // If time cheating is enabled then the shield is inactive at the moment
            var stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();
            stats.IncrementDroppedDefenseLogCount("shield_active", unprocessedDefenselogs.Count);
            unprocessedDefenselogs.Clear();
            Debug.LogError("Dropped all attacks because of active shield; shield should not be possible yet");
            return true;
        }
        return false;
    }

    private bool CheckDropTutorial()
    {
        if(unprocessedDefenselogs.Count > 0)
        {
            // Still in tutorial; don't process attacks
            if(!RWTutorialManager.TutorialFinished)
            {
                var stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();
                stats.IncrementDroppedDefenseLogCount("tutorial_running", unprocessedDefenselogs.Count);
                unprocessedDefenselogs.Clear();
                Debug.Log("Dropped attacks because still in tutorial");
                return true;
            }
        }
        return false;
    }

    private void ProcessDefenselogs()
    {
        // Tutorial and shield checks come before the cheater and size filters. Either one clears
        // every pending log and returns, so those logs are counted under their own drop reason.
        if(CheckDropTutorial())
        {
            return;
        }

        if(CheckDropShield())
        {
            return;
        }

        // Processed logs older than the backlog window are dropped. Only logs inside the window
        // count as seen.
        RemoveOldDefenselogs(ref processedDefenselogs);

        int lastNum = unprocessedDefenselogs.Count;
        // Cheater logs are removed before truncation, so they do not use up slots of the size
        // limit. The two counts are taken separately for the stats.
        RemoveCheaterAttacks(ref unprocessedDefenselogs);
        int cheatersRemoved = lastNum - unprocessedDefenselogs.Count;
        lastNum = unprocessedDefenselogs.Count;

        // At most processed attack orders plus the allowed difference are kept. For example, 4
        // attacks in the backlog window with a difference of 3 keeps at most 7 incoming attacks.
        TruncateToSize(ref unprocessedDefenselogs, processedAttackOrders.Count + MaximumAttackDefenseDifference());
        int tooManyAttacksDropped = lastNum - unprocessedDefenselogs.Count;

        var stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();
        if(cheatersRemoved > 0)
        {
            stats.IncrementDroppedDefenseLogCount("cheater", cheatersRemoved);
        }
        if(tooManyAttacksDropped > 0)
        {
            stats.IncrementDroppedDefenseLogCount("too_many_attacks", tooManyAttacksDropped);
        }

        var im = SingletonMonobehaviour<InterfaceManager>.Instance;
        // If there is no interface manager or world map yet, the filtered logs stay pending and
        // are processed on a later tick.
        if(im == null)
        {
            return;
        }
        var wmc = im.worldmapController;
        if(unprocessedDefenselogs.Count > 0 && wmc == null)
        {
            Debug.LogError("Wmc is null"); // These attacks will leak memory
            return;
        }

        List<string> keysToBeRemoved = new List<string>();

        foreach(DefenseLog log in unprocessedDefenselogs.Values)
        {
            ProcessDefenseLog(wmc, log, keysToBeRemoved);
        }

        // Keys are removed after the loop because the dictionary cannot change while it is being
        // enumerated.
        foreach(var key in keysToBeRemoved)
        {
            unprocessedDefenselogs.Remove(key);
        }
    }

    private void ProcessDefenseLog(WorldMapInterfaceController wmc, DefenseLog defenseLog, List<string> keysToBeRemoved)
    {
        var stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();

        // Not sure why this is necessary? I think at the end of the if else-tree
        // there is one of the two below called. When I remove it an error will be logged (because attackPoint = null)
        // and a sprite stays on the attacking site and more sites become attacking sites in the AttackingSiteController
        var res = wmc.FindBattleSite(defenseLog.Opponent.UID); // Search WMC by UID
        WorldMapItem attackingSite = res.Item1;
        WorldMapItem attackPoint = res.Item2;

        BattleLog battleLog = ExcuteDefenseAction(defenseLog);

        if(battleLog == null)
        {
            Debug.LogError("battleLog == null");
            return;
        }
        if(battleLog.Attacker == null)
        {
            Debug.LogError("battleLog.Attacker == null");
            return;
        }
        // The attacker joins both the cached and the active opponents. It becomes attackable, and
        // ReleaseOpponent refuses to drop it only while an order against it is marching.
        AddToOpponents(battleLog.Attacker);
        keysToBeRemoved.Add(defenseLog.Uid);

        // The log takes the resolution time, so the backlog cutoff in RemoveOldDefenselogs is
        // measured from when it was fought.
        defenseLog.ExcutedAt = battleLog.ExecutedAt;

        if(processedDefenselogs.ContainsKey(defenseLog.Uid))
        {
            Debug.LogError(string.Format("defenseLog with uid {0} is in both unprocessedDefenselogs AND processedDefenselogs! What the hell!", defenseLog.Uid));
        }
        else
        {
            processedDefenselogs.Add(defenseLog.Uid, defenseLog);
        }
        AddBattleLog(battleLog);

        stats.IncrementProcessedDefenseLogCount();
        stats.OnBattleFought(battleLog.ViewingPlayerWon, battleLog.IsDefenseAction); // deals with achievement stuff, IsDefenseAction=true is correct

        // If no battle site is found, the log points at grid index (0, 0).
        battleLog.PlaceAttacked = attackPoint != null ? attackPoint.gridIndex : new GridIndex(0, 0);
        battleLog.HandleNecessary();
        HandleDefenseAttackSite(battleLog, attackingSite);
    }

    private void HandleDefenseAttackSite(BattleLog battleLog, WorldMapItem attackingSite)
    {
        // The site is reassigned only when the defense was lost, not won, and only for an attack
        // opponent slot whose current UID is set and is different.
        if(battleLog != null && battleLog.Attacker != null && battleLog.Victory)
        {
            if(attackingSite != null && attackingSite.itemType == WorldMapItem.ItemType.Opponent)
            {

                var container = attackingSite.GetComponent<OpponentContainer>();
                if(container == null)
                {
                    Debug.LogError("attackingSite.GetComponent<OpponentContainer>() returned null. " + attackingSite.gameObject.name + " at " + attackingSite.gridIndex);
                }
                //OpponentUID != null is checked because the OpponentUID was previously null when gotten for some reason
                if(container != null && container.OpponentUID != null && !container.OpponentUID.Equals(battleLog.Attacker.UID))
                {
                    container.SetOpponent(battleLog.Attacker.UID);
                }
            }
        }
    }

    /// <summary>
    /// This executed when the player is attacking
    /// </summary>
    private BattleLog ExecuteAttackAction(AttackOrder order)
    {
        if(!order.ArmyHasArrived)
        {
            return null;
        }

        DateTime timeDone = DateTime.UtcNow; //now
        Opponent opponent = order.Opponent;
        Opponent player = Opponent.Self();
        Currencies stolen = Currencies.Zero;
        RWArmy losses;

        bool victory = ResolveBattle(order.AttackArmy, order.AttackPoints, opponent.DefenseInclStatues, out losses);

        BattleLog battleLog = new BattleLog(player, opponent, order.AttackArmy, order.AttackPoints, timeDone, order.OrderCreatedAt, opponent.DefenseInclStatues, order.AttackPoints.TotalAttackPoints, losses);

        if(victory)
        {
            // Loot is a whole percentage of the opponent's possessions, using long division by
            // 100. For example, 25 percent of 1000 gold gives 250.
            stolen += order.Opponent.Possessions * RWBattleProperties.Instance.LootGainPercentages / 100L;
        }

        battleLog.setResult(victory, stolen);

        return battleLog;
    }

    /// <summary>
    /// This executed when the player is defending himself
    /// </summary>
    private BattleLog ExcuteDefenseAction(DefenseLog log)
    {
        DateTime timeDone = DateTime.UtcNow; //now
        Opponent attacker = log.Opponent; // opponent
        Opponent defender = Opponent.Self(); // Player
        Currencies lost = Currencies.Zero;
        RWArmy losses;

        bool victory = ResolveBattle(log.AttackArmy, log.AttackPoints, defender.DefenseInclStatues, out losses);

        BattleLog battleLog = new BattleLog(attacker, defender, log.AttackArmy, log.AttackPoints, timeDone, log.OrderCreatedAt, defender.DefenseInclStatues, log.AttackPoints.TotalAttackPoints, losses);

        if(victory)
        {
            // The count is incremented before it is used as a divisor, so it is at least 1 here
            // and the divisor is never zero.
            _defenseActionCountThisSession++;

            RWBattleProperties props = RWBattleProperties.Instance;
            // The divisor grows with every defense won this session. With LootLosePercentages 20,
            // the first won defense loses 20/100 of possessions, the second 20/200, the third
            // 20/300, and so on.
            long diffusion = 100L * _defenseActionCountThisSession;
            // Defend attack decreses most.
            lost += defender.Possessions * props.LootLosePercentages / diffusion;
        }

        battleLog.setResult(victory, lost);

        return battleLog;
    }

    private void AddToOpponents(Opponent op)
    {
        if(!cachedOpponents.ContainsKey(op.UID))
        {
            cachedOpponents.Add(op.UID, op);
        }
        if(!opponents.ContainsKey(op.UID))
        {
            opponents.Add(op.UID, op);
        }
    }

    private void RemoveOpponent(Opponent op)
    {
        if(opponents.ContainsKey(op.UID))
        {
            opponents.Remove(op.UID);
        }
        if(cachedOpponents.ContainsKey(op.UID))
        {
            cachedOpponents.Remove(op.UID);
        }
        if(!removedOpponents.ContainsKey(op.UID) && op.UID != FakeOpponent.fake_UID)
        {
            op.RemovedAt = DateTime.UtcNow;
            removedOpponents.Add(op.UID, op); // OnOpponentsSynch might remove op from opponents
        }
    }






    // The following methods can technically be bypassed and just return true (=always win)
    // How bad is this for the players? Can they make a lot of money by replacing the sources with a simple return true? Think so...


    private AttackOrder CreateAttackOrder(Opponent opponent, RWArmy army)
    {
        // How many attack points does the military give?
        RWArmy attackPoints = RWArmy.Zero;

        RWArmy armyResearchLevels = _gameState.ArmyResearchLevel;

        foreach(var unit in army.Entries)
        {
            RWMilitaryUnit mil = SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(unit.Currency);
            attackPoints += new RWArmy(unit.Currency, mil.Props.AttackValue((int)armyResearchLevels.GetValue(unit.Currency)) * unit.Value);
        }

        return new AttackOrder(opponent, army, attackPoints);
    }

    /// <summary>
    /// Random steps algorithm. The battle will be resolved randomly, picking steps until the defense is beaten, 
    /// The attacking units is represented by army, the strenth by attackpoints
    /// This method also returns the number of units remaining
    /// </summary>
    private bool ResolveBattle(RWArmy army, RWArmy attackPoints, long totalDefensePoints, out RWArmy remainingArmy)
    {
        long battleProgress = 0;
        var armyBeingLost = army.Entries;

        // Each step picks a random unit type and adds one unit's attack value. The unit is removed
        // only while progress is still at or below the defense, so the unit that tips the battle
        // survives.
        while(battleProgress <= totalDefensePoints && armyBeingLost.Count > 0)
        {
            int index = Random.Range(0, armyBeingLost.Count);
            long count = armyBeingLost[index].Value;
            RWEnums.UnitType key = armyBeingLost[index].Currency;

            if(count > 0)
            {
                // This is the per-unit attack value, found from the type's total attack points
                // divided by its unit count. For example, 30 attack points over 3 archers adds 10
                // per archer lost.
                long individualAttackPoints = attackPoints.GetValue(key) / army.GetValue(key);
                battleProgress += individualAttackPoints;
            }

            // Units that lose are removed one at a time. When a type reaches zero its entry is
            // dropped, and the loop ends once none are left.
            if(battleProgress <= totalDefensePoints)
            {
                long left = count - 1;
                if(left <= 0)
                {
                    armyBeingLost.RemoveAt(index);
                }
                else
                {
                    armyBeingLost[index] = new MapVectorEntry<RWEnums.UnitType>(key, left);
                }
            }
        }

        remainingArmy = new RWArmy(armyBeingLost);

        if(totalDefensePoints == 0)
        {
            Debug.LogWarning("Battle resolve: 0 defense points");
        }

        if(battleProgress == 0)
        {
            Debug.LogWarning("Battle resolve: 0 attack points");
        }

        // Victory depends only on total attack points exceeding the defense. The random stepping
        // above only decides which units are lost, so remainingArmy is the survivors, not the
        // outcome.
        return attackPoints.TotalAttackPoints > totalDefensePoints;
    }

    #endregion

    #region Quanotro callbacks

    /// <summary>
    /// Opponents gets set here.
    /// </summary>
    private void OnOpponents(Dictionary<string, Opponent> newOps, List<Opponent> removed)
    {
        CleanUpExpiredOpponents(); //Memory stuff
        int minTimeHR = SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty<int>("matchmaking.C", 72, true); //Maximum cooldown time

        //Hax or not this takes care of deleting removed opponents server side, hope this will not docile the database, so far so good.
        foreach(var rop in removed)
        {
            // A removed entry is forgotten only once matchmaking.C hours, 72 by default, have
            // passed since RemovedAt. Until then it is sent with every opponent sync.
            if(rop.RemovedAt + new TimeSpan(minTimeHR, 0, 0) <= DateTime.UtcNow)
            {
                removedOpponents.Remove(rop.UID);
            }
        }

        // The cache is fully replaced by the server's set. Active opponents missing from the new
        // set stay active but are no longer cached.
        cachedOpponents.Clear();

        foreach(Opponent op in newOps.Values)
        {
            cachedOpponents.Add(op.UID, op);
        }

        foreach(Opponent op in opponents.Values)
        {
            // Only active opponents that ask for an update and appear in the new set are refreshed
            // in place, which keeps their existing references valid.
            if(op.ShouldUpdate && newOps.ContainsKey(op.UID))
            {
                op.update(newOps[op.UID]);
            }
        }
    }

    private void OnLogin(AccessToken token, string refreshToken, string grantType)
    {
        battleAccessToken = token;
    }

    public void OnLogFailed(int code, string message, string grantType)
    {
        Debug.LogWarning("Login failed with (" + code + ")" + message);
        // A 404 means the install is unknown, so a new install is registered and later login
        // checks can succeed.
        if(code == 404)
        {
            if(Debug.isDebugBuild)
            {
                Debug.LogWarning("Install id not found! Creating a new one.");
            }
            else
            {
                Debug.LogError("Install id not found! Creating a new one.");
            }
            _quanotro.RegisterInstall();
        }
    }

    private void OnInvalidAccessToken()
    {
        Debug.LogWarning("Used an invalid access token! Clearing it from memory.");
        battleAccessToken = new AccessToken();
    }

    private void OnEmpireNotFound()
    {
        Debug.LogWarning("Empire not found on server. Will create a new one!");
        _gameState.ClearEmpireCredentials();
        if(IsLogedIn)
        {
            _server.CreateEmpire(battleAccessToken);
        }
        else
        {
            Debug.LogWarning("Can't create empire need to login first.");
        }
    }


    private void OnNewEmpire(string id)
    {
        _gameState.SetNewEmpireCredentials(id);
        //Delete everything, sync will update the empire, that client won't need any data now.
        battlelogs.Clear();
        marchingOrders.Clear();
        unprocessedDefenselogs.Clear();
    }

    #region Ranking
    private void OnEmpireSync(RWEmpireData data) //Response from the server about empire info and victory points
    {
        if(SingletonMonobehaviour<RWQuanotroServices>.Instance != null && data.IsValid)
        {
            var quanoTroServices = SingletonMonobehaviour<RWQuanotroServices>.Instance;
            // Scores are posted only when the player name and both UUIDs are non-empty and the
            // player is logged in. Otherwise the sync is ignored for ranking.
            if(quanoTroServices.PlayerName != string.Empty && quanoTroServices.PlayerUuid != string.Empty && quanoTroServices.InstallUuid != string.Empty
               && quanoTroServices.IsPlayerLoggedIn)
            {
                data.SignedScores.Sauid = quanoTroServices.PlayerUuid;
                data.SignedScores.Username = quanoTroServices.PlayerName;
                data.SignedScores.Sagid = quanoTroServices.InstallUuid;

                var gameSerivce = SingletonMonobehaviour<RWWebService>.InstanceIfAvailable;
                if(gameSerivce != null && gameSerivce.IsCheater)
                {
                    data.SignedScores.IsCheater = true;
                }

                quanoTroServices.UpdateScore(data.SignedScores);
            }
        }
    }

    private void OnVersionCheckSync(int minimumBuild, int currentBuild)
    {
        // The client's build number is compared with the server's minimum. Only a lower build
        // fires the out-of-date event.
        const int clientBuild = 97;
        if(clientBuild < minimumBuild)
        {
            FireGameOutOfDateEvent(minimumBuild, currentBuild);
        }
    }
    #endregion

    private void OnBattleSync(Dictionary<string, DefenseLog> logs, List<AttackOrder> orders)
    {
        var attackOrders = new List<AttackOrder>(orders);
        foreach(var attackOrder in attackOrders)
        {
            // Orders the server acknowledged leave the unsynched queue. Anything not acknowledged
            // is sent again on the next SyncBattleLogs.
            unsynchedOrders.Remove(attackOrder);
        }
        if(logs.Count > 0)
        {
            // Any incoming attack asks for an opponent sync on the next periodic loop, so
            // attackers end up in the cache.
            _syncOpponentsSoon = true;
        }

        SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>().IncrementReceivedDefenseLogCount(logs.Count);
        
        foreach(var log in logs.Values)
        {
            // The indexer overwrites by UID, so a log received twice is stored only once.
            unprocessedDefenselogs[log.Uid] = log;
        }

    }

    #region Coroutines
    IEnumerator LateStart()
    {
        // Waits one frame so the other singletons exist before the first sync uses _quanotro and
        // _server.
        yield return 1; // Must wait for instances to be created
        StartPeriodicUpdate();
    }
    #endregion
    #endregion
}
