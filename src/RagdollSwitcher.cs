/*
 * Turns physics on or off for every child body and collider, inactive ones included.
 */
using UnityEngine;

public class RagdollSwitcher : MonoBehaviour {

	public void EnableRagdoll (bool enable) {
		foreach (Rigidbody body in GetComponentsInChildren<Rigidbody> (true)) {
			body.isKinematic = !enable;
		}

		foreach (Collider col in GetComponentsInChildren<Collider> (true)) {
			col.enabled = enable;
		}
	}
}
