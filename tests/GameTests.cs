/*
 * Drives a Game harness end to end: each test builds a Game from a bundle address and a per-test
 * data folder, feeds it commands through Run and checks the screen text it returns together with
 * the live Unity objects and PlayerPrefs. Until polls the game one "1" step at a time until a
 * screen condition holds, and Play takes a fresh game through loading and the continue prompt into
 * gameplay. Serve stands in a local HTTP source whose download can be held half-sent, so loading,
 * offline and cache paths can be observed midway.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// xUnit builds a new instance per test, so every test gets its own empty temp folder for
	/// cache, saved video and log.
	/// </summary>
	readonly string data = Directory.CreateTempSubdirectory ().FullName;
	static readonly string bundle = new Uri (Path.Combine (AppContext.BaseDirectory, "bundle.txt")).AbsoluteUri;
	static Transform Player => GameObject.FindGameObjectWithTag ("Player").transform;
	/// <summary>
	/// Single throws unless exactly one object of the type exists, so this also asserts uniqueness.
	/// </summary>
	static T One<T> () => Object.FindObjectsOfType<T> ().Single ();
	/// <summary>
	/// Keeps only lines starting with "menu", so a screen showing two panels yields "menu
	/// GameplayMenu,menu RewardPanel".
	/// </summary>
	static string Menus (string screen) => string.Join (",", screen.Split (Environment.NewLine).Where (l => l.StartsWith ("menu")));

	static string Until (Game game, Func<string, bool> done)
	{
		var screen = "";
		// The condition is checked before the first step, and polling stops after 20 seconds, at
		// which point the assert fails with the last screen as its message.
		for (DateTime end = DateTime.Now.AddSeconds (20); !done (screen) && DateTime.Now < end;) {
			Thread.Sleep (2);
			screen = game.Run ("1");
		}
		Assert.True (done (screen), screen);
		return screen;
	}

	Game Play (string key = "None", int value = 0)
	{
		var game = new Game (bundle, data);
		// Set after the game is built but before it passes the continue prompt, so the scene reads
		// the value at start; the default writes a key nothing else uses.
		PlayerPrefs.SetInt (key, value);
		Until (game, s => s.Contains ("[continue]"));
		game.Run ("continue");
		game.Run ("2");
		return game;
	}

	// Serves the bundle on loopback: half of it at once, the rest once released.
	static string Serve (SemaphoreSlim rest)
	{
		// A random port in 20000–60000 lowers the chance of clashing with a listener left from
		// another test.
		var url = $"http://127.0.0.1:{System.Random.Shared.Next (20000, 60000)}/";
		var listener = new HttpListener ();
		listener.Prefixes.Add (url);
		listener.Start ();
		var body = File.ReadAllBytes (new Uri (bundle).LocalPath);
		Task.Run (async () => {
			while (true) {
				var response = (await listener.GetContextAsync ()).Response;
				// Announcing the full length while sending only the first 12 bytes keeps the
				// client mid-download, which the test reads as 0.50 progress.
				response.ContentLength64 = body.Length;
				await response.OutputStream.WriteAsync (body[..12]);
				// Each request takes one release, so a load that restarts needs a second release
				// to finish.
				await rest.WaitAsync ();
				response.Close (body[12..], true);
			}
		});
		return url;
	}

	[Fact]
	public void BundleLoadShowsProgressComesFromCacheNextTimeAndLogsAFailure ()
	{
		var rest = new SemaphoreSlim (0);
		var url = Serve (rest);
		var game = new Game (url, data);
		var screen = Until (game, s => s.Contains ("Downloading"));
		Assert.Contains ("LoadingBar: 0.50", screen);
		Assert.Contains ("Downloaded: [20.00MB / 40MB]", screen);
		Assert.Contains ("Speed: ↓", screen);
		rest.Release ();
		Assert.Contains ("Press Continue to Start the Game!", Until (game, s => s.Contains ("[continue]")));
		Assert.True (TotalEnvironments.instance);
		// No further release is given, so reaching the prompt in one step shows the second game
		// read the bundle from the shared data folder's cache.
		Assert.Contains ("[continue]", new Game (url, data).Run ("1"));

		game = new Game ("file:///no/such/bundle", data);
		game.Run ("1");
		game.Run ("video");
		var log = Path.Combine (data, "Player.log");
		Until (game, s => File.ReadAllText (log).Contains ("Failed to load"));
	}

	[Fact]
	public void OfflineDuringLoadIsShownAndTheLoadRunsAgainOnReconnect ()
	{
		var rest = new SemaphoreSlim (0);
		var game = new Game (Serve (rest), data);
		Until (game, s => s.Contains ("Downloading"));
		game.Run ("offline");
		Assert.Contains ("No Internet Connection..", game.Run ("2"));
		// Two releases: one for the interrupted request and one for the load that starts again
		// after "online".
		rest.Release (2);
		game.Run ("online");
		Until (game, s => s.Contains ("[continue]"));
		game.Run ("offline");
		game.Run ("1");
		game.Run ("online");
		game.Run ("1");
		One<TotalEnvironments> ();
	}

	[Fact]
	public void VideoButtonSavesTheBundleAndPlaysItsVideo ()
	{
		var game = new Game (bundle, data);
		game.Run ("1");
		game.Run ("video");
		Until (game, s => s.Contains ("playing Video"));
		Assert.True (File.Exists (Path.Combine (data, "MyVideos.mp4")));
	}

	[Fact]
	public void RoadLaysTheSelectedPiecesAndMovesTheOneLeftBehindToTheFront ()
	{
		Game game = Play ("SelectedEnvironment", 1);
		var pieces = Object.FindObjectsOfType<EnvironmentNumbering> ();
		// Pieces sit 100 apart from 0; after the trigger on the second piece, the first, now
		// behind, moves to 500 + 100 = 600.
		Assert.Equal (new[] { 0f, 100, 200, 300, 400, 500 }, pieces.Select (p => p.transform.position.z));
		Assert.All (pieces, p => Assert.Equal (1, p.environmentNumber));
		Assert.All (pieces.Skip (1), p => Assert.Equal (2, p.GetComponent<Renderer> ().lightmapIndex));
		game.Run ("200");
		pieces[1].GetComponentInChildren<EnvironmentTrigger> ().SendMessage ("OnTriggerEnter", Player.GetComponent<Collider> ());
		Assert.Equal (new[] { 600f, 100, 200, 300, 400, 500 }, pieces.Select (p => p.transform.position.z));
	}

	[Fact]
	public void ChosenCarDrivesUnderTheCameraAndScoresItsDistanceAndBest ()
	{
		Game game = Play ("CurrentCar", 1);
		Assert.Equal ("BlueCars(Clone)", Player.root.gameObject.name);
		// Sixty steps give 30m, the same 30 units of travel the pause test checks.
		Assert.Contains ("Score: 30m", game.Run ("60"));
		Assert.Equal (30, PlayerPrefs.GetInt ("Best"));
		Assert.Equal (Player.GetChild (4).position, One<PlayerCarCamera> ().transform.position);
	}

	[Fact]
	public void RoadObjectsComeTwoHundredAheadAndGoOncePassed ()
	{
		Game game = Play ();
		RoadObjectDestroy[] objects = null;
		Until (game, s => (objects = Object.FindObjectsOfType<RoadObjectDestroy> ()).Length > 0);
		var z = Player.position.z + 200;
		// A bridge comes alone; other spawns hold up to three objects.
		Assert.InRange (objects.Length, 1, objects[0].gameObject.name == "Bridge(Clone)" ? 1 : 3);
		// Objects line up from 200 ahead of the player, 30 apart: z, z + 30, z + 60.
		Assert.Equal (objects.Select ((o, i) => z + 30 * i), objects.Select (o => o.transform.position.z));
		game.Run ("600");
		// Unity's bool conversion is false for destroyed objects, so this checks each one is gone.
		Assert.All (objects, o => Assert.False (o));
	}

	[Fact]
	public void PauseFreezesPlayMutesAndShowsAnInterstitialUntilResume ()
	{
		Game game = Play ();
		var screen = game.Run ("pause");
		Assert.Equal ("menu PauseMenu", Menus (screen));
		Assert.Contains ("ad video", screen);
		Assert.Equal (0, AudioListener.volume);
		var z = Player.position.z;
		game.Run ("60");
		Assert.Equal (z, Player.position.z, 2);
		Assert.Equal ("menu GameplayMenu", Menus (game.Run ("resume")));
		Assert.Equal (1, AudioListener.volume);
		game.Run ("60");
		Assert.Equal (z + 30, Player.position.z, 2);
	}

	[Fact]
	public void RestartLoadsTheSceneAgainAndMenuGoesToTheMainMenu ()
	{
		Game game = Play ();
		var first = GameplayControl.instance;
		game.Run ("pause");
		Assert.Equal ("menu LoadingMenu", Menus (game.Run ("restart")));
		Assert.Contains ("scene Gameplay", game.Run ("2"));
		Assert.NotSame (first, GameplayControl.instance);
		game.Run ("pause");
		game.Run ("menu");
		Assert.StartsWith ("scene MainMenu", game.Run ("1"));
	}

	[Fact]
	public void ChainBreakWithAnAdOffersTheRewardAndWatchingPutsTheCarBack ()
	{
		Game game = Play ();
		game.Run ("60");
		var breakers = GameObject.FindGameObjectsWithTag ("SpeedBreaker");
		game.Run ("break");
		// The panel is not up 115 steps after the break but is by 125.
		Assert.DoesNotContain ("RewardPanel", game.Run ("115"));
		var screen = game.Run ("10");
		Assert.Contains ("menu RewardPanel", screen);
		Assert.Contains ("Countdown: 5", screen);
		var z = Player.position.z;
		Assert.Equal ("menu GameplayMenu", Menus (game.Run ("watch")));
		game.Run ("1");
		// The car is put back at x 1 on the ground, keeping the z it had when the panel opened.
		Assert.Equal (new Vector3 (1, 0, z), Player.position);
		Assert.All (breakers, b => Assert.False (b));
		Assert.Contains ($"Score: {(int)z + 30}m", game.Run ("60"));
	}

	[Theory]
	[InlineData ("offline", "none", 1020)]
	[InlineData ("online", "skip", 60)]
	[InlineData ("online", "none", 60)]
	public void GameOverAfterAChainBreakWithNoAdSkipOrTheCountdownOut (string network, string tap, int frames)
	{
		Game game = Play ();
		game.Run (frames.ToString ());
		game.Run (network);
		game.Run ("break");
		if (network == "online")
			Assert.Contains ("menu RewardPanel", game.Run ("125"));
		game.Run (tap);
		var screen = Until (game, s => s.Contains ("menu GameOverMenu"));
		var best = PlayerPrefs.GetInt ("Best");
		Assert.Contains ($"GameOverScore: {best}m", screen);
		Assert.Contains ($"GameOverBest: {best}m", screen);
		// Cars unlock only when the best reaches 500.
		Assert.Equal (best >= 500 ? 1 : 0, PlayerPrefs.GetInt ("CarsUnlocked"));
		Assert.Equal (network == "online", screen.Contains ("ad video"));
	}

	[Fact]
	public void GiftModeLaysGiftsCollectsThemOnTouchAndLaysFreshOnesOnTheMovedPiece ()
	{
		Game game = Play ("SelectedMode", 1);
		Assert.Contains ("GiftsEarned: 0", game.Run ("1"));
		Assert.Equal (12, Object.FindObjectsOfType<GiftCollected> ().Length);
		Assert.Contains ("GiftsEarned: 1", game.Run ("81"));
		Assert.Contains ("TotalGifts: 1", game.Run ("1"));
		Assert.True (One<SoundEffect> ().GetComponent<AudioSource> ().isPlaying);
		game.Run ("120");
		Assert.Equal (12, Object.FindObjectsOfType<GiftCollected> ().Length);
		// 640 lies on the piece moved to 600, showing fresh gifts are laid there.
		Assert.Contains (640, Object.FindObjectsOfType<GiftCollected> ().Select (g => g.transform.position.z));
	}

	[Fact]
	public void TrafficCarKeepsItsSpeedLimitsAndLaneAndTurnsItsWheels ()
	{
		Game game = Play ();
		var car = One<CarAI> ();
		Assert.Equal ((0f, 100f), (car.wheelRL.motorTorque, car.wheelRL.brakeTorque));
		// Stopping the car and placing it at x 6 forces the drive, steering and wheel-turn paths
		// in one step.
		car.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		car.wheelFL.rpm = 120;
		car.transform.position = new Vector3 (6, 0, 60);
		game.Run ("1");
		Assert.Equal ((200f, 0f), (car.wheelRL.motorTorque, car.wheelRL.brakeTorque));
		// A negative angle steers it back toward its lane from x 6.
		Assert.InRange (car.wheelFL.steerAngle, -30, -1);
		Assert.Equal (Quaternion.Euler (12, 0, 0).x, car.wheelT_FL.localRotation.x, 5);
		game.Run ("600");
		// Left running, torque rises above the 200 set from a standstill but stays within 500.
		Assert.InRange (car.wheelRL.motorTorque, 200.001f, 500);
	}

	[Fact]
	public void MenusShowOneAtATimeAndTheDefaultTogglesOnItsOwn ()
	{
		Game game = Play ();
		var manager = One<GameMenuManager> ();
		// ChangeMenu shows only the given panel and hides the others.
		manager.ChangeMenu (GameplayControl.instance.rewardedVide);
		Assert.Equal ("menu RewardPanel", Menus (game.Run ("0")));
		manager.EnableGamePlayMenu ();
		// Enabling the gameplay menu adds it without hiding the panel already shown, and disabling
		// removes only it.
		Assert.Equal ("menu GameplayMenu,menu RewardPanel", Menus (game.Run ("0")));
		manager.DisableGamePlayMenu ();
		Assert.Equal ("menu RewardPanel", Menus (game.Run ("0")));
	}
}
