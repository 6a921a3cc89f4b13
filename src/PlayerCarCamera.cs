/*
 * Each frame after the Updates, copies camPosition's position and rotation onto this object.
 */
using UnityEngine;

public class PlayerCarCamera : MonoBehaviour {
	public Transform camPosition;

	void LateUpdate () {
		transform.position = camPosition.position;
		transform.rotation = camPosition.rotation;
	}
}
