using UnityEngine;
using UnityEngine.UI;

public class GiftEarned : MonoBehaviour {

	public GameObject giftsNumb;
	public GameObject MaxGifts;
	public static GiftEarned instance;

	public int giftEarnedNumber;
	// Use this for initialization
	void Start () {
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		// Both texts are refreshed every frame.
		giftsNumb.GetComponent<Text> ().text = giftEarnedNumber.ToString ();
		// GetInt returns 0 when "TotalGifts" was never saved.
		MaxGifts.GetComponent<Text> ().text = PlayerPrefs.GetInt ("TotalGifts").ToString ();
	}
}
