using UnityEngine;

// Made in the loading scene and read in the gameplay scene, so it is kept across scene loads.
public class TotalEnvironments : MonoBehaviour {
	public static TotalEnvironments instance;
	public GameObject[] Environments;
	public int selectedEnvironment;

	void Awake () {
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void SelectedEnvironment()
	{
		selectedEnvironment = PlayerPrefs.GetInt ("SelectedEnvironment");
	}
}
