// Stand-in for the Unity engine, not Unity's code: the host's side of it. The start builds scenes
// and assets through these calls and steps frames; messages go out by name, as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
	public static class Host
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
		class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator> (); public Func<bool> ready = () => true; }

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<GameObject> doomed = new List<GameObject> ();
		internal static List<Invocation> invocations = new List<Invocation> ();
		static List<Routine> routines = new List<Routine> ();
		internal static List<(string name, Action build)> scenes = new List<(string, Action)> ();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object> ();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static int frame, sceneIndex = -1;
		static int pendingScene = -1;
		static AsyncOperation pendingLoad;
		internal static bool building;

		/// <summary>Whether an ad is filled, the result a shown ad reports, and the last ad shown.</summary>
		public static bool adFilled;
		public static ShowResult adResult;
		public static string adShown;

		/// <summary>Starts an empty engine whose PlayerPrefs, Player.log and cache live in dataPath.</summary>
		public static void Reset (string dataPath)
		{
			objects.Clear (); doomed.Clear (); invocations.Clear (); routines.Clear (); scenes.Clear (); assets.Clear ();
			frame = 0; sceneIndex = pendingScene = -1;
			Time.time = 0; Time.timeScale = 1;
			Application.persistentDataPath = dataPath;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.loadedFrom = null;
			Advertisement.initialized = false;
			adFilled = true; adResult = ShowResult.Finished; adShown = null;
		}

		/// <summary>Scenes are registered in build order.</summary>
		public static void AddScene (string name, Action build) => scenes.Add ((name, build));

		/// <summary>An asset that a bundle may name; it lives outside the scene and outlasts scene loads.</summary>
		public static void AddAsset (Object asset)
		{
			assets[asset.name] = asset;
			if (asset is GameObject prefab)
				Prefab (prefab).kept = true;
		}

		/// <summary>Marks an object the host built as a prefab: no messages, no frames, not found.</summary>
		public static GameObject Prefab (GameObject prefab)
		{
			prefab.prefab = true;
			return prefab;
		}

		internal static bool InScene (GameObject g) => !g.transform.root.gameObject.prefab;
		internal static IEnumerable<GameObject> Live () => objects.Where (g => !g.destroyed && InScene (g) && g.activeInHierarchy).ToList ();

		internal static AsyncOperation LoadScene (int index)
		{
			pendingScene = index;
			return pendingLoad = new AsyncOperation ();
		}

		/// <summary>Runs one frame that lasts the given seconds of unscaled time.</summary>
		public static void Frame (float seconds)
		{
			if (pendingScene >= 0)
				Load ();
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> behaviours = Live ().SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (b => b.awake).ToList ();
			foreach (MonoBehaviour b in behaviours.Where (b => !b.started)) {
				b.started = true;
				Call (b, "Start");
			}
			Each (behaviours, "Update");
			foreach (Invocation i in invocations.ToList ().Where (i => i.time <= Time.time)) {
				if (i.repeat > 0)
					i.time += i.repeat;
				else
					invocations.Remove (i);
				if (i.owner)
					Call (i.owner, i.method);
			}
			routines.ToList ().ForEach (Step);
			Each (behaviours, "LateUpdate");
			foreach (GameObject g in doomed.Where (g => !g.destroyed).ToList ()) {
				Disable (g.Tree ().Where (o => o.activeInHierarchy));
				g.transform.SetParent (null);
				Kill (g);
			}
			doomed.Clear ();
			invocations.RemoveAll (i => i.owner.destroyed);
		}

		static void Each (List<MonoBehaviour> behaviours, string message)
		{
			foreach (MonoBehaviour b in behaviours.Where (b => b && b.gameObject.activeInHierarchy))
				Call (b, message);
		}

		static void Load ()
		{
			foreach (GameObject g in objects.Where (g => !g.transform.root.gameObject.kept).ToList ()) {
				if (InScene (g) && g.activeInHierarchy)
					Disable (new[] { g });
				Kill (g);
			}
			int first = objects.Count;
			sceneIndex = pendingScene;
			pendingScene = -1;
			building = true;
			scenes[sceneIndex].build ();
			building = false;
			foreach (GameObject g in objects.Skip (first).Where (g => g.transform.parent == null && InScene (g) && g.activeSelf).ToList ())
				Awaken (g);
			pendingLoad.isDone = true;
		}

		static void Kill (GameObject g)
		{
			foreach (GameObject o in g.Tree ().ToList ()) {
				o.destroyed = true;
				o.components.ForEach (c => c.destroyed = true);
				objects.Remove (o);
			}
		}

		internal static void Awaken (GameObject root)
		{
			foreach (GameObject g in root.Tree ().Where (g => g.activeInHierarchy).ToList ())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour> ().ToList ()) {
					if (!b.awake) {
						b.awake = true;
						Call (b, "Awake");
					}
					Call (b, "OnEnable");
				}
		}

		internal static void Disable (IEnumerable<GameObject> wereActive)
		{
			foreach (MonoBehaviour b in wereActive.SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (b => b.awake).ToList ())
				Call (b, "OnDisable");
		}

		/// <summary>Calls a message by name, public or private, as Unity does.</summary>
		internal static void Call (MonoBehaviour target, string name, object value = null)
		{
			(Type, string) key = (target.GetType (), name);
			if (!methods.TryGetValue (key, out MethodInfo method))
				methods[key] = method = key.Item1.GetMethod (name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			method?.Invoke (target, method.GetParameters ().Length == 0 ? null : new[] { value });
		}

		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner };
			r.stack.Push (routine);
			routines.Add (r);
			Step (r);
		}

		/// <summary>Runs a coroutine until it yields what is not ready yet: a nested IEnumerator runs to
		/// its end first; null waits a frame, WaitForSeconds scaled time, an AsyncOperation its end.</summary>
		static void Step (Routine r)
		{
			while (r.owner && r.ready ()) {
				IEnumerator top = r.stack.Peek ();
				if (!top.MoveNext ()) {
					r.stack.Pop ();
					if (r.stack.Count > 0)
						continue;
					break;
				}
				int yieldFrame = frame;
				switch (top.Current) {
				case IEnumerator nested:
					r.stack.Push (nested);
					r.ready = () => true;
					break;
				case WaitForSeconds wait:
					float end = Time.time + wait.seconds;
					r.ready = () => frame > yieldFrame && Time.time >= end;
					break;
				case AsyncOperation operation:
					r.ready = () => operation.isDone;
					break;
				default:
					r.ready = () => frame > yieldFrame;
					break;
				}
			}
			if (!r.owner || r.stack.Count == 0)
				routines.Remove (r);
		}

		internal static GameObject Copy (GameObject source)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> ();
			GameObject Clone (GameObject original, Transform parent)
			{
				GameObject copy = new GameObject (original.name) { tag = original.tag, activeSelf = original.activeSelf };
				copy.transform.SetParent (parent, false);
				copies[original] = copy;
				copies[original.transform] = copy.transform;
				foreach (Component component in original.components.Skip (1)) {
					Component twin = (Component)Activator.CreateInstance (component.GetType ());
					twin.gameObject = copy;
					copy.components.Add (twin);
					copies[component] = twin;
				}
				foreach (Transform child in original.transform.children)
					Clone (child.gameObject, copy.transform);
				return copy;
			}
			GameObject root = Clone (source, null);
			root.name += "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies.Where (p => p.Key is Component))
				foreach (FieldInfo field in pair.Key.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance))
					field.SetValue (pair.Value, Remap (field.GetValue (pair.Key), copies));
			return root;
		}

		/// <summary>References into the copied hierarchy point at the copies.</summary>
		static object Remap (object value, Dictionary<Object, Object> copies)
		{
			if (value is Object o)
				return copies.GetValueOrDefault (o, o);
			if (value is Object[] array) {
				Object[] mapped = (Object[])array.Clone ();
				for (int i = 0; i < array.Length; i++)
					if (array[i] is not null)
						mapped[i] = copies.GetValueOrDefault (array[i], array[i]);
				return mapped;
			}
			return value;
		}
	}
}
