/*
 * Plays its own object's AudioSource; instance holds the last one awakened.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour {
	public static SoundEffect instance;

	void Awake () {
		instance = this;
	}

	public void PlaySound()
	{
		GetComponent<AudioSource> ().Play ();
	}
}
