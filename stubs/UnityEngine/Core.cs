// Stand-in for the Unity engine, not Unity's code: objects, components, transforms, messages,
// coroutines and the frame loop, with only the members that the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object o) => o is not null && !o.destroyed;

		public static GameObject Instantiate (GameObject original) =>
			Instantiate (original, original.transform.position, original.transform.rotation);

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Host.Copy (original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (Host.InScene (copy) && !Host.building)
				Host.Awaken (copy);
			return copy;
		}

		public static T[] FindObjectsOfType<T> () => Host.Live ().SelectMany (g => g.components.OfType<T> ()).ToArray ();

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy (Object target) => Host.doomed.Add ((GameObject)target);

		public static void DontDestroyOnLoad (Object target) => ((GameObject)target).kept = true;
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		public GameObject gameObject => this;
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeSelf = true, prefab, kept;

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Host.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponentsInChildren<T> () => Tree ().SelectMany (g => g.components.OfType<T> ()).ToArray ();
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();
		internal IEnumerable<GameObject> Tree () => transform.children.SelectMany (c => c.gameObject.Tree ()).Prepend (this);

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>The first activation runs Awake; each activation OnEnable, each deactivation OnDisable.</summary>
		public void SetActive (bool value)
		{
			List<GameObject> wasActive = Tree ().Where (g => g.activeInHierarchy).ToList ();
			activeSelf = value;
			if (Host.building || !Host.InScene (this))
				return;
			if (value && wasActive.Count == 0 && activeInHierarchy)
				Host.Awaken (this);
			if (!value)
				Host.Disable (wasActive);
		}

		public void SendMessage (string methodName, object value)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour> ().ToList ())
				Host.Call (behaviour, methodName, value);
		}

		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
		public static GameObject[] FindGameObjectsWithTag (string tag) => Host.Live ().Where (g => g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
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
		internal readonly List<Transform> children = new List<Transform> ();

		public Transform parent { get; private set; }
		public Transform root => parent == null ? this : parent.root;
		public Transform GetChild (int index) => children[index];

		public void SetParent (Transform newParent, bool worldPositionStays = true)
		{
			Vector3 oldPosition = position;
			Quaternion oldRotation = rotation;
			parent?.children.Remove (this);
			parent = newParent;
			parent?.children.Add (this);
			if (worldPositionStays) {
				position = oldPosition;
				rotation = oldRotation;
			}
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
		public void Rotate (float x, float y, float z) => localRotation = localRotation * Quaternion.Euler (x, y, z);
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;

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
}
