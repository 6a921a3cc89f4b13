// The start: the host's part (scenes, frames, driving, taps, physics events) over stubs/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

/// <summary>
/// Builds three scenes and their prefabs through Host, then turns each text command into frames,
/// taps or network switches and returns a printout of what is on screen. Buttons are plain objects
/// paired with actions in a list held here, so taps go only through Run.
/// </summary>
public class Game
{
	/// <summary>
	/// Forward speed in units per second: Step moves the player rig Speed * timeScale / 60 per
	/// frame, which is 0.5 units at timeScale 1 and none at timeScale 0.
	/// </summary>
	public const float Speed = 30;
	readonly string bundleUrl;
	/// <summary>
	/// Grows with each scene build; entries whose object a scene change destroyed test false and
	/// are skipped by Run and Show.
	/// </summary>
	readonly List<(GameObject button, Action tap)> buttons = new List<(GameObject, Action)> ();

	public Game (string bundleUrl, string dataPath)
	{
		this.bundleUrl = bundleUrl;
		Directory.CreateDirectory (dataPath);
		// Must come before the scenes and assets are added, since it clears both lists.
		Host.Reset (dataPath);
		// Build indices follow the order added: Loading 0, MainMenu 1, Gameplay 2.
		Host.AddScene ("Loading", BuildLoading);
		Host.AddScene ("MainMenu", () => { });
		Host.AddScene ("Gameplay", BuildGameplay);
		// Prefabs belong to no scene, so the gift and its Box never wake or update; they only
		// serve as originals for Instantiate.
		GameObject gift = Host.Prefab (Make ("Gift"));
		GameObject box = Make ("Box", gift.transform);
		box.AddComponent<Collider> ().isTrigger = true;
		box.AddComponent<GiftCollected> ();
		GameObject environments = Make ("TotalEnvironments");
		environments.AddComponent<TotalEnvironments> ().Environments = new[] { Piece (0, gift), Piece (1, gift) };
		Host.AddAsset (environments);
		Host.AddAsset (new VideoClip { name = "Video" });
		// Only marks Loading as pending; it is built at the start of the next Host.Frame.
		SceneManager.LoadSceneAsync (0);
	}

	static void Main (string[] args)
	{
		// Without an argument the bundle is bundle.txt beside the program, given as a file: URI,
		// which the download code reads from disk.
		string url = args.Length > 0 ? args[0] : new Uri (Path.Combine (AppContext.BaseDirectory, "bundle.txt")).AbsoluteUri;
		Game game = new Game (url, Path.GetFullPath ("player-data"));
		// One frame first: no scene exists until a frame loads it, and Show reads the active
		// scene's name.
		Console.WriteLine (game.Run ("1"));
		for (string line; (line = Console.ReadLine ()) != null;)
			Console.WriteLine (game.Run (line.Trim ()));
	}

	/// <summary>
	/// An integer steps that many frames (zero or less steps none), break sends OnJointBreak with
	/// 1000 to ChainBreak.instance's object, online and offline set reachability and ad fill
	/// together, and any other text taps the first active button of that name.
	/// </summary>
	public string Run (string command)
	{
		if (int.TryParse (command, out int frames))
			for (int i = 0; i < frames; i++)
				Step ();
		else if (command == "break")
			ChainBreak.instance.gameObject.SendMessage ("OnJointBreak", 1000f);
		else if (command == "offline" || command == "online") {
			Application.internetReachability = command == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			Host.adFilled = command == "online";
		} else
			buttons.FirstOrDefault (b => b.button && b.button.name == command && b.button.activeInHierarchy).tap?.Invoke ();
		return Show ();
	}

	void Step ()
	{
		GameObject player = GameObject.FindGameObjectWithTag ("Player");
		if (player) {
			Transform rig = player.transform.root;
			float from = player.transform.position.z;
			foreach (Rigidbody body in rig.gameObject.GetComponentsInChildren<Rigidbody> ())
				body.velocity = new Vector3 (0, 0, Speed);
			rig.position += new Vector3 (0, 0, Speed * Time.timeScale / 60);
			float to = player.transform.position.z;
			// A trigger fires when its z lies in (from, to]: moving from 39.8 to 40.3, a trigger
			// at 40 fires, and one at 40.3 fires now but not next frame, whose span starts there.
			foreach (Collider trigger in Object.FindObjectsOfType<Collider> ())
				if (trigger.isTrigger && trigger.transform.position.z > from && trigger.transform.position.z <= to)
					trigger.SendMessage ("OnTriggerEnter", player.GetComponent<Collider> ());
		}
		// The engine frame runs after the move, so scripts' Update sees the new position.
		Host.Frame (1 / 60f);
	}

