/*
 * After each frame's updates, puts the camera at the target's position plus the offset.
 */
using UnityEngine;

public class KTCamera : MonoBehaviour {

	public Transform target;
	public Vector3 offset;

	void LateUpdate () {
		transform.position = target.position + offset;
	}
}
