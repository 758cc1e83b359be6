// Test helper: a fresh engine, the scene loaded through example/, and the player's commands.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	protected List<string> output = new List<string> ();

	protected Play ()
	{
		// Resetting first gives each test an empty host, so anything set by an earlier test cannot
		// leak into this one.
		Host.Reset ();
		// A fixed seed keeps enemy generation the same on every run, which the position and type
		// checks depend on.
		UnityEngine.Random.InitState (3);
		Host.Output = output.Add;
		GameScene.Register ();
	}

	// loads the scene with these saved preferences (key=value); setup may change scene fields before Start
	protected void Load (string prefs = "", Action setup = null)
	{
		// Each token must have the form key=value. A token with no '=' throws, and anything after
		// a second '=' is dropped.
		foreach (string p in prefs.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
			PlayerPrefs.SetString (p.Split ('=') [0], p.Split ('=') [1]);
		}
		// Preferences are stored before loading so the scene sees them. setup runs after the load.
		Host.LoadScene (GameScene.Name);
		if (setup != null) {
			setup ();
		}
	}

	// loads, lets the start pause come, resumes and waits until the generator runs
	protected void Begin (string prefs = "", Action setup = null)
	{
		Load (prefs, setup);
		Do ("wait 0.6", "press GameController PauseGame false", "wait 1.6");
	}

	protected void Do (params string[] commands)
	{
		foreach (string c in commands) {
			Program.Run (c);
		}
	}

	protected static GameController Game { get { return GameController.SharedController (); } }
	protected static KTPlayer Player { get { return Game.player; } }
	protected static T Get<T> (string name) where T : class { return GameObject.Find (name).GetComponent<T> (); }
	protected static bool Shown (string name) { return GameObject.Find (name) != null; }
	protected static string Text (string name) { GameObject g = GameObject.Find (name); return g == null ? null : g.GetComponent<Text> ().text; }
	protected static string Message { get { return Game.uiController.messageText.text; } }
	protected static float Health { get { return Game.uiController.healthSlider.value; } }
	protected bool Played (string sound) { return output.Contains ("sound: " + sound); }

	// the generated enemies in the scene, alive
	protected static Enemy[] Generated (Constants.EnemyType type = Constants.EnemyType.kEnemyNone)
	{
		// Only instances whose names end in "(Clone)" count, so enemies placed in the scene, such
		// as DenBear, are left out. kEnemyNone means any type.
		return UnityEngine.Object.FindObjectsOfType<Enemy> ().Where (e => e.name.EndsWith ("(Clone)") && e.State != Constants.EnemyState.kEnemyDead
			&& (type == Constants.EnemyType.kEnemyNone || e.Type == type)).ToArray ();
	}

	// frames until the condition holds, at most the given seconds
	protected static void WaitFor (Func<bool> condition, float seconds)
	{
		// The step count is seconds divided by the frame time, so at 60 frames a second, 2 seconds
		// allows 120 steps. The final check fails the test if time ran out.
		for (int i = 0; i < seconds / Host.FrameTime && !condition (); i++) {
			Host.Step ();
		}
		Assert.True (condition ());
	}

	// the player walks up to the enemy and attacks until it dies
	protected void Kill (Enemy enemy)
	{
		Player.transform.position = enemy.transform.position + new Vector3 (0, 0, 2);
		Do ("wait 0.1");
		// The loop is capped at 20 attacks so an enemy that never dies fails the assertion instead
		// of hanging the test.
		for (int i = 0; i < 20 && enemy.State != Constants.EnemyState.kEnemyDead; i++) {
			Do ("press Player Attack");
		}
		Assert.Equal (Constants.EnemyState.kEnemyDead, enemy.State);
	}

	public void Dispose ()
	{
		// Output goes back to the console before asserting, so a failure does not leave the host
		// writing into this test's list.
		Host.Output = Console.WriteLine;
		Assert.Empty (Host.Errors);
	}
}
