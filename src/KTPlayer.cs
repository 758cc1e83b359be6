/*
 * Moves the player by setting its Rigidbody velocity from an input direction and a state, plays
 * the running sound, and picks attack targets among the active enemies. Touching water and
 * entering or leaving snake and eagle areas are passed on to the GameController's enemy generator.
 * An enemy that calls MakeLookAt becomes the attacker, and CallFamilyMembers answers it by sending
 * every found, living mate. While the state is dead, Move and Attack do nothing; only BecomeIdle
 * changes that state again.
 */
using UnityEngine;
using System.Collections;

public class KTPlayer : MonoBehaviour {

	public float walkSpeed = 5;
	public float runSpeed = 10;

	public int attackDamage = 20;
	public float attackRange = 10;

	public FamilyMember[] familyMembers;

	public AudioSource runningSource;
	public AudioSource hurtSource;

	public Renderer bodyRenderer;
	public Material[] skins;

	public bool invincible;

	/// <summary>
	/// Starts as kPlayerIdle, the enum's first value.
	/// </summary>
	private Constants.PlayerState state;
	private Enemy attacker;
	private Rigidbody myRigidbody;

	void Awake () {
		myRigidbody = GetComponent<Rigidbody> ();
	}

	void OnCollisionEnter (Collision other) {
		// Outside battle games, touching water switches enemy placement to water, and leaving the
		// water switches it back to land.
		if (other.gameObject.CompareTag ("Water") && Controller.GetGameType () != Constants.GameType.kGameTypeBattles) {
			GameController.SharedController ().enemyGenerator.SetEnemyPlacementForWater ();
		}
	}

	void OnCollisionExit (Collision other) {
		if (other.gameObject.CompareTag ("Water") && Controller.GetGameType () != Constants.GameType.kGameTypeBattles) {
			GameController.SharedController ().enemyGenerator.SetEnemyPlacementForLand ();
		}
	}

	void OnTriggerEnter (Collider other) {
		// Entering an area raises a count in the generator and leaving lowers it, so every enter
		// must stay paired with an exit.
		if (other.gameObject.CompareTag ("SnakeArea")) {
			GameController.SharedController ().enemyGenerator.IncrementSnakeArea ();
		} else if (other.gameObject.CompareTag ("EagleArea")) {
			GameController.SharedController ().enemyGenerator.IncrementEagleArea ();
		}
	}

	void OnTriggerExit (Collider other) {
		if (other.gameObject.CompareTag ("SnakeArea")) {
			GameController.SharedController ().enemyGenerator.DecrementSnakeArea ();
		} else if (other.gameObject.CompareTag ("EagleArea")) {
			GameController.SharedController ().enemyGenerator.DecrementEagleArea ();
		}
	}

	public void Move (Vector2 dir, Constants.PlayerState newState) {
		if (state == Constants.PlayerState.kPlayerDead) {
			return;
		}

		state = newState;

		Vector3 moveDir = Vector3.zero;
		// Idle state or zero input leaves moveDir at zero, which stops the body and keeps its
		// facing. An input of (3, 4) gives the direction (0.6, 0, 0.8).
		if (newState != Constants.PlayerState.kPlayerIdle && dir.magnitude > 0) {
			moveDir = new Vector3 (dir.x, 0, dir.y).normalized;
			transform.forward = moveDir;
		}

		// Every state except running, idle included, uses walkSpeed.
		float speed = newState == Constants.PlayerState.kPlayerRunning ? runSpeed : walkSpeed;
		myRigidbody.velocity = moveDir * speed;

		if (newState == Constants.PlayerState.kPlayerRunning) {
			// Checking isPlaying keeps repeated running moves from restarting the sound.
			if (!runningSource.isPlaying) {
				runningSource.Play ();
			}
		} else {
			StopRunningSound ();
		}
	}

	public void Attack () {
		if (state == Constants.PlayerState.kPlayerDead) {
			return;
		}

		Enemy nearest = null;
		// Starting at attackRange limits the search to enemies within range, the range itself
		// included. Because the test is <=, the enemy found later wins a tie in distance.
		float nearestDistance = attackRange;

		foreach (Enemy enemy in Object.FindObjectsOfType<Enemy> ()) {
			if (enemy.State == Constants.EnemyState.kEnemyDead || enemy.State == Constants.EnemyState.kEnemyFree) {
				continue;
			}

			float distance = Vector3.Distance (transform.position, enemy.transform.position);
			if (distance <= nearestDistance) {
				nearestDistance = distance;
				nearest = enemy;
			}
		}

		if (nearest) {
			nearest.ApplyDamage (attackDamage);
		}
	}

	public bool MakeLookAt (Enemy enemy) {
		Vector3 dir = enemy.transform.position - transform.position;
		dir.y = 0;

		if (dir.magnitude > 0) {
			transform.forward = dir.normalized;
		}

		attacker = enemy;
		return true;
	}

	public void StopLookAt (Enemy enemy) {
		// Only the current attacker can clear itself, so a late call from another enemy leaves the
		// attacker in place.
		if (attacker == enemy) {
			attacker = null;
		}
	}

	public bool CanTakeDamage () {
		return state != Constants.PlayerState.kPlayerDead;
	}

	public void TakeDamage () {
		if (hurtSource) {
			hurtSource.Play ();
		}
	}

	public void Die () {
		state = Constants.PlayerState.kPlayerDead;
		myRigidbody.velocity = Vector3.zero;
		StopRunningSound ();
	}

	public void BecomeIdle (bool stopSound) {
		state = Constants.PlayerState.kPlayerIdle;
		myRigidbody.velocity = Vector3.zero;

		if (stopSound) {
			StopRunningSound ();
		}
	}

	public void StopRunningSound () {
		runningSource.Stop ();
	}

	public void UpdateMaterial () {
		bodyRenderer.material = skins [Controller.GetSkin ()];
	}

	public Constants.HelpState CallFamilyMembers () {
		// There is no help without a living attacker. Otherwise the result is kHelpNoClan unless
		// at least one mate can be attacked and is sent.
		if (attacker == null || attacker.State == Constants.EnemyState.kEnemyDead) {
			return Constants.HelpState.kHelpNoEnemy;
		}

		Constants.HelpState help = Constants.HelpState.kHelpNoClan;

		foreach (FamilyMember member in familyMembers) {
			if (member.CanBeAttacked ()) {
				member.ComeToHelp (transform);
				help = Constants.HelpState.kHelpOn;
			}
		}

		return help;
	}

	/// <summary>
	/// Must be run through StartCoroutine; after one second it calls the GameController's
	/// PlayBackgroundSound with true.
	/// </summary>
	public IEnumerator SetupStartingSound () {
		yield return new WaitForSeconds (1);
		GameController.SharedController ().PlayBackgroundSound (true);
	}

	public Constants.PlayerState State {
		get {
			return state;
		}
	}

	public bool IsInvincible {
		get {
			return invincible;
		}
	}
}
