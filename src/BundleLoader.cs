/*
 * Downloads an asset bundle from a URL through Unity's cache, shows progress, size and speed on UI
 * text and a fill bar, then instantiates the bundle's environment prefab and shows a continue
 * button. Start launches CheckingBundle, which waits on DownloadBundle. While a download is
 * running, Update watches connectivity: the stopDownloading flag ends the load loop when offline,
 * and the oneTime flag starts one new attempt on reconnect. DownloadHandlerFunction is a separate
 * path that saves a fetched bundle to a file and plays a video clip from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Video;

public class BundleLoader : MonoBehaviour {

    public string downloadableURL = string.Empty;
	public bool clearCache;
	public Text progressText;

	private AssetBundle myBundle;

	public VideoPlayer videoPlaying;

	private WWW request;
	private bool isDownload;

	public Text downloadSpeedText;
	public Text totalDownload;

	private float downloadSpeed;
	/// <summary>
	/// Bundle size in megabytes, set by hand; used only to turn fractional progress into displayed
	/// megabytes and speed.
	/// </summary>
	public int TotalDownloadSize;
	private float startTime;

	public GameObject continueButton;
	public Image LoadingBar;
	private bool stopDownloading;
	private bool oneTime;
	private bool checkingCache;

	// Use this for initialization
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Caching.compressionEnabled = false;
		if (clearCache)
		{
			Caching.ClearCache ();
			Debug.Log ("Clearing Cache");
		}
		progressText.text = "Loading Resources!";
		continueButton.SetActive (false);
		StartCoroutine (CheckingBundle ());
		LoadingBar.fillAmount = 1f;
	}

	void Update()
	{
		// Update does nothing until DownloadBundle has seen nonzero progress, and stops again once
		// CheckingBundle finishes.
		if (!checkingCache) 
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) 
		{
			progressText.text = string.Empty;
			downloadSpeedText.text = string.Empty;
			totalDownload.text = string.Empty;

			progressText.text = "No Internet Connection..";
			stopDownloading = true;
			oneTime = true;
		} else 
		{
			stopDownloading = false;
			if (oneTime)
			{
				// oneTime makes a reconnect start only one new load.
				StartCoroutine (CheckingBundle ());
				oneTime = false;
			}
			Debug.Log ("Connected Again!");
		}
	}

	IEnumerator CheckingBundle()//Checkin Bundle first
	{
		// Yielding the nested enumerator makes this coroutine wait until DownloadBundle ends,
		// including when it breaks out while offline.
		yield return DownloadBundle ();
		if (!myBundle) 
		{
			Debug.Log ("Failed to load");
			yield break;
		}
		Debug.Log (myBundle.GetAllAssetNames ());

		GameObject environments = myBundle.LoadAsset<GameObject> ("TotalEnvironments");
		Instantiate(environments, Vector3.zero, Quaternion.identity);

		LoadingBar.fillAmount = 1f;
		continueButton.SetActive (true);
		checkingCache = false;

		totalDownload.text = string.Empty;
	}

	IEnumerator DownloadBundle()
	{
		// With version 0, a bundle already cached for this URL is reused instead of being
		// downloaded again.
		request = WWW.LoadFromCacheOrDownload (downloadableURL, 0);
		progressText.text = "Loading Resources!";
		totalDownload.text = string.Empty;
		downloadSpeedText.text = string.Empty;
		while (!request.isDone) 
		{
			if (Time.time > 0) {
				if (stopDownloading)
				{
					break;
				}

				if (request.progress > 0)
				{
					checkingCache = true;
					progressText.text = "Downloading";

					LoadingBar.fillAmount = request.progress;

					// While progress is zero, each frame resets startTime, so elapsed time counts
					// from the first frame with progress; for example, progress 0.5 of 100 after
					// 10 s gives 5000, shown as 5.0 MB/s.
					downloadSpeed = request.progress * TotalDownloadSize / (Time.time - startTime) * 1000;
					totalDownload.text = "["+ (request.progress * TotalDownloadSize).ToString ("F2") + "MB / " + TotalDownloadSize.ToString ()+ "MB]";

					if (downloadSpeed < 1000) {
						downloadSpeedText.text = char.ConvertFromUtf32 (8595) + downloadSpeed.ToString ("F0") +" Kb/s";
					} else {
						downloadSpeed = downloadSpeed / 1000;
						downloadSpeedText.text = char.ConvertFromUtf32 (8595) + downloadSpeed.ToString ("F1") +" MB/s";
					}
				} else
				{ 
					startTime = Time.time;
				}
			}
			yield return null;
		}

		Debug.Log (request.error);
		if (request.error == string.Empty || request.error == null)
		{
			myBundle = request.assetBundle;
			progressText.text = string.Empty;
			downloadSpeedText.text = string.Empty;
			progressText.text = "Press Continue to Start the Game!";
			Debug.Log ("Success buddy!");
		} else
		{
			Debug.Log (request);
			Debug.Log (request.error);
			Debug.Log ("Failed to load");
		}
	}
		
	public IEnumerator DownloadHandlerFunction()//Download video bundle/adding file to local cache
	{
		UnityWebRequest www = UnityWebRequest.Get (downloadableURL);
		isDownload = true;

		// The logging coroutine loops while isDownload is true, so it starts before Send and stops
		// once the request completes.
		StartCoroutine (progress (www));

		yield return www.Send ();

		isDownload = false;
		if (www.error != null)
		{
			yield break;
		}

		string filePath = Path.Combine (Application.persistentDataPath, "MyVideos.mp4");
		// The response bytes are written to persistent storage, then opened from that file as an
		// asset bundle.
		File.WriteAllBytes (filePath, www.downloadHandler.data);

		myBundle = AssetBundle.LoadFromFile (filePath);

		Debug.Log (filePath);
		VideoClip video = myBundle.LoadAsset<VideoClip> ("Video");
		videoPlaying.clip = video;
		videoPlaying.Play ();
	}

	IEnumerator progress(UnityWebRequest req)
	{
		while (isDownload)
		{
			Debug.Log ("Downloading : " + (req.downloadProgress * 100) + "%");
			yield return new WaitForSeconds (0.1f);
		}
	}
}
