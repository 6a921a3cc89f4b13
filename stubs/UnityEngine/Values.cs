// Stand-in for the Unity engine and the Unity Ads SDK, not their code: plain values where Unity
// would simulate, and real downloads. A bundle file is plain text, an asset name a line, naming
// assets the host registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => default;
		public float magnitude => MathF.Sqrt (Dot (this, this));
		static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		/// <summary>
		/// A zero-length vector gives NaN here; Unity returns 0 for it.
		/// </summary>
		public static float Angle (Vector3 from, Vector3 to) =>
			MathF.Acos (Mathf.Clamp (Dot (from, to) / (from.magnitude * to.magnitude), -1, 1)) * 180 / MathF.PI;
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Vector4 { public float x, y, z, w; }

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		// Degrees, about z, then x, then y, as in Unity.
		public static Quaternion Euler (float x, float y, float z) => About (0, 1, 0, y) * About (1, 0, 0, x) * About (0, 0, 1, z);

		static Quaternion About (float ax, float ay, float az, float degrees)
		{
			float half = degrees * MathF.PI / 360, sin = MathF.Sin (half);
			return new Quaternion (ax * sin, ay * sin, az * sin, MathF.Cos (half));
		}

		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0) * Inverse (q);
			return new Vector3 (r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max) => Math.Clamp (value, min, max);
		public static int CeilToInt (float f) => (int)MathF.Ceiling (f);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) => random.Next (min, max);
		/// <summary>
		/// Never returns max here, while Unity's float Range includes max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime, timeScale = 1;
	}

	// Writes to Player.log in the data folder, as Unity's player does.
	public static class Debug
	{
		public static void Log (object message) =>
			File.AppendAllText (Path.Combine (Application.persistentDataPath, "Player.log"), message + Environment.NewLine);
		/// <summary>
		/// Written like an ordinary log line, with no error marking, unlike Unity.
		/// </summary>
		public static void LogError (object message) => Log (message);
	}

	// Kept in PlayerPrefs.txt in the data folder, a key=value a line.
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string FilePath => Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");

		internal static void Load () => values = File.Exists (FilePath)
			? File.ReadAllLines (FilePath).Select (l => l.Split ('=')).ToDictionary (p => p[0], p => int.Parse (p[1]))
			: new ();

		public static int GetInt (string key) => values.GetValueOrDefault (key);

		/// <summary>
		/// Each call rewrites the file at once; Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt (string key, int value)
		{
			values[key] = value;
			File.WriteAllLines (FilePath, values.Select (p => p.Key + "=" + p.Value));
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath;
		public static NetworkReachability internetReachability;
	}

	public static class Screen { public static int sleepTimeout; }
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public class Rigidbody : Component { public Vector3 velocity; }
	public class Collider : Component { public bool isTrigger; }
	public class WheelCollider : Collider { public float motorTorque, brakeTorque, steerAngle, rpm; }

	// Properties, so Instantiate does not copy them, as in Unity.
	public class Renderer : Component
	{
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; }
	}

	public class AudioClip : Object { }
	public static class AudioListener { public static float volume = 1; }

	public class AudioSource : Component
	{
		public bool isPlaying;
		/// <summary>
		/// isPlaying never turns false again here, while in Unity it does when the clip ends.
		/// </summary>
		public void Play () => isPlaying = true;
		public void PlayOneShot (AudioClip clip) => isPlaying = true;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component { public string text = ""; }
	public class Image : Component { public float fillAmount = 1; }
}

namespace UnityEngine.Video
{
	public class VideoClip : Object { }

