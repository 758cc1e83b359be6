// The start: loads "GameScene" and plays it from commands on standard input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EnergyBarToolkit;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Show lists only the names that GameObject.Find currently returns, which means objects active
	/// in the hierarchy, so inactive panels are left out.
	/// </summary>
	static readonly string[] panels = { "GameOverItems", "MenuUI", "EditAvatarUI", "MiniMap", "FullMiniMap", "Joystick", "Arrow", "ClanTask" };

	public static void Main ()
	{
		GameScene.Register ();
		Host.LoadScene (GameScene.Name);
		string line;
		// Reading stops when ReadLine returns null at the end of input, or as soon as the game has
		// quit.
		while (!Host.HasQuit && (line = Console.ReadLine ()) != null) {
			Run (line);
		}
	}

	static float Number (string text)
	{
		// The invariant culture makes "0.5" parse the same under any system locale; a malformed
		// number throws FormatException, which Run catches and prints.
		return float.Parse (text, CultureInfo.InvariantCulture);
	}

	// one command: wait SECONDS | press OBJECT METHOD [ARG] | joystick X Y | release | key NAME | show | # comment
	public static void Run (string line)
	{
		// Empty entries are dropped, so "  press  A  B" gives three words and a blank line gives
		// none.
		string[] w = line.Trim ().Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w [0].StartsWith ("#")) {
			return;
		}
		try {
			// Looked up again for each command, since the joystick can appear or vanish between
			// commands; null when no active EasyJoystick exists.
			EasyJoystick stick = UnityEngine.Object.FindObjectsOfType<EasyJoystick> ().FirstOrDefault ();
			switch (w [0]) {
			case "wait":
				Host.Run (Number (w [1]));
				break;
			case "press":
				// A missing object or method word throws IndexOutOfRangeException, which is caught
				// below; ARG is optional and is passed as null.
				Press (w [1], w [2], w.Length > 3 ? w [3] : null);
				break;
			case "joystick":
				if (stick == null) {
					Host.Print ("the joystick is not shown");
				} else {
					stick.Touch (new Vector2 (Number (w [1]), Number (w [2])));
				}
				break;
			case "release":
				if (stick != null) {
					stick.Release ();
				}
				break;
			case "key":
				// Case is ignored, so "escape" parses as KeyCode.Escape; an unknown name throws
				// ArgumentException, which is caught below.
				Host.PressKey ((KeyCode)Enum.Parse (typeof (KeyCode), w [1], true));
				break;
			case "show":
				Show ();
				break;
			default:
				Host.Print ("unknown command: " + line);
				break;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidCastException) {
			Host.Print ("cannot read \"" + line.Trim () + "\": " + e.Message);
		}
	}

	// a button click: the message goes to the object, its argument read as the method's parameter type;
	// SetActive reaches any object of the scene, active or not, as a button's OnClick list can
	static void Press (string objectName, string method, string arg)
	{
		// GameObject.Find skips inactive objects, so SetActive looks the object up with
		// Host.FindInScene. bool.Parse on a missing ARG throws ArgumentNullException, an
		// ArgumentException that Run catches.
		if (method == "SetActive") {
			GameObject any = Host.FindInScene (objectName);
			if (any == null) {
				Host.Print ("no object " + objectName);
			} else {
				any.SetActive (bool.Parse (arg));
			}
			return;
		}
		GameObject g = GameObject.Find (objectName);
		if (g == null) {
			Host.Print ("no active object " + objectName);
			return;
		}
		object value = arg;
		// When several components have a one-parameter method of this name, the last one found
		// decides the type; when none has one, the argument stays a string. For "press Menu
		// SetLevel 3" with SetLevel(int), value becomes the int 3.
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour> ()) {
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && m.GetParameters ().Length == 1 && arg != null) {
				// Text such as "abc" for an int parameter throws FormatException, which Run
				// prints.
				value = Convert.ChangeType (arg, m.GetParameters () [0].ParameterType, CultureInfo.InvariantCulture);
			}
		}
		g.SendMessage (method, value);
	}

	// what the screen shows
	static void Show ()
	{
		Host.Print (string.Format (CultureInfo.InvariantCulture, "--- at {0:F2} s ---", Time.time));
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text> ()) {
			// Newlines become spaces, so each text stays on one output line.
			Host.Print ("text " + t.name + ": " + t.text.Replace ("\n", " "));
		}
		foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider> ()) {
			Host.Print ("slider " + s.name + ": " + s.value + "/" + s.maxValue);
		}
		Host.Print ("panels: " + string.Join (", ", panels.Where (p => GameObject.Find (p) != null)));
		Host.Print ("currency " + Controller.GetCurrency () + ", level " + Controller.GetLevel ());
		foreach (Light l in UnityEngine.Object.FindObjectsOfType<Light> ()) {
			Host.Print ("light " + l.name + ": shadows " + l.shadows);
		}
		KTPlayer player = UnityEngine.Object.FindObjectsOfType<KTPlayer> ().FirstOrDefault ();
		if (player != null) {
			Host.Print ("player at " + player.transform.position + " " + player.State + ", skin " + player.bodyRenderer.material.name);
		}
		foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy> ()) {
			Renderer r = e.model.GetComponent<Renderer> ();
			// An enemy is listed only while its model's renderer counts as visible to the main
			// camera.
			if (r != null && r.isVisible) {
				EnergyBar bar = e.energyBar;
				Animation anim = e.model.GetComponent<Animation> ();
				// The clip shown is the first animation state that IsPlaying reports, or "-" when
				// none is playing.
				AnimationState clip = anim.Cast<AnimationState> ().FirstOrDefault (s => anim.IsPlaying (s.name));
				Host.Print (string.Format ("enemy {0} {1} {2} {3} bar {4}/{5} {6} at {7}", e.name, e.Type, e.State, clip == null ? "-" : clip.name,
					bar.valueCurrent, bar.valueMax, bar.GetComponent<FilledRendererUGUI> ().spriteBarColor, e.transform.position));
			}
		}
	}
}
