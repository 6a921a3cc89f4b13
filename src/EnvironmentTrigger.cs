/*
 * Reports a Player-tagged collider to the live EnvironmentHandler, using this object's root name
 * as the piece name.
 */
using UnityEngine;

public class EnvironmentTrigger : MonoBehaviour {


	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player" && EnvironmentHandler.instance)
		{
			EnvironmentHandler.instance.MovePiece(transform.root.name);
		}
	}

}
