using UnityEngine;

public class TotalGifts : MonoBehaviour {
	public static TotalGifts instance;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Counts one gift for this run and one for the saved total.
	/// </summary>
	public void UpdateGifts()
	{
		GiftEarned.instance.giftEarnedNumber++;
		PlayerPrefs.SetInt ("TotalGifts", PlayerPrefs.GetInt ("TotalGifts") + 1);
	}
}
