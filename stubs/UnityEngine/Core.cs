// Stand-in for the Unity engine, not Unity's code: objects, transforms, messages, coroutines and
// frames; Host is how the start builds scenes and assets and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		public static implicit operator bool (Object o) => o is not null && !o.destroyed;

		public static GameObject Instantiate (GameObject original) =>
			Instantiate (original, original.transform.position, original.transform.rotation);

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Host.Copy (original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (!Host.building && Host.InScene (copy))
				Host.Awaken (copy);
			return copy;
		}

		public static T[] FindObjectsOfType<T> () => Host.Live ().SelectMany (g => g.components.OfType<T> ()).ToArray ();
		/// <summary>
		/// Casts to GameObject, so passing a component throws here, unlike Unity, where Destroy on
		/// a component removes just that component.
		/// </summary>
		public static void Destroy (Object target) => Host.doomed.Add ((GameObject)target);
		/// <summary>
		/// Takes only a GameObject here; Unity also accepts a component and keeps its object.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) => ((GameObject)target).kept = true;
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new ();
		internal bool activeSelf = true, prefab, kept;

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Host.objects.Add (this);
		}

		public GameObject gameObject => this;
		/// <summary>
		/// No Awake or OnEnable runs here, even on a live object, unlike Unity, which runs them at
		/// once for a script added to an active object; such a script also gets no Start or Update
		/// until its object is deactivated and activated again.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() => new T { gameObject = this }.With (components.Add);
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();
		/// <summary>
		/// Includes inactive objects here; Unity's parameterless GetComponentsInChildren skips
		/// them.
		/// </summary>
		public T[] GetComponentsInChildren<T> () => Tree ().SelectMany (g => g.components.OfType<T> ()).ToArray ();
		internal IEnumerable<GameObject> Tree () => transform.children.SelectMany (c => c.gameObject.Tree ()).Prepend (this);
		internal IEnumerable<MonoBehaviour> Behaviours () => components.OfType<MonoBehaviour> ().ToList ();
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		// The first activation runs Awake, each one OnEnable; a deactivation runs OnDisable.
		public void SetActive (bool value)
		{
			var wasActive = Tree ().Where (g => g.activeInHierarchy).ToList ();
			activeSelf = value;
			if (Host.building || !Host.InScene (this))
				return;
			if (value && wasActive.Count == 0 && activeInHierarchy)
				Host.Awaken (this);
			if (!value)
				Host.Disable (wasActive);
		}

		/// <summary>
		/// A method that no script has is skipped silently here, while Unity's default SendMessage
		/// logs an error when nothing receives it.
		/// </summary>
		public void SendMessage (string methodName, object value)
		{
			foreach (var b in Behaviours ())
				Host.Call (b, methodName, value);
		}

		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
		public static GameObject[] FindGameObjectsWithTag (string tag) => Host.Live ().Where (g => g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T> ();
		public void SendMessage (string methodName, object value) => gameObject.SendMessage (methodName, value);
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal readonly List<Transform> children = new ();
		public Transform parent { get; private set; }
		public Transform root => parent == null ? this : parent.root;
		public Transform GetChild (int index) => children[index];

		// Keeps the local position and rotation, whatever the flag says.
		public void SetParent (Transform newParent, bool worldPositionStays)
		{
			parent?.children.Remove (this);
			parent = newParent;
			parent?.children.Add (this);
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
		}

		public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler (value.x, value.y, value.z); }
		public Vector3 forward => rotation * new Vector3 (0, 0, 1);
		public Vector3 right => rotation * new Vector3 (1, 0, 0);
		public void Rotate (float x, float y, float z) => localRotation *= Quaternion.Euler (x, y, z);
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;
		/// <summary>
		/// Returns nothing here, unlike Unity, which returns a Coroutine handle that can be used to
		/// stop it.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) => Host.StartCoroutine (this, routine);
		public void Invoke (string methodName, float time) => InvokeRepeating (methodName, time, 0);
		public void InvokeRepeating (string methodName, float time, float repeatRate) =>
			Host.invocations.Add (new Host.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public static class Host
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
		class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new (); public Func<bool> ready = () => true; }

		internal static List<GameObject> objects = new (), doomed = new ();
		internal static List<Invocation> invocations = new ();
		static List<Routine> routines = new ();
		internal static List<(string name, Action build)> scenes = new ();
		internal static Dictionary<string, Object> assets = new ();
		static Dictionary<(Type, string), MethodInfo> methods = new ();
		internal static int frame, sceneIndex, pendingScene;
		static AsyncOperation pendingLoad;
		internal static bool building;

		public static bool adFilled;
		public static ShowResult adResult;
		public static string adShown;

		public static void Reset (string dataPath)
		{
			objects.Clear (); doomed.Clear (); invocations.Clear (); routines.Clear (); scenes.Clear (); assets.Clear ();
			sceneIndex = pendingScene = -1;
			Time.time = 0; Time.timeScale = 1;
			Application.persistentDataPath = dataPath;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.Load ();
			Advertisement.initialized = false;
			(adFilled, adResult, adShown) = (true, ShowResult.Finished, null);
		}

		public static void AddScene (string name, Action build) => scenes.Add ((name, build));
		public static void AddAsset (Object asset) => assets[asset.name] = asset is GameObject g ? Prefab (g) : asset;
		public static GameObject Prefab (GameObject g) => g.With (p => p.prefab = true);

		internal static bool InScene (GameObject g) => !g.transform.root.gameObject.prefab;
		internal static List<GameObject> Live () => objects.Where (g => !g.destroyed && InScene (g) && g.activeInHierarchy).ToList ();

		internal static AsyncOperation LoadScene (int index)
		{
			pendingScene = index;
			return pendingLoad = new AsyncOperation ();
		}

		public static void Frame (float seconds)
		{
			if (pendingScene >= 0)
				Load ();
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.time += Time.deltaTime = seconds * Time.timeScale;
			var behaviours = Live ().SelectMany (g => g.Behaviours ()).Where (b => b.awake).ToList ();
			foreach (var b in behaviours.Where (b => !b.started)) {
				b.started = true;
				Call (b, "Start");
			}
			Each (behaviours, "Update");
			foreach (var i in invocations.Where (i => i.time <= Time.time).ToList ()) {
				if (i.repeat > 0)
					i.time += i.repeat;
				else
					invocations.Remove (i);
				if (i.owner)
					Call (i.owner, i.method);
			}
			routines.ToList ().ForEach (Step);
			Each (behaviours, "LateUpdate");
			foreach (var g in doomed.Where (g => !g.destroyed).ToList ()) {
				Disable (g.Tree ().Where (o => o.activeInHierarchy));
				g.transform.SetParent (null, false);
				Kill (g);
			}
			doomed.Clear ();
			invocations.RemoveAll (i => i.owner.destroyed);
		}

		static void Each (List<MonoBehaviour> behaviours, string message) =>
			behaviours.Where (b => b && b.gameObject.activeInHierarchy).ToList ().ForEach (b => Call (b, message));

		static void Load ()
		{
			foreach (var g in objects.Where (g => InScene (g) && !g.transform.root.gameObject.kept).ToList ()) {
				if (g.activeInHierarchy)
					Disable (new[] { g });
				Kill (g);
			}
			int first = objects.Count;
			(sceneIndex, pendingScene, building) = (pendingScene, -1, true);
			scenes[sceneIndex].build ();
			building = false;
			objects.Skip (first).Where (g => g.transform.parent == null && InScene (g) && g.activeSelf).ToList ().ForEach (Awaken);
			pendingLoad.isDone = true;
		}

		static void Kill (GameObject g)
		{
			foreach (var o in g.Tree ().ToList ()) {
				o.destroyed = true;
				o.components.ForEach (c => c.destroyed = true);
				objects.Remove (o);
			}
		}

		internal static void Awaken (GameObject root)
		{
			foreach (var b in root.Tree ().Where (g => g.activeInHierarchy).ToList ().SelectMany (g => g.Behaviours ())) {
				if (!b.awake) {
					b.awake = true;
					Call (b, "Awake");
				}
				Call (b, "OnEnable");
			}
		}

		internal static void Disable (IEnumerable<GameObject> wereActive) =>
			wereActive.SelectMany (g => g.Behaviours ()).Where (b => b.awake).ToList ().ForEach (b => Call (b, "OnDisable"));

		internal static void Call (MonoBehaviour target, string name, object value = null)
		{
			var key = (target.GetType (), name);
			if (!methods.TryGetValue (key, out MethodInfo method))
				methods[key] = method = key.Item1.GetMethod (name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			method?.Invoke (target, method.GetParameters ().Length == 0 ? null : new[] { value });
		}

		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Routine { owner = owner };
			r.stack.Push (routine);
			routines.Add (r);
			Step (r);
		}

		// A nested IEnumerator runs to its end first; null waits a frame, WaitForSeconds scaled time and
		// a frame, an AsyncOperation its end.
		static void Step (Routine r)
		{
			while (r.owner && r.stack.Count > 0 && r.ready ()) {
				var top = r.stack.Peek ();
				if (!top.MoveNext ()) {
					r.stack.Pop ();
					continue;
				}
				int yieldFrame = frame;
				float end = Time.time + ((top.Current as WaitForSeconds)?.seconds ?? 0);
				if (top.Current is IEnumerator nested)
					r.stack.Push (nested);
				else
					r.ready = top.Current is AsyncOperation operation ? () => operation.isDone : () => frame > yieldFrame && Time.time >= end;
			}
			if (!r.owner || r.stack.Count == 0)
				routines.Remove (r);
		}

		internal static GameObject Copy (GameObject source)
		{
			var copies = new Dictionary<Object, Object> ();
			GameObject Clone (GameObject original, Transform parent)
			{
				var copy = new GameObject (original.name) { tag = original.tag, activeSelf = original.activeSelf };
				copy.transform.SetParent (parent, false);
				copies[original] = copy;
				copies[original.transform] = copy.transform;
				foreach (var component in original.components.Skip (1))
					copies[component] = ((Component)Activator.CreateInstance (component.GetType ())).With (c => c.gameObject = copy).With (copy.components.Add);
				foreach (var child in original.transform.children)
					Clone (child.gameObject, copy.transform);
				return copy;
			}
			GameObject root = Clone (source, null);
			root.name += "(Clone)";
			foreach (var pair in copies.Where (p => p.Key is Component))
				foreach (var field in pair.Key.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance))
					field.SetValue (pair.Value, Remap (field.GetValue (pair.Key), copies));
			return root;
		}

		static object Remap (object value, Dictionary<Object, Object> copies)
		{
			if (value is Object[] array) {
				var mapped = (Object[])array.Clone ();
				for (int i = 0; i < array.Length; i++)
					mapped[i] = (Object)Remap (array[i], copies);
				return mapped;
			}
			return value is Object o ? copies.GetValueOrDefault (o, o) : value;
		}

		public static T With<T> (this T target, Action<T> action)
		{
			action (target);
			return target;
		}
	}
}
