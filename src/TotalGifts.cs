/*
 * Adds one to GiftEarned's count for this run and to the saved TotalGifts value.
 */
using UnityEngine;

public class TotalGifts : MonoBehaviour {
	public static TotalGifts instance;

	void Awake () {
		instance = this;
	}

	public void UpdateGifts()
	{
		GiftEarned.instance.giftEarnedNumber++;
		PlayerPrefs.SetInt ("TotalGifts", PlayerPrefs.GetInt ("TotalGifts") + 1);
	}
}