	/// <summary>
	/// Each kind is listed in object creation order; fills print with two decimals, so 0.5 shows as
	/// 0.50.
	/// </summary>
	string Show ()
	{
		List<string> screen = new List<string> { "scene " + SceneManager.GetActiveScene ().name };
		screen.AddRange (Object.FindObjectsOfType<Menu> ().Select (m => "menu " + m.gameObject.name));
		screen.AddRange (Object.FindObjectsOfType<Text> ().Select (t => t.gameObject.name + ": " + t.text));
		screen.AddRange (Object.FindObjectsOfType<Image> ().Select (i => i.gameObject.name + ": " + i.fillAmount.ToString ("F2")));
		screen.AddRange (Object.FindObjectsOfType<VideoPlayer> ().Where (v => v.isPlaying).Select (v => "playing " + v.clip.name));
		screen.AddRange (buttons.Where (b => b.button && b.button.activeInHierarchy).Select (b => "[" + b.button.name + "]"));
		if (Host.adShown != null)
			screen.Add ("ad " + Host.adShown);
		// Cleared so that each shown ad appears in one printout only.
		Host.adShown = null;
		return string.Join (Environment.NewLine, screen) + Environment.NewLine;
	}

	static GameObject Make (string name, Transform parent = null, string tag = "Untagged")
	{
		GameObject made = new GameObject (name) { tag = tag };
		made.transform.SetParent (parent, false);
		return made;
	}

	static Text MakeText (string name, Transform parent) => Make (name, parent).AddComponent<Text> ();

	GameObject Button (string name, Transform parent, Action tap)
	{
		GameObject button = Make (name, parent);
		buttons.Add ((button, tap));
		return button;
	}

	void BuildLoading ()
	{
		BundleLoader loader = Make ("BundleLoader").AddComponent<BundleLoader> ();
		loader.downloadableURL = bundleUrl;
		loader.TotalDownloadSize = 40;
		loader.progressText = MakeText ("Progress", null);
		loader.downloadSpeedText = MakeText ("Speed", null);
		loader.totalDownload = MakeText ("Downloaded", null);
		loader.LoadingBar = Make ("LoadingBar").AddComponent<Image> ();
		loader.videoPlaying = Make ("VideoPlayer").AddComponent<VideoPlayer> ();
		loader.continueButton = Button ("continue", null, () => SceneManager.LoadSceneAsync ("Gameplay"));
		Button ("video", null, () => loader.StartCoroutine (loader.DownloadHandlerFunction ()));
	}

	static GameObject Piece (int number, GameObject gift)
	{
		GameObject piece = Host.Prefab (Make ("Piece" + number));
		piece.AddComponent<EnvironmentNumbering> ().environmentNumber = number;
		Renderer renderer = piece.AddComponent<Renderer> ();
		// Instantiate copies only public fields, so copies of this piece start with lightmapIndex
		// -1 and a zero scale offset.
		renderer.lightmapIndex = number + 1;
		renderer.lightmapScaleOffset = new Vector4 { x = 1, y = 1, z = number };
		GameObject trigger = Make ("Trigger", piece.transform);
		trigger.AddComponent<Collider> ().isTrigger = true;
		trigger.AddComponent<EnvironmentTrigger> ();
		InstantiatingGifts gifts = piece.AddComponent<InstantiatingGifts> ();
		gifts.gift = gift;
		// Gift points sit at local z 40 and 70; Instantiate remaps giftPoints to the copy's own
		// points, while gift still names the shared prefab.
		gifts.giftPoints = new[] { 40, 70 }.Select (z => Make ("GiftPoint", piece.transform).transform.With (p => p.localPosition = new Vector3 (0, 0, z))).ToArray ();
		return piece;
	}

	static GameObject CarRig (string name)
	{
		GameObject rig = Host.Prefab (Make (name));
		GameObject car = Make ("PlayerCar", rig.transform, "Player");
		car.AddComponent<Rigidbody> ();
		car.AddComponent<Collider> ();
		// Children 0 to 3 are Part0 to Part3, and child 4 is CameraAnchor.
		for (int i = 0; i < 5; i++)
			Make (i == 4 ? "CameraAnchor" : "Part" + i, car.transform);
		Make ("SecondCar", rig.transform).AddComponent<Rigidbody> ();
		GameObject chain = Make ("Chain", rig.transform);
		chain.AddComponent<AudioSource> ();
		ChainBreak chainBreak = chain.AddComponent<ChainBreak> ();
		chainBreak.breakSound = new[] { new AudioClip () };
		chainBreak.breakP = Make ("BreakEffect", chain.transform);
		chainBreak.breakP.SetActive (false);
		return rig;
	}

