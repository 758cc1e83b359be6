/*
 * A mate becomes found when the player first touches it and records that through Controller. Once
 * found, ComeToHelp can send it toward a target, and it moves there by physics. It dies only when
 * the GameController's MateKilled event fires after RegisterDelegate has subscribed it; damage
 * only lowers its health.
 */
using UnityEngine;

public class FamilyMember : MonoBehaviour {

	public int mateNumber;
	public float speed = 8;
	public int health = 100;

	private bool found;
	private bool dead;
	private Transform target;
	private Rigidbody myRigidbody;

	void Awake () {
		myRigidbody = GetComponent<Rigidbody> ();
		found = Controller.IsMateFound (mateNumber);
	}

	void FixedUpdate () {
		if (target) {
			Vector3 dir = target.position - transform.position;
			dir.y = 0;

			// The distance ignores height. At 5 units or less the mate stops and drops its target,
			// so it needs another ComeToHelp before it moves again.
			if (dir.magnitude > 5) {
				myRigidbody.velocity = dir.normalized * speed;
			} else {
				myRigidbody.velocity = Vector3.zero;
				target = null;
			}
		}
	}

	void OnTriggerEnter (Collider other) {
		CheckFound (other.gameObject);
	}

	void OnCollisionEnter (Collision other) {
		CheckFound (other.gameObject);
	}

	void CheckFound (GameObject other) {
		if (!found && other.CompareTag ("Player")) {
			found = true;
			Controller.MateFound (mateNumber);
			GameController.SharedController ().ShowFamilyAlert ();
		}
	}

	public bool CanBeAttacked () {
		return found && !dead;
	}

	// hurt only: the save timer decides its death
	public void ApplyDamage () {
		if (health > 0) {
			health -= 10;
		}
	}

	public void RegisterDelegate () {
		// Removing the handler before adding it keeps a single subscription, however often this is
		// called.
		GameController.SharedController ().MateKilled -= MateKilled;
		GameController.SharedController ().MateKilled += MateKilled;
	}

	void MateKilled () {
		Die ();
		GameController.SharedController ().MateKilled -= MateKilled;
	}

	void Die () {
		dead = true;
		gameObject.SetActive (false);
	}

	public void ComeToHelp (Transform target) {
		this.target = target;
	}
}
