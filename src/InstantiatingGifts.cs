using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays a gift at each point of this road piece in gift mode.
/// </summary>
public class InstantiatingGifts : MonoBehaviour {
	public GameObject gift;
	public Transform[] giftPoints;
	private List<GameObject> gifts = new List<GameObject> ();

	void Start () {
		if (PlayerPrefs.GetInt ("SelectedMode") == 1)
			LayGifts ();
	}

	/// <summary>
	/// Called once the piece has moved to the front: removes the gifts still left and lays a fresh set.
	/// </summary>
	public void DeleteGifts()
	{
		foreach (GameObject laid in gifts)
		{
			if (laid)
				Destroy (laid);
		}
		gifts.Clear ();
		LayGifts ();
	}

	void LayGifts()
	{
		foreach (Transform point in giftPoints)
			gifts.Add (Instantiate (gift, point.position, point.rotation));
	}
}
