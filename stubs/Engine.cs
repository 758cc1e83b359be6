// Stand-in for Unity's engine (not Unity's code): objects, components, life cycle and messages,
// Invoke and coroutines on scaled time, as Unity documents them. The host API is EngineHost.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EngineHost;

namespace UnityEngine
{
	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		public static bool operator == (Object a, Object b)
		{
			bool an = ReferenceEquals (a, null) || a.destroyed, bn = ReferenceEquals (b, null) || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode () { return base.GetHashCode (); }
		/// <summary>
		/// Gives the bare name here, while Unity's Object.ToString adds the type in parentheses.
		/// </summary>
		public override string ToString () { return name; }

		public static void Destroy (Object obj) { Host.Destroy (obj); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Host.Clone (original); }
		public static T[] FindObjectsOfType<T> () where T : Component
		{
			return Host.Objects.Where (g => g.activeInHierarchy).SelectMany (g => g.Components.OfType<T> ()).ToArray ();
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> Components = new List<Component> ();
		[NonSerialized] internal bool asset;
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; }
		public Transform transform { get; internal set; }

		public GameObject (string name, params Type[] components)
		{
			this.name = name;
			activeSelf = true;
			Type t = components.FirstOrDefault (c => typeof (Transform).IsAssignableFrom (c)) ?? typeof (Transform);
			transform = (Transform)Activator.CreateInstance (t);
			transform.gameObject = this;
			Components.Add (transform);
			Host.Objects.Add (this);
			foreach (Type c in components) {
				if (!typeof (Transform).IsAssignableFrom (c)) {
					AddComponent (c);
				}
			}
		}

		public bool activeInHierarchy { get { return !asset && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public GameObject gameObject { get { return this; } }

		public void SetActive (bool value)
		{
			if (activeSelf != value) {
				activeSelf = value;
				Host.Refresh (this);
			}
		}

		public bool CompareTag (string t) { return tag == t; }

		public Component AddComponent (Type t)
		{
			Component c = (Component)Activator.CreateInstance (t);
			c.gameObject = this;
			Components.Add (c);
			Host.Added (c);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public T GetComponent<T> () where T : class
		{
			return Components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> () where T : class { return Components.OfType<T> ().ToArray (); }

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) where T : class
		{
			List<T> list = new List<T> ();
			foreach (GameObject g in transform.Hierarchy ()) {
				if (includeInactive || g.activeInHierarchy) {
					list.AddRange (g.Components.OfType<T> ());
				}
			}
			return list.ToArray ();
		}
		public T GetComponentInChildren<T> (bool includeInactive = false) where T : class { return GetComponentsInChildren<T> (includeInactive).FirstOrDefault (); }

		public void SendMessage (string methodName, object value = null)
		{
			if (!activeInHierarchy || !Host.SendToAll (this, methodName, value)) {
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find (string name)
		{
			// A name containing '/' is compared as a whole here, while Unity's Find follows it as
			// a path through the hierarchy.
			return Host.Objects.FirstOrDefault (g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag (string t) { return owner.tag == t; }
		public T GetComponent<T> () where T : class { return owner.GetComponent<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) where T : class { return owner.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) where T : class { return owner.GetComponentsInChildren<T> (includeInactive); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set {
				if (isEnabled != value) {
					isEnabled = value;
					Host.Refresh (gameObject);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, isOn;

		public static void print (object message) { Debug.Log (message); }
		public void Invoke (string methodName, float time) { Host.AddInvoke (this, methodName, time, -1); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { Host.AddInvoke (this, methodName, time, repeatRate); }
		public void CancelInvoke () { Host.CancelInvoke (this, null); }
		public void CancelInvoke (string methodName) { Host.CancelInvoke (this, methodName); }
		public Coroutine StartCoroutine (IEnumerator routine) { return Host.StartCoroutine (this, routine); }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resumeAt;
		internal int resumeFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform> ();

		public Transform parent
		{
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentLocal (value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal (Transform value)
		{
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = value;
			if (value != null) {
				value.children.Add (this);
			}
		}

		internal IEnumerable<GameObject> Hierarchy ()
		{
			yield return gameObject;
			foreach (Transform c in children.ToArray ()) {
				foreach (GameObject g in c.Hierarchy ()) {
					yield return g;
				}
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler (value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation (value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void Rotate (Vector3 eulers) { localRotation = localRotation * Quaternion.Euler (eulers); }
		/// <summary>
		/// This stub's Transform has no scale, so points are only rotated and moved, while Unity's
		/// TransformPoint also applies scale.
		/// </summary>
		public Vector3 TransformPoint (Vector3 p) { return position + rotation * p; }
		public Vector3 InverseTransformPoint (Vector3 p) { return Quaternion.Inverse (rotation) * (p - position); }
		public Vector3 TransformDirection (Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection (Vector3 d) { return Quaternion.Inverse (rotation) * d; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	public static class Debug
	{
		public static void Log (object message) { Host.Print ("" + message); }
		public static void LogError (object message) { Host.Errors.Add ("" + message); Host.Print ("error: " + message); }
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Read-only here and taken from the host's frame time, while Unity lets fixedDeltaTime be
		/// set.
		/// </summary>
		public static float fixedDeltaTime { get { return Host.FrameTime; } }
		public static float time { get { return (float)Host.ScaledTime; } }
	}

	public static class Resources
	{
		/// <summary>
		/// Empty here, so nothing is unloaded; Unity's version unloads unused assets and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets ()
		{
		}
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	/// <summary>
	/// Only four keys, numbered 0 to 3, unlike Unity's KeyCode, which has many more keys with other
	/// numbers; parsing any other key name fails here.
	/// </summary>
	public enum KeyCode { None, Escape, Space, Return }

	public static class Input
	{
		public static bool GetKeyDown (KeyCode key) { return Host.KeysDown.Contains (key); }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		public static RuntimePlatform platform
		{
			get {
				return OperatingSystem.IsWindows () ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS () ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static void LoadLevel (string name) { Host.PendingLevel = name; }

		public static void Quit ()
		{
			PlayerPrefs.Save ();
			Host.Print ("application quit");
			Host.HasQuit = true;
		}
	}

	// kept in memory; read from PlayerPrefs.txt (key=value lines) in the working folder at first use, written by Save
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (System.IO.File.Exists (file)) {
						foreach (string line in System.IO.File.ReadAllLines (file)) {
							int i = line.IndexOf ('=');
							if (i > 0) {
								values [line.Substring (0, i).Trim ()] = line.Substring (i + 1).Trim ();
							}
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static string GetString (string key, string defaultValue = "") { string v; return Values.TryGetValue (key, out v) ? v : defaultValue; }
		public static int GetInt (string key, int defaultValue = 0) { int v; return int.TryParse (GetString (key), out v) ? v : defaultValue; }
		public static float GetFloat (string key, float defaultValue = 0)
		{
			float v;
			return float.TryParse (GetString (key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		public static void SetString (string key, string value) { Values [key] = value; }
		public static void SetInt (string key, int value) { Values [key] = value.ToString (); }
		public static void SetFloat (string key, float value) { Values [key] = value.ToString (System.Globalization.CultureInfo.InvariantCulture); }
		public static void DeleteAll () { values = new Dictionary<string, string> (); }
		public static void Save () { System.IO.File.WriteAllLines (file, Values.Select (p => p.Key + "=" + p.Value)); }
	}
}
