using UnityEngine;

/// <summary>
/// Follows the anchor on the player's car that GameplayControl hands in.
/// </summary>
public class PlayerCarCamera : MonoBehaviour {
	public Transform camPosition;

	void LateUpdate () {
		transform.position = camPosition.position;
		transform.rotation = camPosition.rotation;
	}
}
