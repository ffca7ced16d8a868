/*
 * Drives the click menu and the progress overlay through a farm object that carries three stub
 * options and a stub work overlay, and also tests the construction worker's sprite animation. The
 * constructor builds that farm with option 1 marked impossible, so the menu is expected to show
 * only options 0 and 2. Shown reads the sprite names of the active menu buttons, which is how each
 * test sees what the menu offers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ClickMenuTests : GameTest
{
	public class Option : UnemiButton
	{
		public bool possible = true;
		public string sprite;
		public int clicks;
		/// <summary>
		/// The menu reads each button's sprite through this property, which is how Shown tells the
		/// options apart.
		/// </summary>
		public override string image { get { return sprite; } }
		public override bool OptionPossible() { return possible; }
		public override void OnClick(GameObject clicked) { clicks++; base.OnClick(clicked); }
	}

	public class Work : OverlayController
	{
		public double left = 30;
		public bool working = true;
		public int speedups;
		public override double TimeLeft { get { return left; } }
		public override float Progress { get { return 0.25f; } }
		public override float TweenDuration { get { return 40; } }
		public override bool InProgress { get { return working; } }
		public override bool HasSpeedup { get { return true; } }
		public override long SpeedupCosts { get { return 3; } }
		protected override void SpeedupAction() { speedups++; }
		/// <summary>
		/// Puts "Farm" in the title and the remaining seconds in the subtitle, e.g. "30s left" for
		/// the default left of 30.
		/// </summary>
		protected override void SetText(OverlayUI ui) { ui.SetTitles("Farm", left + "s left"); }
	}

	public class Dude : ConstructionDude
	{
		/// <summary>
		/// Exposes the protected animation start time so the test can recompute the expected frame.
		/// </summary>
		public float SpriteTime { get { return _spriteTime; } }
	}

	readonly UnusEtSemiClickManager menu;
	readonly Option[] options = new Option[3];
	readonly Work work;

	public ClickMenuTests()
	{
		menu = UnusEtSemiClickManager.Instance;
		GameObject farm = new GameObject("Farm");
		for (int i = 0; i < 3; i++)
		{
			options[i] = farm.AddComponent<Option>();
			options[i].sprite = "button " + i;
		}
		options[1].possible = false;
		work = farm.AddComponent<Work>();
	}

	static void Click(string path) { GameObject.Find(path).SendMessage("OnClick"); }
	string[] Shown() { return menu.UnemiUIElement.buttons.Where(b => b.activeSelf).Select(b => b.GetComponent<UISprite>().spriteName).ToArray(); }

	[Fact]
	public void MenuShowsThePossibleOptionsCentredAndASecondClickClosesIt()
	{
		int opened = 0;
		menu.UnemiOpenedEvent += () => opened++;
		Clickable.Instance(work).OnClickEvent += clicked => menu.OnClick(work);
		menu.OnClick(work);
		Assert.True(menu.UnemiUIElement.gameObject.activeSelf);
		Assert.Equal(new[] { "button 0", "button 2" }, Shown());
		// Two buttons put the container at -55, and three put it at -110 in the next test, i.e.
		// -55 for each button beyond the first.
		Assert.Equal(-55, menu.UnemiUIElement.buttonContainer.transform.localPosition.x);
		Assert.Equal("Farm", menu.UnemiUIElement.title.text);
		Assert.Equal(1, opened);
		// A repeated direct call keeps the menu open on the same overlay. Only the click routed
		// through the farm object closes it and clears OpenOn.
		menu.OnClick(work);
		Assert.Same(work, menu.OpenOn);
		Click("/Farm");
		Assert.False(menu.UnemiUIElement.gameObject.activeSelf);
		Assert.Null(menu.OpenOn);
	}

	[Fact]
	public void MenuButtonRunsItsOptionAndOnlyTheOpenOverlayClosesOrReopensTheMenu()
	{
		menu.OnClick(work);
		// With option 1 hidden, the second visible button belongs to option 2, so only its click
		// count goes to 1.
		Click("/UnusEtSemiClickManager/Unemi/menuContainer/buttonContainer/button1");
		Assert.Equal(new[] { 0, 0, 1 }, options.Select(o => o.clicks));
		Assert.Null(menu.OpenOn);

		menu.OnClick(work);
		options[1].possible = true;
		// Closing on an overlay the menu is not open on leaves it untouched: it still shows two
		// buttons, even though option 1 has become possible.
		menu.CloseIfOpenOn(new GameObject("Road").AddComponent<RoadOverlayController>(), false);
		Assert.Equal(2, Shown().Length);
		// Passing true reopens the menu on the same overlay and rebuilds its buttons, now all
		// three.
		menu.CloseIfOpenOn(work, true);
		Assert.Equal(new[] { "button 0", "button 1", "button 2" }, Shown());
		Assert.Equal(-110, menu.UnemiUIElement.buttonContainer.transform.localPosition.x);
	}

	[Fact]
	public void OverlayShowsProgressTimeAndSpeedupWhileInProgress()
	{
		work.UpdateOverlay();
		OverlayUI ui = GameObject.Find("/UnusEtSemiClickManager/FarmOverlay").GetComponent<OverlayUI>();
		Assert.Equal(new[] { "Farm", "30s left", "30s", "<icon gold>3" }, new[] { ui.title.text, ui.subtitle.text, ui.timeLabel.text, ui.speedupLabel.text });
		Assert.Equal(0.25f, ui.progressBar.value);
		work.left = 26;
		FrameLoop.Step(4f);
		// The bar tweens from 0.25 over TweenDuration 40 s, so 4 s add 4 / 40 = 0.1, giving 0.35.
		Assert.Equal(0.35f, ui.progressBar.value, 3);
		Assert.Equal("26s", ui.timeLabel.text);
		ui.speedupButton.SendMessage("OnClick");
		Assert.Equal(1, work.speedups);
		work.working = false;
		FrameLoop.Step(1f);
		// Once InProgress turns false, the overlay is expected to hide within the next frame.
		Assert.False(ui.gameObject.activeSelf);
	}

	[Fact]
	public void ConstructionWorkersStartAtARandomFrameAndRerollTheirSpeed()
	{
		Dude dude = new GameObject("Dude").AddComponent<Dude>();
		dude.sprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Rect(0, 0, 1, 1), Vector2.zero, 1)).ToArray();
		HashSet<float> speeds = new HashSet<float>();
		for (int i = 0; i < 10; i++)
		{
			FrameLoop.Step(i == 0 ? 0 : 15);
			Assert.InRange(dude.framesPerSecond, 6, 11);
			speeds.Add(dude.framesPerSecond);
		}
		Assert.True(speeds.Count > 1);
		// The stored start time lies between -30 and 0, so the animation begins part way through
		// its cycle.
		Assert.InRange(dude.SpriteTime, -10 * 3, 0);
		FrameLoop.Step(0.05f);
		// Elapsed time multiplied by frames per second, modulo the three sprites, picks the frame;
		// e.g. 2.5 s at 8 fps gives frame 20 % 3 = 2.
		int frame = (int)((Time.time - dude.SpriteTime) * dude.framesPerSecond) % 3;
		Assert.Same(dude.sprites[frame], dude.GetComponent<SpriteRenderer>().sprite);
	}
}
