/*
 * Lays a copy of the gift prefab at each gift point, at Start only when the saved SelectedMode is
 * 1; DeleteGifts destroys the laid gifts that still exist and lays a fresh set.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstantiatingGifts : MonoBehaviour {
	public GameObject gift;
	public Transform[] giftPoints;
	private List<GameObject> gifts = new List<GameObject> ();

	void Start () {
		if (PlayerPrefs.GetInt ("SelectedMode") == 1)
			LayGifts ();
	}

	// Called once the piece has moved to the front.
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
