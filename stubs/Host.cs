// Stand-in for Unity's player loop (not Unity's code): the host API that loads a scene, steps frames of
// 0.02 s and presses keys, for the example and the tests. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineHost
{
	public static class Host
	{
		public const float FrameTime = 0.02f;
		public static List<GameObject> Objects = new List<GameObject> ();
		public static List<string> Errors = new List<string> ();
		public static Action<string> Output = Console.WriteLine;
		public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode> ();
		public static string PendingLevel;
		public static bool HasQuit;
		public static int Frame;
		internal static double ScaledTime;

		static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static List<Invocation> invokes = new List<Invocation> ();
		static List<Coroutine> coroutines = new List<Coroutine> ();
		static List<Object> toDestroy = new List<Object> ();
		static Dictionary<Renderer, bool> visible = new Dictionary<Renderer, bool> (ReferenceEqualityComparer.Instance);
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static bool loading;

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
			public float repeat;
		}

		public static void Print (string line) { Output (line); }

		// an object of the loaded scene by name, active or not, as a button's OnClick list holds it
		public static GameObject FindInScene (string name) { return Objects.FirstOrDefault (g => g.name == name && !g.asset); }

		public static void RegisterScene (string name, Action build) { scenes [name] = build; }

		// clears every object, timer, key, saved preference and clock: a fresh engine
		public static void Reset ()
		{
			Unload ();
			PlayerPrefs.DeleteAll ();
			Errors.Clear ();
			KeysDown.Clear ();
			PendingLevel = null;
			HasQuit = false;
			Frame = 0;
			ScaledTime = 0;
			Time.timeScale = 1;
			AdManager.Reset ();
		}

		static void Unload ()
		{
			foreach (GameObject g in Objects.ToArray ()) {
				if (g.transform.parent == null) {
					DestroyNow (g);
				}
			}
			invokes.Clear ();
			coroutines.Clear ();
			visible.Clear ();
			toDestroy.Clear ();
			Physics.contacts.Clear ();
		}

		// as Unity loads a scene: the old one is destroyed, the new one built, then woken
		public static void LoadScene (string name)
		{
			Unload ();
			Application.loadedLevelName = name;
			Action build;
			if (!scenes.TryGetValue (name, out build)) {
				Print ("level loaded: " + name + " (not part of this program)");
				return;
			}
			Print ("level loaded: " + name);
			loading = true;
			build ();
			loading = false;
			foreach (GameObject g in Objects.ToArray ()) {
				if (!g.asset && g.transform.parent == null) {
					Refresh (g);
				}
			}
		}

		// marks a built hierarchy as a prefab asset: outside the scene, no messages, no physics
		public static void MakePrefab (GameObject root)
		{
			foreach (GameObject g in root.transform.Hierarchy ()) {
				g.asset = true;
			}
		}

		public static void PressKey (KeyCode key)
		{
			KeysDown.Add (key);
			Step ();
		}

		public static void Run (float seconds)
		{
			for (int i = 0; i < Math.Round (seconds / FrameTime) && !HasQuit; i++) {
				Step ();
			}
		}

		// one frame of the player loop
		public static void Step ()
		{
			Frame++;
			Time.deltaTime = FrameTime * Time.timeScale;
			ScaledTime += Time.deltaTime;
			RunStarts ();
			// FixedUpdate and one physics step run exactly once per frame whenever time is
			// running, whatever fixedDeltaTime is compared with the 0.02 s frame. Unity instead
			// runs them zero, one or several times per frame to keep up with the time that has
			// passed.
			if (Time.timeScale > 0) {
				Time.deltaTime = Time.fixedDeltaTime;
				ForEachOn (b => Send (b, "FixedUpdate"));
				Physics.Step (Time.fixedDeltaTime);
				Time.deltaTime = FrameTime * Time.timeScale;
			}
			RunStarts ();
			ForEachOn (b => Send (b, "Update"));
			RunTimers ();
			RunStarts ();
			ForEachOn (b => Send (b, "LateUpdate"));
			UpdateVisibility ();
			foreach (Object o in toDestroy.ToArray ()) {
				DestroyNow (o);
			}
			toDestroy.Clear ();
			KeysDown.Clear ();
			if (PendingLevel != null) {
				string level = PendingLevel;
				PendingLevel = null;
				LoadScene (level);
			}
		}

		static void ForEachOn (Action<MonoBehaviour> action)
		{
			foreach (MonoBehaviour b in behaviours.ToArray ()) {
				if (b.isOn && b.started) {
					action (b);
				}
			}
		}

		static void RunStarts ()
		{
			foreach (MonoBehaviour b in behaviours.ToArray ()) {
				if (b.isOn && !b.started) {
					b.started = true;
					Send (b, "Start");
				}
			}
		}

		static void RunTimers ()
		{
			foreach (Invocation i in invokes.OrderBy (i => i.at).ToArray ()) {
				if (i.at > ScaledTime + 1e-4 || !invokes.Contains (i)) {
					continue;
				}
				if (i.repeat > 0) {
					i.at += i.repeat;
				} else {
					invokes.Remove (i);
				}
				if (i.owner.destroyed) {
					invokes.Remove (i);
				} else {
					Send (i.owner, i.method);
				}
			}
			foreach (Coroutine c in coroutines.ToArray ()) {
				if (coroutines.Contains (c) && c.resumeAt <= ScaledTime + 1e-4 && c.resumeFrame <= Frame) {
					Resume (c);
				}
			}
		}

		internal static void AddInvoke (MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add (new Invocation { owner = owner, method = method, at = ScaledTime + time, repeat = repeat });
		}

		internal static void CancelInvoke (MonoBehaviour owner, string method)
		{
			invokes.RemoveAll (i => i.owner == owner && (method == null || i.method == method));
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			// On an inactive object the routine is neither run nor reported, and the unregistered
			// Coroutine is returned anyway. Unity logs an error in that case.
			if (owner.gameObject.activeInHierarchy) {
				coroutines.Add (c);
				Resume (c);
			}
			return c;
		}

		static void Resume (Coroutine c)
		{
			bool more;
			try {
				more = c.routine.MoveNext ();
			} catch (Exception e) {
				Report (e);
				more = false;
			}
			if (!more) {
				coroutines.Remove (c);
				return;
			}
			// Only WaitForSeconds delays by time. Any other yielded value, including a nested
			// coroutine, resumes the routine on the next frame, whereas Unity waits for a yielded
			// coroutine to finish first.
			WaitForSeconds w = c.routine.Current as WaitForSeconds;
			c.resumeAt = ScaledTime + (w != null ? w.seconds : 0);
			c.resumeFrame = Frame + 1;
		}

		// a message by name, private methods too, with or without its one argument
		internal static bool Send (MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m;
			Type t = b.GetType ();
			if (!methods.TryGetValue ((t, name), out m)) {
				for (Type s = t; s != null && m == null; s = s.BaseType) {
					m = s.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == name && x.GetParameters ().Length <= 1);
				}
				methods [(t, name)] = m;
			}
			if (m == null) {
				return false;
			}
			try {
				object result = m.Invoke (b, m.GetParameters ().Length == 1 ? new [] { arg } : null);
				if (result is IEnumerator) {
					StartCoroutine (b, (IEnumerator)result);
				}
			} catch (TargetInvocationException e) {
				Report (e.InnerException);
			}
			return true;
		}

		static void Report (Exception e)
		{
			Debug.LogError (e.GetType ().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static bool SendToAll (GameObject g, string name, object arg)
		{
			bool any = false;
			foreach (MonoBehaviour b in g.Components.OfType<MonoBehaviour> ().ToArray ()) {
				if (!b.destroyed) {
					any |= Send (b, name, arg);
				}
			}
			return any;
		}

		internal static void Added (Component c)
		{
			if (c is MonoBehaviour) {
				behaviours.Add ((MonoBehaviour)c);
			}
			Refresh (c.gameObject);
		}

		// Awake, OnEnable and OnDisable as objects and behaviours turn on and off
		internal static void Refresh (GameObject root)
		{
			if (loading || root.asset || root.destroyed) {
				return;
			}
			foreach (GameObject g in root.transform.Hierarchy ().ToArray ()) {
				bool active = g.activeInHierarchy;
				foreach (MonoBehaviour b in g.Components.OfType<MonoBehaviour> ().ToArray ()) {
					if (b.destroyed) {
						continue;
					}
					if (active && !b.awoken) {
						b.awoken = true;
						Send (b, "Awake");
					}
					bool on = active && b.enabled;
					if (on && !b.isOn) {
						b.isOn = true;
						Send (b, "OnEnable");
					} else if (!on && b.isOn) {
						b.isOn = false;
						Send (b, "OnDisable");
					}
					if (!active) {
						coroutines.RemoveAll (c => c.owner == b);
					}
				}
			}
		}

		internal static void Destroy (Object o)
		{
			if (o && !toDestroy.Contains (o)) {
				toDestroy.Add (o);
			}
		}

		static void DestroyNow (Object o)
		{
			if (!o) {
				return;
			}
			GameObject g = o as GameObject;
			if (g != null) {
				foreach (GameObject h in g.transform.Hierarchy ().Reverse ().ToArray ()) {
					foreach (Component c in h.Components.ToArray ()) {
						DestroyNow (c);
					}
					Objects.Remove (h);
					h.destroyed = true;
				}
				g.transform.SetParentLocal (null);
				return;
			}
			Component comp = (Component)o;
			MonoBehaviour b = comp as MonoBehaviour;
			if (b != null) {
				if (b.isOn) {
					b.isOn = false;
					Send (b, "OnDisable");
				}
				if (b.awoken) {
					Send (b, "OnDestroy");
				}
				behaviours.Remove (b);
				invokes.RemoveAll (i => i.owner == b);
				coroutines.RemoveAll (c => c.owner == b);
			}
			if (!(comp is Transform)) {
				comp.gameObject.Components.Remove (comp);
			}
			comp.destroyed = true;
		}

		// Instantiate: the whole hierarchy with its components; references inside it point at the clones
		internal static Object Clone (Object original)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree (source, map);
			foreach (KeyValuePair<Object, Object> p in map.ToArray ()) {
				if (p.Key is Component) {
					CopyFields (p.Key, p.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			foreach (Object c in map.Values) {
				if (c is MonoBehaviour) {
					behaviours.Add ((MonoBehaviour)c);
				}
			}
			Refresh (copy);
			return map [original];
		}

		static GameObject CloneTree (GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject (source.name, source.transform.GetType ());
			g.tag = source.tag;
			g.activeSelf = source.activeSelf;
			map [source] = g;
			map [source.transform] = g.transform;
			foreach (Component c in source.Components) {
				if (!(c is Transform)) {
					Component n = (Component)Activator.CreateInstance (c.GetType ());
					n.gameObject = g;
					g.Components.Add (n);
					map [c] = n;
				}
			}
			foreach (Transform child in source.transform.children) {
				CloneTree (child.gameObject, map).transform.SetParentLocal (g.transform);
			}
			return g;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof (Host).Assembly;
			for (Type t = from.GetType (); t != typeof (Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined (typeof (NonSerializedAttribute)) || !(f.IsPublic || t.Assembly == engine || f.IsDefined (typeof (SerializeField)))) {
						continue;
					}
					object v = f.GetValue (from);
					Array a = v as Array;
					if (a != null) {
						a = (Array)a.Clone ();
						for (int i = 0; i < a.Length; i++) {
							a.SetValue (Remap (a.GetValue (i), map), i);
						}
						v = a;
					}
					f.SetValue (to, Remap (v, map));
				}
			}
		}

		static object Remap (object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			return o != null && map.ContainsKey (o) ? map [o] : v;
		}

		// OnBecameVisible / OnBecameInvisible as renderers come within the main camera's far distance
		static void UpdateVisibility ()
		{
			Camera main = Camera.main;
			foreach (Renderer r in Objects.Where (g => !g.asset).SelectMany (g => g.Components.OfType<Renderer> ()).ToArray ()) {
				bool was;
				visible.TryGetValue (r, out was);
				bool now = r.IsVisibleFrom (main);
				if (now != was) {
					visible [r] = now;
					if (r.gameObject.activeInHierarchy) {
						SendToAll (r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null);
					}
				}
			}
		}
	}
}
