/*
 * Destroys its object once the player is more than destroyDistance past it along z.
 */
using UnityEngine;

public class RoadObjectDestroy : MonoBehaviour {
	public Transform player;
	public float destroyDistance = 20f;

	void Update () {
		if (player && player.position.z - transform.position.z > destroyDistance)
			Destroy (gameObject);
	}
}
