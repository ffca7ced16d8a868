/*
 * Puts the game's online-service controllers (player name, leaderboards, messages, friends, cloud
 * storage, gifts, friend-request rewards, inbox and news) behind one persistent singleton and
 * turns their coroutine tasks into C# events. Start builds the controllers in dependency order and
 * registers the install with the server if needed. It then starts two Unity coroutines: one
 * refreshes leaderboards hourly, the other refreshes the inbox and friend info every half hour
 * while a player is logged in. Action methods run scheduler coroutines that await a controller
 * task, raise a success or failure event and pass any error back as the task result. Queries go
 * straight to the controllers, and _isBusy is shared by registration, login and account creation.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using IXBERO.Scheduling;
using IXBERO.Core;
using IXBERO.Cloud;
using IXBERO.Storage;
using BERW;

[PersistentManager]
public class RWQuanotroServices : SingletonMonobehaviour<RWQuanotroServices>
{
	/// <summary>
	/// Names of the persistent dictionaries handed to the friends, storage, friend-request-reward
	/// and gift controllers in Start.
	/// </summary>
	private const string FriendsControllerKey = "FriendsControllerData";
	private const string StorageControllerKey = "SSPStorageController";
	private const string FriendRequestRewardLocalStorageKey = "FriendRequestRewardLocalStorage";
	private const string GiftsControllerLocalStorageKey = "GiftsControllerLocalStorage";

	/// <summary>
	/// Passed to every controller that talks to the server, together with the same numeric argument
	/// each time.
	/// </summary>
	private const string quanotroGameId = "YOUR_QUANOTRO_GAME_ID";
	public const string leaderboardName = "boards1423";
	/// <summary>
	/// Handed to the leaderboard controller in Start as the size of the top boards it keeps.
	/// </summary>
	private const int leaderboardTopSize = 50;
	/// <summary>
	/// Wait in seconds between leaderboard updates in leaderboardPeriodicUpdate: 3600 s is one
	/// hour.
	/// </summary>
	private const int leaderboardRefreshSeconds = 3600;
	/// <summary>
	/// Wait in seconds between rounds of sspInboxPeriodicUpdate: 1800 s is thirty minutes.
	/// </summary>
	private const int sspInboxRefreshSeconds = 1800;
	
    /// <summary>
    /// Event which is raised when player logs out.
    /// </summary>
    public event NoArgEventHandler LoggedOutEvent;
    /// <summary>
    /// Event which is raised when player logs in.
    /// </summary>
    public event NoArgEventHandler LoggedInEvent;
    /// <summary>
    /// Event which is raised when player fails to login.
    /// </summary>
    public event PlayernameCallFailedEventHandler LoginFailedEvent;
    /// <summary>
    /// Event which is raised when player registration is successful.
    /// </summary>
    public event NoArgEventHandler RegisteredEvent;
    /// <summary>
    /// Event which is raised when player registration fails.
    /// </summary>
    public event PlayernameCallFailedEventHandler RegisterFailedEvent;
    /// <summary>
    /// Event which is raised when friend invite is successful.
    /// </summary>
    public event FriendInvitedEventHandler FriendInvitedEvent;
    /// <summary>
    /// Event which is raised when friend invite fails.
    /// </summary>
    public event FriendCallFailedEventHandler FriendInviteFailedEvent;
    /// <summary>
    /// Event which is raised when friend invite is successfully removed.
    /// </summary>
    public event FriendInviteRemovedEventHandler FriendInviteRemovedEvent;
    /// <summary>
    /// Event which is raised when removal of a friend invitation fails
    /// </summary>
    public event FriendCallFailedEventHandler FriendInviteRemoveFailedEvent;
    /// <summary>
    /// Event which is raised when friend invites are successfully cleared.
    /// </summary>
    public event NoArgEventHandler FriendInvitesClearedEvent;
    /// <summary>
    /// Event which is raised when friends have been successfully refreshed.
    /// </summary>
    public event NoArgEventHandler FriendsRefreshedEvent;
    /// <summary>
    /// Event which is raised when friend refresh fails.
    /// </summary>
    public event FriendCallFailedEventHandler FriendRefreshFailedEvent;
    /// <summary>
    /// Event which is raised when a friend request is accepted or declined.
    /// </summary>
    public event FriendRequestProcessedEventHandler FriendRequestProcessedEvent;
    /// <summary>
    /// Event whcih is raised when friend request ooperation fails.
    /// </summary>
    public event FriendCallFailedEventHandler FriendRequestProcessFailedEvent;
    /// <summary>
    /// Event which is raised when sending gift fails. This could be because quanotroRW is not logged in etc.
    /// </summary>
    public event GiftCallFailedEventHandler SendGiftFailedEvent;
    /// <summary>
    /// Event which is raised when a gift has been successfuly sent.
    /// </summary>
    public event GiftSentEventHandler GiftSentEvent;
    /// <summary>
    /// Event which is raised when retrieval of gift inbox fails.
    /// </summary>
    public event GiftCallFailedEventHandler GiftInboxRetrieveFailedEvent;
    /// <summary>
    /// Event which is raised when a new set of gifts is available.
    /// </summary>
    public event GiftInboxRetrievedEventHandler GiftInboxRetrievedEvent;
    /// <summary>
    /// Event which is raised when inbox has been successfully refreshed.
    /// </summary>
    public event InboxRefreshedEventHandler InboxRefreshedEvent;
    /// <summary>
    /// Event which is raised when an error occurs in asynchronous fetching of quanotro inbox.
    /// </summary>
    public event InboxRefreshFailedEventHandler InboxRefreshFailedEvent;
    /// <summary>
    /// Event which is raised when there are changes in news inbox.
    /// </summary>
    public event NewsInboxChangedEventHandler NewsInboxChangedEvent;

    /// <summary>
    /// Each Fire helper null-checks its event first, because invoking an event that has no
    /// subscribers would throw a NullReferenceException.
    /// </summary>
    private void FireFriendInviteRemoveFailedEvent(FriendErrors errorcode)
    {
        if (FriendInviteRemoveFailedEvent != null)
            FriendInviteRemoveFailedEvent(errorcode);
    }
    private void FireLoggedOutEvent()
    {
        if (LoggedOutEvent != null)
            LoggedOutEvent();
    }
    private void FireLoginFailedEvent(PlayernameErrors errorcode)
    {
        if (LoginFailedEvent != null)
            LoginFailedEvent(errorcode);
    }
    private void FireRegisteredEvent()
    {
        if (RegisteredEvent != null)
            RegisteredEvent();
    }
    private void FireRegisterFailedEvent(PlayernameErrors errorcode)
    {
        if (RegisterFailedEvent != null)
            RegisterFailedEvent(errorcode);
    }
    private void FireLoggedInEvent()
    {
        if (LoggedInEvent != null)
            LoggedInEvent();
    }
    private void FireFriendInvitedEvent(string friend)
    {
        if (FriendInvitedEvent != null)
            FriendInvitedEvent(friend);
    }
    private void FireFriendInviteFailedEvent(FriendErrors errorcode)
    {
        if (FriendInviteFailedEvent != null)
            FriendInviteFailedEvent(errorcode);
    }
    private void FireFriendInviteRemovedEvent(IFriend friend)
    {
        if (FriendInviteRemovedEvent != null)
            FriendInviteRemovedEvent(friend);
    }
    private void FireFriendInvitesClearedEvent()
    {
        if (FriendInvitesClearedEvent != null)
            FriendInvitesClearedEvent();
    }
    private void FireFriendsRefreshedEvent()
    {
        if (FriendsRefreshedEvent != null)
            FriendsRefreshedEvent();
    }
    private void FireFriendRefreshFailedEvent(FriendErrors errorcode)
    {
        if (FriendRefreshFailedEvent != null)
            FriendRefreshFailedEvent(errorcode);
    }
    private void FireFriendRequestProcessedEvent(IFriend friend, bool accepted)
    {
        if (FriendRequestProcessedEvent != null)
            FriendRequestProcessedEvent(friend, accepted);
    }
    private void FireFriendRequestProcessFailedEvent(FriendErrors errorcode)
    {
        if (FriendRequestProcessFailedEvent != null)
            FriendRequestProcessFailedEvent(errorcode);
    }
    private void FireSendGiftFailedEvent(GiftErrors errorcode)
    {
        if (SendGiftFailedEvent != null)
            SendGiftFailedEvent(errorcode);
    }
    private void FireGiftSentEvent(IGift gift, IFriend friend)
    {
        if (GiftSentEvent != null)
            GiftSentEvent(gift, friend);
    }
    private void FireGiftInboxRetrieveFailedEvent(GiftErrors errorcode)
    {
        if (GiftInboxRetrieveFailedEvent != null)
            GiftInboxRetrieveFailedEvent(errorcode);
    }
    private void FireGiftInboxRetrievedEvent(IList<IGift> gifts)
    {
        if (GiftInboxRetrievedEvent != null)
            GiftInboxRetrievedEvent(gifts);
    }
    private void FireInboxRefreshedEvent(Inbox newInbox)
    {
        if (InboxRefreshedEvent != null)
            InboxRefreshedEvent(newInbox);
    }
    private void FireInboxRefreshFailedEvent(InboxErrors errorcode)
    {
        if (InboxRefreshFailedEvent != null)
            InboxRefreshFailedEvent(errorcode);
    }
    private void FireNewsInboxChangedEvent()
    {
        if (NewsInboxChangedEvent != null)
            NewsInboxChangedEvent();
    }

    /// <summary>
    /// All controllers are created in Start, so every member that forwards to them must not be used
    /// before Start has run.
    /// </summary>
    private IPlayernameController _playernameController;
	private ILeaderboardController _leaderboardController;
	private IFriendsController _friendsController;
	private IMessageController _messageController;
	private ISSPStorageController _storageController;
    private GiftController _giftController;
    private FriendRequestRewardController _friendRequestRewardController;
    private SSPInboxController _inboxController;
    private INewsController _newsController;
	private IScheduler _scheduler;
	/// <summary>
	/// Set to true at the start of install registration, login and account creation, and set back
	/// to false on each success and failure exit of those coroutines.
	/// </summary>
	private bool _isBusy = false;

	/// <summary>
	/// If some operation is going on, which might take some time.
	/// such as registration, login, refresh friend list etc.
	/// </summary>
	public bool IsBusy
	{
		get
		{
			return _isBusy;
		}
	}

	/// <summary>
	/// The identity and secret properties read straight from the player name controller and hold no
	/// cached copy here.
	/// </summary>
	public string InstallUuid
	{
		get
		{
			return _playernameController.InstallUuid;
		}
	}

	public string PlayerName
	{
		get { return _playernameController.PlayerName; }
	}

	public string PlayerUuid
	{
		get { return _playernameController.PlayerUuid; }
	}

	public string InstallSecret
	{
		get { return _playernameController.InstallSecret; }
	}
	
	/// <summary>
	/// is the app linked to a quanotro player
	/// </summary>
	public bool IsPlayerLoggedIn
	{
		get { return _playernameController.IsPlayerLoggedIn; }
	}


    /// <summary>
    /// Construction order matters: each controller is built only after the controllers it takes as
    /// arguments, for example the storage controller after the message and player name controllers,
    /// and the inbox controller after the friends and gift controllers.
    /// </summary>
    protected void Start()
    {
        _scheduler = ServiceLocator.Find<IScheduler>();

        _playernameController = new PlayernameController(_scheduler, quanotroGameId, 97);
        // The device country code is passed along with the board name, top size and refresh
        // interval.
        _leaderboardController = new LeaderboardController(_scheduler, _playernameController, leaderboardName, LanvoRix.Singleton<GameInterface>.Instance.GetCountryCode(), leaderboardTopSize, leaderboardRefreshSeconds, quanotroGameId, 97);
        _messageController = new MessageController(_playernameController, _scheduler, quanotroGameId, 97);
        // The friends and storage controllers persist to Forever-lifecycle storage.
        _friendsController = new FriendsController(_playernameController, _scheduler, Storage.Get(StorageLifecycle.Forever).GetDictionary(FriendsControllerKey), quanotroGameId, 97);
		_storageController = new SSPStorageController(_messageController, _playernameController, _scheduler, Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageControllerKey));
        // The gift and friend-request-reward controllers use Game-lifecycle storage instead.
        _giftController = new GiftController(_storageController, _messageController, _scheduler, _playernameController, Storage.Get(StorageLifecycle.Game).GetDictionary(GiftsControllerLocalStorageKey));
        _friendRequestRewardController = new FriendRequestRewardController(_storageController, _scheduler, _friendsController, Storage.Get(StorageLifecycle.Game).GetDictionary(FriendRequestRewardLocalStorageKey));
        _inboxController = new SSPInboxController(_scheduler, _friendsController, _giftController);
        _newsController = new RWNews(this);
        // Re-raises news changes through this class's own NewsInboxChangedEvent; the handler is
        // removed again in OnDestroy.
        _newsController.NewsInboxChangedEvent += FireNewsInboxChangedEvent;
		
		// On a fresh install, registration runs first and starts the periodic loops only if it
		// succeeds; an install that is already registered starts them at once.
		if(!_playernameController.IsInstallRegistered)
		{
			// DoRegisterInstall yields IYieldStatement values, so it runs on the scheduler, while
			// the periodic loops yield WaitForSeconds and run as Unity coroutines.
			_scheduler.StartCoroutine(DoRegisterInstall());
		} 
        else
        {
            StartCoroutine(leaderboardPeriodicUpdate());
            StartCoroutine(sspInboxPeriodicUpdate());
        }
        // Gift amount and limit come from the web service only when its instance is available;
        // otherwise the gift controller keeps its own settings.
        RWWebService ws = RWWebService.InstanceIfAvailable;
        if (ws != null)
        {
            _giftController.SetGiftVariables(ws.GiftAmount, ws.GiftLimit);
        }
    }
    /// <summary>
    /// Unsubscribes the handler added in Start so the news controller holds no delegate to this
    /// object after it is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _newsController.NewsInboxChangedEvent -= FireNewsInboxChangedEvent;
    }

    #region Registration

	/// <summary>
	/// Awaits install registration on the server, and on success starts the leaderboard and inbox
	/// loops.
	/// </summary>
	private IEnumerator<IYieldStatement> DoRegisterInstall()
	{
		_isBusy = true;
        ICoroutineTask<PlayernameErrors?> reg = _playernameController.RegisterInstall();

        yield return reg;
        // A NoInternet failure is logged as a warning and any other error as an error. In both
        // cases the coroutine ends without starting the periodic loops, so no periodic updates run
        // for the rest of this session.
        if (reg.Error.HasValue)
        {
            if (reg.Error.Value == PlayernameErrors.NoInternet)
                Debug.LogWarning("This game failed to register with server. Error: " + reg.Error.Value.ToString());
            else
                Debug.LogError("This game failed to register with server! Error: " + reg.Error.Value.ToString());

            _isBusy = false;
            yield break;
        }
				
        _isBusy = false;
        StartCoroutine(leaderboardPeriodicUpdate());
        StartCoroutine(sspInboxPeriodicUpdate());
	}

    /// <summary>
    /// Updates leaderboards at once and then every leaderboardRefreshSeconds, for as long as this
    /// component's coroutines keep running. The loop has no exit of its own.
    /// </summary>
    private IEnumerator leaderboardPeriodicUpdate()
    {
        while (true)
        {
            _leaderboardController.UpdateLeaderboards();
            yield return new WaitForSeconds(leaderboardRefreshSeconds);
        }
    }

    /// <summary>
    /// Each round checks login again, so the loop keeps running while logged out and resumes
    /// refreshing as soon as a player logs in.
    /// </summary>
    private IEnumerator sspInboxPeriodicUpdate()
    {
        while (true)
        {
            if(_playernameController.IsPlayerLoggedIn)
            {
                RefreshInbox();
                // An empty dictionary is passed, so this friends update sends no new info.
                _friendsController.UpdateInfo(new Dictionary<string, object>());
            }
            yield return new WaitForSeconds(sspInboxRefreshSeconds);
        }
    }

    /// <summary>
    /// Starts the task and does not return it, so callers learn the outcome only through
    /// LoggedInEvent or LoginFailedEvent.
    /// </summary>
    public void LoginQuanoTroPlayer(string username, string password)
    {
		CoTask<PlayernameErrors?>.CreateAndStart(DoLoginQuanoTroPlayer(username, password), _scheduler);
	}

    /// <summary>
    /// Callers learn the outcome through RegisteredEvent plus LoggedInEvent, or through
    /// RegisterFailedEvent or LoginFailedEvent.
    /// </summary>
    public void CreateQuanoTroPlayer(string username, string password)
    {
		CoTask<PlayernameErrors?>.CreateAndStart(DoCreateQuanotroPlayer(username, password), _scheduler);
	}

    /// <summary>
    /// Logout is synchronous, so LoggedOutEvent is raised right after the controller call.
    /// </summary>
    public void LogoutQuanoTroPlayer()
    {
        _playernameController.LogOutPlayer();
        FireLoggedOutEvent();
    }

    /// <summary>
    /// True only when a player is logged in and the install is also linked to a player name.
    /// </summary>
    public bool IsLinkedAndHasRefreshTokens()
    {
        return _playernameController.IsPlayerLoggedIn && _playernameController.IsLinkedToPlayerName;
    }

	public bool IsValidPlayername(string name)
	{
		return _playernameController.IsValidPlayername(name);
	}

	public bool IsValidPassword(string password)
	{
		return _playernameController.IsValidPassword(password);
	}

	/// <summary>
	/// Returns the controller's task directly. Unlike the registration in Start, it does not set
	/// _isBusy and does not start the periodic loops.
	/// </summary>
	public ICoroutineTask<PlayernameErrors?> RegisterInstall()
	{
		return _playernameController.RegisterInstall();
	}

	public void ClearInstall()
	{
		_playernameController.ClearInstall();
	}

	/// <summary>
	/// Login takes two steps: linking the install to the player name, then a friends update. A
	/// failure in either step raises LoginFailedEvent, and LoggedInEvent follows only when both
	/// succeed.
	/// </summary>
	private IEnumerator<IYieldStatement> DoLoginQuanoTroPlayer(string username, string password)
	{
		_isBusy = true;
		ICoroutineTask<PlayernameErrors?> loginCall = _playernameController.LinkToPlayerName(username, password);
		
		yield return loginCall;
		
		// On a link failure the controller's own error code is passed to the event and returned as
		// the task result.
		if(loginCall.Error != null)
        {
            _isBusy = false;
			FireLoginFailedEvent(loginCall.Error.Value);
			yield return CoTask<PlayernameErrors?>.Return(loginCall.Error);
		}

		//This is a fake friends list update just so we get the refresh token right away
		ICoroutineTask<FriendErrors?> friendUpdate = _friendsController.UpdateInfo(new Dictionary<string, object>());
		
		yield return friendUpdate;

		// Friend errors are turned into player name errors. For example, FriendErrors.NoInternet
		// becomes PlayernameErrors.NoInternet, while LostRefreshToken and every other code become
		// LostValidRefreshToken.
		if(friendUpdate.Error != null)
		{
			PlayernameErrors error = PlayernameErrors.GeneralError;
			switch(friendUpdate.Error.Value)
			{
				case FriendErrors.NoInternet:
					error = PlayernameErrors.NoInternet;
					break;
				case FriendErrors.LostRefreshToken:
					error = PlayernameErrors.LostValidRefreshToken;
					break;
				default:
					error = PlayernameErrors.LostValidRefreshToken;
					break;
			}    
			
			_isBusy = false;
            FireLoginFailedEvent(error);
			yield return CoTask<PlayernameErrors?>.Return(error);
		}

        // _isBusy is cleared before the event is raised, so handlers already see IsBusy as false.
        _isBusy = false;
        FireLoggedInEvent();
        
		yield break;
	}


	/// <summary>
	/// Same two-step flow as login, but the first step creates the player name. On full success
	/// both RegisteredEvent and LoggedInEvent are raised.
	/// </summary>
	private IEnumerator<IYieldStatement> DoCreateQuanotroPlayer(string username, string password)
	{
		_isBusy = true;
		ICoroutineTask<PlayernameErrors?> coTask = _playernameController.CreatePlayerName(username, password);
		
		yield return coTask;
		
		if(coTask.Error != null)
        {
            _isBusy = false;
			FireRegisterFailedEvent(coTask.Error.Value);
			yield return CoTask<PlayernameErrors?>.Return(coTask.Error);
		}

		//This is a fake friends list update just so we get the refresh token right away
		ICoroutineTask<FriendErrors?> friendUpdate = _friendsController.UpdateInfo(new Dictionary<string, object>());
		
		yield return friendUpdate;

		if(friendUpdate.Error != null)
		{
			PlayernameErrors error = PlayernameErrors.GeneralError;
			switch(friendUpdate.Error.Value)
			{
				case FriendErrors.NoInternet:
					error = PlayernameErrors.NoInternet;
					break;
				case FriendErrors.LostRefreshToken:
					error = PlayernameErrors.LostValidRefreshToken;
					break;
				default:
					error = PlayernameErrors.LostValidRefreshToken;
					break;
			}

			_isBusy = false;
            // A failure of the follow-up friends update is reported through LoginFailedEvent, not
            // RegisterFailedEvent, even though the name has already been created.
            FireLoginFailedEvent(error);
			yield return CoTask<PlayernameErrors?>.Return(error);
		}

        _isBusy = false;
        FireRegisteredEvent();
        FireLoggedInEvent();

		yield break;
	}

	#endregion

	#region Leaderboards

	// local/ top are both populated after a call  to UpdateLeaderboards()
	public Leaderboard GetGlobalTop()
	{
		return _leaderboardController.GetGlobalTop();
	}

	public Leaderboard GetGlobalLocal()
	{
		return _leaderboardController.GetGlobalLocal();
	}

	public Leaderboard GetCountryTop()
	{
		return _leaderboardController.GetCountryTop();
	}

	public Leaderboard GetCountryLocal()
	{
		return _leaderboardController.GetCountryLocal();
	}

    /// <summary>
    /// Scores sent while no player is logged in are dropped here; nothing queues them for later.
    /// </summary>
    public void UpdateScore(IScoreRecord record)
    {
        if (_playernameController.IsPlayerLoggedIn)
        {
            _leaderboardController.UpdateScore(record);
        }
	}

	#endregion

	#region Friends
    /// <summary>
    /// The four list properties pass through the friends controller's current lists and do not
    /// refresh them; RefreshFriendList does that.
    /// </summary>
    public IEnumerable<IFriend> Invites
    {
        get { return _friendsController.Invites; }
    }

    public IEnumerable<string> Invited
    {
        get { return _friendsController.Invited; }
    }

    public IEnumerable<IFriend> Friends
    {
        get { return _friendsController.Friends; }
    }

    public IEnumerable<string> KnownFriends
    {
        get { return _friendsController.KnownFriends; }
    }

    /// <summary>
    /// Returns the running task and also raises FriendInvitedEvent or FriendInviteFailedEvent, so
    /// callers can use either one.
    /// </summary>
    public ICoroutineTask<FriendErrors?> Invite(string name)
    {
        return CoTask<FriendErrors?>.CreateAndStart(DoInvite(name), _scheduler);
    }

    public void MarkFriendKnown(string friend)
    {
        _friendsController.MarkFriendKnown(friend);
    }

    public void UnmarkFriendKnown(string friend)
    {
        _friendsController.UnmarkFriendKnown(friend);
    }

    /// <summary>
    /// Starts the refresh and discards its task; the result arrives as FriendsRefreshedEvent or
    /// FriendRefreshFailedEvent.
    /// </summary>
    public void RefreshFriendList()
    {
        CoTask<FriendErrors?>.CreateAndStart(DoRefreshFriendList(), _scheduler);
    }

    public void RemoveInvite(IFriend friend)
    {
        CoTask<FriendErrors?>.CreateAndStart(DoRemoveInvite(friend), _scheduler);
    }

    /// <summary>
    /// Returns the friends controller's task directly, without the event-raising wrapper used by
    /// the other friend calls.
    /// </summary>
    public ICoroutineTask<FriendErrors?> RemoveAllInvites()
    {
        return _friendsController.RemoveAllInvites();
    }

    /// <summary>
    /// Accept and Block both raise FriendRequestProcessedEvent, with accepted set to true for
    /// Accept and false for Block.
    /// </summary>
    public ICoroutineTask<FriendErrors?> Accept(IFriend friend)
    {
        return CoTask<FriendErrors?>.CreateAndStart(DoAccept(friend), _scheduler);
    }

    public ICoroutineTask<FriendErrors?> Block(IFriend friend)
    {
        return CoTask<FriendErrors?>.CreateAndStart(DoBlock(friend), _scheduler);
    }
    #endregion

    #region Gifts

    public bool CanSendGift(IFriend friend)
    {
        return _giftController.CanSendGift(friend);
    }

    public long GiftCurrencyAmount
    {
        get { return _giftController.GiftCurrencyAmount; }
    }

    public List<IGift> Gifts
    {
        get { return _giftController.Gifts; }
    }

    /// <summary>
    /// SendGift and GiftInbox discard their tasks; outcomes come only through the gift events.
    /// </summary>
    public void SendGift(IGift gift, IFriend friend)
    {
        CoTask<GiftErrors?>.CreateAndStart(DoSendGift(gift, friend), _scheduler);
    }
    public void GiftInbox()
    {
        CoTask<IList<IGift>, GiftErrors?>.CreateAndStart(DoGiftInbox(), _scheduler);
    }

    /// <summary>
    /// Claiming gifts and friend rewards, and reading the message inbox, return the controller
    /// tasks unchanged and raise no events from this class.
    /// </summary>
    public ICoroutineTask<IList<IGift>, MessageErrors?> CoClaimGifts(IList<IGift> allGifts)
    {
        return _giftController.ClaimGifts(allGifts);
    }

    public ICoroutineTask<IList<IFriend>, MessageErrors?> CoClaimFriendRewards(IList<IFriend> allFriendInvites)
    {
        return _friendRequestRewardController.ClaimFriendRewards(allFriendInvites);
    }

    public ICoroutineTask<List<IReceivedMessage>, MessageErrors?> CoInbox()
    {
        return _messageController.Inbox();
    }

    #endregion

    #region SSP Inbox

    /// <summary>
    /// Also called by sspInboxPeriodicUpdate every half hour while logged in; the result arrives as
    /// InboxRefreshedEvent or InboxRefreshFailedEvent.
    /// </summary>
    public void RefreshInbox()
    {
        CoTask<Inbox, InboxErrors?>.CreateAndStart(DoRefreshInbox(), _scheduler);
    }

    #endregion

    #region News

    /// <summary>
    /// News reads and MarkAsRead are synchronous calls into the news controller; changes are
    /// reported by NewsInboxChangedEvent, which is re-raised from Start's subscription.
    /// </summary>
    public IList<INewsMessage> NewsInbox
    {
        get { return _newsController.NewsInbox; }
    }

    public void MarkAsRead(INewsMessage message)
    {
        _newsController.MarkAsRead(message);
    }

    public int UnreadNewsMessagesCount
    {
        get { return _newsController.UnreadNewsMessagesCount; }
    }

    #endregion

    /// <summary>
    /// Only duplicate, profane, not-found and wrong-password errors get their own text; NoInternet
    /// and every other code map to the general error key.
    /// </summary>
    public string LocalizeServerErrorCode(PlayernameErrors errorcode)
	{
		switch(errorcode)
		{
			case PlayernameErrors.DuplicatePlayername:
				return Localization.Get("quanotro.create.duplicate_playername");
			case PlayernameErrors.ProfanePlayername:
				return Localization.Get("quanotro.create.profane_playername");

			case PlayernameErrors.PlayernameNotFound:
				return Localization.Get("quanotro.login.username_notfound");
			case PlayernameErrors.IncorrectPassword:
				return Localization.Get("quanotro.login.incorrect_password");

			case PlayernameErrors.NoInternet:
                return Localization.Get("quanotro.general_error");

			default:
				return Localization.Get("quanotro.general_error");
		}
	}

    /// <summary>
    /// Every friend error code, listed or not, returns the general error text.
    /// </summary>
    public string LocalizeServerErrorCode(FriendErrors errorcode)
    {
        switch (errorcode)
        {
            case FriendErrors.GeneralError:
                return Localization.Get("quanotro.general_error");
            case FriendErrors.LostRefreshToken:
                return Localization.Get("quanotro.general_error");
            case FriendErrors.NoInternet:
                return Localization.Get("quanotro.general_error");
            default:
                return Localization.Get("quanotro.general_error");
        }
    }
    
    /// <summary>
    /// Every inbox error code returns the general error text as well.
    /// </summary>
    public string LocalizeServerErrorCode(InboxErrors errorcode)
    {
        switch (errorcode)
        {
            case InboxErrors.NoInternet:
                return Localization.Get("quanotro.general_error");
            case InboxErrors.PlayernamesNotLoggedIn:
                return Localization.Get("quanotro.general_error");
            default:
                return Localization.Get("quanotro.general_error");
        }
    }

    /// <summary>
    /// AlreadyClaimed and MaxReached use the gift menu keys; PlayernamesNotLoggedIn and all other
    /// codes use the general error key.
    /// </summary>
    public string LocalizeServerErrorCode(GiftErrors errorcode)
    {
        switch (errorcode)
        {
            case GiftErrors.AlreadyClaimed:
                return Localization.Get("sspmenu.alreadyclaimed");
            case GiftErrors.MaxReached:
                return Localization.Get("sspmenu.maxgiftsreached");
            case GiftErrors.PlayernamesNotLoggedIn:
                return Localization.Get("quanotro.general_error");
            default:
                return Localization.Get("quanotro.general_error");
        }
    }

    #region FriendRequest Routines

    /// <summary>
    /// On success the event carries the name exactly as the caller passed it, not a friend object.
    /// </summary>
    private IEnumerator<IYieldStatement> DoInvite(string name)
    {
        ICoroutineTask<FriendErrors?> addFriendRequest = _friendsController.Invite(name);

        yield return addFriendRequest;

        if (addFriendRequest.Error != null)
        {
            FireFriendInviteFailedEvent(addFriendRequest.Error.Value);
            yield return CoTask<FriendErrors?>.Return(addFriendRequest.Error);
        }
        
        FireFriendInvitedEvent(name);
    }

    /// <summary>
    /// On success the same friend object the caller passed is handed to FriendInviteRemovedEvent.
    /// </summary>
    private IEnumerator<IYieldStatement> DoRemoveInvite(IFriend friend)
    {
        ICoroutineTask<FriendErrors?> removeInviteRequest = _friendsController.RemoveInvite(friend);

        yield return removeInviteRequest;

        if (removeInviteRequest.Error != null)
        {
            FireFriendInviteRemoveFailedEvent(removeInviteRequest.Error.Value);
            yield return CoTask<FriendErrors?>.Return(removeInviteRequest.Error);
        }
        
        FireFriendInviteRemovedEvent(friend);
    }

    /// <summary>
    /// Refreshes the friend lists in the friends controller and then raises FriendsRefreshedEvent;
    /// failures raise FriendRefreshFailedEvent with the controller's error code.
    /// </summary>
    private IEnumerator<IYieldStatement> DoRefreshFriendList()
    {
        ICoroutineTask<FriendErrors?> refreshCall = _friendsController.RefreshLists();
        
        yield return refreshCall;

        if (refreshCall.Error != null)
        {
            FireFriendRefreshFailedEvent(refreshCall.Error.Value);
            yield return CoTask<FriendErrors?>.Return(refreshCall.Error);
        }

        FireFriendsRefreshedEvent();
    }

    private IEnumerator<IYieldStatement> DoRemoveAllInvites()
    {
        ICoroutineTask<FriendErrors?> removeCall = _friendsController.RemoveAllInvites();

        yield return removeCall;
        
        if(removeCall != null)
            yield return CoTask<FriendErrors?>.Return(removeCall.Error);

        FireFriendInvitesClearedEvent();
    }

    /// <summary>
    /// On failure the error goes to FriendRequestProcessFailedEvent, the same event DoBlock uses.
    /// </summary>
    private IEnumerator<IYieldStatement> DoAccept(IFriend friend)
    {
        ICoroutineTask<FriendErrors?> task = _friendsController.Accept(friend);
        yield return task;

        if(task.Error != null)
        {
            FireFriendRequestProcessFailedEvent(task.Error.Value);
            yield return CoTask<FriendErrors?>.Return(task.Error);
        }
        
        FireFriendRequestProcessedEvent(friend, true);
    }

    private IEnumerator<IYieldStatement> DoBlock(IFriend friend)
    {
        ICoroutineTask<FriendErrors?> task = _friendsController.Block(friend);
        yield return task;

        if (task.Error != null)
        {
            FireFriendRequestProcessFailedEvent(task.Error.Value);
            yield return CoTask<FriendErrors?>.Return(task.Error);
        }
        
        FireFriendRequestProcessedEvent(friend, false);
    }

    #endregion

    #region GiftRoutines

    /// <summary>
    /// The gift and friend from the call are passed to GiftSentEvent unchanged, so handlers can
    /// update the sender's view.
    /// </summary>
    private IEnumerator<IYieldStatement> DoSendGift(IGift gift, IFriend friend)
    {
        ICoroutineTask<GiftErrors?> task = _giftController.SendGift(gift, friend);
        yield return task;
        if (task.Error != null)
        {
            FireSendGiftFailedEvent(task.Error.Value);
            yield return CoTask<GiftErrors?>.Return(task.Error);
        }

        FireGiftSentEvent(gift, friend);
    }

    /// <summary>
    /// On success the event carries the controller task's Result list; on failure it carries only
    /// the error code.
    /// </summary>
    private IEnumerator<IYieldStatement> DoGiftInbox()
    {
        ICoroutineTask<IList<IGift>, GiftErrors?> task = _giftController.Inbox();
        yield return task;

        if (task.Error != null)
        {
            FireGiftInboxRetrieveFailedEvent(task.Error.Value);
            yield return CoTask<IList<IGift>, GiftErrors?>.Return(task.Error);
        }
        FireGiftInboxRetrievedEvent(task.Result);
    }

    #endregion

    #region InboxRoutines

    /// <summary>
    /// Refreshes through the inbox controller, which was built over the friends and gift
    /// controllers in Start, and passes the resulting Inbox to InboxRefreshedEvent.
    /// </summary>
    private IEnumerator<IYieldStatement> DoRefreshInbox()
    {
        ICoroutineTask<Inbox, InboxErrors?> task = _inboxController.RefreshLists();

        yield return task;

        if (task.Error != null)
        {
            FireInboxRefreshFailedEvent(task.Error.Value);
            yield return CoTask<Inbox, InboxErrors?>.Return(task.Error);
        }
        FireInboxRefreshedEvent(task.Result);
    }

    /// <summary>
    /// Handler signatures for the events above: failure events carry only an error code, and
    /// success events carry the affected name, friend, gift or inbox.
    /// </summary>
    public delegate void NoArgEventHandler();
    public delegate void PlayernameCallFailedEventHandler(PlayernameErrors errorcode);
    public delegate void FriendInvitedEventHandler(string name);
    public delegate void FriendCallFailedEventHandler(FriendErrors errorcode);
    public delegate void FriendInviteRemovedEventHandler(IFriend friend);
    public delegate void FriendRequestProcessedEventHandler(IFriend friend, bool accepted);
    public delegate void GiftCallFailedEventHandler(GiftErrors errorcode);
    public delegate void GiftSentEventHandler(IGift gift, IFriend friend);
    public delegate void GiftInboxRetrievedEventHandler(IList<IGift> giftInbox);
    public delegate void InboxRefreshedEventHandler(Inbox newInbox);
    public delegate void InboxRefreshFailedEventHandler(InboxErrors errorcode);

    #endregion
}