	static GameObject RoadObject (string name, string tag)
	{
		GameObject roadObject = Host.Prefab (Make (name, null, tag));
		roadObject.AddComponent<RoadObjectDestroy> ();
		return roadObject;
	}

	void BuildGameplay ()
	{
		GameplayControl control = Make ("GameplayControl").AddComponent<GameplayControl> ();
		GameMenuManager manager = control.menuManager = Make ("GameMenuManager").AddComponent<GameMenuManager> ();
		// SetActive during a build only sets the flag, and Load wakes only active roots, so each
		// menu wakes when it is first enabled.
		Menu MakeMenu (string name) => Make (name).With (m => m.SetActive (false)).AddComponent<Menu> ();
		Transform play = (manager.defaultMenu = control.gameplayMenu = MakeMenu ("GameplayMenu")).transform;
		Transform pause = (control.pauseMenu = MakeMenu ("PauseMenu")).transform;
		Transform over = (control.gameoverMenu = MakeMenu ("GameOverMenu")).transform;
		control.loadingMenu = MakeMenu ("LoadingMenu");
		Transform reward = (control.rewardedVide = MakeMenu ("RewardPanel")).transform;
		Button ("pause", play, control.Pause);
		Button ("resume", pause, control.Resume);
		// Both menus get restart and menu buttons with the same names; if both are active, a tap
		// reaches the pause one, which was added first.
		foreach (Transform menu in new[] { pause, over }) {
			Button ("restart", menu, control.Restart);
			Button ("menu", menu, control.Menu);
		}
		Button ("watch", reward, control.WatchRewardVideo);
		Button ("skip", reward, control.RewardVideoSkipped);
		control.gameplayScore = MakeText ("Score", play);
		control.BestScoreDisplayGamePlay = MakeText ("Best", play);
		control.gameoverScore = MakeText ("GameOverScore", over);
		control.bestScore = MakeText ("GameOverBest", over);
		reward.gameObject.AddComponent<StartTimer> ().timerText = MakeText ("Countdown", reward);
		GiftEarned earned = (control.GiftTextObject = Make ("GiftTexts")).AddComponent<GiftEarned> ();
		earned.giftsNumb = MakeText ("GiftsEarned", earned.transform).gameObject;
		earned.MaxGifts = MakeText ("TotalGifts", earned.transform).gameObject;
		control.gameOverText = Make ("GiftsAtGameOver", over);
		control.chainedCars = new[] { CarRig ("RedCars"), CarRig ("BlueCars") };
		control.speedBreaker = RoadObject ("SpeedBreaker", "SpeedBreaker");
		control.bridge = RoadObject ("Bridge", "Untagged");
		control.carCamera = Make ("MainCamera").AddComponent<PlayerCarCamera> ();
		EnvironmentHandler handler = Make ("EnvironmentHandler").AddComponent<EnvironmentHandler> ();
		handler.insPoint = Make ("InsPoint");
		handler.offset = new Vector3 (0, 0, 100);
		handler.assignLightmap = true;
		Make ("Ads").With (a => a.AddComponent<UnityAdsController> ()).AddComponent<InterstitialAdScene> ();
		Make ("GiftSound").With (g => g.AddComponent<AudioSource> ()).With (g => g.AddComponent<SoundEffect> ()).AddComponent<TotalGifts> ();
		GameObject traffic = Make ("TrafficCar");
		traffic.transform.position = new Vector3 (4, 0, 60);
		traffic.AddComponent<Rigidbody> ().velocity = new Vector3 (0, 0, 12);
		CarAI ai = traffic.AddComponent<CarAI> ();
		(ai.minSpeedAllowed, ai.maxSpeedAllowed, ai.minTorqueAllowed, ai.maxTorqueAllowed) = (10, 25, 200, 500);
		// A null parent means the car itself, so the steer objects and rear tyres hang under the
		// car and the front tyres under their steer objects.
		Transform Part (string name, Transform parent) => Make (name, parent ?? traffic.transform).transform;
		WheelCollider Wheel (string name) => Part (name, null).gameObject.AddComponent<WheelCollider> ();
		(ai.wheelFL, ai.wheelFR, ai.wheelRL, ai.wheelRR) = (Wheel ("WheelFL"), Wheel ("WheelFR"), Wheel ("WheelRL"), Wheel ("WheelRR"));
		(ai.wheelT_FL_Parent, ai.wheelT_FR_Parent) = (Part ("SteerFL", null), Part ("SteerFR", null));
		(ai.wheelT_FL, ai.wheelT_FR) = (Part ("TyreFL", ai.wheelT_FL_Parent), Part ("TyreFR", ai.wheelT_FR_Parent));
		(ai.wheelT_RL, ai.wheelT_RR) = (Part ("TyreRL", null), Part ("TyreRR", null));
	}
}
