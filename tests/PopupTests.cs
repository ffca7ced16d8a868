/*
 * Checks the popup framework using a minimal view and controller that log each lifecycle hook,
 * together with the manager's open and close events. It also covers the generic OK/Cancel popup,
 * localization formatting and the number formatter. Log is static because the controller has no
 * reference to the test instance, so the constructor clears it before each test. Title returns the
 * title only for generic popups and an empty string otherwise, which is why the test view shows up
 * as bare "+" and "-" entries.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;
using Xunit;

public class PopupTests : GameTest
{
	static readonly List<string> Log = new List<string>();

	public class TestView : PopupView
	{
		public static int Builds;
		public UILabel label;
		public UIButton closeButton;

		/// <summary>
		/// Counts builds so a test can prove the prefab is made only once. The close button is
		/// wired to the controller's Close method.
		/// </summary>
		public static void BuildPrefab(GameObject root)
		{
			Builds++;
			TestController controller = AddController<TestController>(root);
			TestView view = root.GetComponent<TestView>();
			view.closeButton = AddButton(root, "closeButton", controller, "Close");
			AddFieldChildren(root, view);
		}
	}

	public class TestController : PopupController
	{
		/// <summary>
		/// Awake runs only on copies made by CreatePopup and not on the prefab, which the prefab
		/// test confirms with an empty log.
		/// </summary>
		void Awake() { Log.Add("Awake"); }
		protected override void OnPopupOpening(Popup p) { Log.Add("Opening"); }
		protected override void OnPopupOpened(Popup p) { Log.Add("Opened"); }
		protected override void OnPopupClosing(Popup p) { Log.Add("Closing"); }
		protected override void OnPopupClosed(Popup p) { Log.Add("Closed"); }
	}

	public PopupTests()
	{
		Log.Clear();
		PopupManager.Instance.PopupOpenedEvent += p => Log.Add("+" + Title(p));
		PopupManager.Instance.PopupClosedEvent += p => Log.Add("-" + Title(p));
		PopupManager.Instance.AllPopupsClosedEvent += () => Log.Add("all closed");
	}

	static string Title(Popup p) { return p is GenericPopup ? p.GetViewAs<GenericPopupView>().title.text : ""; }
	static void Click(UIButton button) { button.gameObject.SendMessage("OnClick"); }
	static GenericPopupView Top() { return (GenericPopupView)PopupManager.Instance.FindOpenPopup<GenericPopupController>().popupView; }

	[Fact]
	public void SampleShowsDetailsOnceAndBuyingAsksThenClosesBoth()
	{
		SampleController sample = new GameObject("Sample").AddComponent<SampleController>();
		sample.ShowDetailsOf("sword");
		// The second request for the same item opens no second details popup.
		sample.ShowDetailsOf("sword");
		// The first OK, on the details popup, asks for confirmation. The second confirms it, after
		// which both popups close in the order they were opened.
		Click(Top().okButton);
		Click(Top().okButton);
		Assert.Equal(new[] { "+Details of sword", "+Are you sure?", "-Details of sword", "-Are you sure?", "all closed" }, Log);
	}

	[Fact]
	public void ShowAndCloseRunHooksThenEventsAndFindOpenPopupTakesTheTopmost()
	{
		PopupManager manager = PopupManager.Instance;
		Popup a = manager.CreatePopup<TestView>();
		Popup b = manager.CreatePopup<TestView>();
		a.Show();
		b.Show();
		// Only the test controller is attached, so the check for the generic controller fails.
		Assert.True(b.HasControllerOfType(typeof(PopupController)) && !b.HasControllerOfType(typeof(GenericPopupController)));
		Assert.Same(b.GetControllerAs<TestController>(), manager.FindOpenPopup<TestController>());
		Assert.Null(manager.FindOpenPopup<GenericPopupController>());
		b.Close();
		// Closing an already closed popup logs nothing more.
		b.Close();
		Assert.Same(a.GetControllerAs<TestController>(), manager.FindOpenPopup<TestController>());
		a.GetControllerAs<TestController>().Close();
		// Each Awake runs at creation. On show, Opening and Opened run before the manager's event,
		// and on close, Closing and Closed run before it; the last close also raises "all closed".
		Assert.Equal(new[] { "Awake", "Awake", "Opening", "Opened", "+", "Opening", "Opened", "+",
			"Closing", "Closed", "-", "Closing", "Closed", "-", "all closed" }, Log);
		Assert.False(manager.ShowingPopups);
		FrameLoop.Step(0.1f);
		// Closed popups are destroyed after a frame, and Unity's overloaded == then compares them
		// equal to null.
		Assert.True(a == null && b == null);
	}

	[Fact]
	public void PrefabIsBuiltOnceAsleepAndEachCopyIsWiredToItself()
	{
		TestView.Builds = 0;
		GameObject prefab = PopupManager.Instance.GetPopupPrefab<TestView>();
		// Building the prefab keeps it asleep, so no Awake is logged.
		Assert.Empty(Log);
		Popup copy = PopupManager.Instance.CreatePopup<TestView>();
		Assert.Same(prefab, PopupManager.Instance.GetPopupPrefab<TestView>());
		Assert.Equal(1, TestView.Builds);
		TestView view = copy.GetViewAs<TestView>();
		Assert.Same(view, copy.GetControllerAs<TestController>().popupView);
		Assert.Same(copy.GetControllerAs<TestController>(), view.popupController);
		// Fields of the copy point into the copy's own hierarchy, not into the prefab's.
		Assert.Same(copy.transform, view.label.transform.parent);
		copy.Show();
		Click(view.closeButton);
		Assert.Equal(new[] { "Awake", "Opening", "Opened", "+", "Closing", "Closed", "-", "all closed" }, Log);
	}

	[Fact]
	public void GenericCancelRunsItsActionAndClosesWhileOKMayStayOpen()
	{
		// After OK the popup is still open, so the next Top call finds it for Cancel. Cancel runs
		// its action and then closes it.
		GenericPopup.OKCancelPopup("Sure?", "", () => Log.Add("ok"), () => Log.Add("cancel"), false).Show();
		Click(Top().okButton);
		Click(Top().cancelButton);
		Assert.Equal(new[] { "+Sure?", "ok", "cancel", "-Sure?", "all closed" }, Log);
	}

	[Fact]
	public void GetDeepLocalizesStringArguments()
	{
		Localization.Set("English", new Dictionary<string, string> { { "found", "{0} x{1}" }, { "sword", "Sword" } });
		// GetDeep also localizes the string argument "sword" to "Sword", while Get inserts it
		// unchanged.
		string deep = LocalizationFormat.GetDeep("found", "sword", 3), plain = LocalizationFormat.Get("found", "sword", 3);
		Localization.Set("English", new Dictionary<string, string>());
		Assert.Equal("Sword x3", deep);
		Assert.Equal("sword x3", plain);
	}

	[Fact]
	public void FormatterCutsShortNumbersAndShowsTwoTimeUnits()
	{
		// With one decimal, 3,499,999 becomes 3.4M, not 3.5M.
		Assert.Equal("3.4M", Formatter.Instance.DisplayShort(3499999, 1));
		// 3900 s is 1 h 5 m, and only two units are shown.
		Assert.Equal("1h 5m", Formatter.Instance.FormatTime(3900));
	}
}
