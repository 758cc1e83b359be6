// Stand-in for Unity's engine (not Unity's code): animation, audio, rendering, camera, light and UI components.
// Nothing is drawn or heard: a sound played prints a line, with its volume when not 1.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EngineHost;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>
		/// Every clip lasts one second here unless it is set, while a Unity clip's length comes
		/// from its keyframes.
		/// </summary>
		public float length = 1;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1;
		public float length { get { return clip.length; } }
	}

	// enumerates its states, as Unity's Animation does
	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		string playing;

		public AnimationState this [string name] { get { AnimationState s; return name != null && states.TryGetValue (name, out s) ? s : null; } }
		public void AddClip (AnimationClip clip, string name) { states [name] = new AnimationState { name = name, clip = clip }; }
		public AnimationClip GetClip (string name) { AnimationState s = this [name]; return s == null ? null : s.clip; }
		public void CrossFade (string name) { if (this [name] != null) playing = name; }
		public bool IsPlaying (string name) { return playing != null && playing == name; }
		public void Stop () { playing = null; }
		public IEnumerator GetEnumerator () { return states.Values.GetEnumerator (); }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play ()
		{
			isPlaying = true;
			Host.Print ("sound: " + name + (volume != 1 ? " (volume " + volume.ToString (System.Globalization.CultureInfo.InvariantCulture) + ")" : ""));
		}
		public void Stop () { isPlaying = false; }
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		/// <summary>
		/// Here a renderer is visible when it is enabled, active and within the main camera's far
		/// clip distance, whatever the direction; Unity's isVisible is true when any camera renders
		/// it.
		/// </summary>
		public bool isVisible { get { return IsVisibleFrom (Camera.main); } }

		internal bool IsVisibleFrom (Camera c)
		{
			return enabled && !destroyed && gameObject.activeInHierarchy && c != null && Vector3.Distance (c.transform.position, transform.position) <= c.farClipPlane;
		}
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000;

		public static Camera main { get { return Object.FindObjectsOfType<Camera> ().FirstOrDefault (c => c.enabled && c.CompareTag ("MainCamera")); } }
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine (Vector3 from, Vector3 to)
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		float current;
		public float minValue;
		public float maxValue = 1;
		public float value { get { return current; } set { current = Mathf.Clamp (value, minValue, maxValue); } }
	}
}
