/*
 * Runs the game's account and social flows against the SocialPlatform test server, which keeps its
 * accounts across restarts while each later Install wipes the local saves so it acts as a new
 * install. Tests create and log in players, exchange invites and gifts, and post scores. They
 * check the login, register, menu, inbox, gift and leaderboard popups by finding children by path
 * and sending OnClick. The started flag lets the first Install start the game directly and makes
 * later calls restart it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrareVo;
using IXBERO.Cloud;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
	/// <summary>
	/// The first Install sets this, so later calls restart the running game before starting it
	/// again.
	/// </summary>
	private bool started;

	public SocialTests()
	{
		// Each test begins with an empty platform, holding no installs, accounts or scores from an
		// earlier test.
		SocialPlatform.Reset();
	}

	private static RWQuanotroServices Q { get { return RWQuanotroServices.Instance; } }
	private static T Open<T>() where T : PopupController { return PopupManager.Instance.FindOpenPopup<T>(); }
	private static GameObject Child(Component c, string path) { return c.transform.Find(path).gameObject; }
	private static void Click(Component c, string path) { Child(c, path).SendMessage("OnClick"); }
	private static string Text(Component c, string path) { return Child(c, path).GetComponent<UILabel>().text; }
	private static void Type(Component c, string path, string text) { Child(c, path).GetComponent<UIInput>().value = text; }
	private static void ClickSocialButton() { GameObject.Find("/UIRoot/HUD/socialButton").SendMessage("OnClick"); }
	private static void OpenInbox() { PopupManager.Instance.CreatePopup<InboxView>().Show(); }
	private static long Gold { get { return IXBERO.Core.SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>().Balance.GetValue("Gold"); } }

	private static string Notice() // the topmost message's title; the message is OKed
	{
		GenericPopupController notice = Open<GenericPopupController>();
		notice.OK();
		return ((GenericPopupView)notice.popupView).title.text;
	}

	/// <summary>
	/// Starts the game on a new install (saves deleted; the platform lives on) with name created, or
	/// else logged in, unless it is null.
	/// </summary>
	private RWQuanotroServices Install(string name = null, bool create = true)
	{
		// Deleting only the top-level files of the persistent data path drops the saved install
		// and player. The next start then registers anew while the platform keeps the accounts.
		if (started)
		{
			Restart();
			Array.ForEach(Directory.GetFiles(Application.persistentDataPath), File.Delete);
		}
		started = true;
		StartGame();
		// The create argument chooses between creating the name and logging into it. Both use the
		// same password, so a later login in a test needs no other one.
		if (name != null && create) Q.CreateQuanoTroPlayer(name, "secret1");
		else if (name != null) Q.LoginQuanoTroPlayer(name, "secret1");
		return Q;
	}

	private static void PostScore(string sagid, string name, int score)
	{
		string token;
		// The current install's credentials are exchanged for a token, and the expiry is
		// discarded.
		SocialPlatform.AccessToken(Q.InstallUuid, Q.InstallSecret, null, out token, out DateTime expires);
		// The score is posted under whatever id and name are passed, not the logged-in player's,
		// which lets a test add a rival's score.
		SocialPlatform.PostScore(token, "boards1423", new LeaderboardEntry(sagid, name, score, 0, 0, 0, 0), "", false);
	}

	[Fact]
	public void FirstStartRegistersTheInstallThenStartsTheLoopsAndTheNextStartKnowsIt()
	{
		// Offline, registration fails with a warning and the install id stays empty. Back online,
		// the next start registers, and later starts keep the same id.
		SocialPlatform.Online = false;
		StartGame();
		Assert.Contains("Warning: This game failed to register with server. Error: NoInternet", Logs);
		Assert.Equal("", Q.InstallUuid);
		SocialPlatform.Online = true;
		Restart();
		StartGame();
		string install = Q.InstallUuid;
		Assert.NotEqual("", install);
		Q.CreateQuanoTroPlayer("Anna", "secret1");
		PostScore("rival", "Rival", 50);
		Restart();
		StartGame();
		Assert.Equal(install, Q.InstallUuid);
		// The posted rival score is the only entry of the global top after the restart.
		Assert.Equal("Rival", Assert.Single(Q.GetGlobalTop().Records).Username);
		Assert.Equal("Welcome, Anna", Assert.Single(Q.NewsInbox).Header); // the inbox loop refreshed
	}

	[Fact]
	public void RegisterNeedsValidInputAndTheTermsCleansTheNameAndRefusesATakenOne()
	{
		Install("Anna").LogoutQuanoTroPlayer();
		ClickSocialButton();
		Click(Open<QuanoTroLoginController>(), "registerButton");
		var view = (QuanoTroRegisterView)Open<QuanoTroRegisterController>().popupView;
		// As typed, the create button stays disabled and the tick hidden until the terms button is
		// pressed.
		Type(view, "usernameInput", "{B}o\u0001b\u00a9^+");
		Type(view, "passwordInput", "secret1");
		Assert.False(view.createButton.isEnabled || view.tick.gameObject.activeSelf);
		Click(view, "termsButton");
		Assert.True(view.createButton.isEnabled && view.tick.gameObject.activeSelf);
		// A five-letter password disables create again, and the seven-letter one enables it.
		Type(view, "passwordInput", "short");
		Assert.False(view.createButton.isEnabled);
		Type(view, "passwordInput", "secret1");
		// The taken name typed in another case is refused as a duplicate, and the register popup
		// stays open.
		Type(view, "usernameInput", "anna");
		Click(view, "createButton");
		Assert.Equal("quanotro.create.duplicate_playername", Notice());
		Assert.NotNull(Open<QuanoTroRegisterController>());
		Type(view, "usernameInput", "{B}o\u0001b\u00a9^+");
		Click(view, "createButton");
		Assert.Null(Open<QuanoTroRegisterController>());
		Assert.Equal("Bob", Q.PlayerName);
		Assert.True(Q.IsLinkedAndHasRefreshTokens());
	}

	[Fact]
	public void LoginRefusesAWrongPasswordWelcomesBackAndTheMenuLogsOut()
	{
		Install("Anna").LogoutQuanoTroPlayer();
		ClickSocialButton();
		// The login popup is prefilled with the name of the player who logged out.
		var login = (QuanoTroLoginView)Open<QuanoTroLoginController>().popupView;
		Assert.Equal("Anna", login.usernameInput.value);
		// A wrong password shows its message and keeps the popup open. The right one shows the
		// welcome back message and closes it.
		Type(login, "passwordInput", "wrong11");
		Click(login, "loginButton");
		Assert.Equal("quanotro.login.incorrect_password", Notice());
		Assert.NotNull(Open<QuanoTroLoginController>());
		Type(login, "passwordInput", "secret1");
		Click(login, "loginButton");
		Assert.Equal("sspmenu.welcome_back", Notice());
		Assert.Null(Open<QuanoTroLoginController>());
		ClickSocialButton();
		// Logging out from the player screen also closes the menu behind it.
		Click(Open<QuanoTroMenuController>(), "ButtonYou");
		var logout = (QuanoTroLogoutView)Open<QuanoTroLogoutController>().popupView;
		Assert.Equal("Anna", logout.playerName.text);
		Click(logout, "logoutButton");
		Assert.False(Q.IsPlayerLoggedIn);
		Assert.Null(Open<QuanoTroLogoutController>());
		Assert.Null(Open<QuanoTroMenuController>());
	}

	[Fact]
	public void MenuBadgeLightsForNewsAndInvitesAndItsButtonsOpenTheScreens()
	{
		Install("Anna");
		ClickSocialButton();
		var menu = (QuanoTroMenuView)Open<QuanoTroMenuController>().popupView;
		// The unread welcome news lights the badge, and reading it turns the badge off. An invite
		// added on the platform lights it again once the friend list is refreshed.
		Assert.True(menu.badge.activeSelf);
		Q.MarkAsRead(Q.NewsInbox[0]);
		Assert.False(menu.badge.activeSelf);
		SocialPlatform.FindAccount("Anna").Invites.Add(new SocialPlatform.Account { Uuid = "u1", Name = "Bob" });
		Q.RefreshFriendList();
		Assert.True(menu.badge.activeSelf);
		// The friend code shown is the web service user key.
		Assert.Equal(RWWebService.Instance.UserKey, menu.friendCode.text);
		Click(menu, "ButtonFriends");
		Assert.Equal(RWEnums.LeaderboardTab.FriendRankings, Open<LeaderboardController>().InitialTabOverride);
		Click(menu, "ButtonGifts");
		Assert.NotNull(Open<RedeemGiftController>());
		Click(menu, "ButtonNewsletter");
		Assert.NotNull(Open<SSPInboxPopupController>());
		// After 0.3 seconds of frames, the more games popup lists the other games one per line,
		// and the FAQ button's web view call shows in the log.
		FrameLoop.Run(0.3f);
		Click(menu, "ButtonMoreGames");
		Assert.Equal("Other game A\nOther game B", ((GenericPopupView)Open<GenericPopupController>().popupView).body.text);
		Click(menu, "ButtonFAQ");
		Assert.Contains("Log: [Etcetera] showWebView http://www.faq.example/frequently-asked-questions/", Logs);
	}

	private void AnnaWithFriendAndInvites() // Anna is friends with Dan; Bob and Cleo invited her
	{
		// Each Install is a new install. The first player registers, and three others register and
		// invite that player. The first player then logs back in and invites the first inviter.
		// Since that inviter had already sent an invite, the two become friends, and the other two
		// invites stay open.
		Install("Anna");
		Install("Dan").Invite("Anna");
		Install("Bob").Invite("Anna");
		Install("Cleo").Invite("Anna");
		Install("Anna", false).Invite("Dan");
	}

	[Fact]
	public void TheServersKeepTheInstallPlayerFriendsAndMessagesAcrossARestart()
	{
		AnnaWithFriendAndInvites();
		string install = Q.InstallUuid;
		Restart();
		StartGame();
		// After five seconds of frames, friends, invites and news are back from the platform, with
		// no request answered 404.
		FrameLoop.Run(5f);
		Assert.Equal(install, Q.InstallUuid);
		Assert.True(Q.IsPlayerLoggedIn);
		Assert.Equal(new[] { "Dan" }, Q.Friends.Select(f => f.FriendName));
		Assert.Equal(new[] { "Bob", "Cleo" }, Q.Invites.Select(f => f.FriendName));
		Assert.Single(Q.NewsInbox);
		Assert.DoesNotContain(Logs, l => l.Contains("404"));
	}

	[Fact]
	public void InboxListsInvitesAndNewFriendsAnswersAndClearsThemAndReadsNews()
	{
		AnnaWithFriendAndInvites();
		OpenInbox();
		var inbox = (InboxView)Open<SSPInboxPopupController>().popupView;
		// Loading the inbox adds and then removes a spinner, and both calls are logged.
		Assert.Contains(Logs, line => line.EndsWith(".SpinnerOverlayer.AddSpinner()"));
		Assert.Contains(Logs, line => line.EndsWith(".SpinnerOverlayer.RemoveSpinner()"));
		Click(inbox, "invitesTab");
		// The invites badge counts two open invites and one friendship to announce. Accepting one
		// invite adds that player after the existing friend and lowers the count to 2.
		Assert.Equal("3", Text(inbox, "invitesBadgeLabel"));
		Assert.NotNull(Child(inbox, "requestsGrid/Bob").GetComponent<FriendRequest>());
		Assert.NotNull(Child(inbox, "requestsGrid/Cleo").GetComponent<FriendRequest>());
		Assert.NotNull(Child(inbox, "requestsGrid/Dan").GetComponent<FriendAccepted>());
		Click(inbox, "requestsGrid/Bob/acceptButton");
		Assert.Equal(new[] { "Dan", "Bob" }, Q.Friends.Select(f => f.FriendName));
		Assert.Equal("2", Text(inbox, "invitesBadgeLabel")); // Cleo, and Bob as a new friend
		// Clearing removes every invite and empties the grid.
		Click(inbox, "clearButton");
		Assert.Empty(Q.Invites);
		Assert.Equal(0, inbox.transform.Find("requestsGrid").childCount);
		Click(inbox, "newsTab");
		Assert.Equal("1", Text(inbox, "newsBadgeLabel"));
		// Opening the news message shows its title, marks it read and hides the news badge.
		Click(inbox, "requestsGrid/message0");
		Assert.Equal("Welcome, Anna", Notice());
		Assert.Equal(0, Q.UnreadNewsMessagesCount);
		Assert.False(Child(inbox, "newsBadgeParent").activeSelf);
		inbox.popupController.Close();
		// Offline, opening the inbox shows the general error and the inbox closes.
		SocialPlatform.Online = false;
		OpenInbox();
		Assert.Equal("quanotro.general_error", Notice());
		Assert.Null(Open<SSPInboxPopupController>());
	}

	[Fact]
	public void GiftsAndFriendRequestRewardsFoundOnRefreshAreGivenOnce()
	{
		Install("Anna");
		Install("Bob").Invite("Anna");
		Install("Anna", false).Invite("Bob");
		IFriend anna = Install("Bob", false).Friends.Single();
		// After one gift, CanSendGift is false for that friend, and a second send fails with the
		// already claimed code.
		Q.SendGift(new GiftController.Gift("Gold", 3), anna);
		Assert.False(Q.CanSendGift(anna));
		Q.SendGiftFailedEvent += e => Logs.Add("refused: " + Q.LocalizeServerErrorCode(e));
		Q.SendGift(new GiftController.Gift("Gold", 3), anna);
		Assert.Contains("refused: sspmenu.alreadyclaimed", Logs);
		// On the recipient's next login, the new invite yields a 1 gold reward and the earlier
		// gift 3 gold. Rewards show first and gifts second, each in its own popup, so gold rises
		// by 4.
		Install("Cleo").Invite("Anna");
		Install("Anna", false);
		long gold = Gold;
		OpenInbox();
		var rewards = (ReceiveGiftPopupView)Open<ReceiveGiftPopupController>().popupView;
		Assert.Equal("Cleo: 1 Gold", Text(rewards, "grid/row0"));
		rewards.popupController.Close();
		var gifts = (ReceiveGiftPopupView)Open<ReceiveGiftPopupController>().popupView;
		Assert.Equal("Bob: 3 Gold", Text(gifts, "grid/row0"));
		gifts.popupController.Close();
		Assert.Equal(gold + 4, Gold);
		Assert.Empty(Q.Gifts);
		Open<SSPInboxPopupController>().Close();
		// Opening the inbox again shows no reward popup and gold stays the same, so each reward is
		// paid once.
		OpenInbox();
		Assert.Null(Open<ReceiveGiftPopupController>());
		Assert.Equal(gold + 4, Gold);
	}

	[Fact]
	public void AFriendsRowShowsAnIconForEachOtherGameOnceTheIconsLoaded()
	{
		Install("Anna");
		Install("Bob").Invite("Anna");
		PostScore("bob", "Bob", 20);
		PostScore("anna", "Anna", 10);
		// Only the friend has other-game data, and the player's own row keeps just its label.
		SocialPlatform.FindAccount("Bob").Games["other-game-a"] = new Dictionary<string, object> { { "level", 12 } };
		Install("Anna", false).Invite("Bob");
		ClickSocialButton();
		Click(Open<QuanoTroMenuController>(), "ButtonFriends");
		var board = (LeaderboardView)Open<LeaderboardController>().popupView;
		Assert.Equal("1. Bob 20", Text(board, "grid/Bob"));
		Assert.Equal("2. Anna 10", Text(board, "grid/Anna"));
		Transform bob = board.grid.transform.Find("Bob");
		// Before the icons load, each row holds one child. After 0.3 seconds of frames, the
		// friend's row gains one labelled child per other game, with "-" where there is no data.
		Assert.Equal(1, bob.childCount);
		FrameLoop.Run(0.3f);
		Assert.Equal("Other game A: 12", Text(bob, "Other game A"));
		Assert.Equal("Other game B: -", Text(bob, "Other game B"));
		Assert.Equal(3, bob.childCount);
		Assert.Equal(1, board.grid.transform.Find("Anna").childCount);
	}

	[Fact]
	public void ServerErrorsShowTheirMessagesAndOnlyGeneralOnesClose()
	{
		Install();
		var login = PopupManager.Instance.CreatePopup<QuanoTroLoginView>().GetViewAs<QuanoTroLoginView>();
		login.GetComponent<Popup>().Show();
		// An unknown name shows its own message. Offline, the general error shows and the popup
		// stays open. After the platform is reset, the general error shows again and the popup
		// closes.
		Type(login, "usernameInput", "Nobody");
		Type(login, "passwordInput", "secret1");
		Click(login, "loginButton");
		Assert.Equal("quanotro.login.username_notfound", Notice());
		SocialPlatform.Online = false;
		Click(login, "loginButton");
		Assert.Equal("quanotro.general_error", Notice());
		Assert.NotNull(Open<QuanoTroLoginController>());
		SocialPlatform.Reset(); // the platform forgot the install: a general error
		Click(login, "loginButton");
		Assert.Equal("quanotro.general_error", Notice());
		Assert.Null(Open<QuanoTroLoginController>());
	}

	[Fact]
	public void FriendsSeenInTheInboxAreKnownPerPlayerAndFormerFriendsAreForgotten()
	{
		AnnaWithFriendAndInvites();
		// A name that is not a friend is dropped, so after the inbox opens only the real friend is
		// known.
		Q.MarkFriendKnown("Ghost");
		OpenInbox();
		Assert.Equal(new[] { "Dan" }, Q.KnownFriends);
		Open<SSPInboxPopupController>().Close();
		OpenInbox();
		// Once known, the friend is no longer listed as a new friend on the invites tab.
		Open<SSPInboxPopupController>().OnInvitesClicked();
		Assert.Null(Open<SSPInboxPopupController>().transform.Find("requestsGrid/Dan"));
		// Known friends survive a restart and are kept per player, so logging in as another player
		// shows none.
		Restart();
		StartGame();
		Assert.Equal(new[] { "Dan" }, Q.KnownFriends);
		Q.LoginQuanoTroPlayer("Bob", "secret1");
		Assert.Empty(Q.KnownFriends);
	}

	[Fact]
	public void InvitesToUnknownOrOwnNamesFailAndBlockedRequestsGo()
	{
		Install("Anna");
		Install("Bob");
		var failures = new List<FriendErrors>();
		// Inviting an unknown name and inviting one's own name both fail with a general error. A
		// name in another case invites the existing player under the stored spelling.
		Q.FriendInviteFailedEvent += failures.Add;
		Q.Invite("Nobody");
		Q.Invite("Bob");
		Assert.Equal(new[] { FriendErrors.GeneralError, FriendErrors.GeneralError }, failures);
		Q.Invite("anna");
		Assert.Equal(new[] { "Anna" }, Q.Invited);
		// Back as the invited player, blocking the invite removes it.
		Install("Anna", false);
		Q.Block(Q.Invites.Single());
		Assert.Empty(Q.Invites);
	}
}