	public class VideoPlayer : Component
	{
		public VideoClip clip;
		public bool isPlaying;
		/// <summary>
		/// Once played, a video counts as playing for good here; in Unity it stops when the clip
		/// ends, unless looping.
		/// </summary>
		public void Play () => isPlaying = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		public string name => Host.scenes[buildIndex].name;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene () => new Scene { buildIndex = Host.sceneIndex };
		public static AsyncOperation LoadSceneAsync (int sceneBuildIndex) => Host.LoadScene (sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync (string sceneName) => Host.LoadScene (Host.scenes.FindIndex (s => s.name == sceneName));
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions { public Action<ShowResult> resultCallback; }

	// Ready once initialised while the host fills ads; Show reports the host's result at once.
	public static class Advertisement
	{
		internal static bool initialized;
		public static void Initialize (string gameId) => initialized = true;
		public static bool IsReady (string placementId) => initialized && Host.adFilled;

		public static void Show (string placementId, ShowOptions showOptions = null)
		{
			bool ready = IsReady (placementId);
			if (ready)
				Host.adShown = placementId;
			showOptions?.resultCallback (ready ? Host.adResult : ShowResult.Failed);
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation
	{
		static readonly HttpClient http = new HttpClient ();
		public volatile bool isDone;
		public volatile float progress;
		internal byte[] data;
		internal string error;

		internal AsyncOperation Fetch (string url, string savePath = null)
		{
			Task.Run (async () => {
				try {
					var response = url.StartsWith ("file:") ? null : (await http.GetAsync (url, HttpCompletionOption.ResponseHeadersRead)).EnsureSuccessStatusCode ();
					using Stream stream = response == null ? File.OpenRead (new Uri (url).LocalPath) : await response.Content.ReadAsStreamAsync ();
					long length = response == null ? stream.Length : response.Content.Headers.ContentLength ?? 0;
					var received = new MemoryStream ();
					var buffer = new byte[65536];
					for (int count; (count = await stream.ReadAsync (buffer)) > 0; progress = length > 0 ? (float)received.Length / length : 0)
						received.Write (buffer, 0, count);
					data = received.ToArray ();
					if (savePath != null) {
						Directory.CreateDirectory (Path.GetDirectoryName (savePath));
						string part = savePath + Guid.NewGuid ();
						File.WriteAllBytes (part, data);
						File.Move (part, savePath, true);
					}
					progress = 1;
				} catch (Exception e) {
					error = e.Message;
				}
				isDone = true;
			});
			return this;
		}
	}

	// Keeps each download in a cache folder by url and version, and serves it from there.
	public class WWW
	{
		readonly AsyncOperation operation = new AsyncOperation ();
		string cachedFile;
		AssetBundle bundle;

		public static WWW LoadFromCacheOrDownload (string url, int version)
		{
			string key = Convert.ToHexString (SHA1.HashData (Encoding.UTF8.GetBytes (url)));
			WWW www = new WWW { cachedFile = Path.Combine (Caching.Folder, key + "_" + version) };
			if (File.Exists (www.cachedFile)) {
				www.operation.progress = 1;
				www.operation.isDone = true;
			} else
				www.operation.Fetch (url, www.cachedFile);
			return www;
		}

		public bool isDone => operation.isDone;
		public float progress => operation.progress;
		public string error => operation.error;
		public AssetBundle assetBundle => isDone && error == null ? bundle ??= AssetBundle.LoadFromFile (cachedFile) : null;
	}

	public static class Caching
	{
		public static bool compressionEnabled = true;
		internal static string Folder => Path.Combine (Application.persistentDataPath, "Cache");

		public static bool ClearCache ()
		{
			if (Directory.Exists (Folder))
				Directory.Delete (Folder, true);
			return true;
		}
	}

	public class AssetBundle : Object
	{
		string[] assetNames;

		public static AssetBundle LoadFromFile (string path) =>
			File.Exists (path) ? new AssetBundle { assetNames = File.ReadAllLines (path).Where (l => l.Length > 0).ToArray () } : null;

		public string[] GetAllAssetNames () => assetNames;

		public T LoadAsset<T> (string name) where T : Object =>
			assetNames.Contains (name) ? Host.assets.GetValueOrDefault (name) as T : null;
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler { public byte[] data; }

	public class UnityWebRequest
	{
		string url;
		readonly AsyncOperation operation = new AsyncOperation ();

		public static UnityWebRequest Get (string uri) => new UnityWebRequest { url = uri };
		public AsyncOperation Send () => operation.Fetch (url);
		public float downloadProgress => operation.progress;
		public string error => operation.error;
		public DownloadHandler downloadHandler => new DownloadHandler { data = operation.data };
	}
}
