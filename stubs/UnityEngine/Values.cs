// Stand-in for the Unity engine, not Unity's code: maths, time, logging, PlayerPrefs, scenes, the
// Unity Ads SDK, and plain values where Unity would simulate (physics, audio, video, UI drawing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => default;
		public float magnitude => MathF.Sqrt (Dot (this, this));
		static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Angle (Vector3 from, Vector3 to) =>
			MathF.Acos (Mathf.Clamp (Dot (from, to) / (from.magnitude * to.magnitude), -1, 1)) * 180 / MathF.PI;
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString () => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4 (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		/// <summary>Degrees, applied about z, then x, then y, as Unity does.</summary>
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
		/// <summary>The top is excluded.</summary>
		public static int Range (int min, int max) => random.Next (min, max);
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime, timeScale = 1;
	}

	/// <summary>Writes to Player.log in the data folder, as Unity's player does.</summary>
	public static class Debug
	{
		public static void Log (object message) =>
			File.AppendAllText (Path.Combine (Application.persistentDataPath, "Player.log"), message + Environment.NewLine);
		public static void LogError (object message) => Log (message);
	}

	/// <summary>Kept in PlayerPrefs.txt in the data folder, a key=value a line.</summary>
	public static class PlayerPrefs
	{
		internal static string loadedFrom;
		static Dictionary<string, int> values;
		static string FilePath => Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, int> Values {
			get {
				if (loadedFrom != FilePath) {
					loadedFrom = FilePath;
					values = File.Exists (FilePath)
						? File.ReadAllLines (FilePath).Select (l => l.Split ('=')).ToDictionary (p => p[0], p => int.Parse (p[1]))
						: new Dictionary<string, int> ();
				}
				return values;
			}
		}

		public static int GetInt (string key) => Values.GetValueOrDefault (key);

		public static void SetInt (string key, int value)
		{
			Values[key] = value;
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

	/// <summary>Lightmap data are properties, so Instantiate does not copy them, as in Unity.</summary>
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

	/// <summary>A load takes effect at the next frame.</summary>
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

	/// <summary>Ready once initialised while the host fills ads; Show reports the host's result at once.</summary>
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
