/*
 * Switches its own object, and so its children, on or off.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	public void Enable()
	{
		gameObject.SetActive (true);
	}
	public void Disable()
	{
		gameObject.SetActive (false);
	}
}
