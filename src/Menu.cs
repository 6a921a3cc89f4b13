using UnityEngine;

/// <summary>
/// A panel that GameMenuManager shows and hides.
/// </summary>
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
